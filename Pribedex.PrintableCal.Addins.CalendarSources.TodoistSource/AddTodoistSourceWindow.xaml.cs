using System.Windows;
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource
{
    public partial class AddTodoistSourceWindow : Window
    {
        public AddTodoistSourceWindow(ICalendarCollection sources)
        {
            InitializeComponent();
            DataContext = new AddTodoistSourceViewModel(sources);
        }

        /// <summary>
        /// Nothing is checked here. OK returns true even when no calendar is ticked or ErrorMessage
        /// is set.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
