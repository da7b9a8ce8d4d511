/*
 * Holds the state of the add-spreadsheet dialog: the chosen file, a calendar name and one
 * column-to-field mapping per header cell. Setting a new file rebuilds the mappings from the first
 * row that ExcelImporter.ReadRows yields. A read error propagates out of the setter to the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using Pribedex.PrintableCal.Common;

namespace Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource
{
    public class AddExcelSourceViewModel : ViewModelBase
    {
        private string _filename = "";
        private string _calendarName = "";

        /// <summary>
        /// A new file gives one mapping per named header, preset to the field of that description;
        /// an unreadable file throws.
        /// </summary>
        public string Filename
        {
            get
            {
                return _filename;
            }
            set
            {
                if (Set(ref _filename, value))
                {
                    // Set has already stored the new name, so a failed read below leaves Filename
                    // set and the mapping list empty or partly filled.
                    FieldMappings.Clear();
                    // First() throws on a file with no rows. Null header cells are skipped, so a
                    // header row of A, blank, C gives two mappings.
                    foreach (string header in ExcelImporter.ReadRows(value).First().Where(c => c != null).Select(c => Convert.ToString(c).Trim()))
                    {
                        // The preset is the first TargetFieldType whose description matches the
                        // header, ignoring case. The cast to a nullable type makes FirstOrDefault
                        // give null when nothing matches, so the column starts unmapped.
                        FieldMappings.Add(new FieldMappingViewModel(header)
                        {
                            TargetField = Enum.GetValues(typeof(TargetFieldType)).Cast<TargetFieldType?>()
                                .FirstOrDefault(f => string.Equals(f.Value.GetDescription(), header, StringComparison.OrdinalIgnoreCase)),
                        });
                    }
                }
            }
        }

        public string CalendarName
        {
            get
            {
                return _calendarName;
            }
            set
            {
                Set(ref _calendarName, value);
            }
        }

        public ObservableCollection<FieldMappingViewModel> FieldMappings { get; } = new ObservableCollection<FieldMappingViewModel>();
    }
}
