/*
 * Shows the trial window, bound to the view model reporting the trial's end or expiry.
 */
using System.Windows;
using UI.Wpf.ViewModel;

namespace UI.Wpf.View.Windows
{
    public partial class TrialWindow : Window
    {
        public TrialWindow(TrialViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
