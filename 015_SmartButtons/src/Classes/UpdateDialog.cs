/*
 * Checks a remote JSON version file and shows an update popup when a newer release is due.
 * Initialize derives a local cache path from the configured URL and loads the cached copy if
 * present. It downloads a fresh copy when none exists or the last check is older than the reminder
 * interval. CheckIfShowPopup then decides on the popup, whose Closing handler writes the user's
 * choices and the check time into VersionInfo and saves it. VersionInfo is the state all methods
 * share, and its version strings must parse as System.Version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using SmartButtons.Models;
using SmartButtons.View;
using SmartButtons.ViewModels;
using SmartButtonsCommon;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using Timer = System.Timers.Timer;

namespace SmartButtons.Classes
{
    public class UpdateDialog
    {
        /// <summary>
        /// Interval used instead of ShowPopupEveryNdays once the user chose to be reminded later.
        /// </summary>
        private const int RemindLaterDays = 30;
        private const int UpdateDialogTimeoutInSeconds = 60;

        private string _versionInfoFilePath;
        private string _versionInfoFileName;
        private string _latestVersionUrl;

        public UpdateVersionInfo VersionInfo { get; private set; }

        public void Initialize()
        {
            _latestVersionUrl = SettingsStaticStorage.AllButtonsConfig.LatestVersionUrl;
            // The cache file takes its name from the last segment of the URL.
            _versionInfoFileName = Path.GetFileName(_latestVersionUrl);

            if (_versionInfoFileName == null)
            {
                Logger.Write("Cannot get file name from: [SettingsStaticStorage.AllButtonsConfig.LatestVersionUrl]");
                return;
            }

            var path = Plugin.SmartButtonsConfigsFolder;
            _versionInfoFilePath = Path.Combine(path, _versionInfoFileName);

            if (File.Exists(_versionInfoFilePath))
            {
                LoadLocalVersionInfo();

                // A cached copy whose check is not yet due is used without contacting the server.
                // A failed download when one is due ends here with no popup.
                if (SynchVersionRequired() && !CheckVersionInfo())
                {
                    return;
                }
            }
            else
            {
                if (!CheckVersionInfo())
                {
                    return;
                }
            }

            if(CheckIfShowPopup())
            {
                ShowUpdateDialog();
            }

            else if (VersionInfo.LastCheck == DateTime.MinValue)
            {
                // Stamping the first check time when no popup is shown starts the interval, so the
                // next download waits until it has passed.
                VersionInfo.LastCheck = DateTime.UtcNow;
                SaveLocalVersionInfo();
            }
        }

        private bool CheckVersionInfo()
        {
            var info = GetVersionInfoFromServer();

            if (info == null)
            {
                return false;
            }

            // When both sides carry the same version, the local object is kept with its
            // RemindLater, IgnoreThisUpdate and LastCheck. A different version replaces all of
            // these with what the server file holds.
            if (VersionInfo != null && new Version(VersionInfo.LatestVersion) == new Version(info.LatestVersion))
            {
                return true;
            }

            VersionInfo = info;
            return SaveLocalVersionInfo();
        }

        private bool CheckIfShowPopup()
        {
            if (VersionInfo == null)
            {
                return false;
            }

            bool isNewer = new Version(VersionInfo.LatestVersion) > CurrentVersion();

            if (isNewer && VersionInfo.IgnoreThisUpdate)
            {
                return false;
            }

            // True when the release date is today or earlier.
            var isReleased = VersionInfo.ReleaseDate.Date <= DateTime.UtcNow.Date;

            // The popup needs three conditions at once: the check is due, the release date has
            // arrived, and the version is newer than the running assembly.
            return SynchVersionRequired() && isReleased && isNewer;
        }

        [SuppressMessage("ReSharper", "InvertIf")]
        private bool SynchVersionRequired()
        {
            if (VersionInfo == null)
            {
                return true;
            }

            // For example, ShowPopupEveryNdays 7 on the 10th gives a limit of the 3rd, so a
            // LastCheck on the 2nd is due and one on the 3rd is not. RemindLater swaps the 7 for
            // 30, and a LastCheck of DateTime.MinValue is always due.
            var delay = VersionInfo.RemindLater ? -RemindLaterDays : -VersionInfo.ShowPopupEveryNdays;

            DateTime now = DateTime.UtcNow;
            var limit = now.Date.AddDays(delay);

            return VersionInfo.LastCheck.Date < limit;
        }

        private Version CurrentVersion()
        {
            // Reads the version from the assembly file on disk, located through its CodeBase URI.
            return AssemblyName.GetAssemblyName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath).Version;
        }

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        internal UpdateVersionInfo GetVersionInfoFromServer()
        {
            UpdateVersionInfo info = null;

            try
            {
                string content = Download(_latestVersionUrl, _versionInfoFileName, true);

                // Any failure is logged and returns null. This includes a null result from
                // Download, which makes GetBytes throw.
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
                {
                    info = CommonHelper.Deserialize<UpdateVersionInfo>(stream);
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Problem occurred while downloading latest version information from " + $"{_latestVersionUrl}{Environment.NewLine}{ex}");
            }

            return info;
        }

        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        internal void ShowUpdateDialog()
        {
            var popup = UIHelper.Instance.CurrentWindowsManager.CreateNewSmartAdsPopup();
            popup.Duration = TimeSpan.FromSeconds(UpdateDialogTimeoutInSeconds);

            var viewContent = new NewVersionAlert();

            // The view model receives both the popup and this instance.
            var vm = new NewVersionAlertVm(popup, this);
            viewContent.DataContext = vm;
            popup.Content = viewContent;

            popup.Show();
            popup.Closing += (sender, args) =>
            {
                // Saving on close lets the next Initialize honour the reminder and ignore choices
                // and measure the interval from now.
                VersionInfo.RemindLater = vm.RemindMeLater;
                VersionInfo.IgnoreThisUpdate = vm.IgnoreThisUpdate;
                VersionInfo.LastCheck = DateTime.UtcNow;
                SaveLocalVersionInfo();
            };
        }

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        private bool LoadLocalVersionInfo()
        {
            try
            {
                // On an exception VersionInfo keeps its previous value, which is null at startup,
                // so Initialize then asks the server.
                VersionInfo = JsonConvert.DeserializeObject<UpdateVersionInfo>(File.ReadAllText(_versionInfoFilePath));
            }
            catch (Exception ex)
            {
                Logger.Write($"Read existing version information failed: {ex}");
                return false;
            }
            return true;
        }

        [SuppressMessage("ReSharper", "EmptyGeneralCatchClause")]
        internal bool SaveLocalVersionInfo()
        {
            try
            {
                // Overwrites the cache file with the whole object as indented JSON. Any failure is
                // logged and reported as false.
                var content = JsonConvert.SerializeObject(VersionInfo, Formatting.Indented);
                File.WriteAllText(_versionInfoFilePath, content);
            }
            catch (Exception ex)
            {
                Logger.Write($"Saving current version information failed: {ex}");
                return false;
            }
            return true;
        }

        public string Download(string url, string filePath, bool downloadFileContent = false)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(url));

            // Two minutes, which is 120000 ms.
            request.Timeout = (int)TimeSpan.FromMinutes(2).TotalMilliseconds;
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                var totalLength = response.ContentLength;
                var responseStream = response.GetResponseStream();
                if (responseStream == null)
                {
                    return null;
                }
                using (var responseReader = new StreamReader(responseStream))
                {
                    // In text mode the body is returned as a string. Otherwise it is copied to
                    // filePath and null is returned.
                    if (downloadFileContent)
                    {
                        return responseReader.ReadToEnd();
                    }

                    using (var localFileWriter = new StreamWriter(filePath))
                    {
                        long totalBytesRead = 0;
                        var buffer = new byte[8192]; //this is what operation system buffer size usually 2^10=1024, 2^11=2048, 2^12=4096, 2^13=8192

                        // Raw bytes are copied from the base stream in 8192-byte chunks until
                        // ContentLength bytes are written or the stream ends.
                        while (totalBytesRead < totalLength)
                        {
                            var bytesRead = responseReader.BaseStream.Read(buffer, 0, buffer.Length);
                            if (bytesRead == 0)
                            {
                                break;
                            }
                            localFileWriter.BaseStream.Write(buffer, 0, bytesRead);
                            totalBytesRead += bytesRead;
                        }
                        localFileWriter.Flush();
                        localFileWriter.Close();
                    }

                    responseReader.Close();
                }
                response.Close();
            }
            return null;
        }
    }
}
