/*
 * Settings panel that loads the plugin configuration from an XML file into the shared
 * SettingsStaticStorage.AllButtonsConfig object, shows its values through bindable properties and
 * named controls, and writes edits back to the same file. The constructor sets itself as
 * DataContext, builds the named controls, resolves the Quick Menu XML path, then runs Load, which
 * reads or creates the file and calls LoadPluginSettings to fill the controls. Share-key commands
 * call an HTTP function endpoint, copy or email the key, or save it through ShareImportFactory. A
 * separate action merges button quick commands into the Quick Menu plugin's XML file. Save and
 * Cancel close the host window captured in UserControl_Loaded, so they need that event to have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.Telemetry;
using SmartButtons.ViewModels;
using SmartButtonsCommon;

namespace SmartButtons.Controls
{
    /// <summary>
    /// A implementation of user controller dialog for Setting Windows.
    /// </summary>
    public partial class SettingsWindow : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Host window, set in UserControl_Loaded; Save and Cancel close it, so both assume Loaded
        /// has already run.
        /// </summary>
        private Window _w;
        private bool _isWorking;
        private bool _isPasswordRequired;
        private bool _quickMenuExists;
        private bool _isTriggersDisable;
        private string _shareSecurityCode;
        private string _url;
        /// <summary>
        /// Share key as it stood when the control loaded (empty string if none);
        /// SaveShareKeyCommandExecuted compares against it to decide whether the share icon needs
        /// updating.
        /// </summary>
        private string _initialSharedKey;
        private string _triggerConfigFilePath;
        private string _personalButtonsConfigFilePath;
        private Brush _officeColorBrush;
        private Brush _personalColorBrush;
        private string _pluginVersionP;
        private string _login;

        /// <summary>
        /// Static hook that outside code can call to push a version string into PluginVersionP.
        /// Each constructor run overwrites it, so it targets the most recently created instance.
        /// </summary>
        public static Action<String> SetPluginVersion { get; set; }


        /// <summary>
        /// Set while an HTTP call or an animated button action runs. Every setter here raises
        /// PropertyChanged with a string literal, so a renamed property needs its literal renamed
        /// too, or bindings stop refreshing.
        /// </summary>
        public bool IsWorking
        {
            get => _isWorking;
            set
            {
                _isWorking = value;
                RaisePropertyChanged("IsWorking");
            }
        }

        public string ShareSecurityCode
        {
            get => _shareSecurityCode;
            set
            {
                _shareSecurityCode = value;
                RaisePropertyChanged("ShareSecurityCode");
            }
        }

        public ICommand CopyDeepLinkCommand { get; set; }
        public ICommand EmailDeepLinkCommand { get; set; }
        public ICommand RefreshShareKeyCommand { get; set; }
        public ICommand SaveShareKeyCommand { get; set; }

        public bool QuickMenuExists
        {
            get => _quickMenuExists;
            set
            {
                _quickMenuExists = value;
                RaisePropertyChanged("QuickMenuExists");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; it is assigned once in the constructor
        /// and read by the Quick Menu synchronization.
        /// </summary>
        public string QuickMenuXmlFilePath { get; set; }

        public string TriggerConfigFilePath
        {
            get => _triggerConfigFilePath;
            set
            {
                _triggerConfigFilePath = value;
                RaisePropertyChanged("TriggerConfigFilePath");
            }
        }

        public string PersonalButtonsConfigFilePath
        {
            get => _personalButtonsConfigFilePath;
            set
            {
                _personalButtonsConfigFilePath = value;
                RaisePropertyChanged("PersonalButtonsConfigFilePath");
            }
        }

        public Brush OfficeColorBrush
        {
            get => _officeColorBrush;
            set
            {
                _officeColorBrush = value;
                RaisePropertyChanged("OfficeColorBrush");
            }
        }

        public Brush PersonalColorBrush
        {
            get => _personalColorBrush;
            set
            {
                _personalColorBrush = value;
                RaisePropertyChanged("PersonalColorBrush");
            }
        }

        public string PluginVersionP
        {
            get => _pluginVersionP;
            set
            {
                _pluginVersionP = value;
                RaisePropertyChanged("PluginVersionP");
            }
        }

        public ShareImportFactory ShareImportFactory { get; set; }


        public SettingsWindow()
        {
            // DataContext is set before InitializeComponent so bindings declared in the XAML
            // resolve against this instance as soon as it is built.
            DataContext = this;
            InitializeComponent();
            // Resolving the path may copy a default QuickMenu.xml into the user's folder as a side
            // effect.
            QuickMenuXmlFilePath = GetQuickMenuXmlFilePath();
            // Load must run after InitializeComponent, because LoadPluginSettings writes into
            // named controls such as the up-downs, color pickers and password box.
            Load();

            SetPluginVersion = ver =>
            {
                PluginVersionP = ver;
            };

            // The Quick Menu plugin counts as installed when any cached plugin reference contains
            // its DLL name, matched case-insensitively. Otherwise the sync button is disabled and
            // an explanation is shown instead.
            if (CoreHelper.Instance.CachedPluginReferences
                .Any(a => a.IndexOf("Fenvato.Smartpoint.Extensions.QuickMenu.dll", StringComparison.OrdinalIgnoreCase) > -1))
            {
                QuickMenuExists = true;
            }
            else
            {
                QuickMenuSynchButton.IsEnabled = false;
                QuickMenuSynchInfo.Text = "This feature requires \"Quick Menu Plugin\" to be installed";
            }

            ShareSecurityCode = SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode;
            // The Email, Save and Copy handlers expect the clicked Button as command parameter and
            // do nothing when given anything else; Refresh ignores its parameter.
            CopyDeepLinkCommand = new RelayCommand(CopyDeepLinkCommandExecuted);
            SaveShareKeyCommand = new RelayCommand(SaveShareKeyCommandExecuted);
            EmailDeepLinkCommand = new RelayCommand(EmailDeepLinkCommandExecuted);
            RefreshShareKeyCommand = new RelayCommand(RefreshShareKeyCommandExecuted);
        }

        /// <summary>
        /// Requests a new share code from api/ShareSecurityCodeGenerator, relative to the
        /// configured base URL, on HttpCall's worker thread. The new code stays only in memory
        /// until Save key or Save changes persists it. Errors inside the lambda are handled here,
        /// so HttpCall's own catch only sees setup failures.
        /// </summary>
        private void RefreshShareKeyCommandExecuted(object obj)
        {
            HttpCall(client =>
            {
                try
                {
                    var responseGetCode = client.GetAsync("api/ShareSecurityCodeGenerator").Result;                    
                    responseGetCode.EnsureSuccessStatusCode();
                    var resContent = responseGetCode.Content.ReadAsStringAsync().Result;
                    // Reads the newCode member of the JSON reply; for example, a body of
                    // {"newCode":"K1"} yields "K1". If deserialization returns null, the share
                    // code becomes null.
                    ShareSecurityCode = JsonConvert.DeserializeObject<dynamic>(resContent)?.newCode;
                    RaisePropertyChanged("ShareSecurityCode");

                }
                catch (Exception e)
                {
                    var errMsg = "HTTP request 'api/ShareSecurityCodeGenerator' failed: " + CommonHelper.GetFullMessage(e);
                    UIHelper.Instance.ShowMessageBox("Fenvato SmartButtons - Share key" + Environment.NewLine + Environment.NewLine + errMsg, MessageBoxImage.Exclamation);

                    // Logs the failure as a telemetry error event carrying the same message the
                    // user saw.
                    SbTelemetryHelper.Instance.Log(Fenvato.Logging.TraceCustomEvent.EventType.Error, "ShareKey Refresh Exception", new Dictionary<string, object>
                            {
                                { "ErrorMessage", string.Join(Environment.NewLine,new []{errMsg} )}
                            });
                }

                // HttpCall discards the lambda's return value, so null is returned.
                return null;
            });
        }

        private void EmailDeepLinkCommandExecuted(object obj)
        {

            if (!(obj is Button button))
            {
                return;
            }
            // The first lambda passed to RunButtonWithIcoAnimation clears IsWorking again; the
            // second one performs the actual action.
            IsWorking = true;

            ShareImportFactory.RunButtonWithIcoAnimation("EmailImage", button, () =>
                {
                    IsWorking = false;
                }, () =>
                {
                    var buttonAndGroupName = $"share key";
                    var subject = HttpUtility.UrlPathEncode($"Smart Buttons - {buttonAndGroupName}");
                    // The literal %0D%0A sequences act as CRLF line breaks in the mail body. The
                    // <SHAREKEY> placeholder is replaced before encoding, and UrlPathEncode mainly
                    // turns spaces into %20.
                    var body = HttpUtility.UrlPathEncode((
                            "Hello!%0D%0A%0D%0A" +
                            "I am sending you my Smart Buttons SHARE KEY.%0D%0A" +
                            "It will allow you to import all button scripts that will be shared using this KEY.%0D%0A" +
                            "Please copy and paste below SHARE KEY to your Smart Buttons settings - then click on IMPORT button to see what scripts you can import.%0D%0A%0D%0A" +
                            "<SHAREKEY>%0D%0A%0D%0A" +
                            "Best Regards!")
                        .Replace("<SHAREKEY>", ShareSecurityCode));

                    // Hands the mailto URI to the shell, which opens the default mail client with
                    // the subject and body filled in.
                    Process.Start("mailto:?subject=" + subject + "&body=" + body);
                });
        }

        private void SaveShareKeyCommandExecuted(object obj)
        {

            if (!(obj is Button button))
            {
                return;
            }

            // An invalid code ends the command before IsWorking is set, so nothing is saved and no
            // animation runs.
            if (!ShareImportFactory.ValidateSharedSecurityCode(_shareSecurityCode))
            {
                return;
            }

            IsWorking = true;

            ShareImportFactory.RunButtonWithIcoAnimation("SaveImage", button,
                () =>
                {
                    IsWorking = false;
                },
                () =>
                {
                    ShareImportFactory.SaveShareKey(_shareSecurityCode);

                    // Needs _initialSharedKey, set in UserControl_Loaded. That field is not
                    // updated after a save, so saving the same new key twice updates the icon both
                    // times.
                    if (!_initialSharedKey.Equals(_shareSecurityCode))
                    {
                        ShareImportFactory.UpdateSmartButtonsShareIcon(null);
                    }

                });
        }

        private void CopyDeepLinkCommandExecuted(object obj)
        {
            if (!(obj is Button button))
            {
                return;
            }

            IsWorking = true;
            
            ShareImportFactory.RunButtonWithIcoAnimation("CopyImage", button,
                () =>
                {
                    IsWorking = false;
                },
                () =>
                {                    
                    // Copies whatever key is currently shown, including one just refreshed but not
                    // yet saved.
                    Clipboard.SetText(ShareSecurityCode);
                });
        }

        /// <summary>
        /// Runs an HTTP action with a fresh client that carries the x-functions-key header and base
        /// address from the shared config, and disposes the client afterwards. IsWorking is cleared
        /// on both the success path and the failure path.
        /// </summary>
        private void HttpCall(Func<HttpClient, string> clientAction)
        {
            IsWorking = true;
            // Lets the UI draw the busy state before the call below blocks this thread.
            CoreHelper.Instance.DoEvents(); //update screen, refresh settings screen

            try
            {
                using (var clientHandler = new WebRequestHandler())
                {
                    using (var client = new HttpClient(clientHandler))
                    {
                        client.DefaultRequestHeaders.Add("x-functions-key",
                            SettingsStaticStorage.AllButtonsConfig.AzureFunctionAuthKey);
                        // new Uri throws for a null or malformed base URL; that exception lands in
                        // the catch below and is shown to the user.
                        client.BaseAddress = new Uri(SettingsStaticStorage.AllButtonsConfig.AzureFunctionBaseUrl);

                        // The action runs on a pool thread, and this thread waits for it through
                        // WaitWithPumping. The client stays alive until the wait ends, because the
                        // using blocks close only after it.
                        Task.Factory.StartNew(() => 
                        {
                            clientAction(client);
                        }).WaitWithPumping();
                    }
                }
            }
            catch (Exception e)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato SmartButtons - share API request failed:" + Environment.NewLine +
                                                 e.Message);
            }

            IsWorking = false;
        }

        /// <summary>
        /// Loads the application/plugin settings.
        /// </summary>
        public void Load()
        {
            try
            {
                if (File.Exists(Plugin.ApplicationConfigFilePath))
                {
                    try
                    {
                        // Replaces the shared config object as a whole, not field by field.
                        SettingsStaticStorage.AllButtonsConfig = System.IO.File.ReadAllText(Plugin.ApplicationConfigFilePath, System.Text.Encoding.UTF8).ConvertXmlStringToObject<ButtonsConfigClass>();
                        //overrides with defaults for empty configs
                        if (string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath))
                        {
                            SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath = Plugin.DefaultPersonalConfigFilePath;
                        }

                        if (string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.TriggerConfigFilePath))
                        {
                            SettingsStaticStorage.AllButtonsConfig.TriggerConfigFilePath = Plugin.DefaultTriggersConfigFilePath;
                        }

                        if (string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.LatestVersionUrl))
                        {
                            SettingsStaticStorage.AllButtonsConfig.LatestVersionUrl = Plugin.DefaultLatestVersionUrl;
                        }

                        if (string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.AzureFunctionAuthKey))
                        {
                            SettingsStaticStorage.AllButtonsConfig.AzureFunctionAuthKey = "<AZURE_FUNCTION_KEY>";
                        }

                        if (string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.AzureFunctionBaseUrl))
                        {
                            SettingsStaticStorage.AllButtonsConfig.AzureFunctionBaseUrl = ShareImportFactory.DefaultAzureFunctionBaseUrl;
                        }

                        // Font sizes below 8 become 10; for example, 6 becomes 10 while 8 stays 8.
                        if (SettingsStaticStorage.AllButtonsConfig.EditorFontSize < 8)
                        {
                            SettingsStaticStorage.AllButtonsConfig.EditorFontSize = 10;
                        }                        
                    }
                    catch (Exception exception)
                    {
                        UIHelper.Instance.ShowMessageBox($"Problem occurred while loading XML with application configuration from: [{Plugin.ApplicationConfigFilePath}]\n{exception}");
                    }
                }
                else
                {
                    ApplyDefaultSettings();
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the parse block, such as ApplyDefaultSettings being
                // unable to write the new file.
                UIHelper.Instance.ShowMessageBox(
                    $"Can not read Office buttons xml configuration from: [{Plugin.ApplicationConfigFilePath}]{ex}");
            }

            LoadPluginSettings();
        }

        /// <summary>
        /// Loads plug-in settings.
        /// </summary>
        public void LoadPluginSettings()
        {
            if (SettingsStaticStorage.AllButtonsConfig == null)
            {
                return;
            }

            ShareSecurityCode = SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode;
            // Applies the same below-8 rule as Load, because configs created by
            // ApplyDefaultSettings never pass through Load's check.
            fontSizeNumberIntUpDown.Value =
                SettingsStaticStorage.AllButtonsConfig.EditorFontSize < 8 ? 10 : SettingsStaticStorage.AllButtonsConfig.EditorFontSize;
            columnNumberIntUpDown.Value = SettingsStaticStorage.AllButtonsConfig.ColumnNumbers;
            fontColorPicker.SelectedColor = SettingsStaticStorage.AllButtonsConfig.FontButtonColor.ConvertStringToColor();
            personalColorPicker.SelectedColor = SettingsStaticStorage.AllButtonsConfig.PersonalButtonColor.ConvertStringToColor();
            officeColorPicker.SelectedColor = SettingsStaticStorage.AllButtonsConfig.OfficeButtonColor.ConvertStringToColor();
            fontColorPicker.SelectedColor = SettingsStaticStorage.AllButtonsConfig.FontButtonColor.ConvertStringToColor();
            Url = SettingsStaticStorage.AllButtonsConfig.Url;
            Login = SettingsStaticStorage.AllButtonsConfig.Login;
            // PasswordBox.Password is not a dependency property and cannot be bound, so it is set
            // and read directly.
            PasswordTextBox.Password = SettingsStaticStorage.AllButtonsConfig.Password;
            IsPasswordRequired = SettingsStaticStorage.AllButtonsConfig.IsPasswordRequired;
            // Empty stored paths fall back to the plugin's default file paths for display.
            PersonalButtonsConfigFilePath = !string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath) ? SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath : Plugin.DefaultPersonalConfigFilePath;
            TriggerConfigFilePath = !string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.TriggerConfigFilePath) ? SettingsStaticStorage.AllButtonsConfig.TriggerConfigFilePath : Plugin.DefaultTriggersConfigFilePath;
            IsTriggersDisable = SettingsStaticStorage.AllButtonsConfig.IsTriggersDisable;
        }

        /// <summary>
        /// Builds a fresh config and writes it to the application config file. With reset set, it
        /// keeps the triggers flag, the function URL and key, and the share code, so a reset does
        /// not lose the share setup. The file is saved before the shared object is replaced, so a
        /// failed write leaves the old config in memory.
        /// </summary>
        private void ApplyDefaultSettings(bool reset = false)
        {
            var defaultSettings = new ButtonsConfigClass();
            if (reset && SettingsStaticStorage.AllButtonsConfig != null)
            {
                defaultSettings.IsTriggersDisable = SettingsStaticStorage.AllButtonsConfig.IsTriggersDisable;
                defaultSettings.AzureFunctionBaseUrl = SettingsStaticStorage.AllButtonsConfig.AzureFunctionBaseUrl;
                defaultSettings.AzureFunctionAuthKey = SettingsStaticStorage.AllButtonsConfig.AzureFunctionAuthKey;
                defaultSettings.ShareSecurityCode = SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode;
            }
            // A null XmlResolver stops the document from fetching external resources while it
            // parses the serialized XML.
            var xmlDoc = new XmlDocument {XmlResolver = null};
            xmlDoc.LoadXml(Helper.ConvertObjectToXmlString(defaultSettings));
            xmlDoc.Save(Plugin.ApplicationConfigFilePath);

            SettingsStaticStorage.AllButtonsConfig = defaultSettings;
        }

        #region Event Handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Captures the key at load time for the comparison in SaveShareKeyCommandExecuted.
            _initialSharedKey = ShareSecurityCode ?? string.Empty;
            // Window.GetWindow returns null when the control is not hosted inside a Window.
            _w = Window.GetWindow(this);
        }

        /// <summary>
        /// The restart question is asked before the config is overwritten, so the comparison sees
        /// the old triggers flag. Then all UI values are copied into the shared config, saved as
        /// XML, and triggers are reloaded. On failure the error is logged and shown, but the
        /// refresh and window close still run.
        /// </summary>
        private void SaveChanges_ButtonClisk(object sender, RoutedEventArgs e)
        {
            try
            {
                var triggerWarningResult = MessageBoxResult.None;
                if (IsTriggersDisable != SettingsStaticStorage.AllButtonsConfig.IsTriggersDisable)
                {
                    triggerWarningResult = UIHelper.Instance.ShowMessageBox(
                        (IsTriggersDisable ? "Disabling" : "Enabling") + " triggers require to restart Smartpoint." +
                        Environment.NewLine + "Triggers will not " + (IsTriggersDisable ? "disable" : "enable") +
                        " until restart. Do you want to restart Samrtpoint now?", MessageBoxButton.YesNo,
                        MessageBoxImage.Question);
                }

                // A blank or whitespace personal path is saved as the default path rather than as
                // empty.
                if (string.IsNullOrWhiteSpace(PersonalButtonsConfigFilePath))
                {
                    PersonalButtonsConfigFilePath = Plugin.DefaultPersonalConfigFilePath;
                }

                // Saves the key currently shown, including one refreshed from the server but never
                // saved through Save key.
                SettingsStaticStorage.AllButtonsConfig.ShareSecurityCode = _shareSecurityCode;
                SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath = PersonalButtonsConfigFilePath;
                SettingsStaticStorage.AllButtonsConfig.TriggerConfigFilePath = TriggerConfigFilePath;
                SettingsStaticStorage.AllButtonsConfig.IsTriggersDisable = IsTriggersDisable;
                // An emptied up-down control has a null Value; .Value then throws, and the catch
                // below reports the failure.
                SettingsStaticStorage.AllButtonsConfig.EditorFontSize = fontSizeNumberIntUpDown.Value.Value;
                SettingsStaticStorage.AllButtonsConfig.FontButtonColor = fontColorPicker.SelectedColorText;
                SettingsStaticStorage.AllButtonsConfig.IsPasswordRequired = IsPasswordRequired;
                SettingsStaticStorage.AllButtonsConfig.Login = Login;
                SettingsStaticStorage.AllButtonsConfig.Password = PasswordTextBox.Password;
                SettingsStaticStorage.AllButtonsConfig.Url = Url;
                SettingsStaticStorage.AllButtonsConfig.ColumnNumbers = columnNumberIntUpDown.Value.Value;
                SettingsStaticStorage.AllButtonsConfig.OfficeButtonColor = officeColorPicker.SelectedColorText;
                SettingsStaticStorage.AllButtonsConfig.PersonalButtonColor = personalColorPicker.SelectedColorText;
                var xmlDoc = new XmlDocument { XmlResolver = null };
                xmlDoc.LoadXml(SettingsStaticStorage.AllButtonsConfig.ConvertObjectToXmlString());
                xmlDoc.Save(Plugin.ApplicationConfigFilePath);
                // Triggers reload only after the file is written, and before any restart.
                ButtonsVm.TriggerFactory.LoadTriggers();

                if (triggerWarningResult == MessageBoxResult.Yes)
                {
                    // The restart runs only after the new settings are on disk.
                    CoreHelper.Instance.RestartSmartpoint();
                }
            }
            catch (Exception ex)
            {
                var errMsg = $"Problem occurred while saving configuration to file: {Plugin.ApplicationConfigFilePath}\n{ex}";
                Logger.Write(errMsg);
                UIHelper.Instance.ShowMessageBox(errMsg, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Runs after both success and failure, so the window always closes on Save.
            ButtonsVm.RefreshAction();
            _w.Close();
        }

        private void Cancel_ButtonClisk(object sender, RoutedEventArgs e)
        {
            _w.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call simply does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Copies the file to the target path, overwriting any existing file and leaving the source
        /// in place. The target directory is created first. Only IOException is caught; it produces
        /// a message and a false result.
        /// </summary>
        private bool FileMove(FileInfo file, string whereFilePath)
        {
            AddDirIfNoExists(Path.GetDirectoryName(whereFilePath));
            try
            {
                file.CopyTo(whereFilePath, true);
            }
            catch (IOException e)
            {
                UIHelper.Instance.ShowMessageBox("Moving [SmartButtons_Plugin_Setup.ex] file to temp directory IO error:\n" + e.Message, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the directory exists or was created. For a null path, such as
        /// Path.GetDirectoryName of a root path, CreateDirectory throws and the method returns
        /// false.
        /// </summary>
        private bool AddDirIfNoExists(string dirPath)
        {
            try
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #endregion

        private void SelectPersonalConfigButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling the dialog leaves the path unchanged. A chosen path lives only in the
            // property until Save writes it to the config.
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "XML Files (*.xml)|*.xml"
            };

            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }

            var file = openFileDialog.FileName;
            PersonalButtonsConfigFilePath = file;
        }

        private void SelectTriggersFilePathButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Json files (*.json)|*.json"
            };
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }

            var file = openFileDialog.FileName;
            TriggerConfigFilePath = file;
        }

        /// <summary>
        /// Writes the defaults to disk immediately, keeping the four share and trigger fields, then
        /// refreshes the controls and the button view. Cancel cannot undo this, because the file
        /// has already been rewritten.
        /// </summary>
        private void ResetChanges_ButtonClisk(object sender, RoutedEventArgs e)
        {
            ApplyDefaultSettings(true);
            LoadPluginSettings();
            ButtonsVm.RefreshAction();
        }

        private void QuickMenuSynchronize_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // One QuickMenuData per distinct office-button command, taking the first button in
                // each group. For example, commands "A", "A" and "B" give two entries.
                var buttonsWithCommand = WindowsContext.OfficeButtonsCollection
                    .Where(a => !string.IsNullOrEmpty(a.QuickCommand))
                    .GroupBy(a => a.QuickCommand)
                    .Select(a => a.FirstOrDefault()?.QuickMenuData).ToList();

                // Personal commands are added only when no office entry has the same command,
                // compared case-insensitively, so an office entry wins a clash. GroupBy buffers
                // its whole filtered source on first read, so this check sees only the office
                // entries even though AddRange below grows the list.
                var personalButtonsWithCommand = WindowsContext.PersonalButtonsCollection
                    .Where(a =>
                    {
                        return !string.IsNullOrEmpty(a.QuickCommand)
                               && buttonsWithCommand.All(s => !s.QuickCommand.Equals(a.QuickCommand, StringComparison.OrdinalIgnoreCase));
                    })
                    .GroupBy(a => a.QuickCommand)
                    .Select(a => a.FirstOrDefault()?.QuickMenuData);

                buttonsWithCommand.AddRange(personalButtonsWithCommand);

                if (File.Exists(QuickMenuXmlFilePath))
                {
                    var doc = XDocument.Load(QuickMenuXmlFilePath);
                    // Snapshot of the existing MenuItem elements whose Type is Command and that
                    // have an Action. Nodes added below are not in this list, so the removal pass
                    // never touches them.
                    var allElements = doc.Root?.Descendants("MenuItem")
                        .Where(a => a.Element("Type") != null &&
                                    a.Element("Action") != null &&
                                    a.Element("Type").Value.Equals("Command", StringComparison.OrdinalIgnoreCase)).Select(a => a).ToList();

                    var save = false;
                    foreach (var quickMenu in buttonsWithCommand)
                    {
                        // A command is added when no existing Action matches it
                        // case-insensitively. The file is saved after each addition, write errors
                        // are ignored, and the flag is set whether or not the write succeeded.
                        if (allElements?.FirstOrDefault(a => string.Equals(a.Element("Action")?.Value, quickMenu.QuickCommand, StringComparison.OrdinalIgnoreCase)) == null)
                        {
                            doc.Root?.Add(CreateMenuItemNode(quickMenu));
                            try
                            {
                                doc.Save(QuickMenuXmlFilePath);
                            }
                            catch (Exception)
                            {
                                //ignored
                            }

                            save = true;
                        }
                    }

                    // Nodes whose Tooltip contains "#SB", the marker that CreateMenuItemNode
                    // writes, are the ones this synchronization manages. Nodes without it are left
                    // alone.
                    var smartButtonsNode = allElements?.Where(a => a != null && a.AttributeValueIc("Tooltip").Contains("#SB"));

                    if (smartButtonsNode != null)
                    {
                        foreach (var node in smartButtonsNode)
                        {
                            var actionCommand = node.Element("Action")?.Value;

                            // A marked node whose Action matches no collected command is removed.
                            // Removing inside the loop works because the loop walks the snapshot
                            // list, not the XML tree.
                            if (!buttonsWithCommand.Any(b => b.QuickCommand.Equals(actionCommand)))
                            {
                                node.Remove();
                                try
                                {
                                    doc.Save(QuickMenuXmlFilePath);
                                }
                                catch (Exception)
                                {
                                    //ignored
                                }

                                save = true;
                            }
                        }
                    }

                    // The restart prompt appears only when at least one node was added or removed.
                    if (save)
                    {
                        if (UIHelper.Instance.ShowMessageBox("Synchronization finish successfully. Smartpoint restart is required. Do you want to restart Smartpoint now?", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                        {
                            CoreHelper.Instance.SendHostCommand("#RESTART", UIHelper.Instance.CurrentTEControl, false);
                        }
                    }
                    else
                    {
                        UIHelper.Instance.ShowMessageBox("No changes required. All buttons are synchronized with Quick Menu Plugin.", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else
                {
                    UIHelper.Instance.ShowMessageBox("Cannot find Quick Menu Plugin xml settings file in [" + QuickMenuXmlFilePath + "].", MessageBoxImage.Exclamation);
                }
            }
            catch (Exception exception)
            {
                UIHelper.Instance.ShowMessageBox("Synchronized with Quick Menu Plugin failed: " + Environment.NewLine + exception.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a Quick Menu command entry. For example, ButtonName "Fares", Description "quote"
        /// and QuickCommand "FQ" give a MenuItem with Name "Fares", Tooltip "#SB quote", Type
        /// "Command" and Action "FQ". A null name or command becomes empty; a null description
        /// leaves the tooltip as "#SB ".
        /// </summary>
        private XElement CreateMenuItemNode(IQuickMenu quickMenu)
        {
            return new XElement("MenuItem",
                new XAttribute("Name", quickMenu.ButtonName ?? string.Empty),
                new XAttribute("Tooltip", "#SB " + quickMenu.Description),
                new XElement("Type", "Command"),
                new XElement("Action", quickMenu.QuickCommand ?? string.Empty)
            );
        }

        private string GetQuickMenuXmlFilePath()
        {
            // Any GDS other than Galileo maps to the Apollo folder.
            var gdsName = UIHelper.Instance.CurrentTEControl.Gds == Fenvato.TravelData.Gds.Galileo ? "Galileo" : "Apollo";
            var fileName = "QuickMenu.xml";
            // Per-user file under the application data folder, in
            // Fenvato\Common\<gds>\QuickMenu.xml.
            var quickMenuPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenvato", "Common", gdsName, fileName);

            if (File.Exists(quickMenuPath))
            {
                return quickMenuPath;
            }

            var userFileDir = Path.GetDirectoryName(quickMenuPath);

            if (string.IsNullOrEmpty(userFileDir))
            {
                return quickMenuPath;
            }

            // The user file is seeded from a Default subfolder next to it, when that file exists.
            var defaultFile = Path.Combine(userFileDir, "Default", fileName);

            if (!File.Exists(defaultFile))
            {
                return quickMenuPath;
            }

            // Copy does not overwrite here, because the target was just found missing. The
            // read-only flag is then cleared so later synchronization saves can write to the file.
            File.Copy(defaultFile, quickMenuPath);

            var fileInfo = new FileInfo(quickMenuPath);
            if (fileInfo.IsReadOnly)
            {
                fileInfo.IsReadOnly = false;
            }

            // Returns the user path in every case, even when no file exists; the synchronization
            // then reports that file as missing.
            return quickMenuPath;
        }
        #region Properties
        /// <summary>
        /// These values are shown by LoadPluginSettings and reach the shared config only in
        /// SaveChanges_ButtonClisk.
        /// </summary>
        public bool IsPasswordRequired
        {
            get { return _isPasswordRequired; }
            set
            {
                _isPasswordRequired = value;
                RaisePropertyChanged("IsPasswordRequired");
            }
        }
        public bool IsTriggersDisable
        {
            get => _isTriggersDisable;
            set
            {
                _isTriggersDisable = value;
                RaisePropertyChanged("IsTriggersDisable");
            }
        }

        public string Login
        {
            get { return _login; }
            set
            {
                _login = value;
                RaisePropertyChanged("Login");
            }
        }

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                RaisePropertyChanged("Url");
            }
        }
        #endregion
    }
}
