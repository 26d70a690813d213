/*
 * Backs the new-version popup: it copies the latest version and release notes from the update
 * dialog's version info, and exposes commands to download the EXE or MSI installer, close the
 * popup, or open the product site. If the dialog or its version info is missing, the constructor
 * returns early and every field and command stays null. A download closes the popup, asks for a
 * save path, downloads through the update dialog and opens the target folder, showing any failure
 * in a message box.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using SmartButtons.Classes;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ViewModels
{
    public class NewVersionAlertVm : SimpleViewModelBase
    {
        private readonly ISmartAdsPopup _newVersionAlertPopup;
        private readonly UpdateDialog _updateDialog;

        /// <summary>
        /// Neither option is read in this class; both are only set through binding.
        /// </summary>
        public bool RemindMeLater { get; set; }

        public bool IgnoreThisUpdate { get; set; }

        public string Version { get; set; }

        public List<string> RealeseNotes { get; set; }

        public ICommand DownloadExeCommand { get; set; }

        public ICommand DownloadMsiCommand { get; set; }

        public ICommand CloseNowCommand { get; set; }

        public ICommand GoToSbWebsiteCommand { get; set; }

        public NewVersionAlertVm(ISmartAdsPopup newVersionAlertPopup, UpdateDialog updateDialog)
        {
            // Returning here leaves the commands unset, so buttons bound to them have no command.
            if (updateDialog?.VersionInfo == null)
            {
                return;
            }

            _newVersionAlertPopup = newVersionAlertPopup;
            _updateDialog = updateDialog;
            RealeseNotes = updateDialog.VersionInfo.ReleaseNotes;
            Version = updateDialog.VersionInfo.LatestVersion;

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            DownloadExeCommand = new RelayCommand(DownloadExeCommandExecuted);
            DownloadMsiCommand = new RelayCommand(DownloadMsiCommandExecuted);
            CloseNowCommand = new RelayCommand(CloseNowCommandExecuted);
            GoToSbWebsiteCommand = new RelayCommand(GoToSbWebsiteCommandExecuted);
        }

        private void GoToSbWebsiteCommandExecuted(object obj)
        {
            if (!string.IsNullOrEmpty(_updateDialog.VersionInfo.SiteUrl))
            {
                // Starts the URL with its default shell handler, normally the browser; an empty
                // URL does nothing.
                Process.Start(_updateDialog.VersionInfo.SiteUrl);
            }
        }

        private void DownloadExeCommandExecuted(object obj)
        {
            // The popup closes before the save dialog appears, so cancelling the dialog does not
            // bring the popup back.
            _newVersionAlertPopup.ClosePopUp();
            DownloadAndSaveFileAsync(_updateDialog.VersionInfo.ExeInstallerUrl);
        }

        private void DownloadMsiCommandExecuted(object obj)
        {
            _newVersionAlertPopup.ClosePopUp();
            DownloadAndSaveFileAsync(_updateDialog.VersionInfo.MsiInstallerUrl);
        }

        private void CloseNowCommandExecuted(object obj)
        {
            _newVersionAlertPopup.ClosePopUp();
        }

        private void DownloadAndSaveFileAsync(string url)
        {
            try
            {
                // The suggested file name is the last path segment of the URL, for example
                // "files/setup.msi" gives "setup.msi".
                var saveFileDialog = new SaveFileDialog()
                {
                    CheckPathExists = true,
                    FileName = Path.GetFileName(url),
                    Title = "Select file path to save installer"
                };

                var result = saveFileDialog.ShowDialog();

                // ShowDialog returns null or false when the user cancels, and both end the
                // download here.
                if (result != true)
                {
                    return;
                }

                // Runs synchronously, so the folder below opens only after the download call
                // returns.
                _updateDialog.Download(url, saveFileDialog.FileName, false);
                Process.Start(Path.GetDirectoryName(saveFileDialog.FileName));
            }

            catch (System.Exception e)
            {
                // Shows the message together with the stack trace for any failure in the dialog,
                // the download or opening the folder.
                UIHelper.Instance.ShowMessageBox("Smart Buttons Plugin message", new List<string>() { "Download file error: ", e.Message, e.StackTrace }, MessageBoxImage.Exclamation);
            }
        }
    }
}
