/*
 * Backs a WPF dialog that shares one button's script through a remote share API, either as a deep
 * link or under a share key. It also keeps the factory's local list of shared records in step with
 * the server. Every remote request goes through HttpCall, which configures an HttpClient from
 * settings and runs the request on a worker task while the UI keeps pumping. HttpCall then shows
 * any returned text as a confirmation that disappears after a delay. One current record is tracked
 * per share option, and CurrentSharedRecord and IsUpdate choose between them by
 * SelectedShareOption. LoadSharedScriptsData refreshes those records from the API, and when no
 * deep-link record exists it starts a share at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Newtonsoft.Json;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.Telemetry;
using SmartButtonsCommon;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ViewModels
{
    /// <summary>
    /// One instance serves one ButtonConfig; the shared-scripts list it reads and edits belongs to
    /// the ShareImportFactory passed to the constructor.
    /// </summary>
    public class ScriptShareViewModel : ViewModelBase
    {
        private string _deepLinkWithRecordId;
        private bool _isWorking;
        private bool _isErrorMessage;
        private string _confirmationMessage;
        private ShareScriptModel _currentSharedScriptWithDeepLink;
        private ShareScriptModel _currentSharedScriptWithKey;
        /// <summary>
        /// A live view of the factory's list, not a copy per call, so Remove and index assignment
        /// below change the factory's data, which SaveLocalSharedScripts then writes out.
        /// </summary>
        private List<ShareScriptModel> SharedScripts => _shareImportFactory.SharedScripts;
        /// <summary>
        /// Plain auto-property with no change notification of its own; code that replaces it raises
        /// OnPropertyChanged itself where the view must refresh.
        /// </summary>
        public string ShareSecurityCode { get; set; }

        /// <summary>
        /// Derived from the current record, so every place that swaps a current record or the
        /// selected option raises the IsUpdate notification by hand.
        /// </summary>
        public bool IsUpdate => CurrentSharedRecord != null;

        /// <summary>
        /// Any option other than DeepLink falls to the share-key record, so switching the radio
        /// option swaps which record the dialog treats as current.
        /// </summary>
        public ShareScriptModel CurrentSharedRecord => SelectedShareOption == ShareScriptOption.DeepLink ? _currentSharedScriptWithDeepLink : _currentSharedScriptWithKey;

        public ButtonConfig ButtonConfig { get; set; }

        public string DeepLinkWithRecordId
        {
            get => _deepLinkWithRecordId;
            set
            {
                _deepLinkWithRecordId = value;
                OnPropertyChanged(nameof(DeepLinkWithRecordId));
            }
        }
        public Visibility DeepLinkPanelVisibility
        {
            get => _deepLinkPanelVisibility;
            set
            {
                _deepLinkPanelVisibility = value;
                OnPropertyChanged(nameof(DeepLinkPanelVisibility));
            }
        }

        public Visibility ConfirmationLabelVisibility
        {
            get => _confirmationLabelVisibility;
            set
            {
                _confirmationLabelVisibility = value;
                OnPropertyChanged(nameof(ConfirmationLabelVisibility));
            }
        }

        public string ConfirmationMessage
        {
            get => _confirmationMessage;
            set
            {
                _confirmationMessage = value;
                OnPropertyChanged(nameof(ConfirmationMessage));
            }
        }
        public bool IsWorking
        {
            get => _isWorking;
            set 
            { 
                _isWorking = value; 
                OnPropertyChanged(nameof(IsWorking)); 
            }
        }
        public bool IsErrorMessage
        {
            get => _isErrorMessage;
            set
            {
                _isErrorMessage = value;
                OnPropertyChanged(nameof(IsErrorMessage));
            }
        }

        /// <summary>
        /// The setter also notifies IsUpdate because that value depends on which option is
        /// selected.
        /// </summary>
        public ShareScriptOption SelectedShareOption 
        {
            get => _selectedShareOption;
            set
            {
                _selectedShareOption = value; 
                OnPropertyChanged(nameof(SelectedShareOption));
                OnPropertyChanged(nameof(IsUpdate));
            }
        }

        public ICommand ShareCommand { get; set; }
        public ICommand CopyDeepLinkCommand { get; set; }
        public ICommand EmailDeepLinkCommand { get; set; }
        public ICommand RefreshShareKeyCommand { get; set; }
        public ICommand SaveShareKeyCommand { get; set; }
        public ICommand StopSharingCommand { get; set; }
        /// <summary>
        /// Defaults: the deep-link panel stays hidden until a deep-link record exists, and a new
        /// dialog starts on the DeepLink option.
        /// </summary>
        private Visibility _deepLinkPanelVisibility = Visibility.Collapsed;
        private ShareScriptOption _selectedShareOption = ShareScriptOption.DeepLink;
        private readonly ShareImportFactory _shareImportFactory;
        private Visibility _confirmationLabelVisibility = Visibility.Collapsed;

        /// <summary>
        /// The security code is copied from global settings once here, so this instance keeps
        /// working with its own value from then on.
        /// </summary>
        public ScriptShareViewModel(ButtonConfig buttonConfig, ShareImportFactory shareImportFactory)
        {
            InitializeCommands();
            ShareSecurityCode = SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode;
            _shareImportFactory = shareImportFactory;
            ButtonConfig = buttonConfig;
        }

        /// <summary>
        /// The action runs on a thread-pool task, and WaitWithPumping keeps the caller blocked
        /// while UI messages are still processed. The action's return value is captured through the
        /// closure. Null or whitespace means there is nothing to show. Any other text becomes the
        /// confirmation label, and the caller stays inside this method until the label is hidden
        /// again.
        /// </summary>
        private void HttpCall(Func<HttpClient, string> clientAction)
        {
            IsWorking = true;
            // Lets the busy indicator bound to IsWorking render before the blocking wait starts.
            CoreHelper.Instance.DoEvents();
            string responseMessage = null;
            try
            {
                using (var handler = new WebRequestHandler())
                using (var client = new HttpClient(handler))
                {
                    // The key header uses the Azure Functions function-key convention, and
                    // relative request paths such as "api/ScriptShare/insert" resolve against the
                    // base address.
                    client.DefaultRequestHeaders.Add("x-functions-key", SettingsStaticStorage.AllButtonsConfig.AzureFunctionAuthKey);
                    client.BaseAddress = new Uri(SettingsStaticStorage.AllButtonsConfig.AzureFunctionBaseUrl);
                    Task.Factory.StartNew(() => { responseMessage = clientAction(client); }).WaitWithPumping();
                }
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - share API request failed:" + Environment.NewLine + ex.Message);
            }

            // Reached after a failure too, because the catch above only reports the error, so the
            // busy state is always cleared.
            IsWorking = false;
            if (string.IsNullOrWhiteSpace(responseMessage))
                return;

            ConfirmationMessage = responseMessage;
            ConfirmationLabelVisibility = Visibility.Visible;
            // The reset runs on a worker thread after 4000 ms, so it is marshalled through the
            // dispatcher; it also clears IsErrorMessage so the next message starts out neutral.
            Task.Factory.StartNew(() => { Thread.Sleep(4000); UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(DispatcherPriority.Background, (Action)(() => { ConfirmationLabelVisibility = Visibility.Collapsed; IsErrorMessage = false; })); }).WaitWithPumping();
        }

        private void InitializeCommands()
        {
            ShareCommand = new RelayCommand(ShareCommandExecuted);
            CopyDeepLinkCommand = new RelayCommand(CopyDeepLinkCommandExecuted);
            SaveShareKeyCommand = new RelayCommand(SaveShareKeyCommandExecuted);
            EmailDeepLinkCommand = new RelayCommand(EmailDeepLinkCommandExecuted);
            StopSharingCommand = new RelayCommand(StopSharingCommandExecuted);
            RefreshShareKeyCommand = new RelayCommand(RefreshShareKeyCommandExecuted);
        }

        /// <summary>
        /// Asks the API for a fresh share key and reads its newCode field from the JSON body. A
        /// non-success status is ignored silently. The lambda always returns null, so no
        /// confirmation label appears.
        /// </summary>
        private void RefreshShareKeyCommandExecuted(object obj)
        {
            HttpCall(client =>
            {
                var response = client.GetAsync("api/ShareSecurityCodeGenerator").Result;
                if (!response.IsSuccessStatusCode)
                    return null;

                var content = response.Content.ReadAsStringAsync().Result;
                ShareSecurityCode = JsonConvert.DeserializeObject<dynamic>(content)?.newCode;
                OnPropertyChanged(nameof(ShareSecurityCode));
                return null;
            });
        }

        /// <summary>
        /// Only acts when a record exists for the selected option. The local lookup matches the
        /// button name and option, and for share-key records also the key stored in settings rather
        /// than the dialog's current ShareSecurityCode.
        /// </summary>
        private void StopSharingCommandExecuted(object obj)
        {
            if (!IsUpdate)
                return;

            var currentRecord = SharedScripts.FirstOrDefault(a => a.ScriptName.Equals(ButtonConfig.ButtonName) && a.ShareOption == SelectedShareOption && 
                                                        (a.ShareOption == ShareScriptOption.DeepLink || a.ShareSecurityCode.Equals(SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode)));
            if (currentRecord == null)
            {
                UIHelper.Instance.ShowMessageBox("Current shared record not found in local json file");
                return;
            }

            var recordId = currentRecord.RecordId;
            // Deep-link records are addressed on the server with the literal key "DeepLink", the
            // same value ShareCommandExecuted stores locally for them.
            var securityCode = SelectedShareOption == ShareScriptOption.DeepLink ? "DeepLink" : ShareSecurityCode;
            // EscapeDataString throws on null, hence the guard; a key such as "a b" is sent as
            // "a%20b".
            if (!string.IsNullOrEmpty(securityCode))
                securityCode = Uri.EscapeDataString(securityCode);
            var urlQuery = $"shareKey={securityCode}&recordId={recordId}";

            HttpCall(client =>
            {
                var response = client.DeleteAsync("api/ScriptShare/delete?" + urlQuery).Result;
                string result;
                if (response.IsSuccessStatusCode)
                {
                    // Local data is removed and saved only after the server confirms the delete,
                    // so a failed delete leaves the local file unchanged.
                    SharedScripts.Remove(currentRecord);
                    _shareImportFactory.SaveLocalSharedScripts();
                    IsErrorMessage = false;
                    result = "Shared record has been deleted";
                    // Only the state for the option just deleted is reset; the other option's
                    // record and panel stay as they are.
                    if (SelectedShareOption == ShareScriptOption.DeepLink)
                    {
                        DeepLinkPanelVisibility = Visibility.Collapsed;
                        DeepLinkWithRecordId = String.Empty;
                        _currentSharedScriptWithDeepLink = null;
                    }
                    else
                    {
                        _currentSharedScriptWithKey = null;
                    }
                    OnPropertyChanged(nameof(IsUpdate));
                    _shareImportFactory.UpdateSmartButtonsShareIcon(null);
                }
                else
                {
                    IsErrorMessage = true;
                    result = $"Delete shared record failed: {response.ReasonPhrase} ({response.StatusCode})";
                }
                
                return result;
            });
        }

        /// <summary>
        /// Ignores calls whose parameter is not a Button or whose key fails the factory's
        /// validation. The factory receives the icon name, the button, a lambda that clears
        /// IsWorking and a lambda that saves the key.
        /// </summary>
        private void SaveShareKeyCommandExecuted(object obj)
        {
            if (!(obj is Button button) || !_shareImportFactory.ValidateSharedSecurityCode(ShareSecurityCode)) 
                return;
            IsWorking = true;
            _shareImportFactory.RunButtonWithIcoAnimation("SaveImage", button, () => { IsWorking = false; }, () =>
            {
                _shareImportFactory.SaveShareKey(ShareSecurityCode);
            });
        }

        private void CopyDeepLinkCommandExecuted(object obj)
        {
            if (!(obj is Button btn))
                return;
            IsWorking = true;
            _shareImportFactory.RunButtonWithIcoAnimation("CopyImage", btn, () => { IsWorking = false; }, () =>
            {
                // A button tagged "ShareKey" copies the share key; any other button copies the
                // deep link.
                Clipboard.SetText(btn.Tag != null && btn.Tag.Equals("ShareKey")  ? ShareSecurityCode : _deepLinkWithRecordId);
            });
        }

        /// <summary>
        /// Builds a mailto URL with no recipient and hands it to the shell, so the default mail
        /// handler opens a draft. The Tag check works the same way as in the copy command.
        /// </summary>
        private void EmailDeepLinkCommandExecuted(object obj)
        {
            if (!(obj is Button btn))
                return;
            var isShareKey = btn.Tag != null && btn.Tag.Equals("ShareKey");
            IsWorking = true;
            _shareImportFactory.RunButtonWithIcoAnimation("EmailImage", btn, () => { IsWorking = false; }, () =>
            {
                var typeName = isShareKey ? "share key" : $"share link - {ButtonConfig.ButtonName}";
                var subject = HttpUtility.UrlPathEncode("Smart Buttons - " + typeName);
                // The templates already hold %0D%0A line breaks; UrlPathEncode turns spaces into
                // %20 and leaves those sequences as they are.
                var linkTemplate = "I am sharing my Smart Buttons script (<BUTTONNAME>) with you.%0D%0A%0D%0A" +
                                   "COPY and PASTE the link to the Smartpoint Terminal window and press enter to submit. " +
                                   $"The Smart Buttons script will be added automatically at the bottom of your personal scripts list.%0D%0A%0D%0A<SHARELINK>%0D%0A%0D%0A";
                var keyTemplate = "Hello!%0D%0A%0D%0A" +
                                  "I am sending you my Smart Buttons SHARE KEY.%0D%0A" +
                                  "It will allow you to import all button scripts that will be shared using this KEY.%0D%0A" +
                                  "Please copy and paste below SHARE KEY to your Smart Buttons settings - then click on IMPORT button to see what scripts you can import." +
                                  $"%0D%0A%0D%0A<SHAREKEY>%0D%0A%0D%0ABest Regards!";
                var body = HttpUtility.UrlPathEncode((isShareKey ? keyTemplate: linkTemplate).Replace("<BUTTONNAME>", ButtonConfig.ButtonName)
                    .Replace("<DESCRIPTION>", ButtonConfig.Description).Replace("<SHARELINK>", DeepLinkWithRecordId).Replace("<SHAREKEY>", ShareSecurityCode));
                Process.Start($"mailto:?subject={subject}&body={body}");
            });
        }

        /// <summary>
        /// Blank key with the SecurityKey option: the user may cancel; choosing OK carries on with
        /// the blank key, and a code returned by the server in NewSecurityCode is then adopted
        /// below.
        /// </summary>
        private void ShareCommandExecuted(object obj)
        {
            if (string.IsNullOrWhiteSpace(ShareSecurityCode) && SelectedShareOption == ShareScriptOption.SecurityKey)
            {
                var messages = new List<string>
                {
                    "Could not find 'SHARING KEY' in your settings.",
                    "If you want to auto generate new KEY click OK.",
                    "Otherwise click CANCEL and set 'SHARING KEY' in SmartButtons Setting Window.",
                    "Share/Import feature works for all terminals with same 'SHARING KEY'.",
                    "Please make sure that all members of your teem will have same 'SHARING KEY' as you.",
                    "Optionally you can share this button as 'Deep link' option (CANCEL and select 'Deep link' radio button)"
                };
                var shareResult = UIHelper.Instance.ShowMessageBox(string.Join(Environment.NewLine, messages), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (shareResult == MessageBoxResult.Cancel)
                    return;
            }

            // RecordId comes from the current record, so it is null on a first share. The script
            // is the button's XML compressed into a string.
            var scriptToShare = new ShareScriptModel
            {
                RecordId = CurrentSharedRecord?.RecordId,
                ScriptName = ButtonConfig.ButtonName,
                Description = ButtonConfig.Description,
                Script = CompressStringHelper.Compress(ButtonConfig.Xml.ToString()),
                Pcc = Plugin.CurrentPcc,
                ShareOption = SelectedShareOption,
                ShareSecurityCode = ShareSecurityCode
            };

            HttpResponseMessage response = null;
            HttpCall(client =>
            {
                var postData = new StringContent(JsonConvert.SerializeObject(scriptToShare), Encoding.UTF8, "application/json");
                // A current record whose RecordId is blank still goes to insert, which creates a
                // new server record.
                var isUpdate = CurrentSharedRecord != null && !string.IsNullOrWhiteSpace(CurrentSharedRecord.RecordId);
                var endpoint = isUpdate ? "update" : "insert";
                response = client.PostAsync($"api/ScriptShare/{endpoint}", postData).Result;
                var resultString = string.Empty;
                if (response.IsSuccessStatusCode)
                {
                    var resultContent = response.Content.ReadAsStringAsync().Result;
                    var data = JsonConvert.DeserializeObject<SharedScriptRecordResponse>(resultContent);
                    // A server-issued key replaces the dialog's key, so later stop-sharing and
                    // email actions use it.
                    if (!string.IsNullOrWhiteSpace(data.NewSecurityCode))
                    {
                        ShareSecurityCode = data.NewSecurityCode;
                    }

                    var addedRecord = data.SharedScriptRecord;
                    // Deep links are built by filling the settings format string with the new
                    // record id; a share-key record only becomes the current key record.
                    if (scriptToShare.ShareOption == ShareScriptOption.DeepLink)
                    {
                        DeepLinkPanelVisibility = Visibility.Visible;
                        DeepLinkWithRecordId = string.Format(SettingsStaticStorage.ShareDeepLinkFormat, addedRecord.RecordId);
                        _currentSharedScriptWithDeepLink = addedRecord;
                    }
                    else
                    {
                        _currentSharedScriptWithKey = addedRecord;
                    }
                    OnPropertyChanged(nameof(IsUpdate));

                    // The key written to the local file is "DeepLink" for deep-link records,
                    // matching the shareKey value StopSharingCommandExecuted sends.
                    var securityCode = SelectedShareOption == ShareScriptOption.DeepLink ? "DeepLink" : ShareSecurityCode;
                    _shareImportFactory.AddShareInfoToLocalFile(addedRecord, ButtonConfig.ButtonName, securityCode);
                    // An insert leaves resultString empty, so HttpCall shows no confirmation label
                    // for it; only updates get a success message.
                    if (isUpdate)
                    {
                        resultString = "Successfully updated.";
                    }

                    IsErrorMessage = false;

                    _shareImportFactory.UpdateSmartButtonsShareIcon(null);

                    // Logs button name, option, insert/update flag, record id and the returned
                    // record's Pcc as an info telemetry event.
                    var customEvent = new Dictionary<string, object> {{ "ButtonName", ButtonConfig.ButtonName }, { "ShareScriptOption", SelectedShareOption.ToString() },
                        { "IsUpdate", isUpdate }, { "RecordId", addedRecord.RecordId }, { "OriginPcc", addedRecord.Pcc }};
                    SbTelemetryHelper.Instance.Log(Fenvato.Logging.TraceCustomEvent.EventType.Info, "Share Script Log", customEvent);
                }
                else
                {
                    // Tries to read an "error" field from the failure body; parse failures are
                    // swallowed so that the generic message below is used.
                    var errorMessage = string.Empty;
                    try
                    {
                        var content = response.Content.ReadAsStringAsync().Result;
                        errorMessage = JsonConvert.DeserializeObject<dynamic>(content)?.error;
                    }
                    catch { }

                    IsErrorMessage = true;
                    // Without a server message the user gets a warning box with the status code.
                    // Otherwise the server's text becomes the confirmation message, flagged as an
                    // error.
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        resultString = "Share script request failed.";
                        UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - Share script", new List<string> { resultString, $"Response status code: {response.StatusCode}" }, MessageBoxImage.Warning);
                    }
                    else
                    {
                        resultString = errorMessage;
                    }
                }
                return resultString;
            });
        }

        /// <summary>
        /// Reloads the factory's data and keeps the records for this button: deep-link records,
        /// plus share-key records whose key equals the one in settings. The first record of each
        /// option is refreshed from the API, which may set the current records. If no deep-link
        /// record results, ShareCommandExecuted(null) shares under the selected option, the
        /// DeepLink default on a fresh instance. Otherwise the existing link is shown.
        /// </summary>
        internal void LoadSharedScriptsData()
        {
            try
            {
                _shareImportFactory.LoadSharedScriptsData();
                var allRecordsForCurrentButton = SharedScripts.Where(a => a.ScriptName.Equals(ButtonConfig.ButtonName) &&
                                                                          (a.ShareOption == ShareScriptOption.DeepLink || a.ShareSecurityCode.Equals(SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode))).ToArray();
                var deepLinkRecord = allRecordsForCurrentButton.FirstOrDefault(a => a.ShareOption == ShareScriptOption.DeepLink);
                if (deepLinkRecord != null)
                    UpdateLocalSharedRecordFromApi(deepLinkRecord);

                var shareKeyRecord = allRecordsForCurrentButton.FirstOrDefault(a => a.ShareOption == ShareScriptOption.SecurityKey);
                if (shareKeyRecord != null)
                    UpdateLocalSharedRecordFromApi(shareKeyRecord);

                OnPropertyChanged(nameof(IsUpdate));

                if (_currentSharedScriptWithDeepLink == null)
                {
                    ShareCommandExecuted(null);
                }
                else
                {
                    DeepLinkPanelVisibility = Visibility.Visible;
                    DeepLinkWithRecordId = string.Format(SettingsStaticStorage.ShareDeepLinkFormat, _currentSharedScriptWithDeepLink.RecordId);
                }

            }
            catch (Exception ex)
            {
                var message = $"Loading shared scripts local data failed: {ex.Message}";
                UIHelper.Instance.ShowMessageBox(message);
                var customEvent = new Dictionary<string, object> { { "ErrorMessage", message } };
                SbTelemetryHelper.Instance.Log(Fenvato.Logging.TraceCustomEvent.EventType.Warning, "Shared Scripts Load Exception", customEvent);
            }
        }

        /// <summary>
        /// Queries the server with the record's own stored key, escaped as in
        /// StopSharingCommandExecuted. The lambda always returns null, so this refresh never shows
        /// a confirmation label.
        /// </summary>
        private void UpdateLocalSharedRecordFromApi(ShareScriptModel sharedScript)
        {
            var securityCode = sharedScript.ShareSecurityCode;
            if (!string.IsNullOrEmpty(securityCode))
                securityCode = Uri.EscapeDataString(securityCode);
            var urlQuery = $"shareKey={securityCode}&recordId={sharedScript.RecordId}";

            HttpCall(client =>
            {
                var response = client.GetAsync("api/ScriptShare/getData?" + urlQuery).Result;
                if (response.IsSuccessStatusCode)
                {
                    var resultContent = response.Content.ReadAsStringAsync().Result;
                    var data = JsonConvert.DeserializeObject<SharedScriptRecordResponse>(resultContent);
                    var localRecord = SharedScripts.FirstOrDefault(a => a.RecordId.Equals(sharedScript.RecordId));
                    // dataRecord and data.SharedScriptRecord are the same object, so the entry
                    // stored in the local list also has its Script cleared.
                    if (data != null && data.Success)
                    {
                        var dataRecord = data.SharedScriptRecord;
                        dataRecord.Script = null;

                        SharedScripts[SharedScripts.IndexOf(localRecord)] = data.SharedScriptRecord;

                        if (sharedScript.ShareOption == ShareScriptOption.DeepLink)
                        {
                            _currentSharedScriptWithDeepLink = dataRecord;
                        }
                        if (sharedScript.ShareOption == ShareScriptOption.SecurityKey)
                        {
                            _currentSharedScriptWithKey = dataRecord;
                        }
                    }
                    else
                    {
                        // The HTTP call succeeded but the server reported no data, so the local
                        // copy is dropped. In both branches the list is saved afterwards.
                        SharedScripts.Remove(localRecord);
                    }
                    _shareImportFactory.SaveLocalSharedScripts();
                }
                else
                {
                    // On an HTTP failure the local record stays unchanged, and a warning appears
                    // only if the body carries an "error" field.
                    var content = response.Content.ReadAsStringAsync().Result;
                    string errorMessage = JsonConvert.DeserializeObject<dynamic>(content)?.error;
                    if (errorMessage != null)
                    {
                        UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - sharing error",
                                                         new List<string> { $"Shared record type: {sharedScript.ShareOption}", errorMessage },
                                                         MessageBoxImage.Warning);
                    }
                }
                return null;
            });
        }
    }
}
