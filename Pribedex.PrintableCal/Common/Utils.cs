using System;
using System.ComponentModel;
using System.Drawing;
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.Common
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's Description attribute text, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attributes = (DescriptionAttribute[])field?.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }

    public static class CalendarUtils
    {
        /// <summary>
        /// True when [start1, end1) overlaps [start2, end2); an item with no length counts when it
        /// falls inside the range.
        /// </summary>
        public static bool TimeRangesIntersect(DateTime start1, DateTime end1, DateTime start2, DateTime end2)
        {
            if (start1 == end1)
            {
                return start1 >= start2 && start1 < end2;
            }
            return start1 < end2 && end1 > start2;
        }
    }

    public static class DrawUtils
    {
        private static readonly Random _random = new Random();

        /// <summary>
        /// A light random background with black text, so every new calendar starts readable.
        /// </summary>
        public static IAppearance GetRandomAppearance()
        {
            lock (_random)
            {
                var back = Color.FromArgb(128 + _random.Next(128), 128 + _random.Next(128), 128 + _random.Next(128));
                return new Appearance(new AppearanceData { BackColorARGB = back.ToArgb(), ForeColorARGB = Color.Black.ToArgb() });
            }
        }
    }
}
