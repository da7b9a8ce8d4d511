/*
 * Holds working copies of six ProgramSettings values for the options window. The constructor
 * copies them in, the window edits the copies, and Apply writes the same six back into the
 * ProgramSettings object it was given. SelectedTabIndex and the two choice lists are never copied
 * in either direction.
 */
using System;
using GalaSoft.MvvmLight;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;

namespace UI.Wpf.ViewModel
{
    /// <summary>
    /// The options window's settings: copies until Apply (the window's OK) writes them back, so
    /// Cancel leaves the ProgramSettings as they were. Tab 2 is the proxy.
    /// </summary>
    public class ProgramOptionsViewModel : ViewModelBase
    {
        private readonly ProgramSettings _programSettings;

        public ProgramOptionsViewModel(ProgramSettings programSettings)
        {
            _programSettings = programSettings;
            PasteFormatType = programSettings.PasteFormatType;
            TargetCurrent = programSettings.TargetCurrent;
            InsertDateFormat = programSettings.InsertDateFormat;
            ShowExampleCarousel = programSettings.ShowExampleCarousel;
            DefaultTheme = programSettings.DefaultTheme;
            ProxyAddress = programSettings.ProxyAddress;
        }

        public int SelectedTabIndex { get; set; }
        /// <summary>
        /// Built anew on each read, in the enum's value order, as the items for the paste format
        /// choice.
        /// </summary>
        public Array PasteFormatTypes => Enum.GetValues(typeof(PasteFormatType));
        public string[] InsertDateFormats { get; } = { "Long", "Short" };
        public PasteFormatType PasteFormatType { get; set; }
        public bool TargetCurrent { get; set; }
        public string InsertDateFormat { get; set; }
        public bool ShowExampleCarousel { get; set; }
        public string DefaultTheme { get; set; }
        public string ProxyAddress { get; set; }

        /// <summary>
        /// Writes all six values back whether they changed or not, so a later Apply rewrites them
        /// again from the copies.
        /// </summary>
        public void Apply()
        {
            _programSettings.PasteFormatType = PasteFormatType;
            _programSettings.TargetCurrent = TargetCurrent;
            _programSettings.InsertDateFormat = InsertDateFormat;
            _programSettings.ShowExampleCarousel = ShowExampleCarousel;
            _programSettings.DefaultTheme = DefaultTheme;
            _programSettings.ProxyAddress = ProxyAddress;
        }
    }
}
