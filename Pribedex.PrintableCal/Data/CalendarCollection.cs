/*
 * Ordered list of the user's calendar sources that raises CalendarUpdated with the affected source
 * after each add or remove. Update raises the same event for a source changed in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.Data
{
    /// <summary>
    /// The user's calendar sources in the order they were added; every change raises
    /// CalendarUpdated.
    /// </summary>
    public class CalendarCollection : ICalendarCollection
    {
        private readonly List<ICalendarSource> _sources = new List<ICalendarSource>();
        private readonly ProgramSettings _programSettings;

        public CalendarCollection(ProgramSettings programSettings)
        {
            _programSettings = programSettings;
        }

        public event EventHandler<CalendarEventArgs> CalendarUpdated;

        public void Add(ICalendarSource source)
        {
            // No duplicate check: adding a source twice lists it twice and raises the event each
            // time.
            _sources.Add(source);
            Update(source);
        }

        public void Remove(ICalendarSource source)
        {
            // Only the first occurrence is removed; a source not in the list raises no event.
            if (_sources.Remove(source))
            {
                Update(source);
            }
        }

        public void Update(ICalendarSource source)
        {
            // Handlers run synchronously on the caller's thread, before Add or Remove returns.
            CalendarUpdated?.Invoke(this, new CalendarEventArgs(source));
        }

        public IEnumerator<ICalendarSource> GetEnumerator()
        {
            // Enumerates the live list, so an Add or Remove during a foreach over the collection
            // throws.
            return _sources.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
