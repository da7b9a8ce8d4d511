// Stands in for the month lookup of the Infragistics calendar info (UltraCalendarInfo.GetMonth) and
// its Month, which the mini calendar shows first.
using System;

namespace Infragistics.Win.UltraWinSchedule
{
    public partial class UltraCalendarInfo
    {
        public Month GetMonth(DateTime date) => new Month(date);
    }

    public class Month
    {
        internal Month(DateTime date)
        {
            FirstDay = new DateTime(date.Year, date.Month, 1);
        }

        public DateTime FirstDay { get; }
    }
}
