using System;
using System.Collections.Generic;

namespace Pribedex.PrintableCal.Interfaces
{
    /// <summary>
    /// The user's calendars; CalendarUpdated is raised whenever one is added, removed or changed,
    /// so the host can save them.
    /// </summary>
    public interface ICalendarCollection : IEnumerable<ICalendarSource>
    {
        event EventHandler<CalendarEventArgs> CalendarUpdated;

        void Add(ICalendarSource source);
        void Remove(ICalendarSource source);
        void Update(ICalendarSource source);
    }

    public class CalendarEventArgs : EventArgs
    {
        public ICalendarSource Calendar { get; }

        public CalendarEventArgs(ICalendarSource calendar)
        {
            Calendar = calendar;
        }
    }
}
