using System;
using System.Collections.Generic;
using System.Drawing;
using Pribedex.PrintableCal.Common;

namespace Pribedex.PrintableCal.Interfaces
{
    /// <summary>
    /// One event or task of a calendar source, as the templates show it.
    /// </summary>
    public interface IScheduleItem
    {
        DateTime StartDateTime { get; }
        DateTime EndDateTime { get; }
        bool IsAllDay { get; }
        bool IsCompleted { get; }
        string Title { get; }
        string Description { get; }
        string Location { get; }
        List<string> Categories { get; }
        ICalendarSource Source { get; }
    }

    /// <summary>
    /// Colours of a calendar's or category's items; Data is the stored form.
    /// </summary>
    public interface IAppearance
    {
        string Source { get; set; }
        AppearanceData Data { get; }
        Color BackColor { get; }
        Color ForeColor { get; }
    }

    public interface ICategory
    {
        string Name { get; }
        IAppearance Appearance { get; }
    }
}
