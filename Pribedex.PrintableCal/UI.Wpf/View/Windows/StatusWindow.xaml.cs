/*
 * Shows a progress window bound to the Status that templates advance per calendar.
 */
using System.Windows;
using Pribedex.PrintableCal.Common;

namespace UI.Wpf.View.Windows
{
    public partial class StatusWindow : Window
    {
        public StatusWindow(Status status)
        {
            InitializeComponent();
            DataContext = status;
        }
    }
}
