using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pribedex.PrintableCal.Interfaces
{
    /// <summary>
    /// A calendar of one source type (an add-in such as "Excel File"); its Items are filled by
    /// InitializeItems for the range a template asks for.
    /// </summary>
    public interface ICalendarSource : IDisposable
    {
        string SourceName { get; }
        string CalendarId { get; set; }
        string CalendarName { get; set; }
        List<ICalendarSourceOption> CalendarOptions { get; }
        string DataLocation { get; set; }
        string ItemPrefix { get; set; }
        List<IScheduleItem> Items { get; }
        Image CalendarIcon { get; }
        string CalendarIconXaml { get; }
        bool IsAbleToImportCategories { get; }
        bool IsDataLocationVisible { get; }
        bool IsOnline { get; }
        bool IsSelected { get; set; }
        IAppearance ItemAppearance { get; set; }

        event EventHandler OnInvalidCredentials;

        ICalendarSource Create();
        List<ICategory> ImportCategories(ICalendarCollection calendars);
        bool InitializeItems(DateTime startRange, DateTime endRange, ref string errors);
        void LoadSettings(Dictionary<string, object> settings);
        void SaveSettings(Dictionary<string, object> settings);
        DialogResult ShowAddCalendarForm(ICalendarCollection sources);
    }

    /// <summary>
    /// MEF metadata of an exported ICalendarSource: the SourceName it is listed and saved under.
    /// </summary>
    public interface ICalendarSourceType
    {
        string SourceName { get; }
    }

    /// <summary>
    /// A source-specific option of a calendar; no source defines one yet.
    /// </summary>
    public interface ICalendarSourceOption
    {
    }
}
