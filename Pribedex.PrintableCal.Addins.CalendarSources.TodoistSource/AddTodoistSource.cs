using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Interfaces;
using Todoist.Net;

namespace Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource
{
    public class CalendarNodeViewModel
    {
        public CalendarNodeViewModel(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        /// <summary>
        /// Each node draws its own light random colour when created, so reloading the projects
        /// gives new colours.
        /// </summary>
        public IAppearance Appearance { get; } = DrawUtils.GetRandomAppearance();
        /// <summary>
        /// No change notification is raised; CheckedCalendars reads this value when it is
        /// enumerated.
        /// </summary>
        public bool IsChecked { get; set; }
    }

    /// <summary>
    /// An account is the DataLocation of its sources; choosing an existing one takes its token.
    /// Each new token loads that account's projects; a refusal lands in ErrorMessage.
    /// </summary>
    public class AddTodoistSourceViewModel : ViewModelBase
    {
        private readonly List<TodoistSource> _sources;
        private string _selectedAccountName;
        private string _apiToken;
        private string _errorMessage;

        public AddTodoistSourceViewModel(ICalendarCollection sources)
        {
            _sources = sources.OfType<TodoistSource>().ToList();
            // Distinct collapses several sources on one account into one name.
            AccountNames = _sources.Select(source => source.DataLocation).Distinct().ToList();
            // With no existing account, the dialog starts on adding a new one.
            AccountOption = AccountNames.Count > 0 ? AccountOption.UseExistingAccount : AccountOption.AddNewAccount;
        }

        /// <summary>
        /// No change notification is raised. It must already be UseExistingAccount when
        /// SelectedAccountName is set, or the token is not copied.
        /// </summary>
        public AccountOption AccountOption { get; set; }
        public List<string> AccountNames { get; }
        public ObservableCollection<CalendarNodeViewModel> Calendars { get; } = new ObservableCollection<CalendarNodeViewModel>();
        /// <summary>
        /// Re-evaluated on every enumeration, so it reflects the boxes checked at that moment.
        /// </summary>
        public IEnumerable<CalendarNodeViewModel> CheckedCalendars => Calendars.Where(calendar => calendar.IsChecked);

        public string SelectedAccountName
        {
            get { return _selectedAccountName; }
            set
            {
                _selectedAccountName = value;
                var account = _sources.FirstOrDefault(source => source.DataLocation == value);
                // A name with no matching source, or the add-new option, leaves the token
                // unchanged.
                if (account != null && AccountOption == AccountOption.UseExistingAccount)
                {
                    ApiToken = account.ApiToken;
                }
            }
        }

        public string ApiToken
        {
            get { return _apiToken; }
            set
            {
                // Set returns false for an unchanged token, so picking another source with the
                // same token does not reload.
                if (Set(ref _apiToken, value))
                {
                    LoadCalendars();
                }
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { Set(ref _errorMessage, value); }
        }

        private void LoadCalendars()
        {
            // Cleared first so a failed load shows no projects left over from the previous token.
            Calendars.Clear();
            ErrorMessage = null;
            try
            {
                // Blocks the thread that set the token until the request completes. GetResult
                // rethrows the request's own exception rather than an AggregateException, so
                // ErrorMessage gets its message.
                foreach (var project in new TodoistClient(_apiToken).Projects.GetAsync().GetAwaiter().GetResult())
                {
                    Calendars.Add(new CalendarNodeViewModel(project.Id.ToString(), project.Name));
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }
    }
}
