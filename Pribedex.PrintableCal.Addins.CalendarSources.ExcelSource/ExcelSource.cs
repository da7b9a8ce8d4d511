/*
 * Exposes an Excel file as a calendar source, which the host finds through the MEF export
 * registered under the name "Excel File". ShowAddCalendarForm runs the add dialog, turns its
 * mapping rows into a column-to-field dictionary and adds a configured source to the collection.
 * LoadSettings and SaveSettings carry that dictionary under a single settings key. InitializeItems
 * imports the file at DataLocation into a temporary UltraCalendarInfo with one owner and fills
 * Items with ExcelScheduleItem wrappers for the appointments in the requested range.
 * ItemAppearance and FieldMapping must be assigned before InitializeItems runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinSchedule;
using Pribedex.PrintableCal.Interfaces;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource.Properties;
using System.Windows;

namespace Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource
{
    [Export(typeof(ICalendarSource)), ExportMetadata("SourceName", SOURCE_NAME)]
    public class ExcelSource : ICalendarSource
    {
        public const string SOURCE_NAME = "Excel File";

        public string SourceName => SOURCE_NAME;

        public string CalendarId { get; set; } = "";
        public string CalendarName { get; set; } = "";
        public List<ICalendarSourceOption> CalendarOptions { get; } = new List<ICalendarSourceOption>();
        public string DataLocation { get; set; } = "";
        public string ItemPrefix { get; set; } = "";
        public List<IScheduleItem> Items { get; } = new List<IScheduleItem>();

        #region Settings Properties
        private const string FIELD_MAPPING = "FieldMapping";
        /// <summary>
        /// Maps input column names to target fields. It is null on a new instance until
        /// LoadSettings or ShowAddCalendarForm assigns it, and it is passed unchanged to
        /// ExcelImporter.
        /// </summary>
        public Dictionary<string,TargetFieldType> FieldMapping { get; set; }
        #endregion

        #region Events
        public event EventHandler OnInvalidCredentials;
        #endregion

        #region Properties
        public System.Drawing.Image CalendarIcon => Resources.excel_16;
        public string CalendarIconXaml => Resources.Icon;
        public bool IsAbleToImportCategories => false;
        public bool IsDataLocationVisible => true;
        public bool IsOnline => false;
        public bool IsSelected { get; set; }
        public IAppearance ItemAppearance { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Returns a blank instance whose strings are empty and whose FieldMapping and
        /// ItemAppearance are null, so it needs settings or property assignment before it can load
        /// items.
        /// </summary>
        public ICalendarSource Create()
        {
            return new ExcelSource();
        }

        public void Dispose()
        {
        }

        public List<ICategory> ImportCategories(ICalendarCollection calendars)
        {
            return new List<ICategory>();
        }

        /// <summary>
        /// Returns false and appends a message naming the calendar to errors, keeping any earlier
        /// text, when importing or collecting throws. The ItemAppearance assignment sits outside
        /// the try, so a null appearance throws to the caller instead of being reported.
        /// </summary>
        public bool InitializeItems(DateTime startRange, DateTime endRange, ref string errors)
        {
            bool ret = true;
            ItemAppearance.Source = CalendarName;
            try
            {
                this.Items.Clear();
                using (UltraCalendarInfo calendarInfo = new UltraCalendarInfo())
                {
                    calendarInfo.AllowRecurringAppointments = true;
                    // The owner is keyed by the file path, and the importer places the file's
                    // appointments under it; InitializeEvents reads back only this owner's
                    // appointments.
                    Owner owner = calendarInfo.Owners.Add(this.DataLocation);
                    ExcelImporter.ImportFile(this.DataLocation, calendarInfo, owner, FieldMapping);

                    // Items is emptied again after the import, so it holds only what
                    // InitializeEvents collects from this file.
                    this.Items.Clear();
                    this.InitializeEvents(startRange, endRange, ref errors, calendarInfo, owner);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                errors = errors + "An error was encountered while processing the calendar '" + this.CalendarName + "':\r\n" + ex.Message + "\r\n\r\n";
            }
            return ret;
        }

        /// <summary>
        /// Collects the owner's appointments with two queries: first the requested range, then the
        /// span from 1 January 0001 to 2 January 0001, where failures while enumerating the second
        /// result are ignored. If either query throws ArgumentOutOfRangeException, the partial list
        /// is discarded and the appointments are expanded by hand below.
        /// </summary>
        private void InitializeEvents(DateTime startRange, DateTime endRange, ref string errors, UltraCalendarInfo calendarInfo, Owner owner)
        {
            try
            {
                using (AppointmentsSubsetCollection events = owner.GetAppointmentsInRange(startRange, endRange))
                {
                    foreach (Appointment appt in events)
                    {
                        this.Items.Add(new ExcelScheduleItem(this, appt));
                    }
                }

                using (var events = owner.GetAppointmentsInRange(new DateTime(1, 1, 1), new DateTime(1, 1, 2)))
                {
                    try
                    {
                        foreach (Appointment appt in events)
                        {
                            this.Items.Add(new ExcelScheduleItem(this, appt));
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                this.Items.Clear();

                // The fallback walks every appointment in the calendar info and skips those of
                // other owners or already removed. Example: a weekly root with occurrences on the
                // 1st, 8th and 15th inside the range, plus a variance that moves the 8th to the
                // 9th, yields items for the 1st, 9th and 15th, because the 8th's original start is
                // recorded in orgDates.
                foreach (Appointment appt in calendarInfo.Appointments)
                {
                    if (appt.Owner != owner || appt.IsRemoved)
                    {
                        continue;
                    }

                    // Keyed by original start time, so two variances with the same original start
                    // make Add throw, and InitializeItems reports that as an error.
                    var orgDates = new Dictionary<DateTime, Appointment>();

                    if (appt.Recurrence != null)
                    {
                        foreach (Appointment varItem in appt.Recurrence.Variances)
                        {
                            if (CalendarUtils.TimeRangesIntersect(varItem.StartDateTime, varItem.EndDateTime, startRange, endRange))
                            {
                                orgDates.Add(varItem.OriginalStartDateTime, varItem);

                                // A removed variance is still recorded above, so the occurrence it
                                // replaced is suppressed and nothing is added in its place.
                                if (!varItem.IsRemoved)
                                {
                                    this.Items.Add(new ExcelScheduleItem(this, varItem));
                                }
                            }
                        }
                    }

                    if (appt.IsRecurringAppointmentRoot)
                    {
                        foreach (Appointment item in appt.Recurrence.GetAppointmentsInRange(startRange, endRange))
                        {
                            if (orgDates.ContainsKey(item.OriginalStartDateTime) || item.IsRemoved)
                            {
                                continue;
                            }

                            this.Items.Add(new ExcelScheduleItem(this, item));
                        }
                    }
                    else if (!appt.IsVariance)
                    {
                        this.Items.Add(new ExcelScheduleItem(this, appt));
                    }
                }
            }
        }

        /// <summary>
        /// Leaves FieldMapping unchanged when the key is absent; the stored value must be a
        /// Dictionary&lt;string, TargetFieldType&gt;, or the cast throws.
        /// </summary>
        public void LoadSettings(Dictionary<string, object> settings)
        {
            if (settings.ContainsKey(FIELD_MAPPING))
            {
                FieldMapping = (Dictionary<string, TargetFieldType>)settings[FIELD_MAPPING];
            }
        }

        /// <summary>
        /// Uses Add, so the settings dictionary must not already hold the FieldMapping key, or an
        /// ArgumentException is thrown; a null FieldMapping is stored as null.
        /// </summary>
        public void SaveSettings(Dictionary<string, object> settings)
        {
            settings.Add(FIELD_MAPPING, FieldMapping);
        }

        public DialogResult ShowAddCalendarForm(ICalendarCollection sources)
        {
            DialogResult ret = DialogResult.Cancel;
            var vm = new AddExcelSourceViewModel();
            AddExcelSourceWindow addWindow = new AddExcelSourceWindow(vm);
            // ShowDialog returns a nullable bool, and only true counts as OK; a false or null
            // result keeps Cancel and adds nothing.
            if (addWindow.ShowDialog() == true)
            {
                ret = DialogResult.OK;
                // For each input column the first row that has a target wins, and rows without a
                // target are dropped. For example, rows Subject→none, Subject→Title,
                // Subject→Description and Notes→none give {Subject: Title}.
                var fieldMappings = new Dictionary<string, TargetFieldType>();
                foreach (FieldMappingViewModel item in vm.FieldMappings)
                {
                    if (!fieldMappings.ContainsKey(item.InputField))
                    {
                        if (item.TargetField.HasValue)
                        {
                            fieldMappings.Add(item.InputField, item.TargetField.Value);
                        }
                    }
                }
                // The file path serves as both CalendarId and DataLocation, and the new source
                // gets a random appearance and starts selected.
                sources.Add(new ExcelSource()
                {
                    CalendarId = vm.Filename,
                    CalendarName = vm.CalendarName,
                    DataLocation = vm.Filename,
                    ItemAppearance = DrawUtils.GetRandomAppearance(),
                    IsSelected = true,
                    FieldMapping = fieldMappings,
                });
            }
            return ret;
        }
        #endregion
    }
}
