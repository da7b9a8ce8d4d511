using System;
using System.Net;
using System.Threading.Tasks;

namespace Pribedex.PrintableCal.Data
{
    public class UpdateInfo
    {
        public Version CurrentVersion { get; set; }
        public Version LatestVersion { get; set; }
        public string ReleaseNotes { get; set; } = "";
        public bool UpdateIsAvailable => LatestVersion != null && LatestVersion > CurrentVersion;
    }

    /// <summary>
    /// Asks ProgramSettings.UpdateAddress for the newest version: a text whose first line is the
    /// version and whose other lines are the release notes.
    /// </summary>
    public class UpdateChecker
    {
        private readonly ProgramSettings _programSettings;
        private readonly Version _currentVersion;

        public UpdateChecker(ProgramSettings programSettings, Version currentVersion)
        {
            _programSettings = programSettings;
            _currentVersion = currentVersion;
        }

        public event EventHandler<UpdateInfo> UpdateCheckCompleted;

        /// <summary>
        /// Checks on a pool thread and raises UpdateCheckCompleted there. A server that cannot be
        /// reached or an answer that cannot be read means no update.
        /// </summary>
        public Task CheckForUpdatesAsync()
        {
            return Task.Run(() =>
            {
                var info = new UpdateInfo { CurrentVersion = _currentVersion };
                try
                {
                    using (var client = CreateWebClient(_programSettings))
                    {
                        var lines = client.DownloadString(_programSettings.UpdateAddress).Split(new[] { '\n' }, 2);
                        info.LatestVersion = new Version(lines[0].Trim());
                        info.ReleaseNotes = lines.Length > 1 ? lines[1].Trim() : "";
                    }
                }
                catch
                {
                    // no update
                }
                UpdateCheckCompleted?.Invoke(this, info);
            });
        }

        /// <summary>
        /// A client going through the proxy of the options, or the system's when none is set.
        /// </summary>
        internal static WebClient CreateWebClient(ProgramSettings programSettings)
        {
            var client = new WebClient();
            if (programSettings.ProxyAddress.Length > 0)
            {
                client.Proxy = new WebProxy(programSettings.ProxyAddress);
            }
            return client;
        }
    }
}
