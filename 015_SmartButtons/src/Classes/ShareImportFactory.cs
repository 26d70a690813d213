/*
 * Manages sharing and importing of button scripts for the personal buttons list. Shared-script
 * records are kept in SharedScripts, which is loaded from and saved to a JSON file in the configs
 * folder, and they set each personal button's IsShared flag through UpdateSmartButtonsShareIcon.
 * An import comes either from a share API response, whose compressed script is unpacked, or from
 * an XML file holding one ButtonConf element or a root with several. Both paths end in
 * AddImportedXmlScript, which settles name clashes with the user, writes the XML into the personal
 * buttons config file and registers the new button. Many failures are caught and reported through
 * message boxes, terminal text or telemetry.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using SmartButtons.Telemetry;
using SmartButtons.ViewModels;
using SmartButtonsCommon;
using Fenvato.Logging;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Classes
{
    public class ShareImportFactory
    {
        /// <summary>
        /// View model that AddImportedXmlScript uses to remove an overridden button and to create
        /// and register the imported one.
        /// </summary>
        private readonly ButtonsVm _buttonsVm;

        /// <summary>
        /// The const it uses is a compile-time constant, so declaring it afterwards does not leave
        /// it unset during static initialization.
        /// </summary>
        internal static string SharedScriptsLocalFilePath = Path.Combine(Plugin.SmartButtonsConfigsFolder, SharedScriptsFileName);
        private const string SharedScriptsFileName = "SharedScripts.json";
        /// <summary>
        /// In-memory shared-script records. LoadSharedScriptsData and AddShareInfoToLocalFile
        /// replace the whole list, and SaveLocalSharedScripts writes it back.
        /// </summary>
        internal List<ShareScriptModel> SharedScripts = new List<ShareScriptModel>();

        /// <summary>The share API used when the settings name none (setting AzureFunctionBaseUrl).</summary>
        internal static string DefaultAzureFunctionBaseUrl => Properties.Settings.Default.AzureFunctionBaseUrl;

        public ShareImportFactory(ButtonsVm buttonsVm)
        {
            _buttonsVm = buttonsVm;
        }

        /// <summary>
        /// Fills SharedScripts from the file, or with an empty list when there is no file, then
        /// refreshes the shared flag on personal buttons. A failure while reading, deserializing or
        /// refreshing leaves an empty list and is logged to telemetry only, with no message box.
        /// </summary>
        internal void LoadSharedScriptsData()
        {
            try
            {
                if (File.Exists(SharedScriptsLocalFilePath))
                {
                    var fileText = File.ReadAllText(SharedScriptsLocalFilePath);
                    SharedScripts = JsonConvert.DeserializeObject<List<ShareScriptModel>>(fileText);
                }
                else
                {
                    SharedScripts = new List<ShareScriptModel>();
                }

                // With no argument, every personal button is checked again against SharedScripts.
                UpdateSmartButtonsShareIcon();
            }
            catch (Exception ex)
            {
                SharedScripts = new List<ShareScriptModel>();
                var properties = new Dictionary<string, object>() { { "ErrorMessage", $"Method 'LoadSharedScriptsData' failed: {ex.GetFullMessage()}" } };
                SbTelemetryHelper.Instance.Log(TraceCustomEvent.EventType.Error, "Shared Scripts Load Exception", properties);
            }
        }

        /// <summary>
        /// A button counts as shared when some record with its ButtonName has the ShareSecurityCode
        /// "Shared" or the key stored in AllButtonsConfig. With no argument, all personal buttons
        /// are checked against SharedScripts. When a list is passed, matching uses that list, and
        /// only buttons whose labelText names a script that SharedScripts holds solely under the
        /// SecurityKey option are updated.
        /// </summary>
        internal void UpdateSmartButtonsShareIcon(List<ShareScriptModel> sharedScripts = null)
        {
            // Keeps the names whose records all share one ShareOption, and that option is
            // SecurityKey. For example, a script with one SecurityKey record and one Shared record
            // is left out because its group has two options.
            var scriptsWithSharedKeysOnly = SharedScripts.GroupBy(a => a.ScriptName).Where(a => a.GroupBy(g => g.ShareOption).Count() == 1 && a.First().ShareOption == ShareScriptOption.SecurityKey).Select(a => a.Key).ToArray();
            var allSharedScripts = sharedScripts ?? SharedScripts;
            foreach (var magicButton in WindowsContext.PersonalButtonsCollection.Where(a => sharedScripts == null || scriptsWithSharedKeysOnly.Contains(a.labelText)))
            {
                magicButton.IsShared = allSharedScripts.Any(a => a.ScriptName == magicButton.ButtonConfig.ButtonName && (a.ShareSecurityCode.Equals(ShareScriptOption.Shared.ToString()) ||
                                                                                                                          a.ShareSecurityCode.Equals(SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode)));
            }
        }

        internal void SaveLocalSharedScripts()
        {
            try
            {
                var json = JsonConvert.SerializeObject(SharedScripts);
                File.WriteAllText(SharedScriptsLocalFilePath, json);
            }
            catch (Exception exception)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - sharing error", new List<string> { "Save shared scripts to local config failed:", exception.Message }, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Ignores a missing response or one with a blank share code or record id. Otherwise it
        /// drops expired records, then replaces the record with the same button name and the given
        /// security code in place, or appends a new one, and saves the list.
        /// </summary>
        internal void AddShareInfoToLocalFile(ShareScriptModel responseRecord, string buttonName, string securityCode)
        {
            if (responseRecord == null || string.IsNullOrWhiteSpace(responseRecord.ShareSecurityCode) || string.IsNullOrWhiteSpace(responseRecord.RecordId))
                return;
            var todayUtc = DateTime.UtcNow;
            // Keeps only records whose ExpirationDateTime is still later than now in UTC, so the
            // list is pruned on every add.
            SharedScripts = SharedScripts.Where(a => a.ExpirationDateTime > todayUtc).ToList();
            var alreadyExistingSharedScript = SharedScripts.FirstOrDefault(a => a.ScriptName.Equals(buttonName) && a.ShareSecurityCode.Equals(securityCode));
            // The script body is cleared before storing, so the local file keeps only sharing
            // metadata.
            responseRecord.Script = null;
            if (alreadyExistingSharedScript != null)
            {
                var index = SharedScripts.IndexOf(alreadyExistingSharedScript);
                SharedScripts[index] = responseRecord;
            }
            else
            {
                SharedScripts.Add(responseRecord);
            }
            SaveLocalSharedScripts();
        }

        /// <summary>
        /// The entry must be at least as long as "SBIMPORT:", or Substring throws. The rest of the
        /// entry is treated as a file path. An id made of 18 digits, an underscore and a GUID gets
        /// a message and is not imported.
        /// </summary>
        internal void ImportButtonFromDeepLink(string terminalEntry)
        {
            var urlId = terminalEntry.Substring("SBIMPORT:".Length).Trim();
            // Matches 18 digits and an underscore, then a GUID with optional braces or parentheses
            // and optional hyphens, ignoring case.
            if (Regex.IsMatch(urlId, @"^\d{18}_[{(]?[0-9A-F]{8}[-]?(?:[0-9A-F]{4}[-]?){3}[0-9A-F]{12}[)}]?$", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - Invalid file path", new List<string>() { "Deep Link is no longer supported.", "Please provide a file path to XML script.", "Example: SBIMPORT:C:\\SmartButtonsScripts\\MyFavoriteScript.XML" }, MessageBoxImage.Exclamation);
                return;
            }
            ImportScriptByFilePath(urlId);
        }

        /// <summary>
        /// Blocks on a GET to getData, relative to the client's base address. A null shareKey is
        /// sent as "Shared", and the record id is lower-cased. If the request fails, it shows a
        /// message box, logs telemetry and returns null.
        /// </summary>
        internal HttpResponseMessage GetDataShareApi(HttpClient client, string recordId, string shareKey = null)
        {
            HttpResponseMessage response = null;
            try
            {
                var urlParam = Uri.EscapeDataString(shareKey ?? ShareScriptOption.Shared.ToString());
                response = client.GetAsync($"api/ScriptShare/getData?shareKey={urlParam}&recordId={recordId.ToLower()}").Result;
            }
            catch (Exception ex)
            {
                var message = new List<string>() { "HTTP import request failed!", ex.GetFullMessage() };
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - script import", message, MessageBoxImage.Exclamation);
                var properties = new Dictionary<string, object>() { { "ErrorMessage", String.Join(Environment.NewLine, message) } };
                SbTelemetryHelper.Instance.Log(TraceCustomEvent.EventType.Error, "Error Fetching DeepLink", properties);
            }
            return response;
        }

        /// <summary>
        /// Returns null after a successful import, a single line when the user cancels, and
        /// otherwise the warning lines, which are also shown unless showWarningMessages is false. A
        /// non-success status and a response with Success false both give the not-found warning.
        /// </summary>
        public List<string> ProcessSharingApiResponse(HttpResponseMessage response, bool showWarningMessages = true)
        {
            try
            {
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = response.Content.ReadAsStringAsync().Result;
                    var recordResponse = JsonConvert.DeserializeObject<SharedScriptRecordResponse>(responseContent);
                    if (recordResponse != null && recordResponse.Success)
                    {
                        AddImportedScript(recordResponse, out var canceled);
                        return canceled ? new List<string> { "Operation has been canceled" } : null;
                    }
                }
                var warningText = new List<string> { "Script not found. The Link could expired", "(The Import Link is valid for 15 days from the date it was generated)." };
                if (showWarningMessages)
                    UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - script import", warningText, MessageBoxImage.Exclamation);
                return warningText;
            }
            catch (Exception ex)
            {
                // A null response ends up here through the IsSuccessStatusCode access, and the
                // null-conditional operators then leave the status fields empty. Exceptions from
                // parsing or importing land here too.
                var exceptionMessage = new List<string>
                    {"Button script import failed:", $"Status code: {response?.StatusCode} ({response?.ReasonPhrase})", ex.Message};
                if (showWarningMessages)
                    UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - script import", exceptionMessage, MessageBoxImage.Exclamation);
                return exceptionMessage;
            }
        }

        /// <summary>
        /// Script holds a compressed XML string, which is decompressed and parsed before taking the
        /// XML import path.
        /// </summary>
        public void AddImportedScript(SharedScriptRecordResponse recordResponse, out bool canceled)
        {
            var btnXml = XElement.Parse(CompressStringHelper.Decompress(recordResponse.SharedScriptRecord.Script));
            AddImportedXmlScript(btnXml, out canceled);
        }

        /// <summary>
        /// When the name already exists among visible or hidden personal buttons, the user can
        /// override it, import a renamed copy or cancel. canceled is true only for cancel. The
        /// element is then appended to the personal config file, saved, and added to the UI,
        /// AllPersonalConfigs and the ordinal list.
        /// </summary>
        public void AddImportedXmlScript(XElement btnXml, out bool canceled)
        {
            canceled = false;
            var btnConfig = Helper.GenerateButtonsConfig(btnXml);
            var hiddenButton = ButtonsVm.OrdinalConfig.HiddenButtonsList.FirstOrDefault(a => a.buttonType == ButtonType.personal && a.magicButton.labelText.Equals(btnConfig.ButtonName));
            var personalButton = WindowsContext.PersonalButtonsCollection.FirstOrDefault(a => a.labelText.Equals(btnConfig.ButtonName));
            if (personalButton != null || hiddenButton != null)
            {
                var hidden = hiddenButton != null ? " (hidden)" : string.Empty;
                var overrideDecision = UIHelper.Instance.ShowMessageBox($"Button script name you are importing exists{hidden} already." +
                                                                        $"{Environment.NewLine}Button name: '{btnConfig.ButtonName}'" +
                                                                        $"{Environment.NewLine}{Environment.NewLine}Click 'YES' to continue and override your current script." +
                                                                        $"{Environment.NewLine}Click 'NO' to import a copy (suffix '_Copy' will be added)." +
                                                                        $"{Environment.NewLine}Click 'CANCEL' to ignore import operation.", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (overrideDecision == MessageBoxResult.Cancel)
                {
                    canceled = true;
                    return;
                }
                if (overrideDecision == MessageBoxResult.Yes)
                {
                    // If the name is both visible and hidden, the visible button is removed.
                    if (personalButton != null)
                        _buttonsVm.RemoveButton(personalButton);
                    else _buttonsVm.RemoveButton(hiddenButton.magicButton);
                }
                else if (overrideDecision == MessageBoxResult.No)
                {
                    // Adds "_Copy" until no visible personal button has the name. With "Report"
                    // and "Report_Copy" present, the result is "Report_Copy_Copy".
                    var newName = btnConfig.ButtonName;
                    do
                    {
                        newName += "_Copy";
                    } while (WindowsContext.PersonalButtonsCollection.FirstOrDefault(a => a.labelText.Equals(newName)) != null);
                    btnConfig.ButtonName = newName;
                    // The XML attribute is renamed too, because that element is what gets written
                    // to the config file.
                    btnConfig.Xml.AttributeIC("ButtonName").SetValue(newName);
                }
            }
            var errorMessage = string.Empty;
            // GetXmlConfig reports failure through errorMessage, and nothing is added unless it
            // stays empty.
            var xDocument = Helper.GetXmlConfig(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath, ref errorMessage);
            if (string.IsNullOrEmpty(errorMessage))
            {
                xDocument.Root?.Add(btnConfig.Xml);
                xDocument.Save(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath);
                _buttonsVm.CreateMagicButtonAndAddToUi(btnConfig, ButtonType.personal);
                _buttonsVm.AllPersonalConfigs.Add(btnConfig);
                // With 4 entries already in Kolejnosc, the new entry gets Ordinal 5 and goes last.
                ButtonsVm.OrdinalConfig.Kolejnosc.Add(new OrdinalData { IsEnabled = true, ButtonName = btnConfig.ButtonName, ButtonType = ButtonType.personal.ToString(), Ordinal = ButtonsVm.OrdinalConfig.Kolejnosc.Count + 1 });
            }
            else UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - XML buttons config update failed:" + Environment.NewLine + errorMessage);
        }

        public void ImportScriptCommandExecute(object obj)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog { Filter = "XML File (*.xml)|*.xml", Title = "Import Fenvato Smart Buttons XML script(s)" };
            if (dlg.ShowDialog() != true)
                return;
            var fileName = dlg.FileName;
            ImportScriptByFilePath(fileName);
        }

        /// <summary>
        /// Reports a missing file in the current terminal control, and read or syntax errors in
        /// message boxes.
        /// </summary>
        public void ImportScriptByFilePath(string filePath)
        {
            var teControl = UIHelper.Instance.CurrentTEControl;

            // The multi-script path passes "nothing imported" as canceled, so the success message
            // appears when at least one script was imported.
            void ShowConfirmationMessage(bool canceled)
            {
                if (canceled)
                    return;
                UIHelper.Instance.ClearContent(teControl);
                UIHelper.Instance.AddMessageInTerminal("Script(s) imported successfully.".ToUpper(), teControl);
                UIHelper.Instance.SetFocusToTEControl(teControl);
            }

            if (!File.Exists(filePath))
            {
                UIHelper.Instance.ClearContent(teControl);
                UIHelper.Instance.AddMessageInTerminal("INVALID FILE NAME OR LOCATION", teControl);
                UIHelper.Instance.SetFocusToTEControl(teControl);
                return;
            }
            string content;
            try
            {
                content = File.ReadAllText(filePath);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message", new List<string> { "Import failed.", $"Error occurred while reading script file [{filePath}].", "Most probably you don't have proper access rights.", ex.GetFullMessage() }, MessageBoxImage.Exclamation);
                return;
            }
            XElement btnXmlConfig;
            try
            {
                btnXmlConfig = XElement.Parse(content);
            }
            catch (Exception e1)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message", new List<string> { "Import failed - file structure contains improper syntax.", e1.GetFullMessage() }, MessageBoxImage.Exclamation);
                return;
            }

            // Covers a root not named ButtonConf whose children are all ButtonConf. All is true
            // when there are no children, so an empty root lands here, imports nothing and shows
            // no message.
            if (btnXmlConfig.Name != "ButtonConf" && btnXmlConfig.Elements().All(a => a.Name == "ButtonConf"))
            {
                var anyImported = false;
                foreach (var buttonConfXml in btnXmlConfig.Elements())
                {
                    AddImportedXmlScript(buttonConfXml, out var canceled);
                    if (!canceled)
                        anyImported = true;
                }
                ShowConfirmationMessage(!anyImported);
                return;
            }

            if (btnXmlConfig.Name == "ButtonConf")
            {
                AddImportedXmlScript(btnXmlConfig, out var canceled);
                ShowConfirmationMessage(canceled);
                return;
            }
            UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message",
                new List<string> { "Import failed - file structure contains improper format.", "If importing single script, root name should be 'ButtonConf'.", "If importing multiple scripts all elements under xml root should be 'ButtonConf'." }, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Sets the key in memory first, then serializes the whole AllButtonsConfig and saves it
        /// over the application config file. If saving fails, the in-memory key stays changed.
        /// </summary>
        public void SaveShareKey(string shareSecurityCode)
        {
            SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode = shareSecurityCode;
            try
            {
                // A null XmlResolver stops loading from resolving external resources.
                var xmlDoc = new System.Xml.XmlDocument { XmlResolver = null };
                var serialized = Helper.ConvertObjectToXmlString(SettingsStaticStorage.AllButtonsConfig);
                xmlDoc.LoadXml(serialized);
                xmlDoc.Save(Plugin.ApplicationConfigFilePath);
            }
            catch (Exception e)
            {
                UIHelper.Instance.ShowMessageBox("Sharing key save failed: " + e.Message);
            }
        }

        /// <summary>
        /// Disables the button and runs onClick. It then shows an "Ok" icon, or a warning icon if
        /// onClick threw, for about a second before restoring the image and re-enabling the button.
        /// If the named image is missing from the template, only workDone runs and onClick is
        /// skipped. Otherwise workDone runs after onClick whether or not it threw.
        /// </summary>
        internal void RunButtonWithIcoAnimation(string imageName, System.Windows.Controls.Control btn, Action workDone, Action onClick)
        {
            var copyImage = btn.Template.FindName(imageName, btn) as System.Windows.Controls.Image;
            if (copyImage == null)
            {
                workDone();
                return;
            }
            // A copy of the original source is kept so it can be put back after the temporary
            // icon.
            var currentSource = copyImage.Source.CloneCurrentValue();
            btn.IsEnabled = false;
            var newImage = "Ok";
            try
            {
                onClick();
            }
            catch (Exception ex)
            {
                newImage = "SpImages/Warning";
                MessageBox.Show("Fenvato Smart Buttons - share action error: " + ex.Message);
            }
            workDone();
            var newImagePath = "pack://application:,,,/0094.00.SmartButtons;component/Images/" + newImage + ".png";
            copyImage.Source = new BitmapImage(new Uri(newImagePath));
            // The delay runs off the UI thread, so the restore is sent back through the button's
            // dispatcher.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(1000);
                btn.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                    new Action(delegate
                    {
                        btn.IsEnabled = true;
                        copyImage.Source = currentSource;
                    }));
            }).WaitWithPumping();
        }

        /// <summary>
        /// Shows a message box when CommonHelper rejects the key.
        /// </summary>
        internal bool ValidateSharedSecurityCode(string shareSecurityCode)
        {
            if (CommonHelper.ValidateSecurityKey(shareSecurityCode))
                return true;
            UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons - share key validation", new List<string> { "Provided SHARE KEY is not valid!", "SHARE KEY should be GUID code (click auto generate button)" }, MessageBoxImage.Exclamation);
            return false;
        }
    }
}
