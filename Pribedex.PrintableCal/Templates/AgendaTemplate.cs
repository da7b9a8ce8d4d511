/*
 * Builds an agenda sheet from the selected calendars. Generate reads the three options through
 * Option, asks each selected calendar to load its items for the chosen days, and keeps the ones
 * that fall in that span. It then sorts them with ScheduleItemComparer and writes a header row
 * plus one row per item. The comparer ranks calendars by the collection last passed to
 * ScheduleItemComparer.Initialize, not by the calendars argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Interfaces;
using Pribedex.PrintableCal.UI;

namespace Pribedex.PrintableCal.Templates
{
    /// <summary>
    /// Lists the selected calendars' items from Start Date through End Date, one row each, on the
    /// workbook's first sheet.
    /// </summary>
    [Export(typeof(ITemplate)), ExportMetadata("Style", STYLE)]
    public class AgendaTemplate : ITemplate
    {
        public const string STYLE = "Agenda";
        public const string START_DATE = "Start Date";
        public const string END_DATE = "End Date";
        public const string SHOW_LOCATION = "Show Location";

        /// <summary>
        /// Evaluated on every read, so the option values follow today's date; in a 30-day month
        /// they give day 1 through day 30.
        /// </summary>
        private static DateTime FirstOfMonth => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public List<TemplateOption> TemplateOptions { get; } = new List<TemplateOption>
        {
            new TemplateOption(START_DATE, () => FirstOfMonth, false),
            new TemplateOption(END_DATE, () => FirstOfMonth.AddMonths(1).AddDays(-1), false),
            new TemplateOption(SHOW_LOCATION, () => true, true)
        };

        /// <summary>
        /// Only items that overlap the range are listed, even where a source keeps others (such as
        /// overdue tasks). Errors of the sources are shown once, after the rows are written.
        /// </summary>
        public void Generate(Workbook workbook, ICalendarCollection calendars, Status status)
        {
            var start = ((DateTime)Option(START_DATE)).Date;
            // End Date is inclusive: end is midnight after it, so equal start and end dates still
            // cover one full day.
            var end = ((DateTime)Option(END_DATE)).Date.AddDays(1);
            var showLocation = (bool)Option(SHOW_LOCATION);
            var errors = "";
            var items = new List<IScheduleItem>();
            // Unselected calendars are skipped entirely and do not advance the status.
            foreach (var calendar in calendars.Where(source => source.IsSelected))
            {
                // errors collects text from every source through ref; a false return drops that
                // source's items, but any text it added stays and is shown at the end.
                if (calendar.InitializeItems(start, end, ref errors))
                {
                    items.AddRange(calendar.Items.Where(item => CalendarUtils.TimeRangesIntersect(item.StartDateTime, item.EndDateTime, start, end)));
                }
                // Advances once per selected calendar, whether or not its items loaded.
                status.Increment();
            }
            items.Sort(new ScheduleItemComparer());

            var sheet = workbook.Worksheets[1];
            var headers = new List<string> { "Date", "Time", "Title" };
            if (showLocation)
            {
                headers.Add("Location");
            }
            headers.Add("Calendar");
            // Row 0 is the header and sheet rows are 1-based, so two items fill sheet rows 1 to 3.
            for (int row = 0; row <= items.Count; row++)
            {
                var item = row > 0 ? items[row - 1] : null;
                // The header row reuses headers itself; columns are only appended for real items,
                // so headers is never changed.
                var values = item == null ? headers : new List<string>
                {
                    item.StartDateTime.ToShortDateString(),
                    item.IsAllDay ? "All Day" : item.StartDateTime.ToShortTimeString() + " - " + item.EndDateTime.ToShortTimeString(),
                    item.Title
                };
                if (item != null)
                {
                    if (showLocation)
                    {
                        values.Add(item.Location);
                    }
                    // The Calendar column stays empty for an item without a Source.
                    values.Add(item.Source?.CalendarName);
                }
                for (int column = 0; column < values.Count; column++)
                {
                    sheet.Cells[row + 1, column + 1].Value2 = values[column];
                }
            }

            if (errors.Length > 0)
            {
                FormError.ShowError(new Exception(errors));
            }
        }

        private object Option(string label)
        {
            // Labels must match the constants above; callers cast Value to the type the option's
            // function returns.
            return TemplateOptions.Find(option => option.Label == label).Value;
        }
    }
}
