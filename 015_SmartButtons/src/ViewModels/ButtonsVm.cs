/*
 * Backs the toolbar of scriptable buttons. It loads personal and office button definitions from
 * XML, wraps each one in a MagicButton inside two observable collections, and runs a button's
 * script when the button is clicked, triggered, or typed as its quick command in the terminal.
 * Loading runs InternalAddSmartButtons, then AddConfigToUi, then CreateMagicButtonAndAddToUi;
 * disabled buttons wait in the shared OrdinalConfig.HiddenButtonsList until ShowHideCheckBox puts
 * them back. Running goes from SmartButtonCommandExecute into RunSmartButton, which walks the
 * script elements in order, keeps values in the config's VariableVsdValue and the last terminal
 * response in AllLinesFromTeControl, and calls itself for nested buttons. The static members
 * OrdinalConfig, TriggerFactory and RefreshAction are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using ICSharpCode.AvalonEdit.Document;
using Microsoft.Win32;
using SmartpointPro.Environment;
using SmartButtons;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.EasyMode;
using SmartButtons.Models;
using SmartButtons.ProcessingLogic;
using SmartButtons.Telemetry;
using SmartButtonsCommon;
using Telerik.Windows.Controls;
using Fenvato.Logging;
using Fenvato.Smartpoint;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;

namespace SmartButtons.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged only for ColumnNumber, MaxButtonWidth, ShowHideCheckBox and
    /// CheckComboBoxSelectedValues. Replacing the collections or the command properties does not
    /// notify bindings, so those must be assigned before the view binds to them.
    /// </summary>
    public class ButtonsVm : INotifyPropertyChanged
    {
        /// <summary>
        /// Process name used to look for a running mail client before attaching to it through COM.
        /// </summary>
        private const string OutlookProcessName = "OUTLOOK";
        /// <summary>
        /// COM ProgID used to test for the mail client, attach to a running instance or create a
        /// new one.
        /// </summary>
        private const string OutlookApplicationName = "Outlook.Application";
        /// <summary>
        /// Views over the items of the toolbar's ItemsControls. They are captured lazily by the
        /// filter and sort commands from the StackPanel those commands receive, so they stay null
        /// until one of them runs.
        /// </summary>
        internal ICollectionView PersonalItems;
        internal ICollectionView OfficeItems;
        /// <summary>
        /// Shared store for button order (Kolejnosc), per-button enabled state and the list of
        /// hidden buttons. It is read without null checks while buttons are loaded and toggled, so
        /// it must be assigned before InternalAddSmartButtons or ShowHideCheckBox is used.
        /// </summary>
        internal static ButtonsOrdinal OrdinalConfig;
        /// <summary>
        /// Static, and replaced each time the parameterless constructor runs, so the most recently
        /// constructed view model owns it.
        /// </summary>
        internal static TriggerFactory TriggerFactory;
        /// <summary>
        /// Holds the editor control opened most recently by Edit or AddNew. It is never cleared
        /// here, so it can point to an editor whose window is already closed.
        /// </summary>
        internal static SpeedListEditor SpeedListEditorUc;
        internal ShareImportFactory ShareImportFactory;
        /// <summary>
        /// Each instance adds a handler that returns its ShowHideCheckBox value. When several are
        /// attached, invoking this multicast Func returns only the last handler's result.
        /// </summary>
        internal static Func<string, bool> CheckIfAllButtonsAreVisible;
        /// <summary>
        /// Multicast refresh hook. Each parameterless construction appends one more refresh of that
        /// instance, so invoking it refreshes every constructed view model in turn.
        /// </summary>
        public static Action RefreshAction { get; set; }

        /// <summary>
        /// Lines of the most recent terminal response. SetStringBlock and RunCommand replace it,
        /// GetString reads it, and it persists between script runs.
        /// </summary>
        internal ReadOnlyCollection<string> AllLinesFromTeControl { get; set; }

        private RadWatermarkTextBox _filterTextBox;

        /// <summary>
        /// Communication factory taken from the current terminal's connection the first time a
        /// SetStringBlock element runs, then reused for every later run.
        /// </summary>
        private SessionedCommunicationFactory _galConnection;

        /// <summary>
        /// Rebuilt on every load. RunSmartButton uses these lists to reset per-run state and to
        /// find buttons named by RunOtherButton elements.
        /// </summary>
        internal List<ButtonConfig> AllOfficeConfigs;
        internal List<ButtonConfig> AllPersonalConfigs;
        private ISmartDialogWindow _editorWindow;

        /// <summary>
        /// Polled by HandleUserRequestedCancellationOfScript between script elements. It is cleared
        /// at the start of each run and again when it is acted upon.
        /// </summary>
        public bool UserRequestedCancellationOfScript { get; set; }

        /// <summary>
        /// Terminal control captured at the start of each RunSmartButton call. SetStringBlock takes
        /// the connection factory from it.
        /// </summary>
        private TEControl _te;
        public bool IsSbReady { get; set; }

        /// <summary>
        /// Set by elements that write to the terminal (Snippet, JsSnippet, ShowMessage shown in the
        /// terminal). When a run ends uncancelled, it makes the cursor move to the last
        /// start-of-message marker. Every RunSmartButton call clears it first, including nested
        /// ones.
        /// </summary>
        private bool setCursorToLastSOM;

        private string _checkComboBoxSelectedValues;

        private static string SbProductId => Plugin.TelemetryProdId;

        public SmartCommandToolbarButton SmartButtonContext { get; set; }

        public ObservableCollection<string> CheckComboBoxSelectedItems { get; set; }

        public ObservableCollection<MagicButton> PersonalButtonsCollection { get; set; }

        public ObservableCollection<MagicButton> OfficeButtonsCollection { get; set; }

        /// <summary>
        /// True when the ProgID is registered on this machine. The mail client does not need to be
        /// running, and any lookup error counts as unavailable.
        /// </summary>
        public bool IsOutlookAvailable
        {
            get
            {
                try
                {
                    return Type.GetTypeFromProgID(OutlookApplicationName) != null;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Enabled only when the environment defines an SbMarketplace endpoint whose value starts
        /// with "http", ignoring case, which also accepts "https" URLs.
        /// </summary>
        public bool IsMarketplaceMenuItemEnabled
        {
            get
            {
                if (EnvironmentHelper.Instance?.Endpoints?.ContainsKey("SbMarketplace") == true)
                {
                    return EnvironmentHelper.Instance.Endpoints["SbMarketplace"]?.StartsWith("http", StringComparison.OrdinalIgnoreCase) == true;
                }

                return false;
            }
        }

        public string CheckComboBoxSelectedValues
        {
            get => _checkComboBoxSelectedValues;
            set
            {
                _checkComboBoxSelectedValues = value;
                RaisePropertyChanged("CheckComboBoxSelectedValues");
            }
        }

        private bool _showHideCheckBox;
        /// <summary>
        /// Setting true puts the hidden (disabled) buttons back into the toolbar. Setting false
        /// moves them out again and saves the order. Either way the trigger markers are
        /// recalculated afterwards, because the set of displayed buttons has changed.
        /// </summary>
        public bool ShowHideCheckBox
        {
            get => _showHideCheckBox;
            set
            {
                _showHideCheckBox = value;
                RaisePropertyChanged("ShowHideCheckBox");
                HideShowButtons(_showHideCheckBox);
                TriggerFactory.MarkNonEmptyTriggers();
            }
        }

        private readonly string _pluginName;
        private int _columnNumber;
        public int ColumnNumber
        {
            get => _columnNumber;
            set
            {
                _columnNumber = value;
                RaisePropertyChanged("ColumnNumber");
            }
        }

        private double _maxButtonWidth;
        /// <summary>
        /// The stored width is five times the assigned value, so setting 40 makes the getter return
        /// 200.
        /// </summary>
        public double MaxButtonWidth
        {
            get => _maxButtonWidth;
            set
            {
                _maxButtonWidth = 5 * value;
                RaisePropertyChanged("MaxButtonWidth");
            }
        }

        public ICommand FilterCommand { get; set; }
        public ICommand OrderToolbarItems { get; set; }
        public ICommand FilterTextChangedCommand { get; set; }
        public ICommand RemoveFilterText { get; set; }

        private ICommand _showSettingCommand;
        /// <summary>
        /// The command properties below create their RelayCommand on first access and then return
        /// the cached instance.
        /// </summary>
        public ICommand ShowSettingCommand => _showSettingCommand ?? (_showSettingCommand = new RelayCommand(ShowSettingCommandExecuted));

        private ICommand _onButtonClickCommand;

        private ICommand _refreshCommand;
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new RelayCommand(RefreshCommandExecuted));

        private ICommand _addNewCommand;
        public ICommand AddNewCommand => _addNewCommand ?? (_addNewCommand = new RelayCommand(AddNewCommandExecuted));

        private ICommand _editCommand;
        public ICommand EditCommand => _editCommand ?? (_editCommand = new RelayCommand(EditCommandExecuted));

        private ICommand _deleteCommand;
        private ICommand _setTriggersCommand;
        private ICommand _moveTopCommand;
        private ICommand _moveDownCommand;
        private ICommand _viewXmlCodeCommand;
        public ICommand ImportScriptCommand { get; set; }
        private ICommand _moveUpCommand;
        private ICommand _moveBottomCommand;
        private ICommand _shareCommand;
        private ICommand _openImportMenuCommand;
        private ICommand _browseFenvatoMarketplaceCommand;
        private ICommand _outlookScriptExportCommand;

        public ICommand ShareCommand => _shareCommand ?? (_shareCommand = new RelayCommand(ShareCommandExecuted));
        public ICommand OpenImportMenuCommand => _openImportMenuCommand ?? (_openImportMenuCommand = new RelayCommand(OpenImportMenuCommandExecute));
        public ICommand BrowseFenvatoMarketplaceCommand => _browseFenvatoMarketplaceCommand ?? (_browseFenvatoMarketplaceCommand = new RelayCommand(BrowseFenvatoMarketplaceCommandExecuted));
        public ICommand OutlookScriptExportCommand => _outlookScriptExportCommand ?? (_outlookScriptExportCommand = new RelayCommand(OutlookScriptExportCommandExecute));
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand(DeleteCommandExecuted));
        /// <summary>
        /// Runs the clicked button as a Select trigger. A parameter that is not a MagicButton
        /// becomes null and SmartButtonCommandExecute then returns immediately.
        /// </summary>
        public ICommand OnButtonClickCommand => _onButtonClickCommand ?? (_onButtonClickCommand = new RelayCommand(obj =>
        {
            var button = obj as MagicButton;
            SmartButtonCommandExecute(button, TriggerType.Select);
        }));
        /// <summary>
        /// Reordering and trigger assignment are handled by static handlers in MoveButtonsPosition.
        /// This view model only wraps them as commands.
        /// </summary>
        public ICommand SetTriggersCommand => _setTriggersCommand ?? (_setTriggersCommand = new RelayCommand(MoveButtonsPosition.SetTriggersCommandExecuted));
        public ICommand MoveBottomCommand => _moveBottomCommand ?? (_moveBottomCommand = new RelayCommand(MoveButtonsPosition.MoveBottomCommand_Click));
        public ICommand MoveUpCommand => _moveUpCommand ?? (_moveUpCommand = new RelayCommand(MoveButtonsPosition.MoveUp_Click));
        public ICommand MoveTopCommand => _moveTopCommand ?? (_moveTopCommand = new RelayCommand(MoveButtonsPosition.MoveTopCommand_Click));
        public ICommand MoveDownCommand => _moveDownCommand ?? (_moveDownCommand = new RelayCommand(MoveButtonsPosition.MoveDownCommand_Click));
        public ICommand ViewXmlCodeCommand => _viewXmlCodeCommand ?? (_viewXmlCodeCommand = new RelayCommand(ViewXmlCodeExecute));
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the event to a local first, so a handler removed between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Custom drag-and-drop handler exposed for the toolbar list boxes to bind to.
        /// </summary>
        public ListBoxCustomDropHandler ListBoxCustomDropHandler { get; set; } = new ListBoxCustomDropHandler();

        /// <summary>
        /// Used for the live toolbar. It registers this instance with the shared static hooks and
        /// the terminal pre-send event. Nothing here removes those registrations, so every instance
        /// stays subscribed for the life of the terminal helper.
        /// </summary>
        public ButtonsVm()
        {
            // Replaces the shared static factory, so triggers are bound to the newest instance.
            TriggerFactory = new TriggerFactory(this);
            string path = Assembly.GetExecutingAssembly().Location;
            _pluginName = Path.GetFileNameWithoutExtension(path);
            ColumnNumber = 1;
            OfficeButtonsCollection = new ObservableCollection<MagicButton>();
            PersonalButtonsCollection = new ObservableCollection<MagicButton>();
            
            // Delegate.Combine appends this instance's refresh to any handlers already present
            // instead of replacing them.
            RefreshAction = (Action)Delegate.Combine(RefreshAction, new Action(() => RefreshCommandExecuted(null)));
            CheckIfAllButtonsAreVisible += (s) => ShowHideCheckBox;
            // Lets typed terminal entries be intercepted before they are sent (import links and
            // quick commands, see OnTerminalPreSend).
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += OnTerminalPreSend;
            FilterCommand = new RelayCommand(FilterCommandExecute);
            FilterTextChangedCommand = new RelayCommand(FilterTextChangedCommandExecute);
            RemoveFilterText = new RelayCommand(RemoveFilterTextExecute);
            OrderToolbarItems = new RelayCommand(OrderToolbarItemsExecute);
        }

        /// <summary>
        /// Order matters: the factory is loaded, then its triggers, then the loaded notification is
        /// raised.
        /// </summary>
        internal void InitializeTriggerMechanism()
        {
            TriggerFactory.LoadTriggerFactory();
            TriggerFactory.LoadTriggers();
            TriggerFactory.OnSbLoaded();
        }

        /// <summary>
        /// Runs before a terminal entry is sent. Setting e.Handled stops the entry from going to
        /// the host. An entry starting with the case-sensitive prefix "SBIMPORT:" is passed to the
        /// import factory. Otherwise the entry is compared, ignoring case, with each button's
        /// QuickCommand: the first matching personal button runs, and then the first matching
        /// office button runs too, so a command shared by one of each runs both.
        /// </summary>
        private void OnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            var enteredCommand = e.TerminalEntry;
            if (string.IsNullOrEmpty(enteredCommand))
            {
                return;
            }

            // ShareImportFactory is never assigned here; it must be set before an import entry
            // arrives.
            if (enteredCommand.StartsWith("SBIMPORT:"))
            {
                e.Handled = true;
                ShareImportFactory.ImportButtonFromDeepLink(enteredCommand);
                return;
            }

            // Only the first personal match is used. The terminal text after the active marker is
            // cleared before the script starts, so the typed quick command does not remain on
            // screen.
            var personalButtonToPaste = PersonalButtonsCollection.FirstOrDefault(a => a.QuickCommand != null && a.QuickCommand.Equals(enteredCommand, StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrWhiteSpace(personalButtonToPaste?.QuickCommand))
            {
                UIHelper.Instance.ClearTextAfterActiveSOM(e.TEControl);
                e.Handled = true;
                SmartButtonCommandExecute(personalButtonToPaste, TriggerType.Select);
            }

            // Office buttons are searched even when a personal button has already run, because the
            // personal branch does not return.
            var officeButtonToPaste = OfficeButtonsCollection.FirstOrDefault(a => a.QuickCommand != null && a.QuickCommand.Equals(enteredCommand, StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrWhiteSpace(officeButtonToPaste?.QuickCommand))
            {
                return;
            }

            UIHelper.Instance.ClearTextAfterActiveSOM(e.TEControl);
            e.Handled = true;
            SmartButtonCommandExecute(officeButtonToPaste, TriggerType.Select);
        }
        
        /// <summary>
        /// Test-run constructor. It only records the flag. Collections, commands, TriggerFactory
        /// and the terminal subscription are not set up, and the flag turns off telemetry and the
        /// per-run reset in SmartButtonCommandExecute.
        /// </summary>
        public ButtonsVm(bool ifTestButtonRun)
        {
            _ifTestButtonRun = ifTestButtonRun;
        }

        private readonly bool _ifTestButtonRun;
        /// <summary>
        /// Shows the button's XML in an 800×550 preview window titled with the button name.
        /// Parameters that are not buttons, and buttons without a config, are ignored.
        /// </summary>
        private void ViewXmlCodeExecute(object obj)
        {
            var button = obj as MagicButton;
            var buttonConfig = button?.ButtonConfig;
            if (buttonConfig == null)
            {
                return;
            }
            XmlEditor destWindow = new XmlEditor(buttonConfig.Xml.ToString(), true);
            Helper.ShowSmartPointWindow(destWindow, $"Fenvato Smart Buttons - Preview office button [{ buttonConfig.ButtonName }]", true, new Size(800, 550), true);
        }

        /// <summary>
        /// Builds a fixed-size, borderless modal dialog that sizes itself to the settings content
        /// and is centred on the current terminal window. Plugin.SettingWindowContent is reloaded
        /// each time before it is shown.
        /// </summary>
        private void InitializeSettingsWindow()
        {
            ISmartDialogWindow settingWindow = UIHelper.Instance.CreateNewSmartDialogWindow("Sb_Setting_Window");
            settingWindow.Title = "Fenvato Smart Buttons Settings";
            settingWindow.WindowStyle = WindowStyle.None;
            settingWindow.Name = "SbSettingWindow";
            settingWindow.MinWidth = 350;
            settingWindow.ResizeMode = ResizeMode.NoResize;
            settingWindow.SizeToContent = SizeToContent.WidthAndHeight;
            settingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Plugin.SettingWindowContent.Load();
            settingWindow.Content = Plugin.SettingWindowContent;
            // The owner is taken from the current terminal's window, so this needs an active
            // terminal control.
            settingWindow.Owner = UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentTEControl.SmartTerminalWindow);
            settingWindow.ShowDialog();
        }

        /// <summary>
        /// Unchecks the toolbar menu button first, so its popup closes before the dialog opens.
        /// </summary>
        private void ShowSettingCommandExecuted(object obj)
        {
            SmartButtonContext.IsChecked = false;
            InitializeSettingsWindow();

            // ShowDialog blocks, so the version text is set only after the settings dialog has
            // closed. The version is read from the plugin file's assembly name.
            SettingsWindow.SetPluginVersion(string.Format("{0}", AssemblyName.GetAssemblyName(Plugin.PluginFilePath).Version));
        }

        /// <summary>
        /// Saves the current order first so a refresh does not lose moves. Setting ShowHideCheckBox
        /// to false then hides disabled buttons again, before the buttons and triggers are reloaded
        /// and the sort icon is reset.
        /// </summary>
        private void RefreshCommandExecuted(object obj)
        {
            ButtonsOrdinal.UpdateAndSaveKolejnoscCollection();
            ShowHideCheckBox = false;
            AddSmartButtons(true);
            TriggerFactory.LoadTriggers();
            Plugin.View.ResetSortButtonIcon();
        }

        /// <summary>
        /// Creates a new editor window each time, sized to 85% of the current screen at its DPI. It
        /// hooks two things: on Closing, an offer to keep the editor font size, and on Loaded, a
        /// maximize button with double-click-to-maximize on the title grid.
        /// </summary>
        private void CreateEditorWindow()
        {
            _editorWindow = UIHelper.Instance.CreateNewSmartDialogWindow("SbEditorWindowId");
            _editorWindow.Name = "editorWindow";
            _editorWindow.Title = "Fenvato Smart Buttons editor";
            _editorWindow.MinHeight = 300;
            _editorWindow.MinWidth = 400;
            var dim = Helper.GetCurrentScreenSizeWithCurrentDpiScale(0.85);
            _editorWindow.Height = dim.Height;
            _editorWindow.Width = dim.Width;
            _editorWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _editorWindow.Icon = new BitmapImage(new Uri("pack://application:,,,/" + _pluginName + ";component/Images/sbIconSmall.png"));
            // Fires only when the window hosts a SpeedListEditor. The editor's font size is
            // converted from pixels to whole points, and the user is asked to keep it only when it
            // differs from the stored value.
            _editorWindow.Closing += (s, a) =>
            {
                if (!(_editorWindow.Content is SpeedListEditor editor))
                {
                    return;
                }

                int fontSize = (int)Math.Round(Helper.PixelsToPoints(editor.textEditor.FontSize), 0);
                if (SettingsStaticStorage.AllButtonsConfig.EditorFontSize == fontSize)
                {
                    return;
                }

                if (UIHelper.Instance.ShowMessageBox("Do you want SB editor to remember Font Size you chose?", "Fenvato Smart Buttons editor",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes, _editorWindow.Owner) != MessageBoxResult.Yes)
                {
                    return;
                }

                // On Yes, the whole settings object is serialized and written over the application
                // config file, not only the font size.
                SettingsStaticStorage.AllButtonsConfig.EditorFontSize = fontSize;
                // A null XmlResolver stops external resources from being resolved while the
                // serialized settings are parsed.
                XmlDocument document = new XmlDocument { XmlResolver = null };
                document.LoadXml(SettingsStaticStorage.AllButtonsConfig.ConvertObjectToXmlString());
                document.Save(Plugin.ApplicationConfigFilePath);
            };
            // Looks up the PART_Top_Window grid in the owner window's template. If it is missing,
            // no maximize support is added.
            _editorWindow.Loaded += (sender, args) =>
            {
                Window ownerWindow = UIHelper.Instance.GetOwnerWindow(_editorWindow);
                var topGrid = ownerWindow.FindChild<Grid>("PART_Top_Window");
                if (topGrid == null)
                {
                    return;
                }

                MaxMinButton maxButton = new MaxMinButton();
                topGrid.MouseDown += (o, e) =>
                {
                    if (e.ClickCount == 2)
                    {
                        ownerWindow.WindowState = ownerWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                    }
                };

                maxButton.Click += (o, eventArgs) =>
                {
                    ownerWindow.WindowState = ownerWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                };

                Grid.SetColumn(maxButton, 1);
                // Inserted as the second child and placed in grid column 1, so it sits next to the
                // existing title content.
                topGrid.Children.Insert(1, maxButton);
            };
        }

        /// <summary>
        /// Asks for confirmation naming the button. Only a Yes answer removes it.
        /// </summary>
        private void DeleteCommandExecuted(object obj)
        {
            var buttonToRemove = obj as MagicButton;
            var buttonConfig = buttonToRemove?.ButtonConfig;
            if (buttonConfig == null)
            {
                return;
            }

            if (UIHelper.Instance.ShowMessageBox("Are you sure that you want to delete [" + buttonConfig.ButtonName + "] button?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) !=
                                          MessageBoxResult.Yes)
            {
                return;
            }

            RemoveButton(buttonToRemove);
        }

        /// <summary>
        /// Works only on the personal buttons file: it removes the first ButtonConf whose
        /// ButtonName attribute equals the button label, ignoring case, then saves the file and
        /// refreshes all windows. An office button has no entry there, so the file is saved
        /// unchanged. Any failure, including an unreadable file, is reported in a message box.
        /// </summary>
        internal void RemoveButton(MagicButton buttonConf)
        {
            try
            {
                string status = string.Empty;
                XDocument config = Helper.GetXmlConfig(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath, ref status);
                if (string.IsNullOrEmpty(status))
                {
                    // A non-empty status from GetXmlConfig skips the removal, but the save below
                    // still runs.
                    config.Root?.Elements("ButtonConf").ToList().FirstOrDefault(a => a.AttributeValueIc("ButtonName").Equals(buttonConf.labelText, StringComparison.OrdinalIgnoreCase))?.Remove();
                }

                config.Save(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath);
                WindowsContext.Refresh();
            }
            catch (Exception)
            {
                UIHelper.Instance.ShowMessageBox("Problem occurred while deleting selected button from configuration ;(", MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves the button's XML to a file the user picks. The default name is the trimmed button
        /// name with every character that is invalid in file names replaced by '_' ("A/B: x"
        /// becomes "A_B_ x.xml"). After writing, Explorer opens with the file selected.
        /// </summary>
        private void ShareCommandExecuted(object obj)
        {
            if (!(obj is MagicButton button))
            {
                return;
            }

            string fileName = button.ButtonConfig.ButtonName?.Trim();
            if (fileName != null)
            {
                fileName = System.IO.Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c, '_'));
            }

            SaveFileDialog fileWin = new SaveFileDialog()
            {
                FileName = $"{fileName}.xml",
                Filter = "Xml file|*.xml",
                Title = "Save Fenvato Smart Buttons script"
            };

            bool? res = fileWin.ShowDialog();
            if (res.HasValue && res.GetValueOrDefault())
            {
                File.WriteAllText(fileWin.FileName, button.ButtonConfig?.Xml.ToString());

                Process.Start("explorer.exe", "/select," + fileWin.FileName);
            }
        }

        /// <summary>
        /// Opens the marketplace endpoint through the shell. The URL is read again here, and a null
        /// value produces a warning instead of starting a process.
        /// </summary>
        private void BrowseFenvatoMarketplaceCommandExecuted(object obj)
        {
            if (!IsMarketplaceMenuItemEnabled)
            {
                return;
            }

            var url = EnvironmentHelper.Instance.Endpoints["SbMarketplace"];
            if (url == null)
            {
                UIHelper.Instance.ShowMessageBox(
                    "Fenvato Smart Buttons - warning",
                    new List<string> { "This should not happen - SmartpointPro Endpoint URL cannot be found" },
                    MessageBoxImage.Warning);
                return;
            }

            Process.Start(url);
        }

        /// <summary>
        /// Opens the clicked button's context menu, anchored to the button, so the import choices
        /// show on a normal click. Buttons without a menu are ignored.
        /// </summary>
        private void OpenImportMenuCommandExecute(object obj)
        {
            if (!(obj is Button button))
            {
                return;
            }

            ContextMenu contextMenu = button.ContextMenu;
            if (contextMenu == null)
            {
                return;
            }

            contextMenu.PlacementTarget = button;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Shares a script by mail. The XML is written to the temp folder under the sanitized
        /// button name, and a new mail item is created with that file attached, a subject and a
        /// body that includes the description when there is one. The item is saved, displayed
        /// without blocking, and its window activated. On failure the mail application is quit only
        /// when this call started it, and the mail item's COM reference is always released.
        /// </summary>
        private void OutlookScriptExportCommandExecute(object obj)
        {
            if (!(obj is MagicButton magicButton))
            {
                return;
            }

            dynamic mailItem = null;
            bool isNewProcess = false;
            dynamic outlook = null;
            try
            {
                var config = magicButton.ButtonConfig;
                string fileName = config.ButtonName?.Trim();
                if (fileName != null)
                {
                    fileName = System.IO.Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c, '_'));
                }

                // The temp file is overwritten on every export of a button with the same name.
                string filePath = Path.Combine(Path.GetTempPath(), fileName + ".xml");
                File.WriteAllText(filePath, config.Xml.ToString());

                // Returns null when neither attaching nor creating works; isNewProcess reports
                // whether this call created the instance.
                outlook = GetOutlookApplication(OutlookProcessName, OutlookApplicationName, out isNewProcess);
                if (outlook == null)
                {
                    UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Microsoft Outlook is required to run this task." }, MessageBoxImage.Warning);
                    return;
                }

                mailItem = outlook.CreateItem(0);
                if (mailItem == null)
                {
                    UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Failed to create new outlook message." }, MessageBoxImage.Warning);
                    return;
                }

                dynamic inspector = mailItem.GetInspector;
                mailItem.Subject = "Smart Buttons - share script - " + config.ButtonName;

                string descriptionStr = Environment.NewLine + "Description: \"" + config.Description + "\"";
                mailItem.Body = "Hello!" + Environment.NewLine + "\r\nI am sharing my Smart Buttons script (" + config.ButtonName + ") with you.. \r\n" +
                                   (string.IsNullOrWhiteSpace(config.Description) ? string.Empty : descriptionStr) +
                                  "\r\nPlease save xml file from attachment and use import feature in Smart Buttons plugin to import script";
                mailItem.Attachments.Add(filePath, 1, 1, Path.GetFileName(filePath));
                // Saving before Display keeps the composed message as a draft even if the window
                // is closed straight away.
                mailItem.Save();
                mailItem.Display(false);
                inspector.Activate();
            }
            catch (Exception e)
            {
                // Only an instance created by this call is shut down. An application the user
                // already had open is left running.
                if (isNewProcess)
                {
                    try
                    {
                        outlook?.Quit();
                    }
                    catch
                    {
                        // ignored
                    }
                }

                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning",
                    new List<string> { "Script export via Microsoft Outlook failed.", e.GetFullMessage() }, MessageBoxImage.Warning);
            }
            finally
            {
                // Released in finally so the COM reference is freed on success, on failure and on
                // the early returns above.
                try
                {
                    if (mailItem != null)
                    {
                        Marshal.ReleaseComObject(mailItem);
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }
 
        /// <summary>
        /// Attaches to a running mail client when a process with that name exists. If attaching
        /// throws, the error is logged, the process is started by name, and control falls through
        /// to CreateInstance. When nothing is attached, the ProgID is instantiated and isNewProcess
        /// is set to true, even when the ProgID is not registered and null is returned. Every
        /// exception is logged and null returned.
        /// </summary>
        private object GetOutlookApplication(string processName, string applicationName, out bool isNewProcess)
        {
            object outlook = null;
            isNewProcess = false;
            try
            {
                if (Process.GetProcessesByName(processName).Length > 0)
                {
                    try
                    {
                        outlook = Marshal.GetActiveObject(applicationName);
                    }
                    catch (Exception e)
                    {
                        Logger.Write("Unable to activate outlook, starting new outlook process: " + e.Message);
                        Process.Start(processName);
                    }
                }

                if (outlook == null)
                {
                    var type = Type.GetTypeFromProgID(applicationName);
                    if (type != null)
                    {
                        outlook = Activator.CreateInstance(type);
                    }

                    isNewProcess = true;
                }
            }
            catch (Exception e)
            {
                Logger.Write("Error while starting the Application: " + applicationName + ". Details: " + e.GetFullMessage());
            }

            return outlook;
        }

        /// <summary>
        /// Wraps the edit in try/finally so a full garbage collection runs after the editor closes,
        /// whether or not the edit succeeded.
        /// </summary>
        private void EditCommandExecuted(object obj)
        {
            try
            {
                InternalEditCommandExecuted(obj);
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Opens the editor modally for an existing button. The editor is given the XElement for
        /// that button from the personal file (matched by exact name; null for office buttons), the
        /// config object and the loaded document.
        /// </summary>
        private void InternalEditCommandExecuted(object obj)
        {
            CreateEditorWindow();
            var buttton = obj as MagicButton;
            var buttonConf = buttton?.ButtonConfig;
            string errorMessage = string.Empty;
            XDocument config = Helper.GetXmlConfig(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath, ref errorMessage);
            SpeedListEditor customUserControl = new SpeedListEditor
            {
                ButtonXElement = config.Root?.Elements("ButtonConf").ToList().FirstOrDefault(a => a.AttributeValueIc("ButtonName") == buttonConf?.ButtonName),
                ButtConfig = buttonConf,
                XDocConfig = config,
                IfCreateNew = false
            };
            SpeedListEditorUc = customUserControl;
            _editorWindow.Content = customUserControl;
            customUserControl.Focus();
            _editorWindow.ShowDialog();

            // Nothing is updated when the editor closes without saving.
            if (!customUserControl.IfSaved)
            {
                return;
            }

            // A renamed button keeps its place in the saved order: the ordinal entry still under
            // the old name is given the new trimmed name from the editor's output.
            if (buttonConf != null && buttonConf.ButtonName != customUserControl.NewButtonConfig.AttributeIC("ButtonName").Value.Trim())
            {
                var ordineElem = OrdinalConfig.Kolejnosc.FirstOrDefault(a => a.ButtonName == buttonConf.ButtonName);
                if (ordineElem != null)
                {
                    ordineElem.ButtonName = customUserControl.NewButtonConfig.AttributeIC("ButtonName").Value.Trim();
                }
            }

            // The label and tooltip are refreshed from the config object handed to the editor, so
            // the toolbar item reflects whatever the editor wrote into it.
            if (buttton != null)
            {
                buttton.labelText = buttonConf?.ButtonName;
                buttton.toolTip = buttonConf?.Description;
                buttton.ButtonConfig = buttonConf;
            }
            
            // Trigger markers are recalculated before the window is closed and the local
            // references are dropped.
            TriggerFactory.MarkNonEmptyTriggers();
            _editorWindow.Close();
            customUserControl = null;
            buttton = null;
            _editorWindow = null;
            config = null;
        }

        /// <summary>
        /// Opens the editor in create mode against the personal file. Only a saved result refreshes
        /// the windows and the trigger markers.
        /// </summary>
        private void AddNewCommandExecuted(object obj)
        {
            CreateEditorWindow();
            string errorMessage = string.Empty;
            XDocument xDocConfig = Helper.GetXmlConfig(SettingsStaticStorage.AllButtonsConfig.PersonalButtonsConfigFilePath, ref errorMessage);
            SpeedListEditor customUserControl = new SpeedListEditor
            {
                XDocConfig = xDocConfig,
                IfCreateNew = true
            };
            SpeedListEditorUc = customUserControl;
            _editorWindow.Content = customUserControl;
            customUserControl.Focus();
            _editorWindow.ShowDialog();

            if (!customUserControl.IfSaved)
            {
                return;
            }

            WindowsContext.Refresh();
            TriggerFactory.MarkNonEmptyTriggers();
        }

        /// <summary>
        /// A first load builds the collections directly. A refresh is delegated to
        /// WindowsContext.Refresh.
        /// </summary>
        internal void AddSmartButtons(bool isRefresh)
        {
            if (!isRefresh)
            {
                InternalAddSmartButtons(isRefresh);
                return;
            }
            WindowsContext.Refresh();
        }

        /// <summary>
        /// Rebuilds both config lists. The hidden list is cleared, a positive configured column
        /// count is applied, the office config is loaded from the configured URL or file path, and
        /// the personal config is read. Office buttons are added to the UI before personal ones.
        /// Errors while loading are shown and loading continues with whatever lists were filled.
        /// </summary>
        internal void InternalAddSmartButtons(bool isRefresh)
        {
            AllPersonalConfigs = new List<ButtonConfig>();
            AllOfficeConfigs = new List<ButtonConfig>();

            try
            {
                // Cleared first because AddConfigToUi fills it again with the disabled buttons of
                // this load.
                OrdinalConfig.HiddenButtonsList.Clear();
                if (SettingsStaticStorage.AllButtonsConfig.ColumnNumbers > 0)
                {
                    ColumnNumber = SettingsStaticStorage.AllButtonsConfig.ColumnNumbers;
                }

                XDocument officeConfig = null;
                try
                {
                    // An empty Url means no office buttons. Download, file and parse errors are
                    // shown as a warning and the office buttons are skipped.
                    if (!string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.Url))
                    {
                        // ReadConfigFromUrl returns an empty string when a file path does not
                        // exist. Loading that throws a parse error, which the catch below shows.
                        officeConfig = XDocument.Load(XmlReader.Create(new StringReader(ReadConfigFromUrl()), new XmlReaderSettings { XmlResolver = null }));
                    }
                }
                catch (Exception ex)
                {
                    UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Warning);
                }

                // On refresh the existing items are removed only after the office download has
                // been tried, so a slow download leaves the old buttons on screen until it
                // finishes.
                if (isRefresh)
                {
                    PersonalButtonsCollection.Clear();
                    OfficeButtonsCollection.Clear();
                }

                if (officeConfig != null)
                {
                    Helper.ReadConfig(officeConfig, ref AllOfficeConfigs);
                }
                Helper.ReadConfig(ref AllPersonalConfigs);
            }
            catch (Exception ex)
            {
                UIHelper.Instance.ShowExceptionDialog(ex);
            }

            // The lists are filled even when an exception was shown above, so whatever was read
            // before the error is still displayed.
            if (AllOfficeConfigs.Count > 0)
            {
                AddConfigToUi(ButtonType.office);
            }

            if (AllPersonalConfigs.Count > 0)
            {
                AddConfigToUi(ButtonType.personal);
            }
        }

        /// <summary>
        /// Sorts one config list by the saved order for its type, then adds each button. The
        /// counter counts only buttons that are added or parked as disabled; office buttons marked
        /// Hide are skipped. Example: for [A, B disabled, C], B is parked at position 1 and A, C
        /// are shown.
        /// </summary>
        private void AddConfigToUi(ButtonType buttonType)
        {
            OrdinalData[] ordinal = OrdinalConfig.Kolejnosc.Where(a => a.ButtonType == buttonType.ToString()).ToArray();
            List<ButtonConfig> allListConfig = buttonType == ButtonType.office ? AllOfficeConfigs : AllPersonalConfigs;
            ButtonsOrdinal.SortListButtonConfigs(allListConfig, buttonType.ToString());
            int i = 0;
            foreach (var button in allListConfig)
            {
                if (CreateMagicButtonAndAddToUi(button, buttonType, ordinal, i))
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns false only for an office config marked Hide, which is left out entirely.
        /// Otherwise the button is enabled unless its ordinal entry says it is disabled; a button
        /// with no ordinal entry counts as enabled. Enabled buttons are appended to their
        /// collection, disabled ones are parked in the hidden list with their index, and true is
        /// returned for both.
        /// </summary>
        internal bool CreateMagicButtonAndAddToUi(ButtonConfig button, ButtonType buttonType = ButtonType.personal, IEnumerable<OrdinalData> ordinal = null, int index = 0)
        {
            if (buttonType == ButtonType.office && button.Hide)
            {
                return false;
            }

            OrdinalData foundButtonInOridinal = ordinal?.FirstOrDefault(a => a.ButtonName == button.ButtonName);
            bool buttonActive = foundButtonInOridinal == null || foundButtonInOridinal.IsEnabled;
            MagicButton magicButton = MagicButtonFor(button, buttonType, buttonActive);
            if (magicButton.IsButtonEnabled)
            {
                if (buttonType == ButtonType.office)
                {
                    OfficeButtonsCollection.Add(magicButton);
                }
                else
                {
                    PersonalButtonsCollection.Add(magicButton);
                }
            }
            else
            {
                // The stored position lets HideShowButtons later insert the button back at the
                // same index.
                OrdinalConfig.HiddenButtonsList.Add(new HiddenButtonsClass { magicButton = magicButton, buttonType = buttonType, position = index });
            }

            return true;
        }

        /// <summary>
        /// Builds the toolbar item. Colours come from the current settings, so a settings change is
        /// applied only to buttons built afterwards.
        /// </summary>
        private static MagicButton MagicButtonFor(ButtonConfig button, ButtonType buttonType, bool isEnabled)
        {
            return new MagicButton
            {
                IsButtonEnabled = isEnabled,
                labelText = button.ButtonName,
                toolTip = button.Description,
                ButtonConfig = button,
                ButtonBackground = Helper.ConvertStringToBrush(buttonType == ButtonType.office
                    ? SettingsStaticStorage.AllButtonsConfig.OfficeButtonColor
                    : SettingsStaticStorage.AllButtonsConfig.PersonalButtonColor),
                ButtonForeground = Helper.ConvertStringToBrush(SettingsStaticStorage.AllButtonsConfig.FontButtonColor),
                IsOffice = buttonType == ButtonType.office
            };
        }

        /// <summary>
        /// With showAll, each parked button is inserted at its stored position, or appended when
        /// the collection is too short, and the hidden list is cleared. Otherwise every disabled
        /// button is removed, recorded with its index in a snapshot taken before removal, and the
        /// order is saved. Example: [A, B off, C, D off] parks B at 1 and D at 3, leaving [A, C];
        /// showing all inserts B at 1 giving [A, B, C], and D's position 3 is not less than the
        /// count 3, so D is appended, restoring [A, B, C, D].
        /// </summary>
        private void HideShowButtons(bool showAll)
        {
            if (showAll)
            {
                var personalButtons = OrdinalConfig.HiddenButtonsList.Where(a => a.buttonType == ButtonType.personal);
                foreach (var buttonConfig in personalButtons)
                {
                    // Reinsertion relies on the hidden list being in ascending position order,
                    // which both the loading path and the hiding path below produce.
                    if (buttonConfig.position < PersonalButtonsCollection.Count)
                    {
                        PersonalButtonsCollection.Insert(buttonConfig.position, buttonConfig.magicButton);
                    }
                    else
                    {
                        PersonalButtonsCollection.Add(buttonConfig.magicButton);
                    }
                }

                var officeButtons = OrdinalConfig.HiddenButtonsList.Where(a => a.buttonType == ButtonType.office);
                foreach (var buttonConfig in officeButtons)
                {
                    if (buttonConfig.position < OfficeButtonsCollection.Count)
                    {
                        OfficeButtonsCollection.Insert(buttonConfig.position, buttonConfig.magicButton);
                    }
                    else
                    {
                        OfficeButtonsCollection.Add(buttonConfig.magicButton);
                    }
                }

                OrdinalConfig.HiddenButtonsList.Clear();
                return;
            }

            if (PersonalButtonsCollection.Count > 0)
            {
                // A snapshot is iterated because the live collection shrinks while buttons are
                // removed, which would shift the indexes.
                var pbRo = PersonalButtonsCollection.Select(a => a).ToList();
                for (var index = 0; index < pbRo.Count; index++)
                {
                    if (pbRo[index].IsButtonEnabled)
                    {
                        continue;
                    }

                    // The live item is looked up by label. The recorded position is the snapshot
                    // index, i.e. the position before any removal in this pass.
                    var itemToRemove = PersonalButtonsCollection.FirstOrDefault(a => a.labelText == pbRo[index].labelText);
                    if (itemToRemove == null)
                    {
                        continue;
                    }
                    int itemIndex = PersonalButtonsCollection.IndexOf(itemToRemove);
                    OrdinalConfig.HiddenButtonsList.Add(new HiddenButtonsClass { magicButton = pbRo[index], buttonType = ButtonType.personal, position = index });
                    PersonalButtonsCollection.RemoveAt(itemIndex);
                }
            }

            if (OfficeButtonsCollection.Count > 0)
            {
                var obRo = OfficeButtonsCollection.Select(a => a).ToList();
                for (var index = 0; index < obRo.Count; index++)
                {
                    if (obRo[index].IsButtonEnabled)
                    {
                        continue;
                    }

                    var itemToRemove = OfficeButtonsCollection.FirstOrDefault(a => a.labelText == obRo[index].labelText);
                    if (itemToRemove == null)
                    {
                        continue;
                    }
                    int itemIndex = OfficeButtonsCollection.IndexOf(itemToRemove);
                    OrdinalConfig.HiddenButtonsList.Add(new HiddenButtonsClass { magicButton = obRo[index], buttonType = ButtonType.office, position = index });
                    OfficeButtonsCollection.RemoveAt(itemIndex);
                }
            }

            // Saves the order after hiding. The show-all path returns above without saving.
            ButtonsOrdinal.UpdateAndSaveKolejnoscCollection();
        }

        /// <summary>
        /// An http or https Url is downloaded with WebClient, with credentials attached only when a
        /// password is required and both login and password are non-empty. Any other value is
        /// treated as a file path and read when it exists; a missing file shows a message and
        /// yields an empty string. Download and read failures are rethrown with the inner exception
        /// text, for InternalAddSmartButtons to show.
        /// </summary>
        private string ReadConfigFromUrl()
        {
            string officeConfigurationFileString = string.Empty;
            if (IsValidHttpUrl(SettingsStaticStorage.AllButtonsConfig.Url))
            {
                if (string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.Url))
                {
                    return officeConfigurationFileString;
                }

                using (WebClient client = new WebClient())
                {
                    try
                    {
                        if (SettingsStaticStorage.AllButtonsConfig.IsPasswordRequired)
                        {
                            if (!string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.Login) && !string.IsNullOrEmpty(SettingsStaticStorage.AllButtonsConfig.Password))
                            {
                                client.Credentials = new NetworkCredential(SettingsStaticStorage.AllButtonsConfig.Login, SettingsStaticStorage.AllButtonsConfig.Password);
                            }
                        }

                        officeConfigurationFileString = client.DownloadString(SettingsStaticStorage.AllButtonsConfig.Url);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Problem with download office buttons configuration:\n\n" + e);
                    }
                }
            }
            else
            {
                if (new FileInfo(SettingsStaticStorage.AllButtonsConfig.Url).Exists)
                {
                    try
                    {
                        officeConfigurationFileString = File.ReadAllText(SettingsStaticStorage.AllButtonsConfig.Url);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Problem with read office buttons configuration file from local network:\n\n" + e);
                    }
                }
                else
                {
                    UIHelper.Instance.ShowMessageBox(SettingsStaticStorage.AllButtonsConfig.Url + " --> File not exists!");
                }
            }

            return officeConfigurationFileString;
        }

        /// <summary>
        /// Returns true only for absolute http or https URIs. A UNC or drive path parses as a file
        /// URI and returns false. A relative path makes the Uri constructor throw, so a message box
        /// appears before the value is tried as a file path.
        /// </summary>
        private bool IsValidHttpUrl(string url)
        {
            bool result = false;
            try
            {
                Uri uri = new Uri(url);
                result = uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
            }
            catch (Exception e)
            {
                UIHelper.Instance.ShowMessageBox("Exception while validating url\n" + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Applies a case-insensitive substring filter on labelText to both toolbar lists. It takes
        /// the ItemsControls from the StackPanel, office at child 0 and personal at child 1. It
        /// does nothing until FilterCommand has stored the text box. Empty text matches every
        /// button because IndexOf of "" is 0.
        /// </summary>
        private void FilterTextChangedCommandExecute(object obj)
        {
            if (!(obj is StackPanel sp) || _filterTextBox == null)
            {
                return;
            }

            if (sp.Children[1] is ItemsControl pcollection)
            {
                PersonalItems = pcollection.Items;
            }

            if (sp.Children[0] is ItemsControl ocollection)
            {
                OfficeItems = ocollection.Items;
            }

            if (_filterTextBox == null) return;

            if (PersonalItems != null)
            {
                PersonalItems.Filter = item =>
                {
                    if (!(item is MagicButton mb)) return false;
                    // The filter reads the text box every time the view re-evaluates, not the text
                    // at the moment the filter was set.
                    return mb.labelText.IndexOf(_filterTextBox.Text, StringComparison.OrdinalIgnoreCase) > -1;
                };
            }

            if (OfficeItems != null)
            {
                OfficeItems.Filter = item =>
                {
                    if (!(item is MagicButton mb)) return false;
                    return mb.labelText.IndexOf(_filterTextBox.Text, StringComparison.OrdinalIgnoreCase) > -1;
                };
            }
        }

        /// <summary>
        /// Clears the filter text and returns focus to the box so the user can keep typing.
        /// </summary>
        private void RemoveFilterTextExecute(object obj)
        {
            if (_filterTextBox == null)
            {
                return;
            }

            _filterTextBox.Text = string.Empty;
            _filterTextBox.Focus();
        }

        /// <summary>
        /// Toggles the grid that contains the filter box. Hiding it clears the text and removes
        /// both view filters so every button shows again; showing it focuses the box. The text box
        /// is stored for the other filter commands.
        /// </summary>
        private void FilterCommandExecute(object obj)
        {
            _filterTextBox = obj as RadWatermarkTextBox;
            if (_filterTextBox == null) return;
            Grid g = _filterTextBox.ParentOfType<Grid>();
            if (g.Visibility == Visibility.Visible)
            {
                g.Visibility = Visibility.Collapsed;
                _filterTextBox.Clear();
                if (PersonalItems?.Filter != null)
                    PersonalItems.Filter = null;
                if (OfficeItems?.Filter != null)
                    OfficeItems.Filter = null;
            }
            else
            {
                g.Visibility = Visibility.Visible;
                _filterTextBox.Focus();
            }
        }

        /// <summary>
        /// Sorts both lists by label, flipping the direction on each call, then saves the sorted
        /// order. Child 0 of the panel is taken as the office list and child 1 as the personal
        /// list.
        /// </summary>
        private void OrderToolbarItemsExecute(object obj)
        {
            if (!(obj is StackPanel sp))
            {
                return;
            }

            if (sp.Children[1] is ItemsControl pcollection)
            {
                PersonalItems = pcollection.Items;
            }

            if (sp.Children[0] is ItemsControl ocollection)
            {
                OfficeItems = ocollection.Items;
            }


            ApplySort(OfficeItems, "labelText");
            ApplySort(PersonalItems, "labelText");

            var listOffice = OfficeItems.OfType<MagicButton>().ToList();
            // Only items that pass the current view filter are enumerated, so the saved order
            // covers just the visible buttons.
            ButtonsOrdinal.UpdateAndSaveKolejnoscCollection(PersonalItems.OfType<MagicButton>().ToList(), listOffice);
        }

        /// <summary>
        /// A repeat sort on the same property flips the direction, because (int)Ascending is 0 and
        /// (0+1)%2 = 1 is Descending. Any other current sort, or none, starts Ascending, and
        /// existing sort descriptions are replaced.
        /// </summary>
        private void ApplySort(ICollectionView view, string propertyName)
        {
            ListSortDirection direction = ListSortDirection.Ascending;
            if (view.SortDescriptions.Count > 0)
            {
                SortDescription currentSort = view.SortDescriptions[0];
                if (currentSort.PropertyName == propertyName)
                    direction = (ListSortDirection)(((int)currentSort.Direction + 1) % 2);
                view.SortDescriptions.Clear();
            }

            if (!string.IsNullOrEmpty(propertyName))
                view.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }

        /// <summary>
        /// Runs one button's script and returns true when the run was stopped: cancelled, declined,
        /// exited or failed, which callers store as CancelProcesing. Normal completion returns
        /// false. Easy-mode buttons show their own window and wait for it to close; other buttons
        /// have their XML elements processed one by one in document order. Nested buttons are run
        /// by recursion through RunOtherButton, ConditionalAction and ForEach.
        /// </summary>
        internal bool RunSmartButton(ButtonConfig config, bool isBeginning = false, bool forceRunOtherScript = false)
        {
            setCursorToLastSOM = false;
            // Only the outermost run clears cancellation and variables on every loaded config.
            // Nested calls keep values already set by the calling script.
            if (isBeginning)
            {
                foreach (var buttonConfig in AllPersonalConfigs.Where(a => a.CancelProcesing || a.VariableVsdValue != null && a.VariableVsdValue.Count > 0))
                {
                    buttonConfig.CancelProcesing = false;
                    buttonConfig.VariableVsdValue = new Dictionary<string, string>();
                }

                foreach (var buttonConfig in AllOfficeConfigs.Where(a => a.CancelProcesing || a.VariableVsdValue != null && a.VariableVsdValue.Count > 0))
                {
                    buttonConfig.CancelProcesing = false;
                    buttonConfig.VariableVsdValue = new Dictionary<string, string>();
                }
            }

            // A null config returns true, meaning stopped, after the reset above.
            if (config == null)
            {
                return true;
            }

            // A window whose id starts with this button's prefix means the script is already
            // running. Unless forced, the user chooses between leaving it (the new run stops) and
            // closing it and continuing.
            var prefix = UIHelper.Instance.SmartpointWindows.Select(a => a.SmartWindowID).FirstOrDefault(a => a.StartsWith(config.StandardWindowIdPrefix));
            if (prefix != null && !forceRunOtherScript)
            {
                var window = UIHelper.Instance.GetSmartDialogWindow(prefix);
                if (window != null)
                {
                    if (window.WindowState == WindowState.Minimized)
                    {
                        window.WindowState = WindowState.Normal;
                    }

                    window.Focus();
                    if (UIHelper.Instance.ShowMessageBox(
                        "Another SB script is running... Only one can be run at the same time.\nDo you want to continue and abort existing SB script?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return true;
                    }

                    window.Close();
                }
            }

            // Capturing the current terminal here ties a SetStringBlock connection to the terminal
            // that was active when the run began.
            _te = UIHelper.Instance.CurrentTEControl;
            // The variable-substitution function is rebuilt for each run so it binds to this
            // config; its fourth argument is ignored.
            config.InsertVariableFunct = (input, isList, removeMatch, _) => Helper.InsertVariableToString(input, isList, config, removeMatch);
            // Easy-mode buttons are handled entirely by ProcessEasyButton; none of the element
            // handling below applies to them.
            if (config.EasyMode)
            {
                ProcessEasyButton.ProcessEasyMode(config, this, out var easyButtonWindow);
                if (easyButtonWindow!=null)
                {
                    bool canGo = false;
                    easyButtonWindow.Closed += ((sender, args) =>
                    {
                        canGo = true;
                    });

                    // Waits without returning to the caller. Each Invoke at Background priority
                    // lets the dispatcher handle pending higher-priority work, such as input and
                    // rendering, before the 10 ms sleep, so the window stays usable until its
                    // Closed handler sets canGo.
                    do {
                        UIHelper.Instance.CurrentSmartTerminalWindow.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Thread.Sleep(10); }));
                    } while (!canGo);
                }

                // The easy-mode window can set CancelProcesing, which turns the result into
                // "stopped".
                if (config.CancelProcesing)
                {
                    return true;
                }
            }
            else
            {
                // Snippet classes and methods are collected first, and stay null when there are
                // none, so every later Snippet element compiles with all of them. They are skipped
                // in the main loop.
                List<ConfigContainer> allConfigs = XmlElementsParser.ReadAllXElementsFromConfig(config);
                List<string> allCSharpClasses = null;
                foreach (ConfigContainer configClasses in allConfigs.Where(c => c.Type == "SnippetClass"))
                {
                    if (allCSharpClasses == null)
                    {
                        allCSharpClasses = new List<string>();
                    }

                    allCSharpClasses.Add(configClasses.Value);
                }
                
                List<string> allCSharpMethods = null;
                foreach (ConfigContainer configClasses in allConfigs.Where(c => c.Type == "SnippetMethod"))
                {
                    if (allCSharpMethods == null)
                    {
                        allCSharpMethods = new List<string>();
                    }

                    allCSharpMethods.Add(configClasses.Value);
                }

                BookingFile bookingFile = null;
                // Main element loop. Each pass first polls for a user cancel, registers a named
                // element's variable with an empty value if it has none, and builds the dialog
                // grid for it. The Type then selects one branch. After the branch, a
                // CancelProcesing set by any step stops the run, except after branches that use
                // continue.
                foreach (ConfigContainer configElements in allConfigs.Where(c => c.Type != "SnippetClass" && c.Type != "SnippetMethod"))
                {
                    // Also pumps the dispatcher at most once a second, so a cancel click can
                    // arrive during a long script.
                    if (HandleUserRequestedCancellationOfScript(config))
                    {
                        return true;
                    }

                    if (!string.IsNullOrEmpty(configElements.Name))
                    {
                        if (!config.VariableVsdValue.Keys.Contains(configElements.Name))
                        {
                            config.VariableVsdValue.Add(configElements.Name, string.Empty);
                        }
                    }
                        
                    // A new dialog processor is created for every element even though only the
                    // question-type branches use it.
                    config.BuildDialogGrid(configElements);
                    DialogWindowProcessor questionsWindowProcessor = new DialogWindowProcessor(config);

                    // Copies the value of the variable named by NewVarOrString when such a
                    // variable exists; otherwise the text itself is stored.
                    if (configElements.Type == "VariableMatch")
                    {
                        config.VariableVsdValue[configElements.Name] = config.VariableVsdValue.Keys.Contains(configElements.NewVarOrString)
                            ? config.VariableVsdValue[configElements.NewVarOrString] : configElements.NewVarOrString;
                    }
                    else if (MyExtensions.EqualsToString(ControlType.BookingFileBrowser, configElements.Type, true))
                    {
                        // bookingFile is passed by ref so a file loaded by one browser element is
                        // available to later ones. A false result stops the run.
                        var bookingFileBrowser = new BookingFileBrowser(config, configElements, ref bookingFile);
                        if (!bookingFileBrowser.Process())
                        {
                            return true;
                        }
                    }
                    else if (configElements.Type == "ApiCall")
                    {
                        var apiCall = new ApiCall(config, configElements);
                        apiCall.ProcessApiCall();
                    }
                    else if (configElements.Type.Equals("BreakForEach", StringComparison.OrdinalIgnoreCase) && config.IsForEachBody)
                    {
                        if (!string.IsNullOrWhiteSpace(configElements.Value))
                        {
                            var conditionalAction = new ConditionalAction(config, configElements);
                            if (conditionalAction.EvaluateIfExpressionWithGroups(configElements.Value, config.VariableVsdValue))
                            {
                                config.BreakForEach = true;
                                break;
                            }
                        }
                        else if (config.ParrentType == "ConditionalAction")
                        {
                            config.BreakForEach = true;
                            break;
                        }
                    }
                    else if (configElements.Type == "Snippet")
                    {
                        // Runs the variable-substituted C# code with the collected classes and
                        // methods, then maps the return value. A dictionary merges into the
                        // variables, a string becomes the element's variable, false cancels and
                        // stops the run, true does nothing, any other object sets the variable to
                        // empty, and null changes nothing.
                        var returnValue = RunSnippet.RunCode(config.InsertVariableFunct(configElements.Value, true, false), allCSharpClasses, allCSharpMethods);
                        if (returnValue != null)
                        {
                            switch (returnValue)
                            {
                                case Dictionary<string, string> dictionary:
                                    {
                                        foreach (KeyValuePair<string, string> returnValuePair in dictionary)
                                        {
                                            config.VariableVsdValue[returnValuePair.Key] = returnValuePair.Value;
                                        }
                                    }
                                    break;
                                case string returnValueString:
                                    config.VariableVsdValue[configElements.Name] = returnValueString;
                                    break;
                                case bool res:
                                    {
                                        if (!res)
                                        {
                                            config.CancelProcesing = true;
                                            return true;
                                        }
                                    }
                                    break;
                                default:
                                    config.VariableVsdValue[configElements.Name] = string.Empty;
                                    break;
                            }
                        }

                        // Set whether or not the snippet returned anything, because snippets can
                        // write to the terminal.
                        setCursorToLastSOM = true;
                    }
                    else if (configElements.Type == "Variable")
                    {
                        string str = config.InsertVariableFunct(configElements.Value, true, true);
                        // General-storage variables are stored outside the script and removed from
                        // the local dictionary, so later lookups in this run do not find a stale
                        // local copy.
                        if (configElements.IsGeneralStorage)
                        {
                            CoreHelper.Instance.StoreValueInGeneralStorage(configElements.Name, str);
                            if (config.VariableVsdValue.Keys.Contains(configElements.Name))
                            {
                                config.VariableVsdValue.Remove(configElements.Name);
                            }
                        }
                        else
                        {
                            config.VariableVsdValue[configElements.Name] = str;
                        }
                    }
                    else if (MyExtensions.EqualsToString(ControlType.Exit, configElements.Type, true))
                    {
                        // Exit clears the config and reports the run as stopped.
                        config.Clear();
                        return true;
                    }
                    else if (configElements.Type == "RunExe")
                    {
                        try
                        {
                            // Name is the program and Value the arguments; both go through
                            // variable substitution without list handling. The process starts
                            // hidden and is not waited for; disposing only releases the handle.
                            // Start errors are shown and the script continues.
                            ProcessStartInfo startInfo = new ProcessStartInfo
                            {
                                CreateNoWindow = true,
                                UseShellExecute = false,
                                FileName = config.InsertVariableFunct(configElements.Name, false, true),
                                WindowStyle = ProcessWindowStyle.Hidden,
                                Arguments = config.InsertVariableFunct(configElements.Value, false, true)
                            };

                            using (Process.Start(startInfo)) { }
                        }
                        catch (Exception ex)
                        {
                            UIHelper.Instance.ShowMessageBox(ex.ToString(), MessageBoxImage.Error);
                        }
                    }
                    else if (configElements.Type == "RunOtherButton")
                    {
                        try
                        {
                            // Looked up by exact name, personal buttons first, so a personal
                            // button shadows an office button with the same name.
                            var otherButtonConfig = AllPersonalConfigs.FirstOrDefault(a => a.ButtonName == configElements.Value) ??
                                                    AllOfficeConfigs.FirstOrDefault(a => a.ButtonName == configElements.Value);
                            if (otherButtonConfig != null)
                            {
                                // The nested run's stop result becomes this script's cancel flag,
                                // checked after the branch. Every variable of the nested button is
                                // then copied over, overwriting values with the same names.
                                config.CancelProcesing = RunSmartButton(otherButtonConfig);
                                foreach (string key in otherButtonConfig.VariableVsdValue.Select(a => a.Key).ToArray())
                                {
                                    config.VariableVsdValue[key] = otherButtonConfig.VariableVsdValue[key];
                                }

                                if (otherButtonConfig.EasyMode)
                                {
                                    // Rebuilds the nested easy-mode window id from "SbWin" and the
                                    // name's letters and digits: "My Btn-1" gives "SbWinMyBtn1".
                                    // If that window is open, the dispatcher is pumped every 100
                                    // ms until it closes.
                                    char[] stripedName = otherButtonConfig.ButtonName.Where(char.IsLetterOrDigit).ToArray();
                                    string oknoIdSB = "SbWin";
                                    if (stripedName.Any())
                                    {
                                        oknoIdSB += string.Concat(stripedName);
                                    }

                                    bool canGo = false;
                                    var easyButtonWindow = UIHelper.Instance.GetSmartDialogWindow(oknoIdSB);
                                    if (easyButtonWindow != null)
                                    {
                                        easyButtonWindow.Closed += ((sender, args) =>
                                        {
                                            canGo = true;
                                        });

                                        do
                                        {
                                            UIHelper.Instance.CurrentSmartTerminalWindow.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Thread.Sleep(100); }));
                                        } while (!canGo);
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            UIHelper.Instance.ShowMessageBox("Problem with run [" + configElements.Value + "] button:\n" + e, MessageBoxImage.Error);
                        }
                    }
                    else if (configElements.Type == "ShowMessage")
                    {
                        if (!configElements.Value.IsNullOrEmpty())
                        {
                            // The substituted text is split on ';' into lines. In the terminal the
                            // lines are shown as a host response, optionally in a new tab; in a
                            // message box each line has its leading whitespace trimmed.
                            List<string> messageList = config.InsertVariableFunct(configElements.Value, true, true).Split(';').ToList();
                            if (configElements.IfShowInTerminal)
                            {
                                messageList.ShowHostResponseLinesInTEControl(UIHelper.Instance.CurrentTEControl, configElements.InNewTab);
                                setCursorToLastSOM = true;
                            }
                            else
                            {
                                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons message",
                                    messageList.Select(a => a.TrimStart()).ToList(), MessageBoxImage.Information);
                            }
                        }
                    }
                    else if (configElements.Type == "ManageCollection")
                    {
                        var manageCollection = new ManageCollection(config, configElements);
                        manageCollection.ProcessManageCollection();
                    }
                    else if (configElements.Type == "DateTime")
                    {
                        // Produces a formatted date in the element's variable. The output culture,
                        // input culture and time zone default to invariant, invariant and local
                        // when empty. Valid input is shifted by the day/hour/minute offsets and
                        // formatted as is. Empty or unparseable input starts from the current UTC
                        // time and is converted to the target time zone after shifting.
                        var format = configElements.DateTimeElement.DateTimeFormat;
                        var outputLanguage = configElements.DateTimeElement.Language;
                        var outputCulture = string.IsNullOrWhiteSpace(outputLanguage) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(outputLanguage);
                        var inputLanguage = configElements.DateTimeElement.InputDateLanguage;
                        var inputCulture = string.IsNullOrWhiteSpace(inputLanguage) ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(inputLanguage);
                        var timeZone = configElements.DateTimeElement.TimeZone;
                        var timeZoneInfo =
                            string.IsNullOrWhiteSpace(timeZone)
                                ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(timeZone);

                        var addOrRemoveDays = configElements.DateTimeElement.AddOrRemoveDays;
                        var addOrRemoveHours = configElements.DateTimeElement.AddOrRemoveHours;
                        var addOrRemoveMinutes = configElements.DateTimeElement.AddOrRemoveMinutes;
                        var value = config.InsertVariableFunct(configElements.Value, false, true);
                        var inputDateTimeFormat = configElements.DateTimeElement.InputDateTimeFormat;
                        DateTime inputDateTime = DateTime.UtcNow;
                        bool isValidInputDate = false;
                        if (!string.IsNullOrEmpty(value))
                        {
                            if (string.IsNullOrEmpty(inputDateTimeFormat))
                            {
                                // Without an input format, a value of one or two digits followed
                                // by only non-digits uses "ddMMM" and is padded to five characters
                                // ("7ABC" becomes "07ABC"). Anything else uses "ddMMMyy" and is
                                // padded to seven characters.
                                Regex regex = new Regex("^\\d{1,2}\\D+$");
                                if (regex.IsMatch(value))
                                {
                                    inputDateTimeFormat = "ddMMM";
                                    value = value.PadLeft(5, '0');
                                }
                                else
                                {
                                    inputDateTimeFormat = "ddMMMyy";
                                    value = value.PadLeft(7, '0');
                                }
                            }

                            if (DateTime.TryParseExact(value, inputDateTimeFormat, inputCulture, DateTimeStyles.None, out inputDateTime))
                            {
                                isValidInputDate = true;
                                // A format without a year parses into the current year. If the
                                // result falls before today's UTC date, it is moved to next year,
                                // so a yearless day-month never lands in the past.
                                if (inputDateTimeFormat.IndexOf("y", StringComparison.OrdinalIgnoreCase) < 0)
                                {
                                    if (inputDateTime.Date < DateTime.UtcNow.Date)
                                    {
                                        inputDateTime = inputDateTime.AddYears(1);
                                    }
                                }
                            }
                            else
                            {
                                inputDateTime = DateTime.UtcNow;
                            }
                        }

                        var outputDateTime = inputDateTime.AddDays(addOrRemoveDays).AddHours(addOrRemoveHours).AddMinutes(addOrRemoveMinutes);
                        // Only the fallback "now" value, which is UTC, is converted. A parsed date
                        // is treated as already in the wanted zone.
                        DateTime localTime = !isValidInputDate ? TimeZoneInfo.ConvertTimeFromUtc(outputDateTime, timeZoneInfo) : outputDateTime;
                        string resultTime = localTime.ToString(format, outputCulture);
                        config.VariableVsdValue[configElements.Name] = resultTime;
                    }
                    else if (configElements.Type == "GetString")
                    {
                        var getStringBlock = new GetString(config, configElements);
                        // A true result skips the cancel check below and goes straight to the next
                        // element.
                        if (getStringBlock.ProcessGetString(AllLinesFromTeControl))
                        {
                            continue;
                        }
                    }
                    else if (configElements.Type == "SetStringBlock")
                    {
                        // Edits the terminal screen and sends it back. Lines come from running the
                        // element's command or, when Value is empty, from the last response.
                        // Everything before the first line containing '>' is dropped, and that
                        // line is cut to start at '>'. Each SetString entry is overlaid at its row
                        // and column. The lines are then joined into one command up to the Enter
                        // position and run.
                        if (_galConnection == null)
                        {
                            _galConnection = (GalileoFactory)_te.Connection.CommunicationFactory;
                        }

                        List<string> teContent;
                        if (!string.IsNullOrEmpty(configElements.Value))
                        {
                            string command = config.InsertVariableFunct(configElements.Value.Trim(), false, true);
                            AllLinesFromTeControl = Helper.RunCommand(command, _galConnection, true, true);
                            teContent = new List<string>(AllLinesFromTeControl);
                        }
                        else
                        {
                            teContent = AllLinesFromTeControl.ToList();
                        }

                        teContent = teContent.SkipWhile(a => !a.Contains(">")).ToList();
                        if (teContent.Any())
                        {
                            var sTrTempFirst = teContent[0];
                            teContent[0] = sTrTempFirst.Substring(sTrTempFirst.IndexOf('>'));
                        }

                        try
                        {
                            foreach (SetStringData data in configElements.SetString.SetStringList)
                            {
                                // Variables are substituted only in contents holding both '[' and
                                // ']', or more than one '%'; other contents are used literally.
                                if (!data.StringContent.Contains("[") || !data.StringContent.Contains("]"))
                                {
                                    if (data.StringContent.Count(a => a == '%') <= 1)
                                    {
                                        continue;
                                    }
                                }

                                data.StringContent = config.InsertVariableFunct(data.StringContent, false, true);
                            }

                            foreach (SetStringData data in configElements.SetString.SetStringList)
                            {
                                // Rows past the end are ignored. When the line extends past the
                                // new text, the text replaces the same number of characters
                                // ("ABCDEFGH", column 2, "XY" gives "ABXYEFGH"). When the line
                                // only reaches past the column, it is cut there and the text
                                // appended. Otherwise the text is appended to the end with no
                                // padding.
                                if (teContent.Count > data.Row)
                                {
                                    var setStringCandidateStr = teContent[data.Row];
                                    if (setStringCandidateStr.Length > data.Column + data.StringContent.Length)
                                    {
                                        teContent[data.Row] = teContent[data.Row].Remove(data.Column, data.StringContent.Length).Insert(data.Column, data.StringContent);
                                    }
                                    else if (setStringCandidateStr.Length > data.Column)
                                    {
                                        teContent[data.Row] = setStringCandidateStr.Substring(0, data.Column) + data.StringContent;
                                    }
                                    else
                                    {
                                        teContent[data.Row] = setStringCandidateStr + data.StringContent;
                                    }
                                }
                            }

                            string command = "";
                            int numer = 0;
                            // Builds the send string. The first line, starting with '>', loses the
                            // '>' and is padded to 63 characters; later lines are padded to 64. At
                            // EnterClickLineNumber only the part before the Enter column is added,
                            // padded with spaces when the column lies past the line end, and
                            // trailing spaces are trimmed before the loop stops.
                            foreach (string line in teContent)
                            {
                                if (numer == 0 && line[0] == '>')
                                {
                                    command += line.Substring(1).PadRight(63, ' ');
                                }
                                else
                                {
                                    if (numer == configElements.SetString.EnterClickLineNumber)
                                    {
                                        try
                                        {
                                            if (configElements.SetString.EnterClickColumnNumber >= line.Length)
                                            {
                                                string whiteSpaces = string.Empty;
                                                for (int i = 0; i < configElements.SetString.EnterClickColumnNumber - line.Length; i++)
                                                {
                                                    whiteSpaces += " ";
                                                }

                                                command += line + whiteSpaces;
                                            }
                                            else
                                            {
                                                command += line.Substring(0, configElements.SetString.EnterClickColumnNumber);
                                            }

                                            command = command.TrimEnd(' ');
                                            break;
                                        }
                                        catch (Exception)
                                        {
                                            command += line + "\n";
                                            break;
                                        }
                                    }

                                    command += line.PadRight(64, ' ');
                                }
                                numer++;
                            }

                            command = command.TrimEnd('\n');
                            // The "·" character in the edited text is sent as a tab. Variables are
                            // substituted once more over the whole command before it runs, and the
                            // response becomes the new AllLinesFromTeControl.
                            command = command.Replace("·", "\t");
                            command = command.TrimEnd();
                            command = config.InsertVariableFunct(command, false, true);
                            AllLinesFromTeControl = Helper.RunCommand(command, _galConnection, true, false);
                        }
                        catch (Exception e)
                        {
                            UIHelper.Instance.ShowMessageBox("Problem occurred when set strings to terminal:\n" + e.Message);
                        }
                    }
                    else if (configElements.Type == "RunCommand")
                    {
                        var runCommand = new RunCommand(config, configElements);
                        // A true result stops the run. Otherwise any returned response replaces
                        // AllLinesFromTeControl for later GetString or SetStringBlock elements.
                        if (runCommand.ProcessRunCommand(allConfigs, out ReadOnlyCollection<string> allLinesFromTeControl))
                        {
                            return true;
                        }

                        if (allLinesFromTeControl != null)
                        {
                            AllLinesFromTeControl = allLinesFromTeControl;
                        }
                    }
                    else if (configElements.Type == "ArithmeticalOperation")
                    {
                        // Missing or unparseable attributes leave 0 decimal digits and no forced
                        // digits.
                        int.TryParse(configElements.CustomAttributes["DecimalDigit"], out int decimalDigit);
                        bool.TryParse(configElements.CustomAttributes["ForceDecimalDigit"], out bool forceDecimalDigit);
                        string message = string.Empty;
                        string op = string.Empty;
                        try
                        {
                            // Commas become dots so "1,5*2" evaluates as 1.5*2 = 3. A ';' left
                            // over from a collection variable is rejected with a message instead
                            // of being evaluated.
                            op = config.InsertVariableFunct(configElements.Value, false, false).Replace(",", ".");
                            if (op.Contains(";"))
                            {
                                message = "Invalid operation - please double check if arithmetical expression does not contain variable type of COLLECTION (text with ';' separator) - arithmetical expression cannot contains semicolon ';' character.";
                            }
                            else
                            {
                                // DataTable.Compute evaluates the expression and the result is
                                // rounded half away from zero. With forced digits, "n" formatting
                                // keeps trailing zeros and the thousands commas are removed: 3
                                // with 2 digits gives "3.00" and 1234.5 gives "1234.50". Otherwise
                                // 3 gives "3".
                                double result = Math.Round(Convert.ToDouble(new DataTable().Compute(op, null)), decimalDigit, MidpointRounding.AwayFromZero);
                                string stringRestultWithPointSeparator = forceDecimalDigit
                                    ? result.ToString($"n{decimalDigit}", CultureInfo.InvariantCulture).Replace(",", "")
                                    : result.ToString(CultureInfo.InvariantCulture);
                                if (!string.IsNullOrEmpty(configElements.Name))
                                {
                                    config.VariableVsdValue[configElements.Name] = stringRestultWithPointSeparator;
                                }
                            }
                        }
                        catch (EvaluateException e)
                        {
                            message = e.Message;
                            // An unknown name in the expression surfaces as a missing DataTable
                            // column; the message is reworded to speak of a variable.
                            if (message.Contains("Cannot find column"))
                            {
                                message = message.Replace("column", "variable");
                            }
                        }
                        catch (SyntaxErrorException e)
                        {
                            message = e.Message;
                        }
                        catch (Exception e)
                        {
                            message = e.Message;
                            if (string.IsNullOrWhiteSpace(op))
                            {
                                message = "Provided arithmetical expression is null or empty." + Environment.NewLine + "Please check your <ArithmeticalOperation> xml element...";
                            }
                        }
                        finally
                        {
                            // Any error message is shown and the target variable is set to empty,
                            // so later elements do not reuse a stale result.
                            if (!string.IsNullOrEmpty(message))
                            {
                                UIHelper.Instance.ShowMessageBox(
                                    "Fenvato Smart Buttons - Arithmetical operation exception",
                                    new List<string> { message },
                                    MessageBoxImage.Exclamation);
                                if (!string.IsNullOrEmpty(configElements.Name))
                                {
                                    config.VariableVsdValue[configElements.Name] = string.Empty;
                                }
                            }
                        }
                    }
                    else if (string.Equals(configElements.Type, "StringOperation", StringComparison.OrdinalIgnoreCase))
                    {
                        var stringOperation = new StringOperation(config, configElements);
                        stringOperation.ProcessStringOperation();
                    }
                    else if (configElements.Type == "TextBox")
                    {
                        // Question elements lay out a label in grid column 0 and the control in
                        // column 1 of the config's dialog grid, then show a dialog for that
                        // element. Here the text box's default text gets variable substitution
                        // first.
                        var textBox = configElements.UIControl as ValidatedTextBox;
                        if (textBox != null)
                        {
                            textBox.Text = config.InsertVariableFunct(textBox.Text, false, true);
                            textBox.HorizontalAlignment = HorizontalAlignment.Left;
                            textBox.VerticalAlignment = VerticalAlignment.Center;

                            var textBlock1 = new TextBlock
                            {
                                Text = configElements.Question + ":",
                                Margin = new Thickness(0, 3, 3, 5),
                                VerticalAlignment = VerticalAlignment.Center
                            };

                            Grid.SetColumn(textBlock1, 0);

                            Grid.SetColumn(textBox, 1);

                            config.DialogGrid.Children.Add(textBlock1);
                            config.DialogGrid.Children.Add(textBox);

                            questionsWindowProcessor.ShowWinWithQuestions(new List<ConfigContainer> { configElements });
                        }
                    }
                    else if (configElements.Type == "CheckComboBox")
                    {
                        // Only the first question block of the element is read into a check-combo
                        // container and shown.
                        var questionBlockChecklistCombobox = configElements.QuestionsBlock.First();
                        var configContainer = ReadXmlUIElements.ReadCheckComboBoxXml(questionBlockChecklistCombobox, 0, config);
                        questionsWindowProcessor.ShowWinWithQuestions(new List<ConfigContainer> { configContainer });
                    }
                    else if (configElements.Type == "CheckListBox")
                    {
                        var questionBlockChecklist = configElements.QuestionsBlock.First();
                        var configContainer = ReadXmlUIElements.ReadCheckListBoxXml(questionBlockChecklist, 0, config);
                        questionsWindowProcessor.ShowWinWithQuestions(new List<ConfigContainer> { configContainer });
                    }
                    else if (configElements.Type == "ComboBox")
                    {
                        var comboBoxWithComment = configElements.UIControl as ComboBoxWithComment;
                        if (comboBoxWithComment != null)
                        {
                            comboBoxWithComment.VerticalAlignment = VerticalAlignment.Center;
                            comboBoxWithComment.HorizontalAlignment = HorizontalAlignment.Left;

                            var existingItemsSource = comboBoxWithComment.ItemsSource.Cast<ComboBoxElements>().ToList();
                            // Items flagged IsCbItem are kept with substituted text and comment.
                            // The other items' KeyValue entries are substituted, joined with ';'
                            // and expanded by GetComboBoxItemsSource into further items appended
                            // after them. ReturnValueAsComment defaults to false when missing or
                            // unparseable.
                            var itemsSource = existingItemsSource.Where(a => a.IsCbItem).Select(a =>
                                    new ComboBoxElements(config.InsertVariableFunct(a.ItemTextBlock, false, true), a.ItemCommentTextBlock))
                                .ToList();

                            var valueCsv = string.Join(";",
                                existingItemsSource.Where(a => !a.IsCbItem)
                                    .Select(a => config.InsertVariableFunct(a.KeyValue, false, true)));

                            bool return_value_as_comment;
                            bool.TryParse(configElements.CustomAttributes["ReturnValueAsComment"], out return_value_as_comment);
                            List<ComboBoxElements> filtrElements = ReadXmlUIElements.GetComboBoxItemsSource(valueCsv, comboBoxWithComment.DisplayValue,
                                    comboBoxWithComment.ReturnValue, return_value_as_comment)
                                .ToList();
                            itemsSource.AddRange(filtrElements);
                            comboBoxWithComment.ItemsSource = itemsSource;

                            var textBlock = new TextBlock()
                            {
                                Text = configElements.Question + ":",
                                Margin = new Thickness(0, 3, 3, 5),
                                VerticalAlignment = VerticalAlignment.Center
                            };
                            Grid.SetColumn(textBlock, 0);

                            Grid.SetColumn(comboBoxWithComment, 1);

                            config.DialogGrid.Children.Add(textBlock);
                            config.DialogGrid.Children.Add(comboBoxWithComment);

                            questionsWindowProcessor.ShowWinWithQuestions(new List<ConfigContainer> { configElements });
                        }
                    }
                    else if (configElements.Type == "DatePicker")
                    {
                        var datePickerCollection = (DatePickerCollection)configElements.UIControl;
                        var datePicker = datePickerCollection.DatePickerControl;
                        var date = config.InsertVariableFunct(configElements.Value, false, true);
                        if (!string.IsNullOrEmpty(date))
                        {
                            // A non-empty default is parsed with the picker's own language and
                            // format. A value that cannot be parsed falls back to the local
                            // current date and time.
                            datePicker.SelectedDate = Helper.ParseCustomDate(date, datePickerCollection.InputDateLanguage, datePickerCollection.InputDateTimeFormat) ??
                                                      DateTime.Now;
                        }

                        datePicker.VerticalAlignment = VerticalAlignment.Center;
                        datePicker.HorizontalAlignment = HorizontalAlignment.Left;
                        var textBlock = new TextBlock
                        {
                            Text = configElements.Question + ":",
                            Margin = new Thickness(0, 3, 3, 5),
                            VerticalAlignment = VerticalAlignment.Center
                        };
                        Grid.SetColumn(textBlock, 0);
                        Grid.SetColumn(datePicker, 1);
                        config.DialogGrid.Children.Add(textBlock);
                        config.DialogGrid.Children.Add(datePicker);
                        questionsWindowProcessor.ShowWinWithQuestions(new List<ConfigContainer> { configElements });
                    }
                    else if (configElements.Type == "QuestionsBlock")
                    {
                        var questionsBlock = new QuestionsBlock(config, configElements, this);
                        // A question block that reports true stops the whole run.
                        if (questionsBlock.ProcessQuestionsBlock(questionsWindowProcessor))
                        {
                            return true;
                        }
                    }
                    else if (configElements.Type == "JsSnippet")
                    {
                        // WaitWithPumping blocks until the JavaScript finishes while keeping the
                        // UI message loop running.
                        JsRuntime.JsSnippet.ExecuteSnippetAsync(configElements.JsSnippet, config).WaitWithPumping(); // let's wait for snippet completion still pumping messages...
                        setCursorToLastSOM = true;
                    }
                    else if (configElements.Type == "ReadFromExcel")
                    {
                        var readFromExcel = new ReadFromExcel(config, configElements, this);
                        // Any exception from reading the spreadsheet stops the run without a
                        // message from this method.
                        try
                        {
                            readFromExcel.ProcessReadFromExcel();
                        }
                        catch
                        {
                            return true;
                        }
                    }
                    else if (configElements.Type == "ConditionalAction")
                    {
                        var conditionalAction = new ConditionalAction(config, configElements);
                        // Nested buttons started by the condition run with the same force flag, so
                        // they do not ask about the already-running script. A true result ends the
                        // element loop, and the final cancel and cursor checks still run.
                        if (conditionalAction.ProcessConditionalAction(buttonConfig => RunSmartButton(buttonConfig, false, forceRunOtherScript)))
                        {
                            break;
                        }
                    }
                    else if (configElements.Type == "ForEach")
                    {
                        var forEach = new ForEach(configElements, config, this, forceRunOtherScript);
                        // The loop body is run through RunSmartButton itself, so each iteration
                        // behaves like a nested run.
                        forEach.ExecuteForEach(RunSmartButton);
                    }
                    else if (configElements.Type == "FileOperation")
                    {
                        var fileOperation = new FileOperation(configElements, config);
                        fileOperation.PerformFileOperation();
                    }
                    else if (configElements.Type == "BenchmarkPerPax")
                    {
                        // A false result shows a message and ends the element loop.
                        if (!ForMelsavel.RunBenchmarkMelsavel(configElements.Value))
                        {
                            UIHelper.Instance.ShowMessageBox(
                                "Check lowest price per pax is not possible. Probably there is no passenger or segment in current reservation :(", MessageBoxImage.Information);
                            break;
                        }
                    }
                    else
                    {
                        // Unknown element types are skipped without the cancel check.
                        continue;
                    }

                    if (config.CancelProcesing)
                    {
                        return true;
                    }
                }
            }

            // The cursor moves to the last start-of-message marker only for an uncancelled run in
            // which some step wrote to the terminal after the last nested run began.
            if (config.CancelProcesing || !setCursorToLastSOM)
                return false;
            UIHelper.Instance.GoToLastSOM(UIHelper.Instance.CurrentTEControl);
            setCursorToLastSOM = false;
            return false;
        }

        /// <summary>
        /// True when an element with the given local name appears among the button's top-level
        /// config elements or anywhere below them, ignoring case.
        /// </summary>
        private bool CheckElementExistence(MagicButton magicButton, string elementName)
        {
            if (magicButton.ButtonConfig == null)
            {
                return false;
            }

            return magicButton.ButtonConfig.ConfigElements.Any(a => a.Name.LocalName.Equals(elementName, StringComparison.OrdinalIgnoreCase) ||
                                           a.Descendants().Any(d => d.Name.LocalName.Equals(elementName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Entry point for clicks, quick commands and triggers. It closes the toolbar menu, marks a
        /// script as running until it returns, scans the script for feature elements, and checks
        /// that a spreadsheet application is registered when ReadFromExcel is used. It logs a
        /// telemetry event unless this is a test run, then runs the script. The return value is
        /// true when the run stopped or the spreadsheet application is missing.
        /// </summary>
        internal bool SmartButtonCommandExecute(MagicButton magicButton, TriggerType triggerType = TriggerType.Select)
        {
            if (magicButton == null)
            {
                return false;
            }

            SmartButtonContext.IsChecked = false;
            try
            {
                bool isExcelProgramAvailable = true;
                GdsVariables.IsScriptRunning = true;
                UserRequestedCancellationOfScript = false;

                // These flags feed only the telemetry event; they do not change how the script
                // runs.
                bool readFromExcelIncluded = CheckElementExistence(magicButton, "ReadFromExcel");
                bool hasCsharpSnippet = CheckElementExistence(magicButton, "Snippet");
                bool hasApiCall = CheckElementExistence(magicButton, "ApiCall");
                bool runOtherButtonIncluded = CheckElementExistence(magicButton, "RunOtherButton");
                bool hasJsSnippet = CheckElementExistence(magicButton, "JsSnippet");
                bool hasExternalApplicatonLaunch = CheckElementExistence(magicButton, "RunExe");
                bool hasFileIO = CheckElementExistence(magicButton, "FileOperation");
                bool hasBookingFileBrowser = CheckElementExistence(magicButton, "BookingFileBrowser");
                
                if (readFromExcelIncluded)
                {
                    try
                    {
                        // A missing ProgID or an error looking it up both count as unavailable.
                        // The user is warned, an event is logged, and the script is not run.
                        if (Type.GetTypeFromProgID("Excel.Application") == null)
                        {
                            isExcelProgramAvailable = false;
                        }
                    }
                    catch
                    {
                        isExcelProgramAvailable = false;
                    }

                    if (!isExcelProgramAvailable)
                    {
                        UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons Warning", new List<string> { "Microsoft Excel is required to run this task." }, MessageBoxImage.Error);

                        Dictionary<string, object> sbExcelNotFoundProps = new Dictionary<string, object>
                        {
                            { "SbExcelNotFound", true }
                        };
                        SbTelemetryHelper.Instance.Log(TraceCustomEvent.EventType.Event, "Sb Excel Not Found", sbExcelNotFoundProps);
                    }
                }

                if (!_ifTestButtonRun)
                {
                    Dictionary<string, object> sbSmartButtonClickedProps = new Dictionary<string, object>
                    {
                        { "ButtonName", magicButton.ButtonConfig.ButtonName },
                        { "HasQuickCommand", !string.IsNullOrEmpty(magicButton.QuickCommand) },
                        { "IsOfficeButton", magicButton.IsOffice },
                        { "Triggered", triggerType == TriggerType.Select ? null : triggerType.ToString() },
                        { "HasCsharpSnippet", hasCsharpSnippet },
                        { "RunOtherButtonIncluded", runOtherButtonIncluded },
                        { "ReadFromExcelIncluded", readFromExcelIncluded },
                        { "HasApiCall", hasApiCall },
                        { "HasJsSnippet", hasJsSnippet },
                        { "IsEasyMode", magicButton.ButtonConfig.EasyMode },
                        { "HasFileIO", hasFileIO },
                        { "HasExternalApplicatonLaunch", hasExternalApplicatonLaunch },
                        { "HasBookingFileBrowser", hasBookingFileBrowser }
                    };
                    SbTelemetryHelper.Instance.Log(TraceCustomEvent.EventType.Event, "Smart Button Clicked", sbSmartButtonClickedProps);
                }

                var config = magicButton.ButtonConfig;

                // The short-circuit skips the run entirely when the spreadsheet application is
                // missing. Normal runs pass isBeginning true so all per-run state is reset; test
                // runs keep it.
                return !isExcelProgramAvailable || RunSmartButton(config, !_ifTestButtonRun);
            }
            finally
            {
                // Cleared in finally, so an exception inside the script cannot leave the running
                // flag set.
                GdsVariables.IsScriptRunning = false;
            }
        }

        /// <summary>
        /// Time of the last dispatcher pump, so pumping happens at most once a second.
        /// </summary>
        private DateTime lastDoEventsTime = DateTime.MinValue;

        /// <summary>
        /// Called between script elements. About once a second it pumps the dispatcher with an
        /// empty Background-priority Invoke, so pending input such as a cancel request can be
        /// processed. A pending request is cleared before the user is asked to confirm, with No as
        /// the default. Only Yes sets CancelProcesing and returns true.
        /// </summary>
        internal bool HandleUserRequestedCancellationOfScript(ButtonConfig buttonConfig)
        {
            if (lastDoEventsTime.AddSeconds(1) < DateTime.Now)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (ThreadStart)delegate()
                {
                });
                lastDoEventsTime = DateTime.Now;
            }

            if (!UserRequestedCancellationOfScript)
            {
                return false;
            }

            // Cleared before asking, so answering No lets the script continue and waits for a new
            // request.
            UserRequestedCancellationOfScript = false;
            if (UIHelper.Instance.ShowMessageBox("Are you sure you want to cancel script?", "Fenvato Smart Buttons message", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) ==
                MessageBoxResult.Yes)
            {
                buttonConfig.CancelProcesing = true;
                return true;
            }

            return false;
        }
    }
}
