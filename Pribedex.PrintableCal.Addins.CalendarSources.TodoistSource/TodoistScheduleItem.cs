using System;
using System.Collections.Generic;
using System.Linq;
using Pribedex.PrintableCal.Interfaces;
using Todoist.Net.Models;

namespace Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource
{
    /// <summary>
    /// A due date without a time, or none (then today), is all-day; a timed task starts and ends
    /// at its time.
    /// </summary>
    public class TodoistScheduleItem : IScheduleItem
    {
        public TodoistScheduleItem(TodoistSource source, IEnumerable<Label> labels, Item item)
        {
            Source = source;
            Title = source.ItemPrefix + item.Content;
            IsCompleted = item.IsChecked;
            // Label ids on the task that are missing from the given list are skipped.
            Categories = labels.Where(label => item.Labels.Contains(label.Id)).Select(label => label.Name).ToList();
            IsAllDay = item.DueDate?.IsFullDay ?? true;
            // An all-day item starts at midnight of its due day; a timed one keeps the exact due
            // time.
            StartDateTime = IsAllDay ? (item.DueDate?.Date ?? DateTime.Today).Date : item.DueDate.Date.Value;
            // A timed task has zero length; CalendarUtils.TimeRangesIntersect still counts it when
            // its start lies inside the range.
            EndDateTime = IsAllDay ? StartDateTime.AddDays(1) : StartDateTime;
        }

        public DateTime StartDateTime { get; }
        public DateTime EndDateTime { get; }
        public bool IsAllDay { get; }
        public bool IsCompleted { get; }
        public string Title { get; }
        public string Description { get; } = "";
        public string Location { get; } = "";
        public List<string> Categories { get; }
        public ICalendarSource Source { get; }
    }
}
