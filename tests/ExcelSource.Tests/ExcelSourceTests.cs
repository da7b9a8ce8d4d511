/*
 * Exercises the Excel calendar source by writing CSV text to temporary files, building a
 * column-to-field mapping (preset by the add dialog's view model or written by hand) and calling
 * InitializeItems over a date range. The assertions then check the produced items' titles, start
 * and end times, all-day flags, locations and categories, or the text gathered in the errors
 * string. Every source built here uses the calendar name "Test" and the prefix "X: ", so both show
 * up in the expected titles and error messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource;
using Pribedex.PrintableCal.Common;
using Xunit;

public class ExcelSourceTests
{
    /// <summary>
    /// Each call gets a fresh GUID-named file, so no two tests share a CSV.
    /// </summary>
    private static string WriteCsv(string text)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        File.WriteAllText(path, text);
        return path;
    }

    // The mapping the add dialog's view model presets.
    private static Dictionary<string, TargetFieldType> Map(string path) =>
        new AddExcelSourceViewModel { Filename = path }.FieldMappings.Where(m => m.TargetField.HasValue).ToDictionary(m => m.InputField, m => m.TargetField.Value);

    private static ExcelSource Source(string path, Dictionary<string, TargetFieldType> mapping) =>
        new ExcelSource { CalendarName = "Test", DataLocation = path, ItemPrefix = "X: ", ItemAppearance = DrawUtils.GetRandomAppearance(), FieldMapping = mapping };

    [Fact]
    public void ReadsRowsAndOccurrencesInRange()
    {
        string path = WriteCsv("Subject,Start,End,Location,Category,Recurrence\n"
            + "Standup,2024-03-04 10:00,2024-03-04 10:15,Room 1,Work;Team,\"FREQ=WEEKLY;COUNT=10\"\n"
            + "Dentist,2024-03-20 09:00,2024-03-20 09:30,,,\n"
            + "Trip,2024-05-01 09:00,2024-05-02 09:00,,,\n");
        // The view model does not preset "Subject" (see ViewModelMapsHeadersNamedLikeFields), so
        // it is mapped to Title by hand on the next line.
        Dictionary<string, TargetFieldType> mapping = Map(path);
        mapping["Subject"] = TargetFieldType.Title;
        ExcelSource source = Source(path, mapping);
        string errors = "";

        // The range 03-10 to 03-26 keeps three of the weekly Standup occurrences that start on
        // 03-04 (03-11, 03-18, 03-25) plus Dentist on 03-20. It drops the 03-04 occurrence and the
        // May Trip. The errors text doubles as the failure message.
        Assert.True(source.InitializeItems(new DateTime(2024, 3, 10), new DateTime(2024, 3, 26), ref errors), errors);
        Assert.Equal(new[] { "X: Standup 03-11", "X: Standup 03-18", "X: Dentist 03-20", "X: Standup 03-25" },
            source.Items.OrderBy(i => i.StartDateTime).Select(i => i.Title + i.StartDateTime.ToString(" MM-dd")));
        // Take(1) relies on the first item being the Standup row, whose "Work;Team" cell is split
        // at the semicolon into two categories, with the location put first.
        Assert.Equal(new[] { "Room 1", "Work", "Team" }, source.Items.Take(1).SelectMany(i => i.Categories.Prepend(i.Location)));
    }

    /// <summary>
    /// Each row checks one way columns become times. Examples: "90" is a duration in minutes, while
    /// "0:30" reads as hours and minutes. "Recurs Monthly" from 01-31 lands on 02-29 and 03-31, and
    /// the end date 04-29 stops it. A "Number of Occurrences" of 2 wins over COUNT=9, giving
    /// 2024-03-01 and 2025-03-01, which print alike as "03-01". Without an End column, end equals
    /// start.
    /// </summary>
    [Theory]
    [InlineData("Start Date,Start Time,End Date,End Time", "2024-03-05,09:30,2024-03-05,11:00", "03-05 09:30>03-05 11:00")]
    [InlineData("Start,Duration", "2024-03-05 09:30,90", "03-05 09:30>03-05 11:00")]
    [InlineData("Start Date,End Date,All Day", "2024-03-05,2024-03-05,yes", "03-05 00:00>03-06 00:00 all")]
    [InlineData("Start,End,Time Zone ID", "2024-03-05 09:30,2024-03-05 10:00,Asia/Tokyo", "03-05 09:30>03-05 10:00")]
    [InlineData("Start,Duration,Recurs Daily,Recurrence Interval,Number of Occurrences", "2024-03-01 08:00,0:30,x,2,3",
        "03-01 08:00>03-01 08:30|03-03 08:00>03-03 08:30|03-05 08:00>03-05 08:30")]
    [InlineData("Start,Recurs Monthly,Recurrence End Date", "2024-01-31 08:00,true,2024-04-29", "01-31 08:00>01-31 08:00|02-29 08:00>02-29 08:00|03-31 08:00>03-31 08:00")]
    [InlineData("Start,Recurrence,Number of Occurrences", "2024-03-01 08:00,FREQ=YEARLY;UNTIL=20260301;COUNT=9,2", "03-01 08:00>03-01 08:00|03-01 08:00>03-01 08:00")]
    public void ColumnsMapToTimesAndRecurrence(string headers, string row, string expected)
    {
        string path = WriteCsv(headers + "\n" + row + "\n");
        ExcelSource source = Source(path, Map(path));
        string errors = "";
        // Times given in a zone are shown in it.
        TimeZoneInfo zone = row.Contains("Tokyo") ? TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo") : TimeZoneInfo.Local;
        Func<DateTime, string> show = d => TimeZoneInfo.ConvertTime(d, TimeZoneInfo.Local, zone).ToString("MM-dd HH:mm");

        // The range spans a century so that every occurrence of each row is kept.
        Assert.True(source.InitializeItems(new DateTime(2000, 1, 1), new DateTime(2100, 1, 1), ref errors), errors);
        Assert.Equal(expected, string.Join("|", source.Items.Select(i => show(i.StartDateTime) + ">" + show(i.EndDateTime) + (i.IsAllDay ? " all" : ""))));
    }

    [Theory]
    [InlineData(null, "missing.csv")]
    [InlineData("Title,Start\nOk,2024-03-05\nBad,someday\n", "Row 3: Start 'someday'")]
    [InlineData("Start,Recurrence\n2024-03-05,FREQ=DAILY;BYDAY=MO\n", "Row 2: Recurrence")]
    public void ReadErrorsEndInErrorsText(string csv, string expected)
    {
        string errors = "";
        // The mapping is fixed here, so a "Title" column in the CSV is ignored. Row numbers in
        // errors count the header as row 1, which makes "someday" row 3.
        ExcelSource source = Source(csv == null ? "missing.csv" : WriteCsv(csv), new Dictionary<string, TargetFieldType> { ["Start"] = TargetFieldType.Start, ["Recurrence"] = TargetFieldType.Recurrence });

        Assert.False(source.InitializeItems(new DateTime(2024, 1, 1), new DateTime(2025, 1, 1), ref errors));
        Assert.Contains("'Test'", errors);
        Assert.Contains(expected, errors);
    }

    [Fact]
    public void ViewModelMapsHeadersNamedLikeFields()
    {
        // The four headers give three mappings because the empty header is skipped. "start date"
        // matches StartDate despite its case and space, while "Subject" gets no target.
        var vm = new AddExcelSourceViewModel { Filename = WriteCsv("Subject,start date,,Location\n") };

        Assert.Equal(new[] { "Subject:", "start date:StartDate", "Location:Location" }, vm.FieldMappings.Select(m => m.InputField + ":" + m.TargetField));
    }
}
