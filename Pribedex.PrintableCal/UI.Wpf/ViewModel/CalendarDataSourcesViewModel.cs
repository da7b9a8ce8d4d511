using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Utilities;
using Pribedex.PrintableCal.Interfaces;

namespace UI.Wpf.ViewModel
{
    public class CalendarDataSourcesViewModel : ViewModelBase
    {
        /// <summary>
        /// Writes every source of the collection back into calendars, its own settings as
        /// extended options, and saves the calendars file.
        /// </summary>
        public static void SaveCalendars(Calendars calendars, ICalendarCollection collection)
        {
            calendars.Data.Clear();
            foreach (var source in collection)
            {
                var settings = new Dictionary<string, object>();
                source.SaveSettings(settings);
                calendars.Data.Add(new CalendarData
                {
                    SourceType = source.SourceName,
                    CalendarId = source.CalendarId,
                    CalendarName = source.CalendarName,
                    DataLocation = source.DataLocation,
                    Selected = source.IsSelected,
                    Appearance = source.ItemAppearance?.Data,
                    Prefix = source.ItemPrefix,
                    ExtendedOptions = settings.Select(setting => new ExtendedOption { Label = setting.Key, Value = DataUtils.ObjectToByteArray(setting.Value) }).ToList()
                });
            }
            calendars.Save();
        }
    }
}
