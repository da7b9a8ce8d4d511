/*
 * Shows the welcome window, bound to the view model that sends the subscription code for
 * activation.
 */
using System.Windows;
using UI.Wpf.ViewModel;

namespace UI.Wpf.View.Windows
{
    public partial class WelcomeWindow : Window
    {
        public WelcomeWindow(ActivateLicenseViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
