/*
 * Runs a PowerPoint add-in that builds calendars from templates and puts them on slides. At
 * startup it loads settings, licensing state, stored calendar data and categories, hooks
 * PowerPoint window events, starts an update check, and starts a one-second timer that remembers
 * the task pane width. Template and calendar-source plug-ins are composed lazily on the first read
 * of AddIns, which also rebuilds the calendar collection from the stored data. Task panes are
 * created per document window on demand through GetTaskPane and tracked in _customPanes. To
 * generate a calendar, the template is written to a temporary workbook, a hidden Excel instance
 * fills it on a background task, and each worksheet is pasted into slides in the configured
 * format. A single floating carousel window follows the create-calendar pane and drops out of
 * topmost while dialogs and message boxes are open.
 */
using Microsoft.Office.Tools;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Common.Licensing;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Licensing;
using Pribedex.PrintableCal.Data.Utilities;
using Pribedex.PrintableCal.Interfaces;
using Pribedex.PrintableCal.UI;

namespace PrintableCalPowerPoint
{
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public partial class ThisAddIn
    {
        #region Private Fields (17) 

        /// <summary>
        /// Null until the AddIns getter finishes a successful composition. After that it is the one
        /// collection shared by the panes, the options dialog and generation, and it is rebuilt
        /// from _calendarData at that point.
        /// </summary>
        private ICalendarCollection _calendarCollection;
        private UpdateChecker _updateChecker;
        /// <summary>
        /// Captured in ThisAddIn_Startup. updateChecker_UpdateCheckCompleted uses it to run the
        /// update prompt back on the thread that started the add-in.
        /// </summary>
        private SynchronizationContext _context;
        private UI.Wpf.ViewModel.CategoriesViewModel _categories;
        private UI.Wpf.ViewModel.LicensingViewModel _license;
        /// <summary>
        /// Set once the welcome dialog has been shown. This limits it to one showing per session,
        /// because IsNewInstallation keeps returning true until something else changes it.
        /// </summary>
        private bool _welcomeShown;
        private UI.Wpf.ViewModel.PurchaseViewModel _purchase;
        /// <summary>
        /// One carousel window serves every create-calendar pane. It is created with the first such
        /// pane, and CreateCalendarPane_VisibleChanged later points its DataContext at whichever
        /// pane becomes visible.
        /// </summary>
        private UI.Wpf.View.Windows.TemplateCarouselWindow _carouselWindowForCreateCalendarPane;
        /// <summary>
        /// Stays null until the AddIns getter succeeds. If composition throws
        /// ReflectionTypeLoadException it also stays null, so the next read of AddIns tries again.
        /// </summary>
        private AddIns _addIns;
        private System.Windows.Forms.Timer _settingsTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// These initial instances only cover the time before Startup. ThisAddIn_Startup replaces
        /// _programSettings and _calendarData with loaded copies, and every later reader sees the
        /// replacements.
        /// </summary>
        private ProgramSettings _programSettings = new ProgramSettings();
        private Calendars _calendarData = new Calendars();
        /// <summary>
        /// Task panes grouped by the document window they were added to. GetTaskPane reads and adds
        /// entries, and Application_PresentationBeforeClose disposes the panes and removes the
        /// entry. Each lookup keys on Application.ActiveWindow at the moment of the call.
        /// </summary>
        private Dictionary<Microsoft.Office.Interop.PowerPoint.DocumentWindow, List<CustomTaskPane>> _customPanes = new Dictionary<Microsoft.Office.Interop.PowerPoint.DocumentWindow, List<CustomTaskPane>>();

        #endregion Private Fields 

        #region Public Events (0) 

        #endregion Public Events 

        #region Interop Definitions (2) 

        /// <summary>
        /// Win32 call that returns the thread that owns a window and writes the owning process ID
        /// to the out parameter. GetExcelProcess uses the process ID to find the Excel instance
        /// behind its main window handle.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowThreadProcessId(int hWnd, out int lpdwProcessId);

        #endregion Interop Definitions 

        #region Public Properties (4) 

        /// <summary>
        /// Gets the currently active task pane (if any).
        /// </summary>
        public CustomTaskPane ActiveTaskPane
        {
            // Resolves a current document window in up to three steps: Application.ActiveWindow,
            // then the first window whose Active flag is msoTrue, then simply the first window. It
            // then returns a visible pane registered for the active window whose Window is that
            // same object. Every COM failure is swallowed, so callers get null rather than an
            // exception.
            get
            {
                try
                {
                    var activeWindow = Globals.ThisAddIn.Application.ActiveWindow;
                    if (activeWindow == null)
                    {
                        // Reached when ActiveWindow gave null. Each window that is checked and not
                        // chosen is released as the loop goes on, and the chosen window is kept
                        // for the comparison further down.
                        var windows = Application.Windows;
                        foreach (Microsoft.Office.Interop.PowerPoint.DocumentWindow window in windows)
                        {
                            if (window.Active == Microsoft.Office.Core.MsoTriState.msoTrue)
                            {
                                activeWindow = window;
                                break;
                            }
                            Marshal.ReleaseComObject(window);
                        }
                        Marshal.ReleaseComObject(windows);
                    }
                    if (activeWindow == null)
                    {
                        // No window reports itself as active, so the first window in the
                        // collection is taken, if there is one. With no windows open, activeWindow
                        // stays null and the getter returns null.
                        var windows = Application.Windows;
                        foreach (Microsoft.Office.Interop.PowerPoint.DocumentWindow window in windows)
                        {
                            activeWindow = window;
                            break;
                        }
                        Marshal.ReleaseComObject(windows);
                    }
                    if (activeWindow != null)
                    {
                        List<CustomTaskPane> panes;
                        _customPanes.TryGetValue(Application.ActiveWindow, out panes);
                        if (panes != null)
                        {
                            // Only visible panes are candidates. A hidden pane on the same window
                            // is never reported as the active one.
                            foreach (var taskPane in panes.Where(x => x.Visible))
                            {
                                // Each pane is tried on its own. If reading Window throws for one
                                // pane, only that pane is skipped and the loop moves on to the
                                // rest.
                                try
                                {
                                    if (taskPane.Window == activeWindow)
                                    {
                                        return taskPane;
                                    }
                                }
                                catch { }
                            }
                        }
                        Marshal.ReleaseComObject(activeWindow);
                    }
                }
                catch { }
                // Null covers several cases: no document window, no panes registered for the
                // window, no visible pane on it, and any exception raised along the way.
                return null;
            }
        }

        public IEnumerable<Lazy<ITemplate, ITemplateType>> Templates
        {
            get
            {
                // Reads the field rather than the AddIns property, so it does not start
                // composition. It returns null until something else has loaded the plug-ins.
                return _addIns?.Templates;
            }
        }

        internal ProgramSettings ProgramSettings => _programSettings;

        internal UI.Wpf.ViewModel.PurchaseViewModel Purchase => _purchase;

        #endregion Public Properties 

        #region Private Methods (33) 

        /// <summary>
        /// Turns the main window handle of an Excel application object into its Process.
        /// GenerateCalendarAsync uses this after Quit to check whether that instance is still
        /// running.
        /// </summary>
        private Process GetExcelProcess(Microsoft.Office.Interop.Excel.Application excelApp)
        {
            int id;
            // The thread ID returned by the Win32 call is discarded, and only the process ID from
            // the out parameter is used. GetProcessById throws ArgumentException if no running
            // process has that ID.
            GetWindowThreadProcessId(excelApp.Hwnd, out id); return Process.GetProcessById(id);
        }

        /// <summary>
        /// Overwrites the settings file with a protocol-buffer serialization of _programSettings.
        /// Any failure is swallowed, including a missing path, a locked file or a serialization
        /// error, so callers cannot tell whether the write happened.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                // StreamWriter does not create folders, so the roaming data directory is created
                // before the file is opened.
                if (!Directory.Exists(FileUtils.RoamingDataPath))
                {
                    Directory.CreateDirectory(FileUtils.RoamingDataPath);
                }
                using (var fs = new StreamWriter(FileUtils.SettingsDataFile, false))
                {
                    // The serializer writes straight to the underlying FileStream and bypasses the
                    // writer's text buffer. The append flag of false truncates any earlier content
                    // first.
                    ProtoBuf.Serializer.Serialize<ProgramSettings>(fs.BaseStream, _programSettings);
                    fs.Flush();
                    fs.Close();
                }
            }
            catch
            {
                // ignore
            }
        }

        #endregion Private Methods 
        #region Properties (3) 

        /// <summary>
        /// Composes the plug-ins lazily on the first read and afterwards returns the cached
        /// instance. A successful first load also rebuilds _calendarCollection from the stored
        /// calendar data, initializes the schedule comparer and refreshes the ribbon's
        /// quick-calendar button. A wait cursor is shown while this runs.
        /// </summary>
        private AddIns AddIns
        {
            get
            {
                if (_addIns == null)
                {
                    Cursor.Current = Cursors.WaitCursor; try
                    {
                        try
                        {
                            // The catalog joins two sources: the assembly that holds the shared
                            // pane controls and every assembly found in the add-in directory.
                            // Exports from both are available to the AddIns container.
                            var catalog = new AggregateCatalog();
                            catalog.Catalogs.Add(new AssemblyCatalog(typeof(CreateCalendarPaneControl).Assembly)); // load base-class library
                            catalog.Catalogs.Add(new DirectoryCatalog(FileUtils.AddinPath)); // load addin directory
                            _addIns = new AddIns(catalog);
                        }
                        catch (ReflectionTypeLoadException rex)
                        {
                            // Only type-load failures are caught here. Each loader exception
                            // message goes into one error box and _addIns stays null. Any other
                            // exception from composition propagates to whoever read the property.
                            var builder = new StringBuilder();
                            foreach (var exception in rex.LoaderExceptions)
                            {
                                builder.AppendLine(exception.Message);
                            }
                            MessageBox.Show("An error occurred while attempting to load one or more of PrintableCal's add-ins. Please re-install PrintableCal to fix the problem or contact support@calendar-tool.example.\n\n" + builder.ToString(),
                                            "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // The calendar rebuild is skipped when composition failed, so
                        // _calendarCollection can still be null after this getter returns.
                        if (_addIns != null)
                        {
                            _calendarCollection = new CalendarCollection(_programSettings);
                            _calendarData
                                .Data
                                .ForEach(calendarData =>
                                {
                                    // Each stored entry is matched to a source type by SourceName,
                                    // and the first match creates the source before the loop
                                    // breaks. An entry whose SourceType no loaded plug-in declares
                                    // gets no source in the collection, but it is still kept in
                                    // _calendarData.
                                    foreach (var calendarSourceType in _addIns.CalendarSourceTypes)
                                    {
                                        if (calendarSourceType.Metadata.SourceName == calendarData.SourceType)
                                        {
                                            var calendarSource = calendarSourceType.Value.Create();
                                            calendarSource.CalendarId = calendarData.CalendarId;
                                            calendarSource.CalendarName = calendarData.CalendarName;
                                            calendarSource.DataLocation = calendarData.DataLocation;
                                            calendarSource.IsSelected = calendarData.Selected;
                                            calendarSource.ItemAppearance = Pribedex.PrintableCal.Data.Utilities.DataUtils.ConvertToAppearance(calendarData.Appearance);
                                            // ConvertToAppearance builds the appearance from the
                                            // stored data. Its Source is then set to the
                                            // calendar's display name, after the conversion and
                                            // not before.
                                            calendarSource.ItemAppearance.Source = calendarData.CalendarName;
                                            calendarSource.ItemPrefix = calendarData.Prefix;
                                            var settings = new Dictionary<string, object>();
                                            // Each extended option is turned back from its stored
                                            // bytes into an object under its label. Dictionary.Add
                                            // throws ArgumentException if two options share a
                                            // label, and that exception leaves the getter.
                                            foreach (var option in calendarData.ExtendedOptions)
                                            {
                                                settings.Add(option.Label, Pribedex.PrintableCal.Data.Utilities.DataUtils.ByteArrayToObject(option.Value));
                                            }
                                            calendarSource.LoadSettings(settings);
                                            _calendarCollection.Add(calendarSource);
                                            break;
                                        }
                                    }
                                });
                            // From now on every calendar change writes the whole collection back
                            // into _calendarData.
                            _calendarCollection.CalendarUpdated += CalendarCollection_CalendarUpdated;
                            ScheduleItemComparer.Initialize(_calendarCollection);
                            // The ribbon refresh comes after the collection is filled, so the
                            // quick-calendar button reflects the loaded sources.
                            Globals.Ribbons.PrintableCalRibbon.RefreshQuickCalendarButton();
                        }
                    }
                    finally
                    {
                        // The cursor is restored here on both normal and exceptional exits from
                        // the load.
                        Cursor.Current = Cursors.Default;
                    }
                }
                return _addIns;
            }
        }

        /// <summary>
        /// Copies the current state of every source in the collection into _calendarData through
        /// the view model's static save routine. The same call runs for any calendar update.
        /// </summary>
        private void CalendarCollection_CalendarUpdated(object source, CalendarEventArgs args)
        {
            UI.Wpf.ViewModel.CalendarDataSourcesViewModel.SaveCalendars(_calendarData, _calendarCollection);
        }

        #endregion 

        #region Event Handlers (10) 

        /// <summary>
        /// Opens the options dialog on tab index 2, the proxy tab named in the trailing comment.
        /// </summary>
        private void ActivateLicense_ShowProxyOptionsCommanded(object sender, EventArgs e)
        {
            ShowOptions(2); // "Proxy"
        }

        /// <summary>
        /// When a PowerPoint window loses focus, the carousel drops out of topmost so it does not
        /// float over other applications. Application_WindowActivate sets it back.
        /// </summary>
        private void Application_WindowDeactivate(Microsoft.Office.Interop.PowerPoint.Presentation Pres, Microsoft.Office.Interop.PowerPoint.DocumentWindow Wn)
        {
            ShowCarouselWindowOnTop(false);

        }

        /// <summary>
        /// Raised as a static event by the template view model whenever the carousel option is
        /// toggled. The null-conditional calls make this a no-op before the first create-calendar
        /// pane exists.
        /// </summary>
        private void BaseSelectableTemplateViewModel_ExampleCarouselOptionChanged(object sender, EventArgs e)
        {
            try
            {
                if (_programSettings.ShowExampleCarousel)
                {
                    _carouselWindowForCreateCalendarPane?.Show();
                }
                else
                {
                    _carouselWindowForCreateCalendarPane?.Hide();
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        /// <summary>
        /// Brings the ribbon toggles in line with the visible pane of the window just activated.
        /// All four flags are cleared, then the one whose pane title matches is set. A null or
        /// unknown title leaves all four cleared.
        /// </summary>
        private void Application_WindowActivate(Microsoft.Office.Interop.PowerPoint.Presentation Pres, Microsoft.Office.Interop.PowerPoint.DocumentWindow Wn)
        {
            try
            {
                var title = this.ActiveTaskPane?.Title;
                Globals.Ribbons.PrintableCalRibbon.IsCreateCalendarChecked = false;
                Globals.Ribbons.PrintableCalRibbon.IsInsertDateChecked = false;
                Globals.Ribbons.PrintableCalRibbon.IsInsertLegendChecked = false;
                Globals.Ribbons.PrintableCalRibbon.IsInsertMiniCalendarChecked = false;
                switch (title)
                {
                    case "PrintableCal - Create Calendar":
                        Globals.Ribbons.PrintableCalRibbon.IsCreateCalendarChecked = true;
                        break;
                    case "PrintableCal - Insert Date":
                        Globals.Ribbons.PrintableCalRibbon.IsInsertDateChecked = true;
                        break;
                    case "PrintableCal - Insert Legend":
                        Globals.Ribbons.PrintableCalRibbon.IsInsertLegendChecked = true;
                        break;
                    case "PrintableCal - Insert Mini Calendar":
                        Globals.Ribbons.PrintableCalRibbon.IsInsertMiniCalendarChecked = true;
                        break;
                }
                // The welcome or trial check runs on every window activation. ShowWelcome's own
                // throttling decides whether anything is actually shown.
                this.ShowWelcome();
                this.ShowCarouselWindowOnTop(true);
            }
            catch { }
        }

        private void ShowWelcome()
        {
            // First branch: on a new installation the welcome dialog is shown once per session.
            // NagLastShown is stamped so the trial prompt does not follow right after on the next
            // activation.
            if (_license.IsNewInstallation && !_welcomeShown)
            {
                var welcomeWindow = new UI.Wpf.View.Windows.WelcomeWindow(_license.Welcome);
                this.ShowDialog(welcomeWindow);
                _welcomeShown = true;

                _programSettings.NagLastShown = DateTime.Now.Ticks;
                _programSettings.Save();
            }
            else if (_license.Trial != null || LicenseValidator.Instance.LicenseType == LicenseType.Empty)
            {
                if (_license.Trial == null)
                {
                    // With an empty license and no trial data, a placeholder trial that expired
                    // yesterday is created. This puts the session on the expired path below.
                    var viewModel = new UI.Wpf.ViewModel.TrialViewModel(new TrialActivation { Expiration_Date = DateTime.Today.AddDays(-1), Subscription_Code = _programSettings.SubscriptionCode });
                    _license.Trial = viewModel;
                }

                bool startWindow = false;
                // An expired trial prompts at most once an hour and never when SuppressNag is set.
                // A running trial prompts at most every eight hours. NagLastShown holds DateTime
                // ticks, and 0 means the prompt has never been shown.
                if (_license.Trial.IsExpired)
                {
                    if (!_programSettings.SuppressNag)
                    {
                        if (_programSettings.NagLastShown > 0)
                        {
                            DateTime dt = new DateTime(_programSettings.NagLastShown);
                            // Example: if the prompt was last shown at 09:00 and it is now 10:30,
                            // the 1.5-hour gap is more than one hour, so the expired prompt is
                            // shown. At 09:45 it would not be.
                            if (DateTime.Now - dt > TimeSpan.FromHours(1))
                            {
                                startWindow = true;
                            }
                        }
                        else
                        {
                            startWindow = true;
                        }
                    }
                }
                else
                {
                    if (_programSettings.NagLastShown > 0)
                    {
                        DateTime dt = new DateTime(_programSettings.NagLastShown);
                        // Example: if the prompt was last shown at 08:00 and it is now 17:00, the
                        // 9-hour gap is more than eight hours and the trial prompt is shown. At
                        // 15:00 the 7-hour gap is not enough.
                        if (DateTime.Now - dt > TimeSpan.FromHours(8))
                        {
                            startWindow = true;
                        }
                    }
                    else
                    {
                        startWindow = true;
                    }
                }
                if (startWindow)
                {
                    // The timestamp is saved before the dialog opens. Even if the dialog is closed
                    // abruptly, the next prompt still waits the full interval.
                    _programSettings.NagLastShown = DateTime.Now.Ticks;
                    _programSettings.Save();
                    var trialWindow = new UI.Wpf.View.Windows.TrialWindow(_license.Trial);
                    this.ShowDialog(trialWindow);
                }
            }
        }

        /// <summary>
        /// The checker may raise this on another thread. Send runs ProcessUpdateInfo on the context
        /// captured at startup and blocks this thread until the dialog is closed.
        /// </summary>
        private void updateChecker_UpdateCheckCompleted(object sender, UpdateInfo updateInfo)
        {
            _context.Send(delegate
            {
                ProcessUpdateInfo(updateInfo);
            }, null);
        }

        private void ProcessUpdateInfo(UpdateInfo updateInfo)
        {
            // Nothing is shown when no update is available.
            if (updateInfo.UpdateIsAvailable)
            {
                var checkForUpdatesWindow = new UI.Wpf.View.Windows.CheckForUpdatesWindow(new UI.Wpf.ViewModel.CheckForUpdatesViewModel(updateInfo));
                this.ShowDialog(checkForUpdatesWindow);
            }
        }

        #endregion 

        #region Public Methods (4) 

        /// <summary>
        /// Returns the pane with the given title for the active window. If none exists and
        /// createIfNull is true, it builds one for the four known titles and registers it under the
        /// active window. An unknown title or createIfNull set to false returns null and registers
        /// nothing. A pane that already existed gets its width re-applied.
        /// </summary>
        public CustomTaskPane GetTaskPane(string title, bool createIfNull = true)
        {
            CustomTaskPane taskPane = null;
            if (_customPanes.ContainsKey(Application.ActiveWindow))
            {
                // If two panes with the same title exist for a window, the first one registered is
                // returned.
                taskPane = _customPanes[Application.ActiveWindow].FirstOrDefault(p => p.Title == title);
            }
            if (taskPane == null && createIfNull)
            {
                switch (title)
                {
                    case "PrintableCal - Create Calendar":
                        taskPane = InitializeCreateCalendarTaskPane();                        
                        break;
                    case "PrintableCal - Insert Date":
                        taskPane = InitializeInsertDatePane();
                        break;
                    case "PrintableCal - Insert Mini Calendar":
                        taskPane = InitializeInsertMiniCalendarPane();
                        break;
                    case "PrintableCal - Insert Legend":
                        taskPane = InitializeInsertLegendPane();
                        break;
                }
                if (taskPane != null)
                {
                    // The new pane is appended to the active window's list, or a new list is
                    // started if this is the window's first pane.
                    if (_customPanes.ContainsKey(Application.ActiveWindow))
                    {
                        _customPanes[Application.ActiveWindow].Add(taskPane);
                    }
                    else
                    {
                        var taskPanelist = new List<CustomTaskPane> { taskPane };
                        _customPanes.Add(Application.ActiveWindow, taskPanelist);
                    }
                }
            }
            else if (taskPane?.Control != null)
            {
                // An existing pane is re-sized from the saved width. InitializePanelWidth also
                // re-attaches the visibility handler, detaching it first so it is not attached
                // twice.
                InitializePanelWidth(taskPane, taskPane.Control);
            }

            return taskPane;
        }

        /// <summary>
        /// Settings, with the categories edited there, are saved only when the dialog closes with
        /// OK; otherwise the categories are put back as they were.
        /// </summary>
        public void ShowOptions(int defaultTabIndex = 0)
        {
            var viewModel = new UI.Wpf.ViewModel.ProgramOptionsViewModel(_programSettings) { SelectedTabIndex = defaultTabIndex };
            // Reading AddIns here starts plug-in composition if it has not happened yet. The
            // dialog edits the live calendar collection, the stored calendar data and the category
            // view model directly.
            var optionsWindow = new UI.Wpf.View.Windows.OptionsWindow(this.AddIns.CalendarSourceTypes, _calendarCollection, _calendarData, viewModel, _categories);
            bool? dialogResult = this.ShowDialog(optionsWindow);
            if (dialogResult == true)
            {
                _categories.ToCommonCategories();
                this.SaveSettings();
            }
            else
            {
                _categories.FromCommonCategories();
            }
        }

        public void RefreshQuickCalendarMenu()
        {
            // The discard only forces the lazy AddIns getter to run. The ribbon is refreshed only
            // on the first successful load, so later calls do nothing once the plug-ins are
            // loaded.
            _ = AddIns;
        }

        /// <summary>
        /// Builds the create-calendar control with the templates, sources, categories and settings,
        /// and wires its four events. It then adds the control as a pane bound to the active window
        /// and applies the width. The carousel window is created only with the first such pane and
        /// is bound to that control's view model.
        /// </summary>
        private CustomTaskPane InitializeCreateCalendarTaskPane()
        {
            var createCalendarControl = new CreateCalendarPaneControl(this.AddIns.Templates, this.AddIns.CalendarSourceTypes, _calendarCollection, _calendarData, _categories, _programSettings, AddInType.PowerPoint);
            createCalendarControl.GenerateCalendarCommanded += CreateCalendarControl_GenerateCalendarCommanded;
            createCalendarControl.CustomizeTemplateCommanded += CreateCalendarControl_CustomizeTemplateCommanded;
            createCalendarControl.SelectTemplateStepShown += CreateCalendarControl_SelectTemplateStepShown;
            createCalendarControl.SelectTemplateStepHidden += CreateCalendarControl_SelectTemplateStepHidden;
            // Passing the window binds the pane to that document window, so every window has its
            // own instance of each pane.
            var createCalendarPane = this.CustomTaskPanes.Add(createCalendarControl, "PrintableCal - Create Calendar", Application.ActiveWindow);
            this.InitializePanelWidth(createCalendarPane, createCalendarControl);
            // The carousel follows this pane's visibility, separately from the width and ribbon
            // handler that InitializePanelWidth attaches.
            createCalendarPane.VisibleChanged += CreateCalendarPane_VisibleChanged;
            if (_carouselWindowForCreateCalendarPane == null)
            {
                _carouselWindowForCreateCalendarPane = new UI.Wpf.View.Windows.TemplateCarouselWindow(createCalendarControl.CreateCalendar);
            }
            return createCalendarPane;
        }

        private void CreateCalendarControl_SelectTemplateStepHidden(object sender, EventArgs e)
        {
            try
            {
                _carouselWindowForCreateCalendarPane?.Hide();
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        /// <summary>
        /// The carousel is shown at the template step only when the option is on. When the step is
        /// hidden, the window is hidden regardless of the setting.
        /// </summary>
        private void CreateCalendarControl_SelectTemplateStepShown(object sender, EventArgs e)
        {
            try
            {
                if (_programSettings.ShowExampleCarousel)
                {
                    _carouselWindowForCreateCalendarPane?.Show();
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        /// <summary>
        /// Shows the carousel only when three things hold: the pane became visible, a carousel
        /// exists and the option is on. Every other case hides it. The DataContext is switched to
        /// the pane's own view model, so one carousel window serves whichever window's pane is
        /// showing.
        /// </summary>
        private void CreateCalendarPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                var pane = (CustomTaskPane)sender;
                if (pane.Visible && _carouselWindowForCreateCalendarPane != null && _programSettings.ShowExampleCarousel)
                {
                    var control = (CreateCalendarPaneControl)pane.Control;
                    _carouselWindowForCreateCalendarPane.DataContext = control.CreateCalendar;
                    _carouselWindowForCreateCalendarPane.Show();
                    // Positioned after Show so the window has its size. Only Left is computed, and
                    // the vertical position is left as it is.
                    PositionCarouselWindow(_carouselWindowForCreateCalendarPane, pane);
                }
                else
                {
                    _carouselWindowForCreateCalendarPane?.Hide();
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        public void ShowCarouselWindowOnTop(bool topmost)
        {
            if (_carouselWindowForCreateCalendarPane != null)
            {
                _carouselWindowForCreateCalendarPane.Topmost = topmost;
            }
        }

        /// <summary>
        /// Shows a modal WPF window with the carousel lowered out of topmost so it cannot cover the
        /// dialog, then restores topmost. The dialog's result is passed through unchanged.
        /// </summary>
        public bool? ShowDialog(System.Windows.Window window)
        {
            ShowCarouselWindowOnTop(false);
            var result = window.ShowDialog();
            ShowCarouselWindowOnTop(true);
            return result;
        }

        /// <summary>
        /// Places the carousel to the left of the task pane near the right edge of PowerPoint.
        /// Application.Left and Width are in points (1/72 inch) and are scaled to pixels. The
        /// carousel's Width is in WPF units (1/96 inch) and is scaled to pixels too. The result is
        /// converted back to WPF units.
        /// </summary>
        private void PositionCarouselWindow(UI.Wpf.View.Windows.TemplateCarouselWindow carouselWindow, CustomTaskPane pane)
        {
            using (var graphics = pane.Control.CreateGraphics())
            {
                double appLeft = this.Application.Left * graphics.DpiX / 72;
                double appWidth = this.Application.Width * graphics.DpiX / 72;
                double taskPaneWidth = pane.Width;
                double carouselWidth = carouselWindow.Width * graphics.DpiX / 96;

                // 32 - additional space between task pane and window right side
                double left = appLeft + appWidth - taskPaneWidth - carouselWidth - 32;
                // Example at DpiX 144: Left 0 pt and Width 1000 pt give 0 and 2000 px. With a 900
                // px pane and a 400-unit (600 px) carousel, left = 2000 - 900 - 600 - 32 = 468 px,
                // which is set as 468 * 96 / 144 = 312.
                carouselWindow.Left = left * 96 / graphics.DpiX;
            }
        }

        private CustomTaskPane InitializeInsertDatePane()
        {
            // This pane needs neither the plug-ins nor the calendar collection, so opening it does
            // not start composition.
            var insertDateControl = new InsertDatePaneControl(_programSettings, true);
            insertDateControl.InsertDateCommanded += InsertDateControl_InsertDateCommanded;
            var insertDatePane = this.CustomTaskPanes.Add(insertDateControl, "PrintableCal - Insert Date", Application.ActiveWindow);
            this.InitializePanelWidth(insertDatePane, insertDateControl);
            return insertDatePane;
        }

        private CustomTaskPane InitializeInsertMiniCalendarPane()
        {
            var insertMiniCalendarControl = new InsertMiniCalendarPaneControl(_programSettings);
            insertMiniCalendarControl.InsertMiniCalendarCommanded += InsertMiniCalendarControl_InsertMiniCalendarCommanded;
            var insertMiniCalendarPane = this.CustomTaskPanes.Add(insertMiniCalendarControl, "PrintableCal - Insert Mini Calendar", Application.ActiveWindow);
            this.InitializePanelWidth(insertMiniCalendarPane, insertMiniCalendarControl);
            return insertMiniCalendarPane;
        }

        private CustomTaskPane InitializeInsertLegendPane()
        {
            // Reading AddIns here can start composition, which also fills _calendarCollection
            // before the control receives it.
            var insertLegendControl = new InsertLegendPaneControl(this.AddIns.CalendarSourceTypes, _calendarCollection, _calendarData, _categories, _programSettings, true);
            insertLegendControl.InsertLegendCommanded += InsertLegendControl_InsertLegendCommanded;
            var insertLegendPane = this.CustomTaskPanes.Add(insertLegendControl, "PrintableCal - Insert Legend", Application.ActiveWindow);
            this.InitializePanelWidth(insertLegendPane, insertLegendControl);
            return insertLegendPane;
        }

        /// <summary>
        /// Sets the pane width from the saved user setting. It uses at least 450 WPF units, scaled
        /// to the control's DPI. If reading the setting throws, the settings are reset and the
        /// default width is used. Any other failure leaves the pane at whatever width it already
        /// has.
        /// </summary>
        private void InitializePanelWidth(Microsoft.Office.Tools.CustomTaskPane taskPane, System.Windows.Forms.UserControl control)
        {
            try
            {
                // -1 marks that no usable saved width exists and selects the 450-unit default
                // below.
                int width = -1;
                try
                {
                    width = Properties.Settings.Default.TaskPaneWidth;
                }
                catch
                {
                    try
                    {
                        Properties.Settings.Default.Reset();
                    }
                    catch { }
                }
                using (var graphics = control.CreateGraphics())
                {
                    // Example at DpiX 120: a saved width of 500 px is 96 * 500 / 120 = 400 units,
                    // below 450, so the width becomes 450 * 120 / 96 = 562.5. Convert.ToInt32
                    // rounds halves to even, giving 562.
                    if (width < 0)
                    {
                        // min width 450px
                        width = Convert.ToInt32(450 * graphics.DpiX / 96);
                    }
                    else if (Convert.ToInt32(96 * (float)width / graphics.DpiX) < 450)
                    {
                        width = Convert.ToInt32(450 * graphics.DpiX / 96);
                    }
                }

                // Called again for an existing pane, so the handler is detached first.
                taskPane.VisibleChanged -= taskPane_VisibleChanged;
                taskPane.VisibleChanged += taskPane_VisibleChanged;
                taskPane.Width = width;
            }
            catch { }
        }
        #endregion 

        #region Protected Methods (15) 

        /// <summary>
        /// Regenerates a calendar with the most recently used template. It finds the template file
        /// by title and the plug-in by style. It resets the plug-in's options and re-applies the
        /// persistent saved ones, and restores the calendar selection recorded for that template.
        /// Then it starts generation.
        /// </summary>
        public void GenerateCalendar()
        {
            if (string.IsNullOrEmpty(_programSettings.DefaultTemplateTitle))
            {
                this.ShowCarouselWindowOnTop(false);
                MessageBox.Show(@"The 'Quick Calendar' button re-generates a calendar using the most recently used template and settings. It appears a calendar has not been generated previously. Please use the 'Create Calendar' button instead.");
                this.ShowCarouselWindowOnTop(true);
            }
            else
            {
                TemplateFile selectedTemplate = null;
                // Template files are matched by title, and the first file with the default title
                // is used.
                var files = Pribedex.PrintableCal.Data.Utilities.DataUtils.GetTemplateFiles();
                foreach (var file in files)
                {
                    if (file.Title == _programSettings.DefaultTemplateTitle)
                    {
                        selectedTemplate = file;
                        break;
                    }
                }

                if (selectedTemplate != null)
                {
                    ITemplate template = null;
                    // The plug-in is chosen by its Style metadata matching the file's Type. The
                    // first match wins.
                    foreach (var item in AddIns.Templates)
                    {
                        if (item.Metadata.Style == selectedTemplate.Type)
                        {
                            template = item.Value;
                            break;
                        }
                    }

                    foreach (var item in _programSettings.TemplateSettings)
                    {
                        if (item.Style == selectedTemplate.Type)
                        {
                            // Every option is reset first, so an option with no saved value goes
                            // back to its default instead of keeping the value from the last run.
                            foreach (var option in template.TemplateOptions)
                            {
                                option.ResetValue();
                            }
                            foreach (var savedOption in item.ExtendedOptions)
                            {
                                var option = template.TemplateOptions.Find(templateOption => templateOption.Label == savedOption.Label);
                                // Saved options whose label no longer exists, or that are not
                                // persistent, are ignored.
                                if (option != null && option.IsPersistent)
                                {
                                    option.Value = Pribedex.PrintableCal.Data.Utilities.DataUtils.ByteArrayToObject(savedOption.Value);
                                }
                            }
                            break;
                        }
                    }

                    foreach (var item in _programSettings.RecentCalendars)
                    {
                        if (item.TemplateTitle == selectedTemplate.Title)
                        {
                            foreach (var calendarSource in _calendarCollection)
                            {
                                // Every source is set explicitly. A source not listed for this
                                // template is deselected, not left as it was.
                                calendarSource.IsSelected = item.CalendarIds.Contains(calendarSource.CalendarId);
                            }
                            break;
                        }
                    }

                    // The returned Task is not awaited, so this method returns while generation
                    // continues. GenerateCalendarAsync catches and reports its own exceptions.
                    GenerateCalendarAsync(selectedTemplate);
                }
                else
                {
                    this.ShowCarouselWindowOnTop(false);
                    MessageBox.Show($"The template named '{_programSettings.DefaultTemplateTitle}' could not be found.",
                                    "Unable to Use Template",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                    this.ShowCarouselWindowOnTop(true);
                    // The missing title is dropped from the recent list in memory. It reaches disk
                    // with the next SaveSettings call.
                    _programSettings.RecentTemplateTitles.Remove(_programSettings.DefaultTemplateTitle);
                }
            }
        }

        /// <summary>
        /// Runs a whole generation under a status window. It updates the recent lists, writes the
        /// template to a temporary workbook, fills it in a hidden Excel instance on a background
        /// task, and pastes every sheet into slides. In its finally blocks it restores PowerPoint
        /// alerts, reverts the categories, closes the status window and saves settings, whether or
        /// not generation succeeded.
        /// </summary>
        private async Task GenerateCalendarAsync(TemplateFile selectedTemplate)
        {
            try
            {
                // guaranteed to be on the UI thread across async calls because we are specifically awaiting
                _categories.ToCommonCategories();
                // The same Status object goes to the background generator, which reports progress
                // through it to the window shown here.
                var status = new Pribedex.PrintableCal.Common.Status();
                var statusWindow = new UI.Wpf.View.Windows.StatusWindow(status);
                statusWindow.Show();
                // Errors reported through FormError during generation go to the status window's
                // dispatcher. The outer finally sets this back to null.
                FormError.Dispatcher = statusWindow.Dispatcher;
                Properties.Settings.Default.Save();

                // The current alert level is kept so the finally block can restore it after alerts
                // are switched off for the paste.
                var displayAlerts = this.Application.DisplayAlerts;
                try
                {
                    try
                    {
                        if (selectedTemplate != null)
                        {
                            if (_programSettings.RecentTemplateTitles.Contains(selectedTemplate.Title))
                            {
                                _programSettings.RecentTemplateTitles.Remove(selectedTemplate.Title);
                            }
                            _programSettings.RecentTemplateTitles.Insert(0, selectedTemplate.Title);
                            if (_programSettings.RecentTemplateTitles.Count > 8)
                            {
                                _programSettings.RecentTemplateTitles.RemoveRange(8, _programSettings.RecentTemplateTitles.Count - 8);
                            }
                            _programSettings.DefaultTemplateTitle = selectedTemplate.Title;

                            // Records which calendars were selected for this template, so
                            // GenerateCalendar can restore that selection. An existing entry is
                            // overwritten in place, and otherwise a new one is added.
                            bool calendarIdsExist = false;
                            foreach (var item in _programSettings.RecentCalendars)
                            {
                                if (item.TemplateTitle == selectedTemplate.Title)
                                {
                                    item.CalendarIds.Clear();
                                    foreach (var calendarSource in _calendarCollection)
                                    {
                                        if (calendarSource.IsSelected)
                                        {
                                            item.CalendarIds.Add(calendarSource.CalendarId);
                                        }
                                    }
                                    calendarIdsExist = true;
                                    break;
                                }
                            }
                            if (!calendarIdsExist)
                            {
                                var recentCalendars = new RecentCalendarsForTemplate { TemplateTitle = selectedTemplate.Title };
                                foreach (var calendarSource in _calendarCollection)
                                {
                                    if (calendarSource.IsSelected)
                                    {
                                        recentCalendars.CalendarIds.Add(calendarSource.CalendarId);
                                    }
                                }
                                _programSettings.RecentCalendars.Add(recentCalendars);
                            }

                            Globals.Ribbons.PrintableCalRibbon.RefreshQuickCalendarButton();
                            // The create pane is hidden below, so its ribbon toggle is unchecked
                            // here to match.
                            Globals.Ribbons.PrintableCalRibbon.toggleButtonShow.Checked = false;

    			            this.Application.DisplayAlerts = Microsoft.Office.Interop.PowerPoint.PpAlertLevel.ppAlertsNone;
                            // createIfNull is false, so no pane is built just to be hidden when
                            // the active window has none.
                            var taskPane = this.GetTaskPane("PrintableCal - Create Calendar", false);
                            if (taskPane != null)
                            {
                                taskPane.Visible = false;
                            }

                            // GetTempFileName creates an empty .tmp file. Appending ".xlsx" gives
                            // a separate path with the extension Excel needs, and the template
                            // workbook is written there. Both files are deleted at the end.
                            var tempFile = System.IO.Path.GetTempFileName() + ".xlsx";
                            // The template writes its starting workbook to the .xlsx path. Excel
                            // then opens it from there.
                            selectedTemplate.CreateWorkbook(tempFile);
                            Microsoft.Office.Interop.Excel.Workbook wb = null;
                            // A separate hidden Excel instance with every prompt disabled, so
                            // opening and generating cannot block on a dialog.
                            var excelApplication = new Microsoft.Office.Interop.Excel.Application
                            {
                                Visible = false,
                                DisplayAlerts = false,
                                AlertBeforeOverwriting = false
                            };
                            try
                            {
                                var workbooks = excelApplication.Workbooks;
                                // The file name is followed by Missing for each of the 14 optional
                                // parameters of Workbooks.Open.
                                wb = workbooks.Open(tempFile, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                                var wbApplication = wb.Application;

                                try
                                {
                                    // Screen updating, automatic calculation and events are
                                    // switched off before generation to speed it up. Failures here
                                    // are ignored so generation still runs.
                                    statusWindow.Dispatcher.Invoke(() =>
                                    {
                                        try
                                        {
                                            wbApplication.ScreenUpdating = false;
                                            wbApplication.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual;
                                            wbApplication.EnableEvents = false;
                                        }
                                        catch { }
                                    });
                                    // Generate runs on a thread-pool thread while the status
                                    // window keeps updating. Only the first plug-in whose Style
                                    // equals the file's Type generates, and the await then resumes
                                    // on the captured context.
                                    await Task.Run(() =>
                                    {
                                        foreach (var item in AddIns.Templates)
                                        {
                                            if (selectedTemplate.Type == item.Metadata.Style)
                                            {
                                                status.StartOperation($"Generating {item.Metadata.Style}...", 100);
                                                wb.Application.DisplayAlerts = false;
                                                item.Value.Generate(wb, _calendarCollection, status);
                                                status.EndOperation();
                                                break;
                                            }
                                        }
                                    });
                                }
                                finally
                                {
                                    // The Excel settings are restored even if generation throws,
                                    // before the exception moves to the outer handler.
                                    statusWindow.Dispatcher.Invoke(() =>
                                    {
                                        wbApplication.ScreenUpdating = true;
                                        wbApplication.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationAutomatic;
                                        wbApplication.EnableEvents = true;
                                    });
                                }
                                // The slide work runs through the status window's dispatcher,
                                // after generation has finished.
                                statusWindow.Dispatcher.Invoke(() =>
                                {
                                    TemplateSettings foundTemplateSetting = null;
                                    foreach (var item in _programSettings.TemplateSettings)
                                    {
                                        if (item.Style == selectedTemplate.Type)
                                        {
                                            foundTemplateSetting = item;
                                            break;
                                        }
                                    }
                                    if (foundTemplateSetting == null)
                                    {
                                        foundTemplateSetting = new TemplateSettings { Style = selectedTemplate.Type, OutputOptions = new OutputOptions() };
                                    }

                                    // migrate from prior versions
                                    if (foundTemplateSetting.OutputOptions == null)
                                    {
                                        foundTemplateSetting.OutputOptions = new OutputOptions();
                                    }

                                    Microsoft.Office.Interop.PowerPoint.Presentation presentation = Application.ActivePresentation;
                                    Microsoft.Office.Interop.PowerPoint.DocumentWindow window = Application.ActiveWindow;
                                    var view = window.View;

                                    // A theme is applied only when a path is configured and the
                                    // file exists. An empty setting is skipped.
                                    if (_programSettings.DefaultTheme.Length > 0 && File.Exists(_programSettings.DefaultTheme))
                                    {
                                        wb.ApplyTheme(_programSettings.DefaultTheme);
                                    }

                                    var worksheets = wb.Worksheets;
                                    // Offset from the starting slide where the next new slide
                                    // goes. It grows by one for each slide added.
                                    var appendCount = 1;

                                    // Normal view is set so the window's view exposes the current
                                    // slide, which is used as the anchor.
                                    window.ViewType = Microsoft.Office.Interop.PowerPoint.PpViewType.ppViewNormal;
                                    Microsoft.Office.Interop.PowerPoint.Slide currentSlide = view.Slide;
                                    int index = currentSlide.SlideIndex;
                                    // Every new slide reuses the layout of the slide that was
                                    // current when generation started.
                                    var layout = currentSlide.CustomLayout;

                                    var isFirstSheet = true;

                                    foreach (Microsoft.Office.Interop.Excel.Worksheet sheet in worksheets)
                                    {
                                        Microsoft.Office.Interop.PowerPoint.Slide newSlide = null;
                                        // Example with the current slide at index 3 and three
                                        // sheets. If TargetCurrent is set, sheet 1 goes onto slide
                                        // 3 and sheets 2 and 3 onto new slides 4 and 5. If it is
                                        // not set, all three go onto new slides 4, 5 and 6.
                                        if (!isFirstSheet || !_programSettings.TargetCurrent)
                                        {
                                            newSlide = presentation.Slides.AddSlide(index + appendCount, layout);
                                            // The view is moved to the new slide because Paste
                                            // puts clipboard content into the view, not into a
                                            // slide object.
                                            view.GotoSlide(newSlide.SlideIndex);
                                            currentSlide = newSlide;
                                            appendCount++;
                                        }

                    	                // Paste the Calendar Format - with the error handler
    	                                try {Paste(sheet,currentSlide,view);} 
    	                                catch { Thread.Sleep(100); Paste(sheet,currentSlide,view) ; }

                                        isFirstSheet = false;
                                    }

                                    // Brings PowerPoint back to the front after work in the hidden
                                    // Excel instance.
                                    Application.Activate();
                                });
                            }
                            finally
                            {
                                // Also when the open, generation or a paste throws, the workbook is
                                // closed and Excel is asked to quit. The process is killed only if it
                                // is still alive afterwards, so no hidden instance is left behind.
                                (wb as Microsoft.Office.Interop.Excel._Workbook)?.Close(false, Type.Missing, Type.Missing);
                                excelApplication.Quit();
                                // The process is looked up through Excel's window handle after
                                // Quit. A live process is then killed.
                                var process = GetExcelProcess(excelApplication);
                                if (!process.HasExited)
                                {
                                    process?.Kill();
                                }

                                excelApplication = null;
                                try
                                {
                                    // Two files exist: GetTempFileName created the .tmp file, and
                                    // the workbook was written to that name plus .xlsx.
                                    // ChangeExtension(path, null) strips the .xlsx, so
                                    // "tmpAB.tmp.xlsx" gives back "tmpAB.tmp" and both are
                                    // removed. Failures are ignored.
                                    File.Delete(tempFile);
                                    File.Delete(Path.ChangeExtension(tempFile, null));
                                }
                                catch { }
                            }
                        }
                        else if (_programSettings.RecentTemplateTitles.Contains(_programSettings.DefaultTemplateTitle))
                        {
                            // Reached only with a null template. If the default title is in the
                            // recent list, the user is told and the title is removed.
                            this.ShowCarouselWindowOnTop(false);
                            MessageBox.Show($"The template named '{_programSettings.DefaultTemplateTitle}' could not be found.",
                                            "Unable to Use Template",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Information);
                            this.ShowCarouselWindowOnTop(true);
                            _programSettings.RecentTemplateTitles.Remove(_programSettings.DefaultTemplateTitle);
                        }
                    }
                    catch (Exception ex)
                    {
                        FormError.ShowError(ex);
                    }
                }
                finally
                {
                    // Runs whether generation succeeded or failed. Alerts return to their saved
                    // level and FormError stops using the status dispatcher.
                    this.Application.DisplayAlerts = displayAlerts;
                    FormError.Dispatcher = null;
                    statusWindow.Dispatcher.Invoke(() =>
                    {
                        // The categories pushed with ToCommonCategories at the start are reverted
                        // here. The status window is then closed and settings are saved, on the
                        // status window's dispatcher.
                        _categories.FromCommonCategories();
                        statusWindow.Close();
                        this.SaveSettings();
                    });
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        /// <summary>
        /// FinishInitialization in the designer part calls this before OnStartup, so both handlers
        /// are attached before Startup is raised.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        /// <summary>
        /// The licensing view model is made before anything saves the settings, since a missing
        /// settings file marks the first start.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // SynchronizationContext.Current can be null at startup. In that case a WinForms
            // context is created so the update callback still has a target.
            _context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            // the saved options of a plug-in loaded from AddIns name its assembly, which only this lookup finds
            AppDomain.CurrentDomain.AssemblyResolve += (s, args) => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => assembly.FullName == args.Name);
            // The loaded settings replace the default instance made by the field initializer.
            // Every object built below receives the loaded copy.
            _programSettings = ProgramSettings.Load();
            _license = new UI.Wpf.ViewModel.LicensingViewModel(_programSettings);
            _calendarData = Calendars.Load();
            _categories = new UI.Wpf.ViewModel.CategoriesViewModel(_programSettings);
            _purchase = new UI.Wpf.ViewModel.PurchaseViewModel();
            Application.WindowActivate += Application_WindowActivate;
            Application.WindowDeactivate += Application_WindowDeactivate;
            Application.PresentationBeforeClose += Application_PresentationBeforeClose;
            // Both handlers are attached to static events of view model classes. They react to any
            // instance of those classes, not to one particular pane.
            UI.Wpf.ViewModel.BaseSelectableTemplateViewModel.ExampleCarouselOptionChanged += BaseSelectableTemplateViewModel_ExampleCarouselOptionChanged;
            UI.Wpf.ViewModel.ActivateLicenseViewModel.ShowProxyOptionsCommanded += ActivateLicense_ShowProxyOptionsCommanded;
            _updateChecker = new UpdateChecker(_programSettings, typeof(ThisAddIn).Assembly.GetName().Version);
            _updateChecker.UpdateCheckCompleted += updateChecker_UpdateCheckCompleted;
            // The check runs asynchronously. Its completion returns through _context to
            // ProcessUpdateInfo.
            _updateChecker.CheckForUpdatesAsync();
            // Every second the timer copies the visible pane's width into the user settings, see
            // settingsTimer_Tick.
            _settingsTimer.Interval = 1000;
            _settingsTimer.Tick += settingsTimer_Tick;
            _settingsTimer.Start();
            // Starts plug-in composition at startup, so the calendar collection and the
            // quick-calendar button are ready before the user needs them.
            RefreshQuickCalendarMenu();
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // The timer is stopped first, so no later tick changes the width setting after the
            // final saves below.
            _settingsTimer.Stop();
            this.SaveSettings();
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Puts one worksheet's used range onto the slide the view shows. In Image mode it copies a
        /// screen picture, pastes it into a temporary chart the size of the range, exports that
        /// chart as PNG, deletes the chart, and inserts the file at 0,0 at its natural size. In the
        /// other modes it copies the cells and uses PasteSpecial with a matching data type.
        /// </summary>
        private void Paste(Microsoft.Office.Interop.Excel.Worksheet ws, Microsoft.Office.Interop.PowerPoint.Slide currentSlide, Microsoft.Office.Interop.PowerPoint.View view)
        {
            Microsoft.Office.Interop.Excel.Range xlRngCal = ws.UsedRange;

            if (_programSettings.PasteFormatType == PasteFormatType.Image)
            {
                // Copy the image of the worksheet as a picture
	            try { xlRngCal.CopyPicture(Microsoft.Office.Interop.Excel.XlPictureAppearance.xlScreen, Microsoft.Office.Interop.Excel.XlCopyPictureFormat.xlPicture); } 
	            catch { System.Threading.Thread.Sleep(100); xlRngCal.CopyPicture(Microsoft.Office.Interop.Excel.XlPictureAppearance.xlScreen, Microsoft.Office.Interop.Excel.XlCopyPictureFormat.xlPicture); }

        	    // Create a chart object for pasting the excel clipboard picture into
                Microsoft.Office.Interop.Excel.ChartObject xlChart = ws.ChartObjects().Add(xlRngCal.Left, xlRngCal.Top, xlRngCal.Width, xlRngCal.Height);
                // Removing the chart's border keeps a frame out of the exported PNG.
                xlChart.Border.LineStyle = Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;
                // The chart is activated before Paste, so the clipboard picture goes into this
                // chart.
                xlChart.Activate();
        	    // paste the image into the chart
	            Microsoft.Office.Interop.Excel._Chart xlChartObject = (Microsoft.Office.Interop.Excel._Chart)xlChart.Chart;
        	    xlChartObject.Paste();
        	    // export and save the pasted chart into a png file
	            string strFile = System.IO.Path.GetTempFileName() + ".png";
	            // The PNG path is the temporary .tmp name with .png appended. Only the .png file
	            // is deleted after insertion.
	            xlChartObject.Export(Filename: strFile);
        	    // delete the chart object
	            xlChart.Delete();
        	    // import the png image into the new sheet slide
	            currentSlide.Shapes.AddPicture(strFile, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 0, 0);
        	    // delete the png file
	            System.IO.File.Delete(strFile);
            }
            else
            {
        	    // Copy the range of cells from the worksheet
	            xlRngCal.Copy();

                // The paste goes into the view, which the caller has already moved to the target
                // slide. For any PasteFormatType value not listed, the cells are copied but
                // nothing is pasted.
                switch (_programSettings.PasteFormatType)
                {
                    case PasteFormatType.Object:
                        view.PasteSpecial(Microsoft.Office.Interop.PowerPoint.PpPasteDataType.ppPasteOLEObject);
                        break;

                    case PasteFormatType.RichText:
                        view.PasteSpecial(Microsoft.Office.Interop.PowerPoint.PpPasteDataType.ppPasteRTF);
                        break;

                    case PasteFormatType.WebText:
                        view.PasteSpecial(Microsoft.Office.Interop.PowerPoint.PpPasteDataType.ppPasteHTML);
                        break;
                }
            }
        }
        #endregion 

        #region Event Handlers (10) 

        /// <summary>
        /// Disposes every pane registered for the active window, removes each from the add-in's
        /// pane collection, and then drops the window's entry. Errors are shown to the user, and
        /// the close is never cancelled.
        /// </summary>
        private void Application_PresentationBeforeClose(Microsoft.Office.Interop.PowerPoint.Presentation presentation, ref bool cancel)
        {
            try
            {
                if (_customPanes.ContainsKey(Application.ActiveWindow))
                {
                    foreach (var taskPane in _customPanes[Application.ActiveWindow])
                    {
                        // Each pane is disposed and removed from CustomTaskPanes as the loop walks
                        // the list. The list itself is changed only after the loop, by removing
                        // the whole entry.
                        taskPane.Dispose();
                        this.CustomTaskPanes.Remove(taskPane);
                    }
                    _customPanes.Remove(Application.ActiveWindow);
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        private async void CreateCalendarControl_GenerateCalendarCommanded(object sender, EventArgs e)
        {
            // SelectedTemplate.File being null stops the handler before any generation starts.
            var template = ((CreateCalendarPaneControl)sender).SelectedTemplate.File;
            if (template != null)
            {
                await this.GenerateCalendarAsync(template).ConfigureAwait(false);
            }
        }

        private async void CreateCalendarControl_CustomizeTemplateCommanded(object sender, EventArgs e)
        {
            try
            {
                // Without the customize-templates feature, an upgrade prompt is shown instead.
                // With it, only a notice is shown that customizing happens inside Excel.
                if (!LicenseValidator.Instance.IsFeatureAvailable(FeatureType.CanCustomizeTemplates))
                {
                    await Globals.Ribbons.PrintableCalRibbon.UpgradeAsync("The ability to customize templates is not available in " + LicenseValidator.Instance.LicenseType.GetDescription() + ". Would you like to upgrade?");
                    return;
                }

                this.ShowCarouselWindowOnTop(false);
                MessageBox.Show("PrintableCal templates can only be customized from within Excel.", "Customize Template", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.ShowCarouselWindowOnTop(true);
    		} catch(Exception ex) {
              FormError.ShowError(ex);
            }
        }

        /// <summary>
        /// Inserts the picked date using the current culture. The "Short" setting selects the short
        /// date format, and any other value selects the long one. A text selection gets the date
        /// appended after its text range. Any other selection gets a new 300 x 30 point text box at
        /// (100, 100) on the current slide, which receives the text.
        /// </summary>
        private void InsertDateControl_InsertDateCommanded(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    Microsoft.Office.Interop.PowerPoint.DocumentWindow activeWindow = Application.ActiveWindow;
                    var control = (InsertDatePaneControl)sender;
                    string formattedDate = control.SelectedDate.ToLongDateString() + " "; // account for tokenized text runs
                    if (_programSettings.InsertDateFormat == "Short")
                    {
                        formattedDate = control.SelectedDate.ToShortDateString() + " ";
                    }
                    // The selection type decides between the two paths. Only a text selection
                    // writes into existing text.
                    switch (activeWindow.Selection.Type)
                    {
                        case Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionText:
                            activeWindow.Selection.TextRange.InsertAfter(formattedDate);
                            break;
                        default:
                            var localView = activeWindow.View;
                            var localSlide = (Microsoft.Office.Interop.PowerPoint.Slide)localView.Slide;
                            localView.GotoSlide(localSlide.SlideIndex);
                            var shape = localSlide.Shapes.AddTextbox(Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal, 100, 100, 300, 30);
                            // Selecting the new text box makes Selection.TextRange refer to the
                            // box's text, so the next call writes into it.
                            shape.Select(Microsoft.Office.Core.MsoTriState.msoCTrue);
                            activeWindow.Selection.TextRange.InsertAfter(formattedDate);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    FormError.ShowError(ex);
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        /// <summary>
        /// Renders a legend image and places it at 0,0 on the current slide at its natural size.
        /// By-data-source mode draws the calendar collection, and the other mode draws only the
        /// checked categories. The colors and column limit come from the legend settings.
        /// </summary>
        private void InsertLegendControl_InsertLegendCommanded(object sender, EventArgs e)
        {
            try
            {
                var presentation = Application.ActivePresentation;
                var view = Application.ActiveWindow.View;
                Microsoft.Office.Interop.PowerPoint.Slide currentSlide = view.Slide;
                int index = currentSlide.SlideIndex;
                view.GotoSlide(index);

                // The Graphics object comes from the pane control so the legend is drawn at that
                // control's DPI.
                using (var graphics = ((Control)sender).CreateGraphics())
                {
                    if (_programSettings.LegendSettings.LegendType == LegendType.ByDataSource)
                    {
                        using (var legend = new CalendarLegend(_calendarCollection, graphics, _programSettings.LegendSettings.MaxColumns, Color.FromArgb(_programSettings.LegendSettings.ForegroundColorARGB), Color.FromArgb(_programSettings.LegendSettings.BackgroundColorARGB), Color.FromArgb(_programSettings.LegendSettings.BorderColorARGB)))
                        {
                            var image = legend.Image;
                            // for c# code this bug in MS Office saving images hasn't been fixed in this library so write to an actual file
                            // http://support.microsoft.com/?scid=kb%3Ben-us%3B820339&x=8&y=18
                            var filename = System.IO.Path.GetTempFileName();
                            // The PNG is written under a .tmp name. AddPicture reads the file
                            // contents, and the file is deleted right after insertion.
                            image.Save(filename, ImageFormat.Png);
                            currentSlide.Shapes.AddPicture(filename, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 0, 0);
                            System.IO.File.Delete(filename);
                        }
                    }
                    else
                    {
                        // Only checked categories are used, each converted to a Category from its
                        // name and appearance data.
                        using (var legend = new CategoryLegend(_categories.Checked.Select(x => (ICategory)new Category(x.Name, x.Appearance.Data)).ToList(), graphics, _programSettings.LegendSettings.MaxColumns, Color.FromArgb(_programSettings.LegendSettings.ForegroundColorARGB), Color.FromArgb(_programSettings.LegendSettings.BackgroundColorARGB), Color.FromArgb(_programSettings.LegendSettings.BorderColorARGB)))
                        {
                            var image = legend.Image;
                            // for c# code this bug in MS Office saving images hasn't been fixed in this library so write to an actual file
                            // http://support.microsoft.com/?scid=kb%3Ben-us%3B820339&x=8&y=18
                            var filename = System.IO.Path.GetTempFileName();
                            image.Save(filename, ImageFormat.Png);
                            currentSlide.Shapes.AddPicture(filename, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 0, 0);
                            System.IO.File.Delete(filename);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        /// <summary>
        /// Copies the visible active pane's width into the user settings and saves it only when the
        /// width has changed. A tick with a stable width does nothing, and errors are ignored so
        /// the timer keeps running.
        /// </summary>
        private void settingsTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                var taskPane = this.ActiveTaskPane;
                if (taskPane != null && taskPane.Visible && taskPane.Width != Properties.Settings.Default.TaskPaneWidth)
                {
                    Properties.Settings.Default.TaskPaneWidth = taskPane.Width;
                    Properties.Settings.Default.Save();
                }
            }
            catch { }
        }

        /// <summary>
        /// Records the pane's width whenever its visibility changes. When any pane is hidden, all
        /// four ribbon pane toggles are unchecked, not just the one for that pane.
        /// </summary>
        private static void taskPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                var taskPane = (CustomTaskPane)sender;
                Properties.Settings.Default.TaskPaneWidth = taskPane.Width;
                if (!taskPane.Visible)
                {
                    Globals.Ribbons.PrintableCalRibbon.toggleButtonShow.Checked = false;
                    Globals.Ribbons.PrintableCalRibbon.toggleButtonDatePicker.Checked = false;
                    Globals.Ribbons.PrintableCalRibbon.toggleButtonLegend.Checked = false;
                    Globals.Ribbons.PrintableCalRibbon.toggleButtonMiniCalendar.Checked = false;
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        /// <summary>
        /// Saves settings, then builds an off-screen month-view control from the mini-calendar
        /// settings: grid size, font size, flow direction and first month. It sizes the control to
        /// fit, draws it to a bitmap, and inserts that bitmap at 0,0 on the current slide.
        /// </summary>
        private void InsertMiniCalendarControl_InsertMiniCalendarCommanded(object sender, EventArgs e)
        {
            try
            {
                this.SaveSettings();
                var presentation = Application.ActivePresentation;
                var view = Application.ActiveWindow.View;
                Microsoft.Office.Interop.PowerPoint.Slide currentSlide = view.Slide;
                int index = currentSlide.SlideIndex;
                view.GotoSlide(index);

                using (var calendarInfo = new Infragistics.Win.UltraWinSchedule.UltraCalendarInfo())
                {
                    using (var calendar = new Infragistics.Win.UltraWinSchedule.UltraMonthViewMulti())
                    {
                        calendar.DrawFilter = new DrawFilterMiniMonth((float)_programSettings.MiniCalendarSettings.FontSize);

                        calendar.CreationFilter = new CreationFilterMiniMonth((float)_programSettings.MiniCalendarSettings.FontSize);

                        calendar.AllowWeekSelection = false;
                        calendar.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
                        calendar.CalendarAlign = ContentAlignment.TopLeft;
                        calendar.ResizeMode = Infragistics.Win.UltraWinSchedule.ResizeMode.NoRestrictions;
                        // The Size's width is the number of month columns and its height the
                        // number of rows. For example, 3 columns by 2 rows shows six months.
                        calendar.MonthDimensions = new Size(_programSettings.MiniCalendarSettings.NumberOfColumns, _programSettings.MiniCalendarSettings.NumberOfRows);
                        calendar.DayOfWeekDisplayStyle = Infragistics.Win.UltraWinSchedule.DayOfWeekDisplayStyle.ShortUniqueString;
                        calendar.DayOfWeekCaptionStyle = Infragistics.Win.UltraWinSchedule.DayOfWeekCaptionStyle.Centered;
                        calendar.MonthScrollButtonsVisible = Infragistics.Win.DefaultableBoolean.False;
                        // Days from neighbouring months are hidden, so each month block shows only
                        // its own dates.
                        calendar.TrailingDaysVisible = false;
                        calendar.OverrideFontSettings = true;
                        calendar.Appearance.FontData.SizeInPoints = (float)_programSettings.MiniCalendarSettings.FontSize;
                        calendar.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
                        switch (_programSettings.MiniCalendarSettings.Flow)
                        {
                            case MiniCalendarFlow.HorizontalFlow:
                                calendar.MonthOrientation = Infragistics.Win.UltraWinSchedule.MonthOrientation.Horizontal;
                                break;

                            case MiniCalendarFlow.VerticalFlow:
                                calendar.MonthOrientation = Infragistics.Win.UltraWinSchedule.MonthOrientation.Vertical;
                                break;
                        }
                        // FirstMonthTicks holds DateTime ticks. The grid starts at the month that
                        // contains that date.
                        calendar.FirstMonth = calendarInfo.GetMonth(new DateTime(_programSettings.MiniCalendarSettings.FirstMonthTicks));
                        // The control is sized to exactly fit the requested grid, and the bitmap
                        // below takes that same size.
                        var size = calendar.GetControlSize(_programSettings.MiniCalendarSettings.NumberOfColumns, _programSettings.MiniCalendarSettings.NumberOfRows);
                        calendar.Size = size;

                        using (var bmp = new Bitmap(calendar.Width, calendar.Height))
                        {
                            var rect = new Rectangle(Point.Empty, bmp.Size);
                            // DrawToBitmap renders the control without it ever being shown on
                            // screen.
                            calendar.DrawToBitmap(bmp, rect);
                            var filename = System.IO.Path.GetTempFileName();
                            bmp.Save(filename, ImageFormat.Png);
                            currentSlide.Shapes.AddPicture(filename, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 0, 0);
                            System.IO.File.Delete(filename);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FormError.ShowError(ex);
            }
        }

        #endregion 
    }
}
