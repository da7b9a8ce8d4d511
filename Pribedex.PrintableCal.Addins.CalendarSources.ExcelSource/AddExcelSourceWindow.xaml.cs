/*
 * Code-behind of the add-spreadsheet dialog. Browse passes the picked path to the view model,
 * whose setter reads the header row at once. OK closes with a true result only when the chosen
 * file exists.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace Pribedex.PrintableCal.Addins.CalendarSources.ExcelSource
{
    public partial class AddExcelSourceWindow : Window
    {
        private readonly AddExcelSourceViewModel _viewModel;

        public AddExcelSourceWindow(AddExcelSourceViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Spreadsheets|*.xlsx;*.xls;*.csv" };
            if (dialog.ShowDialog(this) == true)
            {
                try
                {
                    // Reading happens inside this setter, so a bad file shows its error as a
                    // message and the dialog stays open.
                    _viewModel.Filename = dialog.FileName;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // If no existing file has been chosen, OK does nothing and the dialog stays open.
            if (File.Exists(_viewModel.Filename))
            {
                DialogResult = true;
            }
        }
    }
}
