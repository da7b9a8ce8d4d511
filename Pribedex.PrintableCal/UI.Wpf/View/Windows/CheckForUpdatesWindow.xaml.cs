/*
 * Shows the update window, bound to the view model that words the newer-version message.
 */
using System.Windows;
using UI.Wpf.ViewModel;

namespace UI.Wpf.View.Windows
{
    public partial class CheckForUpdatesWindow : Window
    {
        public CheckForUpdatesWindow(CheckForUpdatesViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
