using System;
using System.Collections.Generic;
using System.Windows;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Interfaces;
using UI.Wpf.ViewModel;

namespace UI.Wpf.View.Windows
{
    /// <summary>
    /// The calendars are saved by the host on the collection's CalendarUpdated, so the saved
    /// calendars are not written here.
    /// </summary>
    public partial class OptionsWindow : Window
    {
        public OptionsWindow(IEnumerable<Lazy<ICalendarSource, ICalendarSourceType>> calendarSourceTypes, ICalendarCollection collection, Calendars calendars, ProgramOptionsViewModel viewModel, CategoriesViewModel categories)
        {
            InitializeComponent();
            DataContext = viewModel;
            calendarsPanel.DataContext = new CalendarDataSourcesViewModel(calendarSourceTypes, collection);
            categoriesPanel.DataContext = categories;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ((ProgramOptionsViewModel)DataContext).Apply();
            DialogResult = true;
        }
    }
}
