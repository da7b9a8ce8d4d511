/*
 * Words the update window's text from an UpdateInfo, naming the latest and running versions on
 * each read.
 */
using GalaSoft.MvvmLight;
using Pribedex.PrintableCal.Data;

namespace UI.Wpf.ViewModel
{
    public class CheckForUpdatesViewModel : ViewModelBase
    {
        public CheckForUpdatesViewModel(UpdateInfo updateInfo)
        {
            UpdateInfo = updateInfo;
        }

        public UpdateInfo UpdateInfo { get; }
        public string Message => $"Version {UpdateInfo.LatestVersion} is available; this is version {UpdateInfo.CurrentVersion}.";
    }
}
