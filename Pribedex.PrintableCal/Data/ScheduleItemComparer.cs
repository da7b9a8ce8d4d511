using System.Collections.Generic;
using System.Linq;
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.Data
{
    /// <summary>
    /// The order templates list items in: by start, all-day items first, then in the order of
    /// their calendars in the collection given to Initialize, then by title.
    /// </summary>
    public class ScheduleItemComparer : IComparer<IScheduleItem>
    {
        private static List<ICalendarSource> _calendarOrder = new List<ICalendarSource>();

        public static void Initialize(ICalendarCollection calendars)
        {
            _calendarOrder = calendars.ToList();
        }

        public int Compare(IScheduleItem x, IScheduleItem y)
        {
            var result = x.StartDateTime.CompareTo(y.StartDateTime);
            if (result == 0)
            {
                result = y.IsAllDay.CompareTo(x.IsAllDay);
            }
            if (result == 0)
            {
                result = _calendarOrder.IndexOf(x.Source).CompareTo(_calendarOrder.IndexOf(y.Source));
            }
            return result != 0 ? result : string.Compare(x.Title, y.Title, System.StringComparison.CurrentCulture);
        }
    }
}
