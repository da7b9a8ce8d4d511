/*
 * Adapts an imported appointment to IScheduleItem by copying its times and all-day flag. The title
 * gets the source's ItemPrefix, null text fields become empty strings, and the Categories text is
 * split on ';' into trimmed names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Win.UltraWinSchedule;
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource
{
    public class ExcelScheduleItem : IScheduleItem
    {
        public ExcelScheduleItem(ExcelSource source, Appointment appointment)
        {
            Source = source;
            StartDateTime = appointment.StartDateTime;
            EndDateTime = appointment.EndDateTime;
            IsAllDay = appointment.AllDayEvent;
            Title = source.ItemPrefix + appointment.Subject;
            Description = appointment.Description ?? "";
            Location = appointment.Location ?? "";
            // "Work; Home" gives Work and Home; a null Categories gives an empty list.
            Categories = (appointment.Categories ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToList();
        }

        public DateTime StartDateTime { get; }
        public DateTime EndDateTime { get; }
        public bool IsAllDay { get; }
        /// <summary>
        /// Imported items never count as completed.
        /// </summary>
        public bool IsCompleted => false;
        public string Title { get; }
        public string Description { get; }
        public string Location { get; }
        public List<string> Categories { get; }
        public ICalendarSource Source { get; }
    }
}
