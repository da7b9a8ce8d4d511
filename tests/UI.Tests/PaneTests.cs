/*
 * Drives WinForms task-pane controls by finding child controls by type and text and clicking
 * buttons, then checks the events each pane raises and what it writes into ProgramSettings. The
 * legend test also renders CalendarLegend and CategoryLegend to bitmaps and compares the pixel
 * colours against calendar and category colours. The mini-calendar test sizes an Infragistics
 * month view from the columns and rows the pane saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinSchedule;
using Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Utilities;
using Pribedex.PrintableCal.Interfaces;
using Pribedex.PrintableCal.Templates;
using Pribedex.PrintableCal.UI;
using UI.Wpf.ViewModel;
using Xunit;

public class PaneTests
{
    [Fact]
    public void LegendsShowSelectedCalendarsAndCheckedCategories()
    {
        // A fresh config folder means the Save and Load below start from no stored settings.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "pcal-" + Guid.NewGuid()));
        var settings = new ProgramSettings { LegendSettings = { LegendType = LegendType.ByCategory } };
        var collection = new CalendarCollection(settings);
        var categoriesViewModel = new CategoriesViewModel(settings);
        foreach (var colour in new[] { Color.Red, Color.Blue, Color.Lime })
        {
            // There are three calendars named after their back colours. Lime is left unselected,
            // and a category of the same name is added for each calendar.
            collection.Add(new TodoistSource { CalendarName = colour.Name, IsSelected = colour != Color.Lime, ItemAppearance = DataUtils.ConvertToAppearance(new AppearanceData { BackColorARGB = colour.ToArgb() }) });
            categoriesViewModel.NewCategoryName = colour.Name;
            categoriesViewModel.AddCommand.Execute(null);
        }
        categoriesViewModel.ToCommonCategories();
        var pane = new InsertLegendPaneControl(new Lazy<ICalendarSource, ICalendarSourceType>[0], collection, new Calendars(), categoriesViewModel, settings, true);
        // as every generate ends; the pane's tick then writes back into the settings
        categoriesViewModel.FromCommonCategories();
        Find<CheckBox>(pane, "Lime").Checked = false;
        settings.Save();
        // as ThisAddIn.InsertLegendControl_InsertLegendCommanded makes them, after a restart
        var checkedCategories = new CategoriesViewModel(ProgramSettings.Load()).Checked.ToList();
        var categories = checkedCategories.Select(x => (ICategory)new Category(x.Name, x.Appearance.Data)).ToList();
        // The 1×1 bitmap only supplies a Graphics object; each legend draws its own image.
        var graphics = Graphics.FromImage(new Bitmap(1, 1));
        using (var byCalendar = new CalendarLegend(collection, graphics, 1, Color.Black, Color.White, Color.Gray))
        using (var byCategory = new CategoryLegend(categories, graphics, 2, Color.Black, Color.White, Color.Gray))
        {
            Assert.Equal(new[] { "Red", "Blue" }, checkedCategories.Select(x => x.Name));
            // Subset is used because the legend images also contain text and background pixels.
            Assert.Subset(Colours(byCategory), new HashSet<int>(checkedCategories.Select(x => x.Appearance.BackColor.ToArgb())));
            // Categories[2] is the Lime category, whose colour comes from AddCommand rather than
            // Color.Lime, so its own appearance is compared.
            Assert.DoesNotContain(categoriesViewModel.Categories[2].Appearance.BackColor.ToArgb(), Colours(byCategory));
            Assert.Subset(Colours(byCalendar), new HashSet<int> { Color.Red.ToArgb(), Color.Blue.ToArgb() });
            // Lime is missing from the calendar legend because its calendar is not selected.
            Assert.DoesNotContain(Color.Lime.ToArgb(), Colours(byCalendar));
            Assert.True(byCalendar.Image.Height > byCategory.Image.Height);
        }
    }

    [Fact]
    public void InsertDatePaneInsertsPickedDateAndKeepsFormat()
    {
        var settings = new ProgramSettings();
        var pane = new InsertDatePaneControl(settings, true);
        DateTime? inserted = null;
        pane.InsertDateCommanded += (s, e) => inserted = ((InsertDatePaneControl)s).SelectedDate;
        // The picker's 10:00 is expected to be dropped: SelectedDate gives the date alone.
        Find<DateTimePicker>(pane).Value = new DateTime(2026, 3, 14, 10, 0, 0);
        Find<ComboBox>(pane).SelectedItem = "Short";
        Click(pane, "Insert");
        Assert.Equal(new DateTime(2026, 3, 14), inserted);
        Assert.Equal("Short", settings.InsertDateFormat);
    }

    [Fact]
    public void CreateCalendarPaneGeneratesPickedTemplateKeepingOptions()
    {
        var settings = new ProgramSettings();
        var addIns = new AddIns(new TypeCatalog(typeof(AgendaTemplate)));
        // With only the Agenda template in the catalog, it is the one generated.
        var pane = new CreateCalendarPaneControl(addIns.Templates, addIns.CalendarSourceTypes, new CalendarCollection(settings), new Calendars(), null, settings, AddInType.PowerPoint);
        TemplateFile generated = null;
        pane.GenerateCalendarCommanded += (s, e) => generated = ((CreateCalendarPaneControl)s).SelectedTemplate.File;
        // "Next >" moves to the options page, where the first DateTimePicker found is expected to
        // be the start date.
        Click(pane, "Next >");
        Find<DateTimePicker>(pane).Value = new DateTime(2026, 5, 1);
        Click(pane, "Generate");
        Assert.Equal("Agenda", generated.Title);
        // Generating stores the template's options in TemplateSettings under its style, as a
        // serialized START_DATE value.
        var saved = settings.TemplateSettings.Single(t => t.Style == "Agenda").ExtendedOptions.Single(o => o.Label == AgendaTemplate.START_DATE);
        Assert.Equal(new DateTime(2026, 5, 1), DataUtils.ByteArrayToObject(saved.Value));
    }

    [Fact]
    public void MiniCalendarPaneKeepsItsSettingsAndThePictureFollowsTheFont()
    {
        var settings = new ProgramSettings();
        var pane = new InsertMiniCalendarPaneControl(settings);
        var commanded = false;
        pane.InsertMiniCalendarCommanded += (s, e) => commanded = true;
        // The first NumericUpDown found is expected to set NumberOfColumns.
        Find<NumericUpDown>(pane).Value = 3;
        Click(pane, "Insert");
        Assert.True(commanded);
        Assert.Equal(3, settings.MiniCalendarSettings.NumberOfColumns);

        // sized as ThisAddIn.InsertMiniCalendarControl_InsertMiniCalendarCommanded sizes it
        Size Picture(float fontSize)
        {
            // The filters take the font size, so for the same columns and rows a larger font
            // should give a wider control.
            using (var calendar = new UltraMonthViewMulti { CreationFilter = new CreationFilterMiniMonth(fontSize), DrawFilter = new DrawFilterMiniMonth(fontSize) })
            {
                return calendar.GetControlSize(settings.MiniCalendarSettings.NumberOfColumns, settings.MiniCalendarSettings.NumberOfRows);
            }
        }
        Assert.True(Picture(20).Width > Picture(10).Width);
    }

    private static HashSet<int> Colours(Legend legend)
    {
        var bitmap = (Bitmap)legend.Image;
        // Each pixel index maps to x = i % width and y = i / width. For example, with a width of
        // 10, i = 23 gives (3, 2).
        return new HashSet<int>(Enumerable.Range(0, bitmap.Width * bitmap.Height).Select(i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).ToArgb()));
    }

    private static T Find<T>(Control root, string text = null) where T : Control
    {
        // The search is depth-first: each child is returned if it is a T with matching text (any
        // text when text is null), otherwise its subtree is searched. The result is null when
        // nothing matches.
        return root.Controls.Cast<Control>().Select(c => c is T found && (text == null || c.Text == text) ? found : Find<T>(c, text)).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// A button that is not found yields null, so the click throws NullReferenceException.
    /// </summary>
    private static void Click(Control root, string text) => Find<Button>(root, text).PerformClick();
}
