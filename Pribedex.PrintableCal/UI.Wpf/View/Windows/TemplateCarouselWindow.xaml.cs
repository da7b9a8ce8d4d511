using System.ComponentModel;
using System.Windows;
using UI.Wpf.ViewModel;

namespace UI.Wpf.View.Windows
{
    /// <summary>
    /// One window serves every Create Calendar pane, so closing it only hides it.
    /// </summary>
    public partial class TemplateCarouselWindow : Window
    {
        public TemplateCarouselWindow(CreateCalendarViewModel createCalendar)
        {
            InitializeComponent();
            DataContext = createCalendar;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
