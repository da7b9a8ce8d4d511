using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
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
        var settings = new ProgramSettings();
        var collection = new CalendarCollection(settings);
        foreach (var colour in new[] { Color.Red, Color.Blue, Color.Lime })
        {
            var data = new AppearanceData { BackColorARGB = colour.ToArgb() };
            collection.Add(new TodoistSource { CalendarName = colour.Name, IsSelected = colour != Color.Lime, ItemAppearance = DataUtils.ConvertToAppearance(data) });
            settings.Categories.Add(new CategoryData { Name = colour.Name, Appearance = data, Checked = colour != Color.Lime });
        }
        // as ThisAddIn.InsertLegendControl_InsertLegendCommanded makes them
        var categories = new CategoriesViewModel(settings).Checked.Select(x => (ICategory)new Category(x.Name, x.Appearance.Data)).ToList();
        var graphics = Graphics.FromImage(new Bitmap(1, 1));
        using (var byCalendar = new CalendarLegend(collection, graphics, 1, Color.Black, Color.White, Color.Gray))
        using (var byCategory = new CategoryLegend(categories, graphics, 2, Color.Black, Color.White, Color.Gray))
        {
            var wanted = new HashSet<int> { Color.Red.ToArgb(), Color.Blue.ToArgb() };
            Assert.Subset(Colours(byCalendar), wanted);
            Assert.Subset(Colours(byCategory), wanted);
            Assert.DoesNotContain(Color.Lime.ToArgb(), Colours(byCalendar));
            Assert.DoesNotContain(Color.Lime.ToArgb(), Colours(byCategory));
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
        var pane = new CreateCalendarPaneControl(addIns.Templates, addIns.CalendarSourceTypes, new CalendarCollection(settings), new Calendars(), null, settings, AddInType.PowerPoint);
        TemplateFile generated = null;
        pane.GenerateCalendarCommanded += (s, e) => generated = ((CreateCalendarPaneControl)s).SelectedTemplate.File;
        Click(pane, "Next >");
        Find<DateTimePicker>(pane).Value = new DateTime(2026, 5, 1);
        Click(pane, "Generate");
        Assert.Equal("Agenda", generated.Title);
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
        Find<NumericUpDown>(pane).Value = 3;
        Click(pane, "Insert");
        Assert.True(commanded);
        Assert.Equal(3, settings.MiniCalendarSettings.NumberOfColumns);

        // sized as ThisAddIn.InsertMiniCalendarControl_InsertMiniCalendarCommanded sizes it
        Size Picture(float fontSize)
        {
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
        return new HashSet<int>(Enumerable.Range(0, bitmap.Width * bitmap.Height).Select(i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).ToArgb()));
    }

    private static T Find<T>(Control root, string text = null) where T : Control
    {
        return root.Controls.Cast<Control>().Select(c => c is T found && (text == null || c.Text == text) ? found : Find<T>(c, text)).FirstOrDefault(c => c != null);
    }

    private static void Click(Control root, string text) => Find<Button>(root, text).PerformClick();
}
