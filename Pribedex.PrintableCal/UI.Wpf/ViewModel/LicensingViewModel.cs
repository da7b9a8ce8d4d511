using System;
using System.IO;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Licensing;
using Pribedex.PrintableCal.Data.Utilities;

namespace UI.Wpf.ViewModel
{
    public class LicensingViewModel : ViewModelBase
    {
        private TrialViewModel _trial;

        /// <summary>
        /// Built at start-up before anything saves the settings, so a missing settings file marks
        /// the first start.
        /// </summary>
        public LicensingViewModel(ProgramSettings programSettings)
        {
            IsNewInstallation = !File.Exists(FileUtils.SettingsDataFile);
            Welcome = new ActivateLicenseViewModel(programSettings);
        }

        public bool IsNewInstallation { get; }

        /// <summary>
        /// The welcome window offers the activation, as the trial window does.
        /// </summary>
        public ActivateLicenseViewModel Welcome { get; }

        public TrialViewModel Trial
        {
            get
            {
                return _trial;
            }
            set
            {
                _trial = value;
                _trial.ActivateLicense = Welcome;
            }
        }
    }

    /// <summary>
    /// Activation of a subscription code by the licence server (ProgramSettings.LicenseServerAddress).
    /// A granted licence would come back signed with a key this build does not hold, so every
    /// answer, like every failure, is a refusal; a refusal offers the proxy options.
    /// </summary>
    public class ActivateLicenseViewModel : ViewModelBase
    {
        public static event EventHandler ShowProxyOptionsCommanded;

        private readonly ProgramSettings _programSettings;
        private string _message = "";
        private bool _isRefused;

        public ActivateLicenseViewModel(ProgramSettings programSettings)
        {
            _programSettings = programSettings;
            SubscriptionCode = programSettings.SubscriptionCode;
            ActivateCommand = new RelayCommand(async () => await ActivateAsync());
            ShowProxyOptionsCommand = new RelayCommand(() => ShowProxyOptionsCommanded?.Invoke(this, EventArgs.Empty));
        }

        public string SubscriptionCode { get; set; }
        public RelayCommand ActivateCommand { get; }
        public RelayCommand ShowProxyOptionsCommand { get; }

        public string Message
        {
            get
            {
                return _message;
            }
            private set
            {
                Set(ref _message, value);
            }
        }

        public bool IsRefused
        {
            get
            {
                return _isRefused;
            }
            private set
            {
                Set(ref _isRefused, value);
            }
        }

        public async Task ActivateAsync()
        {
            _programSettings.SubscriptionCode = SubscriptionCode;
            string answer;
            try
            {
                using (var client = UpdateChecker.CreateWebClient(_programSettings))
                {
                    answer = await client.UploadStringTaskAsync(_programSettings.LicenseServerAddress, SubscriptionCode);
                }
            }
            catch (Exception ex)
            {
                answer = ex.Message;
            }
            Message = "The subscription could not be activated. " + answer;
            IsRefused = true;
        }
    }

    public class TrialViewModel : ViewModelBase
    {
        public TrialViewModel(TrialActivation activation)
        {
            Activation = activation;
        }

        public TrialActivation Activation { get; }
        public ActivateLicenseViewModel ActivateLicense { get; set; }

        /// <summary>
        /// The trial runs through its expiration date and has expired from the next day on.
        /// </summary>
        public bool IsExpired => DateTime.Today > Activation.Expiration_Date.Date;

        public string Message => IsExpired ? "Your trial has expired." : $"Your trial ends on {Activation.Expiration_Date:D}.";
    }

    /// <summary>
    /// Stand-in for the store's purchase: no billing service is reachable here, so a purchase
    /// always answers unpaid.
    /// </summary>
    public class PurchaseViewModel : ViewModelBase
    {
        public Task<bool> PurchaseAsync()
        {
            return Task.FromResult(false);
        }
    }
}
