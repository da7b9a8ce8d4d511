/*
 * Turns a spreadsheet into appointments on an UltraCalendarInfo. ReadRows streams rows as arrays
 * of cells, ImportFile keys each row's cells by the target field that the caller's header mapping
 * gives, and CreateAppointment builds one Appointment from that dictionary. A recurrence rule cell
 * is expanded by ApplyRule into the same dictionary before the Recurs flags are read, so the rule
 * only fills gaps. Errors are rethrown as FormatException, prefixed first with the field and then
 * with the row number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExcelDataReader;
using Infragistics.Win.UltraWinSchedule;
using Pribedex.PrintableCal.Common;
using static Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource.TargetFieldType;

namespace Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource
{
    /// <summary>
    /// Reads a sheet whose first row names the columns; each later non-blank row is one appointment.
    /// Dates/times: date cells or current-culture text; a time goes on the row's date. No end:
    /// Start + Duration (minutes or h:mm), else Start. All-day rows span whole days, at least one.
    /// A Time Zone ID converts the times to local. Recurrence: RRULE parts FREQ (DAILY..YEARLY),
    /// INTERVAL, COUNT, UNTIL (yyyymmdd, inclusive), e.g. "FREQ=WEEKLY;COUNT=5", filling the
    /// Recurs.../Recurrence... cells the row leaves empty. Yes/true/1/x is true; a bad cell throws.
    /// </summary>
    public static class ExcelImporter
    {
        public static void ImportFile(string path, UltraCalendarInfo calendarInfo, Owner owner, Dictionary<string, TargetFieldType> mapping)
        {
            // The whole sheet is read into memory so the header row can be indexed for every data
            // row. This also closes the file before any appointment is built.
            List<object[]> rows = ReadRows(path).ToList();
            // Index 0 is the header row, so data starts at 1.
            for (int r = 1; r < rows.Count; r++)
            {
                var cells = new Dictionary<TargetFieldType, object>();
                for (int i = 0; i < rows[r].Length; i++)
                {
                    // Headers are matched by trimmed text, so mapping keys must be trimmed names.
                    // Unmapped columns are dropped, and if two headers map to one field, the later
                    // column wins.
                    if (rows[r][i] != null && mapping.TryGetValue(Convert.ToString(rows[0][i]).Trim(), out TargetFieldType field))
                    {
                        cells[field] = rows[r][i];
                    }
                }
                try
                {
                    // Rows whose cells are all blank are skipped, wherever they fall, rather than
                    // rejected for lacking a start date.
                    if (rows[r].Any(c => c != null))
                    {
                        calendarInfo.Appointments.Add(CreateAppointment(cells, owner));
                    }
                }
                catch (Exception ex)
                {
                    // r + 1 is the sheet's 1-based row number: the first data row, index 1, is
                    // reported as Row 2.
                    throw new FormatException("Row " + (r + 1) + ": " + ex.Message, ex);
                }
            }
        }

        // The first sheet's rows, the header row first; blank cells are null.
        internal static IEnumerable<object[]> ReadRows(string path)
        {
            // FileShare.ReadWrite lets the file be opened while another program still has it open
            // for writing.
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = Path.GetExtension(path).Equals(".csv", StringComparison.OrdinalIgnoreCase)
                ? ExcelReaderFactory.CreateCsvReader(stream) : ExcelReaderFactory.CreateReader(stream))
            {
                while (reader.Read())
                {
                    // Whitespace-only text becomes null so later code needs only a null test;
                    // other values keep the type the reader gives them.
                    yield return Enumerable.Range(0, reader.FieldCount).Select(i => string.IsNullOrWhiteSpace(Convert.ToString(reader.GetValue(i))) ? null : reader.GetValue(i)).ToArray();
                }
            }
        }

        private static Appointment CreateAppointment(Dictionary<TargetFieldType, object> cells, Owner owner)
        {
            // A missing field gives default(T): null for the nullable types used here, false for
            // bool, 0 for int. A conversion failure is rethrown with the field's description and
            // the raw cell, e.g. "Start 'abc': ...".
            T Get<T>(TargetFieldType field, Func<object, T> convert)
            {
                try
                {
                    return cells.TryGetValue(field, out object value) ? convert(value) : default(T);
                }
                catch (Exception ex)
                {
                    throw new FormatException(field.GetDescription() + " '" + cells[field] + "': " + ex.Message, ex);
                }
            }
            // Missing text fields stay null, which is what lets the TimeZoneId test below skip
            // conversion.
            string Text(TargetFieldType field) => Get(field, v => Convert.ToString(v).Trim());

            var appt = new Appointment
            {
                Owner = owner,
                Subject = Text(Title),
                Description = Text(Description),
                Location = Text(Location),
                Categories = Text(TargetFieldType.Category),
                Organizer = Text(Organizer),
                RequiredAttendees = Text(RequiredAttendees),
                OptionalAttendees = Text(OptionalAttendees),
                TimeZoneId = Text(TimeZoneId),
                AllDayEvent = Get(AllDay, ToBool),
            };

            // Start comes from the Start column, else StartDate. A StartTime, when present,
            // replaces its time of day: StartDate D with StartTime 09:30 gives D at 09:30.
            DateTime start = Join(Get(Start, ToDate) ?? Get(StartDate, ToDate) ?? throw new FormatException("no start date"),
                Get(StartTime, v => ToDate(v)?.TimeOfDay));
            // EndDate is cut to its date, while End keeps its time.
            DateTime? endDate = Get(End, ToDate) ?? Get(EndDate, ToDate)?.Date;
            TimeSpan? endTime = Get(EndTime, v => ToDate(v)?.TimeOfDay);
            // With neither end date nor end time, the end is start plus Duration, or start itself.
            // An EndTime alone goes on the start's day, so StartTime 09:00 with EndTime 10:30
            // gives 90 minutes.
            DateTime end = endDate.HasValue || endTime.HasValue ? Join(endDate ?? start, endTime) : start + (Get(Duration, ToDuration) ?? TimeSpan.Zero);
            if (appt.AllDayEvent)
            {
                start = start.Date;
                // The end day is exclusive. An end on or before the start day becomes the next
                // day, so D 09:00 to D 17:00 becomes D to D+1.
                end = end.Date > start ? end.Date : start.AddDays(1);
            }
            else if (appt.TimeZoneId != null)
            {
                // An unknown id throws here, outside Get, so it is reported only with the row
                // number.
                TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById(appt.TimeZoneId);
                // The times are taken as wall-clock times in that zone and turned into local time.
                // All-day rows skip this branch, so their days do not shift.
                start = TimeZoneInfo.ConvertTime(start, zone, TimeZoneInfo.Local);
                end = TimeZoneInfo.ConvertTime(end, zone, TimeZoneInfo.Local);
            }
            appt.StartDateTime = start;
            // Checked after conversion; equal start and end is allowed.
            appt.EndDateTime = end >= start ? end : throw new FormatException("end before start");

            // Get is used only for its missing-cell and error wrapping; ApplyRule's return value
            // is discarded.
            Get(Recurrence, v => ApplyRule(Convert.ToString(v), cells));
            // RecursDaily..RecursYearly follow the order of RecurrencePatternFrequency.
            int frequency = Enumerable.Range(0, 4).Where(f => Get(RecursDaily + f, ToBool)).DefaultIfEmpty(-1).Last();
            if (frequency >= 0)
            {
                // A missing interval or count gives 0, and a missing end date gives null.
                appt.Recurrence = new AppointmentRecurrence(appt)
                {
                    PatternFrequency = (RecurrencePatternFrequency)frequency,
                    PatternInterval = Get(RecurrenceInterval, v => Convert.ToInt32(v)),
                    OccurrenceCount = Get(NumberOfOccurrences, v => Convert.ToInt32(v)),
                    EndDate = Get(RecurrenceEndDate, ToDate),
                };
            }
            return appt;
        }

        private static bool ApplyRule(string rule, Dictionary<TargetFieldType, object> cells)
        {
            // The exact text "RRULE:" is removed, and the rest is split into NAME=VALUE parts.
            // Empty parts, such as one after a trailing ';', are dropped.
            foreach (string[] pair in rule.Replace("RRULE:", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim().Split('=')))
            {
                // A part without '=' throws here, which Get reports as a Recurrence field error.
                string name = pair[0].ToUpperInvariant(), value = pair[1];
                // FREQ is matched to a RecurrencePatternFrequency member ignoring case and offset
                // from RecursDaily. Any name other than these four throws.
                TargetFieldType field = name == "FREQ" ? RecursDaily + (int)Enum.Parse(typeof(RecurrencePatternFrequency), value, true)
                    : name == "INTERVAL" ? RecurrenceInterval : name == "COUNT" ? NumberOfOccurrences
                    : name == "UNTIL" ? RecurrenceEndDate : throw new FormatException("unsupported " + name);
                // A cell the row already has wins over the rule.
                if (!cells.ContainsKey(field))
                {
                    // FREQ stores "x", which ToBool reads as true. UNTIL keeps only its first
                    // eight characters, so a value with a trailing time keeps just its date.
                    cells[field] = name == "FREQ" ? "x" : name == "UNTIL" ? DateTime.ParseExact(value.Substring(0, 8), "yyyyMMdd", null) : (object)value;
                }
            }
            return true;
        }

        private static DateTime Join(DateTime date, TimeSpan? time)
        {
            // The time replaces the date's own time of day rather than adding to it.
            return time.HasValue ? date.Date + time.Value : date;
        }

        private static DateTime? ToDate(object value)
        {
            // Numbers are read as OLE Automation day serials, with the fraction as the time of
            // day. Other values are parsed as current-culture text. A present cell either converts
            // or throws, so a bad Start never falls back to StartDate.
            return value is DateTime d ? d : value is double n ? DateTime.FromOADate(n) : DateTime.Parse(Convert.ToString(value));
        }

        private static TimeSpan? ToDuration(object value)
        {
            // Text with a colon is a TimeSpan ("1:30" is 90 minutes); other text or numbers are
            // minutes ("90" is also 90 minutes).
            string text = Convert.ToString(value);
            // A time cell comes as a date on Excel's day 0.
            return value is DateTime d ? d - new DateTime(1899, 12, 31)
                : text.Contains(":") ? TimeSpan.Parse(text) : TimeSpan.FromMinutes(double.Parse(text));
        }

        private static bool ToBool(object value)
        {
            // Matching ignores case and surrounding spaces; anything else, such as "no" or "0", is
            // false.
            return new[] { "true", "yes", "1", "x" }.Contains(Convert.ToString(value).Trim().ToLowerInvariant());
        }
    }
}
