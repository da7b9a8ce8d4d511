/*
 * Lists the calendar fields a spreadsheet column can be mapped to, each with display text used by
 * AvailableTargetFields and TargetFieldToStringConverter. ConvertBack reads each member's first
 * Description without checking and returns the first match, so every member needs the attribute
 * and the texts must stay distinct for a choice to map back to one member. The explicit numbers
 * keep each member's value fixed if the members are reordered.
 */
using System.ComponentModel;

namespace Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource
{
    public enum TargetFieldType
    {
        /// <summary>
        /// Unknown is what ConvertBack returns when no description matches, and it is the first
        /// entry in AvailableTargetFields.
        /// </summary>
        [Description("")]
        Unknown = 0,
        [Description("All Day")]
        AllDay = 1,
        [Description("Category")]
        Category = 2,
        [Description("Description")]
        Description = 3,
        [Description("Duration")]
        Duration = 4,
        [Description("End")]
        End = 5,
        [Description("End Date")]
        EndDate = 6,
        [Description("End Time")]
        EndTime = 7,
        [Description("Location")]
        Location = 8,
        [Description("Recurrence")]
        Recurrence = 9,
        [Description("Recurs Daily")]
        RecursDaily = 10,
        [Description("Recurs Weekly")]
        RecursWeekly = 11,
        [Description("Recurs Monthly")]
        RecursMonthly = 12,
        [Description("Recurs Yearly")]
        RecursYearly = 13,
        [Description("Start")]
        Start = 14,
        [Description("Start Date")]
        StartDate = 15,
        [Description("Start Time")]
        StartTime = 16,
        [Description("Time Zone ID")]
        TimeZoneId = 17,
        [Description("Title")]
        Title = 18,
        [Description("Required Attendees")]
        RequiredAttendees = 19,
        [Description("Optional Attendees")]
        OptionalAttendees = 20,
        [Description("Organizer")]
        Organizer = 21,
        [Description("Recurrence Interval")]
        RecurrenceInterval = 22,
        [Description("Number of Occurrences")]
        NumberOfOccurrences = 23,
        [Description("Recurrence End Date")]
        RecurrenceEndDate = 24,
    }
}
