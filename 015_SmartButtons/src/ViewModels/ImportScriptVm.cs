/*
 * Lets the user browse and import scripts from two server lists: standard scripts from a fixed
 * endpoint, and scripts shared under a share key, which is either the configured key or a custom
 * one the user types. Every request goes through HttpCall. It raises IsWorking, runs the request
 * on a task while waiting with pumping, shows a message box on any exception, and then runs a
 * callback that clears IsWorking. HandleScriptListResponse turns each list response into a script
 * list, an error flag and a status text, which the view reads through SharedScripts,
 * FenvatoScripts, IsErrorMessage and ConfirmationMessage. Importing hands the chosen script to the
 * injected factory, then reports the outcome and logs a telemetry event on success.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using SmartButtons.Classes;
using SmartButtons.Telemetry;
using SmartButtonsCommon;
using Fenvato.Logging;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ViewModels
{
    public class ImportScriptVm : SimpleViewModelBase
    {
        #region Properties

        /// <summary>
        /// Supplies the share-key validation, the per-script download request, the processing of
        /// that response and the share-icon update on the personal buttons.
        /// </summary>
        private readonly ShareImportFactory _shareImportFactory;
        private bool _isWorking;
        private Visibility _confirmationLabelVisibility;
        private bool _isErrorMessage;
        private string _confirmationMessage;
        private bool _isCustomShareKey;
        private List<ShareScriptModel> _sharedScripts = new List<ShareScriptModel>();
        private List<ShareScriptModel> _fenvatoScripts = new List<ShareScriptModel>();
        private bool _tpStandardScriptsTabSelected;
        /// <summary>
        /// Set after the first load that a tab selection triggers, so later selections do not
        /// reload. OnViewLoaded loads the same list without setting it, so the first tab selection
        /// still loads once more.
        /// </summary>
        private bool _tpStandardScriptsFirstLoad;

        public List<ShareScriptModel> FenvatoScripts
        {
            get => _fenvatoScripts;
            set
            {
                _fenvatoScripts = value;
                OnPropertyChanged("FenvatoScripts");
            }
        }

        public bool TpStandardScriptsTabSelected
        {
            get => _tpStandardScriptsTabSelected;
            set
            {
                _tpStandardScriptsTabSelected = value;
                OnPropertyChanged("TpStandardScriptsTabSelected");
                if (_tpStandardScriptsTabSelected && !_tpStandardScriptsFirstLoad)
                {
                    ReloadFenvatoScriptsListCommandExecuted(null);
                    _tpStandardScriptsFirstLoad = true;
                }
            }
        }

        public bool IsCustomShareKey
        {
            get => _isCustomShareKey;
            set
            {
                _isCustomShareKey = value;
                // Runs before the change notification. It only acts when the box is being
                // unchecked, switching the shared list back to the configured key.
                ReloadOnCustomKeyUnchecked();
                OnPropertyChanged("IsCustomShareKey");
            }
        }

        public List<ShareScriptModel> SharedScripts
        {
            get => _sharedScripts;
            set
            {
                _sharedScripts = value;
                OnPropertyChanged("SharedScripts");
            }
        }

        public Visibility ConfirmationLabelVisibility
        {
            get => _confirmationLabelVisibility;
            set
            {
                _confirmationLabelVisibility = value;
                OnPropertyChanged("ConfirmationLabelVisibility");
            }
        }

        public string ConfirmationMessage
        {
            get => _confirmationMessage;
            set
            {
                _confirmationMessage = value;
                OnPropertyChanged("ConfirmationMessage");
            }
        }

        public bool IsWorking
        {
            get => _isWorking;
            set
            {
                _isWorking = value;
                OnPropertyChanged("IsWorking");
            }
        }

        /// <summary>
        /// Read from the settings once, when the view model is built, and raises no change
        /// notification; later typing replaces it through binding.
        /// </summary>
        public string CustomShareKey { get; set; } = SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode;

        public string LocalShareKey
        {
            // Read from the settings on every get, so it reflects the current configured key
            // rather than a copy.
            get => SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode;
        }

        public bool IsErrorMessage
        {
            get => _isErrorMessage;
            set
            {
                _isErrorMessage = value;
                OnPropertyChanged("IsErrorMessage");
            }
        }

        public ICommand ImportCommand { get; set; }

        public ICommand ReloadScriptsListCommand { get; set; }

        public ICommand ReloadFenvatoScriptsListCommand { get; set; }

        #endregion

        public ImportScriptVm(ShareImportFactory shareImportFactory)
        {
            _shareImportFactory = shareImportFactory;
            ImportCommand = new RelayCommand(ImportCommandExecuted);
            ReloadScriptsListCommand = new RelayCommand(ReloadScriptsListCommandExecuted);
            ReloadFenvatoScriptsListCommand = new RelayCommand(ReloadFenvatoScriptsListCommandExecuted);
        }

        private void ReloadFenvatoScriptsListCommandExecuted(object obj)
        {
            // Stays null when HttpCall catches an exception, and HandleScriptListResponse then
            // reports the load as failed.
            HttpResponseMessage listResponse = null;

            HttpCall(client =>
            {
                listResponse = client.GetAsync("api/ScriptShare/fenvatoStandardScript").Result;
            }, () => { IsWorking = false; });

            // Always passes isReload as true, so a successful load would read "reloaded" even on
            // the first load.
            var resultMessage = HandleScriptListResponse(true, listResponse, out var isError, out var fenvatoScripts, true);

            FenvatoScripts = fenvatoScripts;
            IsErrorMessage = isError;

            if (string.IsNullOrWhiteSpace(resultMessage))
            {
                return;
            }

            // On success the status text is cleared rather than shown, so loading the standard
            // list never leaves a success line behind.
            ConfirmationMessage = isError ? resultMessage : string.Empty;
        }

        private void ReloadScriptsListCommandExecuted(object obj)
        {
            LoadListOfSharedScripts(true);
        }

        private void ImportCommandExecuted(object obj)
        {
            // The command parameter is the list item the view passes in; anything that is not a
            // ShareScriptModel is ignored.
            var sharedScript = obj as ShareScriptModel;

            if (sharedScript == null)
            {
                return;
            }

            var isStandardScript = sharedScript.ShareOption == ShareScriptOption.FenvatoStandardScript;

            HttpResponseMessage response = null;

            HttpCall(client =>
            {
                // The record id and the item's own security code identify the script on the
                // server; the response is left to the factory to interpret.
                response = _shareImportFactory.GetDataShareApi(client, sharedScript.RecordId, sharedScript.ShareSecurityCode);
            }, workDone: () => { IsWorking = false; });

            // A null response means HttpCall already showed the exception in a message box, so no
            // status text is set here.
            if (response == null)
            {
                return;
            }

            // A null or empty result is treated as success; any entries are error lines that are
            // later shown joined by new lines.
            var errorMessages = _shareImportFactory.ProcessSharingApiResponse(response, false);

            if (isStandardScript)
            {
                // Builds a new list holding the same items, so the setter raises a change
                // notification and controls bound to the list refresh.
                FenvatoScripts = FenvatoScripts.Where(a => true).ToList();
            }

            if (!isStandardScript)
            {
                SharedScripts = SharedScripts.Where(a => true).ToList();
            }

            // Checks the shared list for every import, standard or not. The personal button is
            // matched by label text against the script name, and only the first match is flagged
            // as shared.
            if (SharedScripts.Any(a => a.RecordId.Equals(sharedScript.RecordId)))
            {
                var copiedButton = WindowsContext.PersonalButtonsCollection.FirstOrDefault(a => a.labelText == sharedScript.ScriptName);
                if (copiedButton != null)
                {
                    copiedButton.IsShared = true;
                }
            }

            if (errorMessages == null || !errorMessages.Any())
            {
                errorMessages = new List<string>()
                {
                    "Script '" + sharedScript.ScriptName + "' imported successfully."
                };

                var eventParameters = new Dictionary<string, object>
                {
                    { "ButtonName", sharedScript.ScriptName },
                    { "ShareScriptOption", sharedScript.ShareOption.ToString() },
                    { "RecordId", sharedScript.RecordId },
                    { "OriginPcc", sharedScript.Pcc }
                };

                // The KPI event records name, share option, record id and origin Pcc, and is
                // logged only when no error lines came back.
                SmartButtons.Telemetry.SbTelemetryHelper.Instance.Log(
                    TraceCustomEvent.EventType.KpiEvent,
                    "Import Script Log",
                    eventParameters
                    );

                IsErrorMessage = false;
            }
            else
            {
                IsErrorMessage = true;
            }

            // For example, two error lines "A" and "B" become "A" and "B" on separate lines of the
            // status label.
            ConfirmationMessage = string.Join(Environment.NewLine, errorMessages);

            ConfirmationLabelVisibility = Visibility.Visible;
        }

        internal void OnViewLoaded()
        {
            ReloadFenvatoScriptsListCommandExecuted(null);
        }

        private void ReloadOnCustomKeyUnchecked()
        {
            string currentKey = SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode;

            // With the custom key off and no configured key there is nothing to query, so the list
            // is just emptied.
            if (!_isCustomShareKey && string.IsNullOrEmpty(currentKey))
            {
                SharedScripts = new List<ShareScriptModel>();
                return;
            }

            if (!_isCustomShareKey && !string.IsNullOrEmpty(currentKey))
            {
                // An invalid configured key leaves the current list as it is, with no message.
                if (_shareImportFactory.ValidateSharedSecurityCode(currentKey))
                {
                    LoadListOfSharedScripts(true);
                }
            }
        }

        private void LoadListOfSharedScripts(bool isReload = false)
        {
            // Cleared first so that the early returns below leave no earlier error state behind.
            IsErrorMessage = false;

            // In custom-key mode an empty or invalid key empties the list without a message.
            if (_isCustomShareKey && string.IsNullOrEmpty(CustomShareKey))
            {
                SharedScripts = new List<ShareScriptModel>();
                return;
            }

            string shareKey = SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode;

            if (_isCustomShareKey)
            {
                if (!_shareImportFactory.ValidateSharedSecurityCode(CustomShareKey))
                {
                    SharedScripts = new List<ShareScriptModel>();
                    return;
                }

                shareKey = CustomShareKey;
            }

            if (!string.IsNullOrEmpty(shareKey))
            {
                // Escaped because the key is appended to a query string; for example "a b&c"
                // becomes "a%20b%26c".
                shareKey = Uri.EscapeDataString(shareKey);
            }

            // Reached only when custom-key mode is off and the settings hold no key, so no request
            // is sent.
            if (string.IsNullOrEmpty(shareKey))
            {
                IsErrorMessage = true;
                ConfirmationMessage = "You need to setup SHARE KEY first (in Settings Window)";
                return;
            }

            HttpResponseMessage listResponse = null;

            HttpCall(client =>
            {
                listResponse = client.GetAsync("api/ScriptShare/list?shareKey=" + shareKey).Result;
            }, () => { IsWorking = false; });

            // The first argument decides between "loaded" and "reloaded"; the list reload command
            // and the checkbox both pass true.
            var resultMessage = HandleScriptListResponse(isReload, listResponse, out var isError, out var sharedScripts);
            
            SharedScripts = sharedScripts;
            IsErrorMessage = isError;

            if (string.IsNullOrWhiteSpace(resultMessage))
            {
                return;
            }

            ConfirmationMessage = resultMessage;
        }

        private string HandleScriptListResponse(bool isReload, HttpResponseMessage listResponse, out bool hasError, out List<ShareScriptModel> scripts, bool isFenvatoScriptsReq = false)
        {
            hasError = false;
            scripts = new List<ShareScriptModel>();
            var pluralizationText = isFenvatoScriptsReq ? "standard" : "shared";

            // Covers the case where HttpCall caught an exception before any response was stored.
            if (listResponse == null)
            {
                hasError = true;
                return "Loading list of " + pluralizationText + " scripts failed";
            }

            if (listResponse.IsSuccessStatusCode)
            {
                var scriptListContent = listResponse.Content.ReadAsStringAsync().Result;

                SharedScriptsListResponse scriptListResponse = null;
                try
                {
                    // Malformed JSON is swallowed and leaves the result null, which falls through
                    // to the "no scripts" text below.
                    scriptListResponse = JsonConvert.DeserializeObject<SharedScriptsListResponse>(scriptListContent);
                }
                catch (JsonException)
                {
                }

                if (scriptListResponse != null && scriptListResponse.Success)
                {
                    scripts = scriptListResponse.SharedScripts;

                    // The share icons follow the agent's shared list, which a standard list load leaves as it is.
                    _shareImportFactory.UpdateSmartButtonsShareIcon(isFenvatoScriptsReq ? _sharedScripts : scripts);

                    // For example, a reload of the shared list yields "List of shared scripts
                    // reloaded successfully".
                    var reloadText = isReload ? "reloaded" : "loaded";
                    return $"List of {pluralizationText} scripts {reloadText} successfully";
                }

                // A successful HTTP status whose body is unreadable or reports Success as false is
                // shown as an empty list plus an error text.
                hasError = true;

                return isFenvatoScriptsReq ? "Currently Fenvato is not sharing any scripts" : "There is no scripts shared under provided SHARE KEY";
            }

            try
            {
                // For a failed status, the body is read as loose JSON only to log its error field.
                // Any failure while reading it or logging is swallowed, so the user still gets the
                // generic failure text.
                var listResponseContent = JsonConvert.DeserializeObject<dynamic>(listResponse.Content.ReadAsStringAsync().Result);

                var eventParameters = new Dictionary<string, object>
                {
                    { "ErrorMessage", string.Join(Environment.NewLine,
                        string.Format("Share API request 'api/ScriptShare/{0}' failed: {1}", isFenvatoScriptsReq ? "fenvatoStandardScripts" : "list", listResponseContent?.error))
                    }
                };

                SmartButtons.Telemetry.SbTelemetryHelper.Instance.Log(
                    TraceCustomEvent.EventType.Warning,
                    "Share API Request Failure",
                    eventParameters);
            }
            catch
            {
            }

            hasError = true;
            return "Loading list of " + pluralizationText + " scripts failed";
        }

        private void HttpCall(Action<HttpClient> clientAction, Action workDone)
        {
            // DoEvents lets the busy indicator render before the call blocks.
            IsWorking = true;
            CoreHelper.Instance.DoEvents();

            try
            {
                using (var handler = new System.Net.Http.WebRequestHandler())
                {
                    using (var client = new HttpClient(handler))
                    {
                        // The function key header and base address come from the settings on every
                        // call; a missing or malformed base URL throws here and lands in the
                        // catch.
                        client.DefaultRequestHeaders.Add("x-functions-key", SettingsStaticStorage.AllButtonsConfig.AzureFunctionAuthKey);
                        client.BaseAddress = new Uri(SettingsStaticStorage.AllButtonsConfig.AzureFunctionBaseUrl);
                        // The action runs on a task and is waited for through WaitWithPumping,
                        // which blocks this method until the action returns.
                        System.Threading.Tasks.Task.Factory
                            .StartNew(() => {
                                clientAction.Invoke(client);
                            })
                            .WaitWithPumping();
                    }
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is shown, and whatever output variable the action
                // would set stays null.
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - share API request failed:" + Environment.NewLine + exception.Message);
            }

            // Runs after both success and failure because the catch takes every exception; callers
            // pass a callback that clears IsWorking.
            workDone.Invoke();
        }
    }
}
