using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource.Properties;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Interfaces;
using Todoist.Net;
using Todoist.Net.Models;

namespace Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource
{
    /// <summary>
    /// The host discovers the plugin through this export and tells sources apart by the SourceName
    /// metadata.
    /// </summary>
    [Export(typeof(ICalendarSource))]
    [ExportMetadata("SourceName", SOURCE_NAME)]
    public class TodoistSource : ICalendarSource, ICalendarSourceType, IDisposable
    {
        public const string SOURCE_NAME = "Todoist";
        /// <summary>
        /// Key under which the API token is stored in the settings dictionary.
        /// </summary>
        private const string API_TOKEN = "ApiToken";
        public string ApiToken { get; set; }

        public Image CalendarIcon
        {
            get { return Resources.todoist; }
        }

        public string CalendarIconXaml
        {
            get { return Resources.Icon; }
        }

        public bool IsAbleToImportCategories
        {
            get { return false; }
        }

        public bool IsDataLocationVisible
        {
            get { return false; }
        }

        public bool IsOnline
        {
            get { return true; }
        }

        public bool IsSelected { get; set; }

        public IAppearance ItemAppearance { get; set; }

        public string SourceName
        {
            get { return SOURCE_NAME; }
        }

        public event EventHandler OnInvalidCredentials;

        /// <summary>
        /// Returns a fresh instance with default values and copies nothing from this one.
        /// </summary>
        public ICalendarSource Create()
        {
            return new TodoistSource();
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Always returns an empty list, matching IsAbleToImportCategories being false.
        /// </summary>
        public List<ICategory> ImportCategories(ICalendarCollection calendars)
        {
            return new List<ICategory>();
        }

        /// <summary>
        /// Cache fields are static, so every project instance of one account (API token) shares one
        /// fetch of items and labels and one time stamp.
        /// </summary>
        static string _cachedApiToken;
        static List<Todoist.Net.Models.Item> _cachedItems = new List<Todoist.Net.Models.Item>();
        static DateTime _cachedItemTimeStamp = DateTime.Now;
        static List<Todoist.Net.Models.Label> _cachedLabels = new List<Todoist.Net.Models.Label>();
        /// <summary>
        /// These stay at default(DateTime) until the first successful fetch.
        /// </summary>
        static DateTime _endRange;
        static DateTime _startRange;

        public bool InitializeItems(DateTime startRange, DateTime endRange, ref string errors)
        {
            bool succeeded = true;
            // This runs outside the try, so a null ItemAppearance throws to the caller rather than
            // being reported in errors.
            ItemAppearance.Source = CalendarName;

            try
            {
                Items.Clear();
            
                var client = new TodoistClient(ApiToken);

                //we cached the items here because ik doesnt need to reload every time, only when the user changes dates on the wizard
                //or a set amount of time passes
                if (_cachedItems.Count == 0 || _cachedApiToken != ApiToken || _startRange != startRange || _endRange != endRange || (DateTime.Now - _cachedItemTimeStamp).TotalSeconds > 15)
                {
                    // Blocks on the async call and fetches every item of the account, sorted by
                    // ChildOrder, so Items keeps that order within a project.
                    _cachedItems = client.Items.GetAsync().GetAwaiter().GetResult().OrderBy(x => x.ChildOrder).ToList();

                    //try blindly catching labels, if we have non premium accounts this will fail
                    try
                    {
                        _cachedLabels = client.Labels.GetAsync().GetAwaiter().GetResult().ToList();
                    }
                    catch { }

                    // The token, range and time stamp are stored only after a successful item
                    // fetch, so a failed fetch retries on the next call.
                    _cachedApiToken = ApiToken;
                    _startRange = startRange;
                    _endRange = endRange;
                    _cachedItemTimeStamp = DateTime.Now;
                }
            
                // A CalendarId that is not a number makes Convert throw, and that error is
                // reported through errors.
                var projectId = new ComplexId(Convert.ToInt64(CalendarId));
                var tasks = _cachedItems.Where(x => x.IsDeleted != true && x.ProjectId.Equals(projectId));
                foreach (var task in tasks)
                {
                    TodoistScheduleItem item = new TodoistScheduleItem(this, _cachedLabels, task);

                    // A task is kept if it has no due date, if its span overlaps the range, or if
                    // it is uncompleted and ended before today. Example: for a March range, an
                    // open task due in January is kept as overdue, but a completed one is dropped.
                    if (task.DueDate?.Date == null || CalendarUtils.TimeRangesIntersect(item.StartDateTime, item.EndDateTime, startRange, endRange) || (!item.IsCompleted && item.EndDateTime < DateTime.Today))
                    {
                        Items.Add(item);
                    }
                }
             }
            catch (Exception ex)
            {
                succeeded = false;
                // Messages are appended, so errors can collect reports from several sources.
                errors = errors + "An error was encountered while processing the calendar '" + CalendarName + "':\r\n" + ex.Message + "\r\n\r\n";
            }

            return succeeded;
        }
        public string CalendarId { get; set; } = "";
        
        public string CalendarName { get; set; } = "";

        public List<ICalendarSourceOption> CalendarOptions { get; } = new List<ICalendarSourceOption>();

        public string DataLocation { get; set; } = "";

        public string ItemPrefix { get; set; } = "";

        public List<IScheduleItem> Items { get; } = new List<IScheduleItem>();

        /// <summary>
        /// If the key is absent, the current ApiToken stays unchanged.
        /// </summary>
        public void LoadSettings(Dictionary<string, object> settings)
        {
            if (settings.ContainsKey(API_TOKEN))
            {
                ApiToken = Convert.ToString(settings[API_TOKEN]);
            }
        }

        public void SaveSettings(Dictionary<string, object> settings)
        {
            // Dictionary.Add throws if the key is already present, so the dictionary passed in
            // must not hold it yet.
            settings.Add(API_TOKEN, ApiToken);
        }

        public DialogResult ShowAddCalendarForm(ICalendarCollection sources)
        {
            DialogResult dr = DialogResult.Cancel;

            var window = new AddTodoistSourceWindow(sources);

            // ShowDialog returns a nullable bool, so both false and null leave the result as
            // Cancel.
            if (window.ShowDialog() == true)
            {
                List<string> existingCals = new List<string>();

                foreach (ICalendarSource source in sources)
                {
                    if (source.SourceName == SOURCE_NAME)
                        existingCals.Add(source.CalendarId);
                }

                var model = (AddTodoistSourceViewModel)window.DataContext;

                foreach (CalendarNodeViewModel cal in model.CheckedCalendars)
                {
                    if (!existingCals.Contains(cal.Id))
                    {
                        TodoistSource source = new TodoistSource();
                        source.ItemAppearance = cal.Appearance;
                        source.CalendarId = cal.Id;
                        source.CalendarName = cal.Name;
                        source.IsSelected = true;
                        // DataLocation holds the account name shown for the source.
                        source.DataLocation = model.SelectedAccountName;
                        source.ApiToken = model.ApiToken;
                        sources.Add(source);
                    }
                }

                // OK is returned even when every checked project was already present and nothing
                // was added.
                dr = DialogResult.OK;
            }

            return dr;
        }

        public bool UpdateCredentials(ICalendarCollection calendars)
        {
            // Always throws, so this source cannot be asked to refresh its credentials.
            throw new NotSupportedException();
        }
    }
}
