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
        private static IEnumerable<ICalendarSource> _calendarOrder = new List<ICalendarSource>();

        public static void Initialize(ICalendarCollection calendars)
        {
            _calendarOrder = calendars;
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
                var order = _calendarOrder.ToList();
                result = order.IndexOf(x.Source).CompareTo(order.IndexOf(y.Source));
            }
            return result != 0 ? result : string.Compare(x.Title, y.Title, System.StringComparison.CurrentCulture);
        }
    }
}
