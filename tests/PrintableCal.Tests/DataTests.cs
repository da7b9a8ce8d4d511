/*
 * Integration tests for the data layer: generating the Agenda template into a real Excel workbook
 * through Office interop, saving calendar sources and restoring them through the add-in catalog,
 * and saving and loading ProgramSettings. The constructor points XDG_CONFIG_HOME at a new temp
 * folder for each test, so stored settings and calendars start empty every time. Because that
 * variable is process-wide, the "Roaming folder" collection stops xUnit from running these tests
 * in parallel with the others in that collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource;
using Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Utilities;
using Pribedex.PrintableCal.Interfaces;
using Pribedex.PrintableCal.Templates;
using UI.Wpf.ViewModel;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

[Collection("Roaming folder")]
public class DataTests
{
    private static readonly AddIns _addIns = new AddIns(new TypeCatalog(typeof(AgendaTemplate), typeof(ExcelSource), typeof(TodoistSource)));

    public DataTests()
    {
        var roaming = Path.Combine(Path.GetTempPath(), "pcal-" + Guid.NewGuid());
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", roaming);
        Directory.CreateDirectory(roaming);
    }

    /// <summary>
    /// CalendarId is the new file's path, so each source made here is distinct. The headers are
    /// deliberately non-standard, so only the explicit mapping places the columns.
    /// </summary>
    private static ExcelSource NewExcelSource(string csv)
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        File.WriteAllText(path, csv);
        return new ExcelSource
        {
            CalendarId = path,
            CalendarName = "Work",
            DataLocation = path,
            IsSelected = true,
            ItemAppearance = DrawUtils.GetRandomAppearance(),
            FieldMapping = new Dictionary<string, TargetFieldType> { { "Subject", TargetFieldType.Title }, { "Begins", TargetFieldType.Start }, { "Ends", TargetFieldType.End }, { "Where", TargetFieldType.Location } }
        };
    }

    [Fact]
    public void AgendaListsTheRangesItemsInOrderOnTheFirstSheet()
    {
        var calendars = new CalendarCollection(new ProgramSettings());
        // The first calendar supplies Late (03-20), Outside (04-02, outside the March range) and
        // Early (03-05), listed out of date order.
        calendars.Add(NewExcelSource("Subject,Begins,Ends,Where\nLate,2030-03-20 15:00,2030-03-20 16:00,Room 2\nOutside,2030-04-02 09:00,2030-04-02 10:00,Hall\nEarly,2030-03-05 09:00,2030-03-05 10:00,Room 1\n"));
        ScheduleItemComparer.Initialize(calendars);
        // added after Initialize, as in Options: at equal times in the collection's order, not by title
        calendars.Add(NewExcelSource("Subject,Begins,Ends,Where\nKickoff,2030-03-10 09:00,2030-03-10 10:00,Room 3\n"));
        // Alpha call starts at the same 09:00 on 03-10 as Kickoff. Kickoff is expected first even
        // though "Alpha" sorts earlier by title.
        var home = NewExcelSource("Subject,Begins,Ends,Where\nAlpha call,2030-03-10 09:00,2030-03-10 09:30,Phone\n");
        home.CalendarName = "Home";
        calendars.Add(home);
        // This picks the Agenda template file, then the template add-in whose Style metadata
        // equals that file's type.
        var file = DataUtils.GetTemplateFiles().Single(template => template.Title == "Agenda");
        var template = _addIns.Templates.Single(item => item.Metadata.Style == file.Type).Value;
        template.TemplateOptions.Find(option => option.Label == AgendaTemplate.START_DATE).Value = new DateTime(2030, 3, 1);
        template.TemplateOptions.Find(option => option.Label == AgendaTemplate.END_DATE).Value = new DateTime(2030, 3, 31);
        // The extra ".xlsx" turns the empty file from GetTempFileName into a new path that
        // CreateWorkbook writes to.
        var path = Path.GetTempFileName() + ".xlsx";
        file.CreateWorkbook(path);
        // The interop Open call takes its optional arguments by position, so each one is passed as
        // null.
        var workbook = new Excel.Application().Workbooks.Open(path, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

        template.Generate(workbook, calendars, new Status());

        // Excel collections are 1-based, so this is the first sheet, and row 1 holds the headers.
        var sheet = workbook.Worksheets[1];
        // Five rows means the header plus Early, Kickoff, Alpha call and Late.
        Assert.Equal(5, sheet.UsedRange.RowCount);
        Assert.Equal(new object[] { "Date", "Time", "Title", "Location", "Calendar" }, Enumerable.Range(1, 5).Select(column => sheet.Cells[1, column].Value2));
        Assert.Equal("Early", sheet.Cells[2, 3].Value2);
        Assert.Equal("Room 1", sheet.Cells[2, 4].Value2);
        Assert.Equal("Work", sheet.Cells[2, 5].Value2);
        Assert.Equal(new object[] { "Kickoff", "Alpha call", "Late" }, Enumerable.Range(3, 3).Select(row => sheet.Cells[row, 3].Value2));
    }

    [Fact]
    public void SavedCalendarsComeBackWithTheirSourcesOptions()
    {
        var collection = new CalendarCollection(new ProgramSettings());
        var calendars = new Calendars();
        // Calendars are saved only from this handler, so Calendars.Load below sees only what the
        // adds caused to be saved.
        collection.CalendarUpdated += (sender, args) => CalendarDataSourcesViewModel.SaveCalendars(calendars, collection);
        var excel = NewExcelSource("Subject\n");
        collection.Add(excel);
        collection.Add(new TodoistSource { CalendarId = "42", CalendarName = "Inbox", ApiToken = "secret", ItemAppearance = DrawUtils.GetRandomAppearance() });

        // as ThisAddIn.AddIns restores them
        var restored = Calendars.Load().Data.Select(data =>
        {
            // Each saved entry is matched to an add-in by its SourceType name, then given its
            // appearance and its extended options, which are deserialized from byte arrays and
            // keyed by label.
            var source = _addIns.CalendarSourceTypes.First(type => type.Metadata.SourceName == data.SourceType).Value.Create();
            source.ItemAppearance = DataUtils.ConvertToAppearance(data.Appearance);
            source.LoadSettings(data.ExtendedOptions.ToDictionary(option => option.Label, option => DataUtils.ByteArrayToObject(option.Value)));
            return source;
        }).ToList();

        Assert.Equal(excel.FieldMapping, ((ExcelSource)restored[0]).FieldMapping);
        Assert.Equal(excel.ItemAppearance.BackColor, restored[0].ItemAppearance.BackColor);
        Assert.Equal("secret", ((TodoistSource)restored[1]).ApiToken);
    }

    [Fact]
    public void SettingsKeepSavedValuesThatDifferFromTheDefaults()
    {
        // The values chosen differ from the defaults (ShowExampleCarousel is true on a fresh load,
        // as the next test shows). Zero columns also checks that a zero is stored rather than
        // treated as unset.
        var settings = new ProgramSettings { ShowExampleCarousel = false, DefaultTemplateTitle = "Agenda" };
        settings.LegendSettings.MaxColumns = 0;
        settings.Save();

        var loaded = ProgramSettings.Load();

        Assert.False(loaded.ShowExampleCarousel);
        Assert.Equal(0, loaded.LegendSettings.MaxColumns);
        Assert.Equal("Agenda", loaded.DefaultTemplateTitle);
    }

    [Fact]
    public void MissingOrUnreadableSettingsGiveDefaults()
    {
        // In the new empty folder there is no settings file yet, so Load has to produce defaults.
        Assert.True(ProgramSettings.Load().ShowExampleCarousel);
        Directory.CreateDirectory(FileUtils.RoamingDataPath);
        File.WriteAllText(FileUtils.SettingsDataFile, "not settings");

        // Text that is not settings must not throw; Load falls back to defaults such as
        // InsertDateFormat "Long".
        var settings = ProgramSettings.Load();

        Assert.True(settings.ShowExampleCarousel);
        Assert.Equal("Long", settings.InsertDateFormat);
    }
}
