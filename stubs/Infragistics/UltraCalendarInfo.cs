// Stands in for Infragistics.Win.UltraWinSchedule scheduling: owners, appointments, recurrences.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Infragistics.Win.UltraWinSchedule
{
    public partial class UltraCalendarInfo : IDisposable
    {
        public bool AllowRecurringAppointments { get; set; }
        public OwnersCollection Owners => new OwnersCollection { Info = this };
        public List<Appointment> Appointments { get; } = new List<Appointment>();

        public void Dispose()
        {
        }
    }

    public class OwnersCollection
    {
        internal UltraCalendarInfo Info;

        /// <summary>
        /// The key is ignored and the new owner is kept nowhere, and Owners returns a fresh empty
        /// collection on every read; in Infragistics, Add stores a keyed owner in the calendar
        /// info's Owners collection.
        /// </summary>
        public Owner Add(string key) => new Owner { Info = Info };
    }

    public class Owner
    {
        internal UltraCalendarInfo Info;

        // The owner's appointments, occurrences and variances meeting [start, end), by start.
        public AppointmentsSubsetCollection GetAppointmentsInRange(DateTime start, DateTime end)
        {
            var ret = new AppointmentsSubsetCollection();
            foreach (Appointment appt in Info.Appointments.Where(a => a.Owner == this && !a.IsRemoved && !a.IsVariance))
            {
                ret.AddRange(appt.IsRecurringAppointmentRoot
                    ? appt.Recurrence.GetAppointmentsInRange(start, end).Concat(appt.Recurrence.Variances.Where(v => !v.IsRemoved && v.Intersects(start, end)))
                    : new[] { appt }.Where(a => a.Intersects(start, end)));
            }
            ret.Sort((a, b) => a.StartDateTime.CompareTo(b.StartDateTime));
            return ret;
        }
    }

    public class AppointmentsSubsetCollection : List<Appointment>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class Appointment
    {
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime OriginalStartDateTime { get; set; }
        public bool AllDayEvent { get; set; }
        // Zone the times were given in (they are stored as local times).
        public string TimeZoneId { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Categories { get; set; }
        public string Organizer { get; set; }
        public string RequiredAttendees { get; set; }
        public string OptionalAttendees { get; set; }
        public Owner Owner { get; set; }
        public bool IsRemoved { get; set; }
        public bool IsVariance { get; set; }
        public AppointmentRecurrence Recurrence { get; set; }
        public bool IsRecurringAppointmentRoot => Recurrence != null;

        internal Appointment Clone() => (Appointment)MemberwiseClone();

        internal bool Intersects(DateTime start, DateTime end)
        {
            return StartDateTime == EndDateTime ? StartDateTime >= start && StartDateTime < end : StartDateTime < end && EndDateTime > start;
        }
    }

    public enum RecurrencePatternFrequency
    {
        Daily,
        Weekly,
        Monthly,
        Yearly
    }

    public class AppointmentRecurrence
    {
        private readonly Appointment _root;

        public AppointmentRecurrence(Appointment root)
        {
            _root = root;
        }

        public RecurrencePatternFrequency PatternFrequency { get; set; }
        public int PatternInterval { get; set; }
        // 0: no limit on the count, interval 1; null EndDate: no end (else the last day to start on).
        public int OccurrenceCount { get; set; }
        public DateTime? EndDate { get; set; }
        public List<Appointment> Variances { get; } = new List<Appointment>();

        // Occurrences meeting [start, end) that no variance replaces; the n-th starts n intervals
        // after the root (monthly from the 31st gives the last day of shorter months).
        public List<Appointment> GetAppointmentsInRange(DateTime start, DateTime end)
        {
            var ret = new List<Appointment>();
            DateTime first = _root.StartDateTime;
            for (int n = 0; OccurrenceCount <= 0 || n < OccurrenceCount; n++)
            {
                int step = n * Math.Max(1, PatternInterval);
                DateTime at = PatternFrequency == RecurrencePatternFrequency.Daily ? first.AddDays(step)
                    : PatternFrequency == RecurrencePatternFrequency.Weekly ? first.AddDays(7 * step)
                    : PatternFrequency == RecurrencePatternFrequency.Monthly ? first.AddMonths(step) : first.AddYears(step);
                if (at >= end || at.Date > EndDate?.Date)
                {
                    break;
                }
                Appointment occurrence = _root.Clone();
                occurrence.Recurrence = null;
                occurrence.StartDateTime = occurrence.OriginalStartDateTime = at;
                occurrence.EndDateTime = at + (_root.EndDateTime - first);
                if (occurrence.Intersects(start, end) && !Variances.Any(v => v.OriginalStartDateTime == at))
                {
                    ret.Add(occurrence);
                }
            }
            return ret;
        }
    }
}
