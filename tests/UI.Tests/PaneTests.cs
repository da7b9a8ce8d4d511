using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Utilities;
using Pribedex.PrintableCal.Interfaces;
using Pribedex.PrintableCal.Templates;
using Pribedex.PrintableCal.UI;
using Xunit;

public class PaneTests
{
    [Fact]
    public void LegendsShowSelectedCalendarsAndGivenCategories()
    {
        var collection = new CalendarCollection(new ProgramSettings());
        foreach (var colour in new[] { Color.Red, Color.Blue, Color.Lime })
        {
            var source = (ICalendarSource)new Source().GetTransparentProxy();
            source.CalendarName = colour.Name;
            source.IsSelected = colour != Color.Lime;
            source.ItemAppearance = DataUtils.ConvertToAppearance(new AppearanceData { BackColorARGB = colour.ToArgb() });
            collection.Add(source);
        }
        var categories = collection.Where(s => s.IsSelected).Select(s => (ICategory)new Category(s.CalendarName, s.ItemAppearance.Data)).ToList();
        var graphics = Graphics.FromImage(new Bitmap(1, 1));
        using (var byCalendar = new CalendarLegend(collection, graphics, 1, Color.Black, Color.White, Color.Gray))
        using (var byCategory = new CategoryLegend(categories, graphics, 2, Color.Black, Color.White, Color.Gray))
        {
            var wanted = new HashSet<int> { Color.Red.ToArgb(), Color.Blue.ToArgb() };
            Assert.Subset(Colours(byCalendar), wanted);
            Assert.Subset(Colours(byCategory), wanted);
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

    // a calendar whose properties keep what they are set to
    private class Source : RealProxy
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Source() : base(typeof(ICalendarSource)) { }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var name = call.MethodName.Substring(4);
            if (call.ArgCount > 0)
            {
                _values[name] = call.Args[0];
            }
            return new ReturnMessage(call.ArgCount > 0 ? null : _values[name], null, 0, call.LogicalCallContext, call);
        }
    }
}
