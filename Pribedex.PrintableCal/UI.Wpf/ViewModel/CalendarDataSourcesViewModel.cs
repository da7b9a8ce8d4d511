/*
 * Backs the calendars panel of the options window. It keeps a copy of the collection for display
 * and the list of source types that can add calendars. Add and Remove act on the collection and
 * then rebuild the copy. SaveCalendars is separate: it turns every source into a CalendarData
 * record and writes the calendars file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Utilities;
using Pribedex.PrintableCal.Interfaces;

namespace UI.Wpf.ViewModel
{
    /// <summary>
    /// The calendars of the collection for the options window. Adding and removing go through
    /// the collection, whose CalendarUpdated makes the host save them.
    /// </summary>
    public class CalendarDataSourcesViewModel : ViewModelBase
    {
        private readonly ICalendarCollection _collection;

        public CalendarDataSourcesViewModel(IEnumerable<Lazy<ICalendarSource, ICalendarSourceType>> sourceTypes, ICalendarCollection collection)
        {
            _collection = collection;
            SourceTypes = sourceTypes.ToList();
            // Null when no source types are exported, so Add then does nothing.
            SelectedSourceType = SourceTypes.FirstOrDefault();
            // A snapshot, not linked to the collection, which is why both commands call Refresh.
            Calendars = new ObservableCollection<ICalendarSource>(collection);
            AddCommand = new RelayCommand(() =>
            {
                // Lazy.Value creates the source object on first use and returns the same one
                // afterwards. The form's DialogResult is not checked, because Refresh shows
                // whatever the collection now holds.
                SelectedSourceType?.Value.ShowAddCalendarForm(_collection);
                Refresh();
            });
            RemoveCommand = new RelayCommand(() =>
            {
                _collection.Remove(SelectedCalendar);
                Refresh();
            });
        }

        public List<Lazy<ICalendarSource, ICalendarSourceType>> SourceTypes { get; }
        public Lazy<ICalendarSource, ICalendarSourceType> SelectedSourceType { get; set; }
        public ObservableCollection<ICalendarSource> Calendars { get; }
        public ICalendarSource SelectedCalendar { get; set; }
        public RelayCommand AddCommand { get; }
        public RelayCommand RemoveCommand { get; }

        private void Refresh()
        {
            // Rebuilt in full rather than by comparison, so removed sources disappear and the
            // collection's order is kept.
            Calendars.Clear();
            foreach (var source in _collection)
            {
                Calendars.Add(source);
            }
        }

        /// <summary>
        /// Writes every source of the collection back into calendars, its own settings as
        /// extended options, and saves the calendars file.
        /// </summary>
        public static void SaveCalendars(Calendars calendars, ICalendarCollection collection)
        {
            // Cleared first, so sources removed from the collection leave no record behind.
            calendars.Data.Clear();
            foreach (var source in collection)
            {
                var settings = new Dictionary<string, object>();
                // Each source fills the dictionary with its own settings. Every value is then
                // serialized with BinaryFormatter, so it must be of a serializable type.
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
