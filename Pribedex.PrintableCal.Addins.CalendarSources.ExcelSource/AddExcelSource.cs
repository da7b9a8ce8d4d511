/*
 * Supplies the mapping rows and the value converter used by the Excel add dialog, whose rows
 * ShowAddCalendarForm later reads from AddExcelSourceViewModel.FieldMappings. Each
 * FieldMappingViewModel pairs one input column name with an optional TargetFieldType and raises
 * change notification when that target changes. The shared AvailableTargetFields list offers the
 * choices as description strings. TargetFieldToStringConverter translates between those strings
 * and the enum in both directions through each member's Description attribute.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Win.UltraWinSchedule;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using Pribedex.PrintableCal.Common;

namespace Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource
{
    public class FieldMappingViewModel : ViewModelBase
    {
        /// <summary>
        /// Name of the column read from the input file; it is fixed at construction and becomes the
        /// dictionary key in ShowAddCalendarForm.
        /// </summary>
        public string InputField { get; }
        /// <summary>
        /// Null means no target has been chosen, and ShowAddCalendarForm drops such rows when it
        /// builds the mapping dictionary.
        /// </summary>
        private TargetFieldType? _targetField = null;
        public TargetFieldType? TargetField
        {
            get
            {
                return _targetField;
            }
            set
            {
                // Notification fires only on a real change, so re-assigning the same value,
                // including null to null, raises nothing.
                if (_targetField != value)
                {
                    _targetField = value;
                    RaisePropertyChanged(() => TargetField);
                }
            }
        }
        /// <summary>
        /// Static, so one list is shared by every row. It holds description strings rather than
        /// enum values, one per member, with Unknown first and the rest sorted alphabetically by
        /// description rather than in enum order; the converter maps a chosen string back to its
        /// member.
        /// </summary>
        public static ObservableCollection<string> AvailableTargetFields { get; } = new ObservableCollection<string>()
        {
            TargetFieldType.Unknown.GetDescription(),
            TargetFieldType.AllDay.GetDescription(),
            TargetFieldType.Category.GetDescription(),
            TargetFieldType.Description.GetDescription(),
            TargetFieldType.Duration.GetDescription(),
            TargetFieldType.End.GetDescription(),
            TargetFieldType.EndDate.GetDescription(),
            TargetFieldType.EndTime.GetDescription(),
            TargetFieldType.Location.GetDescription(),
            TargetFieldType.NumberOfOccurrences.GetDescription(),
            TargetFieldType.OptionalAttendees.GetDescription(),
            TargetFieldType.Organizer.GetDescription(),
            TargetFieldType.Recurrence.GetDescription(),
            TargetFieldType.RecurrenceEndDate.GetDescription(),
            TargetFieldType.RecurrenceInterval.GetDescription(),
            TargetFieldType.RecursDaily.GetDescription(),
            TargetFieldType.RecursMonthly.GetDescription(),
            TargetFieldType.RecursWeekly.GetDescription(),
            TargetFieldType.RecursYearly.GetDescription(),
            TargetFieldType.RequiredAttendees.GetDescription(),
            TargetFieldType.Start.GetDescription(),
            TargetFieldType.StartDate.GetDescription(),
            TargetFieldType.StartTime.GetDescription(),
            TargetFieldType.TimeZoneId.GetDescription(),
            TargetFieldType.Title.GetDescription()
        };
        /// <summary>
        /// TargetField starts as null, so a new row maps to nothing until a target is picked.
        /// </summary>
        public FieldMappingViewModel(string inputField)
        {
            InputField = inputField;
        }
    }
    [ValueConversion(typeof(TargetFieldType), typeof(String))]
    public class TargetFieldToStringConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Looks up the member's field by name and returns its Description text, or the member name
        /// if the attribute is missing; for example EndDate becomes "End Date". A null value, or a
        /// number with no named member (its field lookup returns null), yields an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                TargetFieldType val = (TargetFieldType)value;
                System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
                if (fieldInfo != null)
                {
                    System.ComponentModel.DescriptionAttribute[] attribArray = (System.ComponentModel.DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                    if (attribArray.Length == 0)
                    {
                        return value.ToString();
                    }
                    else
                    {
                        return attribArray[0].Description;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Scans the members in enum order and returns the first whose Description equals the text,
        /// so "Recurs Weekly" becomes RecursWeekly, while text that matches none falls back to
        /// Unknown. Indexing [0] relies on every member carrying a Description attribute.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = System.Convert.ToString(value);
            foreach (TargetFieldType field in System.Enum.GetValues(typeof(TargetFieldType)))
            {
                System.Reflection.FieldInfo fieldInfo = field.GetType().GetField(field.ToString());
                if (fieldInfo != null)
                {
                    if (((System.ComponentModel.DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false))[0].Description == val)
                    {
                        return field;
                    }
                }
            }
            return TargetFieldType.Unknown;
        }
    }
}
