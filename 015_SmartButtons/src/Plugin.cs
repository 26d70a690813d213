/*
 * Hooks the plugin into each host window. When a window is created, it resolves per-user file
 * paths under the roaming application data folder and refreshes the bundled XML configuration
 * files there. It then builds an "SB" toolbar button bound to a ButtonsVm and adds it to that
 * window's toolbar. When the terminal connection changes, it hides or shows that button according
 * to the current Gds. A new window is registered in WindowsContext with its own ButtonsVm, and a
 * window already present there only has its button visibility refreshed. Paths and views live in
 * static members, so the latest window's values are the ones other code reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using SmartButtons.Classes;
using SmartButtons.Controls;
using SmartButtons.View;
using SmartButtons.ViewModels;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;

namespace SmartButtons {
  /// <summary>
  /// Host entry class; the static members below are shared by every window the plugin serves, and
  /// the path properties hold values only after ExecuteAfterSmartpointIsReady has run.
  /// </summary>
  [SmartPointPlugin(
  Id = "{81E44F90-A57E-47B9-A2B7-086B0C198F36}",
  Organisation = "{0613EB37-52BB-4B9E-9F8A-1447CA70634D}",
  Developer = "Sample Developer",
  Company = "Fenvato",
  Description = "Scripting solution",
  Version = "4.2",
  Build = "1")]
  public class Plugin : HostPlugin {
    /// <summary>
    /// Replaced by each call to AddSmartCommandToolbarButton, so it refers to the view of the most
    /// recently initialized window.
    /// </summary>
    public static ButtonsView View;
    /// <summary>
    /// Rebuilt in InitializePlugin for each new window, carrying the plugin file version.
    /// </summary>
    public static SettingsWindow SettingWindowContent;

    /// <summary>
    /// Reassigned for each new window before its button is built; InhibitSmartButton finds a
    /// window's own button through WindowsContext rather than through this property.
    /// </summary>
    public static SmartCommandToolbarButton SmartButtonToolbar { get; set; }

    /// <summary>
    /// These path properties stay null until ExecuteAfterSmartpointIsReady fills them with files
    /// under SmartButtonsConfigsFolder.
    /// </summary>
    public static string DefaultPersonalConfigFilePath { get; set; }
    public static string DefaultTriggersConfigFilePath { get; set; }
    public static string ApplicationConfigFilePath { get; set; }

    /// <summary>
    /// Per-user folder under roaming application data, created on first use if absent.
    /// </summary>
    internal static string SmartButtonsConfigsFolder { get; set; }
    public static string PossibleXmlElementsFilePath { get; set; }

    /// <summary>
    /// Folder holding the executing assembly; the .dll.config file and the bundled
    /// SmartButtonsConfiguration folder are resolved against it.
    /// </summary>
    public static string CurrentDir { get; set; }

    /// <summary>
    /// Full path of the plugin DLL, read for its file version when the settings window is built.
    /// </summary>
    public static string PluginFilePath;

    public static string OrdinalConfigFilepath { get; set; }

    /// <summary>Where the latest-version information is read when the settings name no place (setting LatestVersionUrl).</summary>
    public static string DefaultLatestVersionUrl => Properties.Settings.Default.LatestVersionUrl;

    /// <summary>
    /// Evaluated on every read from the current terminal control's connection, so it follows
    /// whichever terminal is current at that moment.
    /// </summary>
    public static string CurrentPcc => UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.GetCurrentPcc();

    /// <summary>
    /// Ensures the Escape handler is attached once per plugin instance, to the first non-null
    /// window seen.
    /// </summary>
    private bool _isKeyDownEventAttached;

    /// <summary>
    /// Gds for which the toolbar button is collapsed; any other value, or an unknown Gds, leaves it
    /// visible.
    /// </summary>
    private const Gds GdsToInhibit = Gds.Sabre;

    internal static string TelemetryProdId => "SbPlugin";

    /// <summary>
    /// Only subscribes to host events; all setup happens later, once per new window, in
    /// InitializePlugin.
    /// </summary>
    public override void Execute() {
      UIHelper.Instance.OnCreateSmartpointWindow += Instance_OnCreateSmartpointWindow;
      UIHelper.Instance.OnTerminalConnectionChanged += Instance_OnTerminalConnectionChanged;
    }

    /// <summary>
    /// Re-evaluates button visibility when the terminal connection changes; a sender that is not a
    /// host window arrives as null.
    /// </summary>
    private void Instance_OnTerminalConnectionChanged(object sender, TerminalConnectionChangedArgs e) {
      InhibitSmartButton(sender as ISmartpointWindow, GdsToInhibit);
    }

    private void Instance_OnCreateSmartpointWindow(object sender, EventArgs e) {
      InitializePlugin(sender as ISmartpointWindow);
    }

    /// <summary>
    /// Escape only sets a cancellation flag on the given ButtonsVm, and only while a script is
    /// running. Since the handler is registered once, only key presses in the first window reach it
    /// and only that window's ButtonsVm is flagged.
    /// </summary>
    private void RegisterPreviewKeyDown(ISmartpointWindow smartpointWindow, ButtonsVm buttonsVm) {
      smartpointWindow.PreviewKeyDown += (sender, e) => {
        if (e.Key == Key.Escape && GdsVariables.IsScriptRunning) {
          buttonsVm.UserRequestedCancellationOfScript = true;
        }
      };
    }

    /// <summary>
    /// Order matters: ExecuteAfterSmartpointIsReady must set CurrentDir and the file paths before
    /// the config reads and copies below, and XmlPossibleElements.xml must exist before the toolbar
    /// button is built. Most stages catch and log their own exceptions so a failure in one does not
    /// stop the next.
    /// </summary>
    private void InitializePlugin(ISmartpointWindow smartpointWindow) {
      ButtonsVm buttonsVm = new ButtonsVm();

      if (!_isKeyDownEventAttached && smartpointWindow != null) {
        RegisterPreviewKeyDown(smartpointWindow, buttonsVm);
        _isKeyDownEventAttached = true;
      }

      // The window is added to WindowsContext before setup runs, so full setup for a given window
      // happens at most once, even if it stopped early; later calls only refresh visibility.
      if (WindowsContext.ContainsKey(smartpointWindow)) {
        InhibitSmartButton(smartpointWindow, GdsToInhibit);
        return;
      }

      AddToWindowsContext(smartpointWindow, buttonsVm);
      var currentSmartpointWindow = CoreHelper.CurrentSmartpointWindow;

      // CodeBase is a file URI; LocalPath turns it into a plain path whose file name gives the
      // assembly name used for the .dll.config file.
      string codeBase = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath;
      System.Reflection.AssemblyName an = System.Reflection.AssemblyName.GetAssemblyName(codeBase);
      Version version = an.Version;

      try {
        ExecuteAfterSmartpointIsReady();
        // OrdinalConfigFilepath is only set by the preceding call, so this line depends on it
        // having run first.
        ButtonsVm.OrdinalConfig = new ButtonsOrdinal(OrdinalConfigFilepath);
      }
      catch (Exception e) {
        Logger.Write($"Problem occurred while loading configurator paths: {e}");
      }

      string urlFileConfigurator = null;
      string triggerFileConfigurator = null;
      string executingAssemblyName = Path.GetFileNameWithoutExtension(codeBase);

      try {
        // Reads the plugin's own .dll.config as plain XML, e.g. SmartButtons.dll.config beside the
        // DLL; a missing setting or value element yields null through the null-conditional chain
        // rather than an exception.
        XDocument xdocConfig = XDocument.Load(Path.Combine(CurrentDir,
          executingAssemblyName + ".dll.config"));
        urlFileConfigurator = xdocConfig.XPathSelectElement("//configuration/applicationSettings/SmartButtons.Properties.Settings/setting[@name='OfficeButtonsCongigFilePath']")?.Element("value")?.Value;
        triggerFileConfigurator = xdocConfig.XPathSelectElement("//configuration/applicationSettings/SmartButtons.Properties.Settings/setting[@name='TriggerConfigFilePath']")?.Element("value")?.Value;
      }
      catch (Exception e) {
        Logger.Write($"Problem occurred while reading [SmartButtons.dll.config]: {e}");
      }

      // Bundled default files shipped beside the DLL, copied into the per-user folder.
      string instDir = Path.Combine(CurrentDir, "SmartButtonsConfiguration");

      try {
        //copying the latest  XmlPossibleElements.xml file.
        string filename = Path.GetFileName(PossibleXmlElementsFilePath);
        FileInfo fiP = new FileInfo(Path.Combine(instDir, filename));

        if (string.IsNullOrWhiteSpace(PossibleXmlElementsFilePath))
          throw new Exception("Discovered 'PossibleXmlElementsFilePath' is null or empty.");

        // The bundled copy replaces the per-user file when that file is missing or has no line
        // containing <IsFirstItemSelectionBlocked (ignoring case). It also replaces it when the
        // user file has no root version attribute, or a lower version than the bundled one. A
        // bundled file without a version attribute never replaces a user file that already has the
        // marker.
        if (!File.Exists(PossibleXmlElementsFilePath))
          fiP.CopyTo(PossibleXmlElementsFilePath);
        else {
          var fileLines = File.ReadAllLines(PossibleXmlElementsFilePath);

          if (!fileLines.Any(a => a.IndexOf(
                "<IsFirstItemSelectionBlocked",
                StringComparison.OrdinalIgnoreCase) > -1)) {
            fiP.CopyTo(PossibleXmlElementsFilePath, true);
          }
          else {
            XAttribute attrSmartpointVersion = XDocument
              .Load(Path.Combine(instDir, filename))
              .Root?.Attribute("version");

            if (attrSmartpointVersion != null) {
              System.Version.TryParse(attrSmartpointVersion.Value, out Version versionSmartpointFile);

              if (File.Exists(PossibleXmlElementsFilePath)) {
                XAttribute attrCurrentSmartpointInstalled = XDocument
                  .Load(PossibleXmlElementsFilePath)
                  .Root?.Attribute("version");

                if (attrCurrentSmartpointInstalled == null) {
                  fiP.CopyTo(PossibleXmlElementsFilePath, true);
                }
                else {
                  System.Version.TryParse(attrCurrentSmartpointInstalled.Value,
                    out Version versionCurrentSmartpointFileInstalled);

                  // Version compares component by component: bundled 2.10 over user 2.9 copies,
                  // while equal versions keep the user file.
                  if (versionSmartpointFile > versionCurrentSmartpointFileInstalled) {
                    fiP.CopyTo(PossibleXmlElementsFilePath, true);
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception e) {
        // Only the message is logged here, not the stack trace.
        Logger.Write("Error occurred when coping latest version of [XmlPossibleElements.xml] " + e.Message);
      }

      FileInfo fiA = new FileInfo(Path.Combine(instDir, @"ApplicationConfig.xml"));

      // Copied only when absent, so an existing per-user ApplicationConfig.xml is kept and only
      // the two elements below are synchronised with the .dll.config values.
      if (!File.Exists(ApplicationConfigFilePath))
        fiA.CopyTo(ApplicationConfigFilePath);

      try {
        //update values in [ApplicationConfig.xml]
        if (!string.IsNullOrEmpty(urlFileConfigurator) || !string.IsNullOrEmpty(triggerFileConfigurator)) {
          XDocument xdocAppConfig = XDocument.Load(ApplicationConfigFilePath);
          bool save = false;

          if (!string.IsNullOrEmpty(triggerFileConfigurator)) {
            XElement triggerConfigFilePathElem = xdocAppConfig.XPathSelectElement("//ButtonsConfigClass/TriggerConfigFilePath");

            if (triggerConfigFilePathElem == null && !string.IsNullOrEmpty(triggerFileConfigurator)) {
              // If ButtonsConfigClass itself is absent, the null-conditional skips the add but
              // save is still set, so the document is written back unchanged.
              xdocAppConfig.XPathSelectElement("//ButtonsConfigClass")
                ?.Add(new XElement("TriggerConfigFilePath", triggerFileConfigurator));
              save = true;
            }

            if (triggerConfigFilePathElem != null && triggerFileConfigurator != null &&
                !triggerConfigFilePathElem.Value.Equals(triggerFileConfigurator,
                  StringComparison.OrdinalIgnoreCase)) {
              triggerConfigFilePathElem.SetValue(triggerFileConfigurator);
              save = true;
            }
          }

          if (!string.IsNullOrEmpty(urlFileConfigurator)) {
            XElement urlElem = xdocAppConfig.XPathSelectElement("//ButtonsConfigClass/Url");

            if (urlElem != null && !urlElem.Value.Equals(urlFileConfigurator, StringComparison.OrdinalIgnoreCase)) {
              urlElem.SetValue(urlFileConfigurator);
              save = true;
            }
          }

          if (save) {
            xdocAppConfig.Save(ApplicationConfigFilePath);
          }
        }
      }
      catch (Exception e) {
        // Failures here are also shown to the user in a message box, whereas the other stages only
        // log.
        string errMessage = "Problem with copy/update default configuration files. " + e.Message;
        Logger.Write(errMessage);
        UIHelper.Instance.ShowMessageBox(errMessage,
          MessageBoxButton.OK,
          MessageBoxImage.Asterisk);
      }

      // FileVersion comes from the DLL's version resource and reaches the settings window through
      // PluginVersionP.
      FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(PluginFilePath);
      string pluginVersion = fvi.FileVersion;

      SettingWindowContent = new SettingsWindow() { PluginVersionP = pluginVersion };

      // Without this file the method stops before any button exists, leaving the window registered
      // in WindowsContext without one.
      if (!File.Exists(PossibleXmlElementsFilePath)) {
        Logger.Write("XmlPossibleElements.xml file not exists. Plugin will not be loaded..");
        return;
      }

      SmartButtonToolbar = new SmartCommandToolbarButton();

      try {
        AddSmartCommandToolbarButton(SmartButtonToolbar, buttonsVm, smartpointWindow);
        // Visibility is set right after the button is added, so a window opened on the inhibited
        // Gds does not show it.
        InhibitSmartButton(smartpointWindow, GdsToInhibit);
      }
      catch (Exception e) {
        Logger.Write($"Problem occurred while loading SmartCommandToolbarButton: {e}");
      }
    }

    private void AddToWindowsContext(ISmartpointWindow smartpointWindow, ButtonsVm buttonsVm) {
      WindowsContext.Add(smartpointWindow, buttonsVm);
    }

    /// <summary>
    /// Resolves all folder and file paths and merges the plugin's Styles.xaml into the application
    /// resources. The merge must precede AddSmartCommandToolbarButton, whose FindResource looks up
    /// CommandToolbarPopup there. It runs for every new window, recomputing the same values.
    /// </summary>
    private void ExecuteAfterSmartpointIsReady() {
      string codeBase = System.Reflection.Assembly.GetExecutingAssembly().Location;

      string executingAssemblyName = Path.GetFileNameWithoutExtension(codeBase);
      CurrentDir = Path.GetDirectoryName(codeBase);

      ResourceDictionary dict = new ResourceDictionary {
        Source = new Uri("pack://application:,,,/" + executingAssemblyName + ";component/" + "Styles/Styles.xaml")
      };

      Application.Current.Resources.MergedDictionaries.Add(dict);

      var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

      // Combine the base folder with your specific folder
      SmartButtonsConfigsFolder = Path.Combine(appDataFolder, "Fenvato\\SmartButtons");

      if (!Directory.Exists(SmartButtonsConfigsFolder))
        Directory.CreateDirectory(SmartButtonsConfigsFolder);

      ApplicationConfigFilePath = Path.Combine(SmartButtonsConfigsFolder, @"ApplicationConfig.xml");

      // The fallback to an empty folder applies only when Location has no directory part; the
      // result is then a bare file name.
      PluginFilePath = Path.Combine(CurrentDir ?? string.Empty, executingAssemblyName + ".dll");

      DefaultPersonalConfigFilePath = Path.Combine(SmartButtonsConfigsFolder, @"SmartButtonsConfig.xml");
      DefaultTriggersConfigFilePath = Path.Combine(SmartButtonsConfigsFolder, @"TriggersConfig.json");
      PossibleXmlElementsFilePath = Path.Combine(SmartButtonsConfigsFolder, @"XmlPossibleElements.xml");
      OrdinalConfigFilepath = Path.Combine(SmartButtonsConfigsFolder, @"OrdinalConfig.xml");
    }

    /// <summary>
    /// Builds the button's four visual states, binds it to the ButtonsVm, creates its view and adds
    /// it to the window's toolbar. The flex style uses 40 by 40 grids: transparent by default,
    /// translucent white on hover, more opaque white on click and solid white when selected. The
    /// classic style uses bare 19-point text blocks.
    /// </summary>
    private void AddSmartCommandToolbarButton(SmartCommandToolbarButton smartButton, ButtonsVm _sbVm,
      ISmartpointWindow smartpointWindow) {
      smartButton.Name = "SmartCommandTB";
      smartButton.FontFamily = new FontFamily("Consolas");
      // FindResource throws if CommandToolbarPopup cannot be found; the caller catches and logs
      // it, and the button is never added.
      smartButton.Style = (Style)smartButton.FindResource("CommandToolbarPopup");

      BrushConverter bc = new BrushConverter();
      bool isSmartPointFlexStyle = Helper.IsSmartPointFlexStyle();

      if (isSmartPointFlexStyle) {
        TextBlock tbDefault = new TextBlock {
          Text = "SB",
          Foreground = (Brush)bc.ConvertFrom("#0A121A"),
          FontWeight = FontWeights.ExtraBold,
          FontSize = 15,
          Background = new SolidColorBrush(Colors.Transparent),
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        };

        Grid gridDefault = new Grid {
          Background = Brushes.Transparent,
          Width = 40,
          Height = 40,
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        };

        gridDefault.Children.Add(tbDefault);

        TextBlock tbHover = new TextBlock {
          Text = "SB",
          Foreground = (Brush)bc.ConvertFrom("#405348"),
          FontWeight = FontWeights.ExtraBold,
          FontSize = 15,
          Background = new SolidColorBrush(Colors.Transparent),
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        };

        Grid gridHover = new Grid {
          Background = (Brush)bc.ConvertFrom("#3FFFFFFF"),
          Width = 40,
          Height = 40,
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        };

        gridHover.Children.Add(tbHover);

        TextBlock tbSelected = new TextBlock {
          Text = "SB",
          Foreground = (Brush)bc.ConvertFrom("#FF4E4E4E"),
          FontWeight = FontWeights.ExtraBold,
          FontSize = 15,
          Background = new SolidColorBrush(Colors.Transparent),
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        };

        Grid gridSelected = new Grid {
          Background = (Brush)bc.ConvertFrom("#FFFFFFFF"),
          Width = 40,
          Height = 40,
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        };

        gridSelected.Children.Add(tbSelected);

        TextBlock tbClick = new TextBlock {
          Text = "SB",
          Foreground = (Brush)bc.ConvertFrom("#405348"),
          FontWeight = FontWeights.ExtraBold,
          FontSize = 15,
          Background = new SolidColorBrush(Colors.Transparent),
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        };

        Grid gridClick = new Grid {
          Background = (Brush)bc.ConvertFrom("#7FFFFFFF"),
          Width = 40,
          Height = 40,
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Center
        };

        gridClick.Children.Add(tbClick);

        smartButton.ButtonContentDefault = gridDefault;
        smartButton.ButtonContentSelected = gridSelected;
        smartButton.ButtonContentHover = gridHover;
        smartButton.ButtonContentClick = gridClick;
      }
      else {
        smartButton.ButtonContentDefault = new TextBlock {
          Text = "SB",
          Foreground = (Brush)bc.ConvertFrom("#FF838383"), //gris
          FontWeight = FontWeights.ExtraBold,
          FontSize = 19,
          Background = new SolidColorBrush(Colors.Transparent)
        };

        smartButton.ButtonContentSelected = new TextBlock {
          Text = "SB",
          Foreground = (Brush)bc.ConvertFrom("#FF3781C3"),
          FontWeight = FontWeights.ExtraBold,
          FontSize = 19,
          Background = new SolidColorBrush(Colors.Transparent)
        };

        smartButton.ButtonContentHover = new TextBlock {
          Text = "SB",
          Foreground = (Brush)bc.ConvertFrom("#FF4E4E4E"),
          FontWeight = FontWeights.ExtraBold,
          FontSize = 19,
          Background = new SolidColorBrush(Colors.Transparent)
        };

        smartButton.ButtonContentClick = new TextBlock {
          Text = "SB",
          Foreground = (Brush)bc.ConvertFrom("#FF4E4E4E"),
          FontWeight = FontWeights.ExtraBold,
          FontSize = 19,
          Background = new SolidColorBrush(Colors.Transparent)
        };
      }

      // Clicking always checks the button; nothing in this method unchecks it.
      smartButton.Click += (sender, args) => {
        smartButton.IsChecked = true;
      };

      // SmartButtonContext is assigned before AddSmartButtons runs, and the import command is
      // wired before the trigger mechanism starts.
      _sbVm.SmartButtonContext = smartButton;
      _sbVm.AddSmartButtons(false);

      ShareImportFactory sif = new ShareImportFactory(_sbVm);
      _sbVm.ImportScriptCommand = new RelayCommand(sif.ImportScriptCommandExecute);
      _sbVm.ShareImportFactory = sif;

      try {
        // IsSbReady becomes true only if trigger initialization finishes. On failure the user is
        // warned, the exception is logged, and setup still continues with the view and toolbar.
        _sbVm.InitializeTriggerMechanism();
        _sbVm.IsSbReady = true;
      }
      catch (Exception e) {
        List<string> dialogContent = new List<string> {
          "An exception has occurred while Initializing trigger mechanism.",
          "This could be an error in the script executing at OnSBLoaded trigger.",
          "Please check the script using OnSbLoaded trigger in Smart Buttons"
        };

        UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons warning message",
          dialogContent,
          MessageBoxImage.Warning);

        Logger.Write("Exception raised at InitializeTriggerMechanism" + Environment.NewLine + e);
      }

      View = new ButtonsView() { DataContext = _sbVm };
      smartButton.View = View;

      // The toolbars are reached through dynamic binding, so a window type lacking LeftToolbar or
      // CommandToolbar fails only at run time; that exception is swallowed and the button is
      // simply not shown.
      dynamic window = smartpointWindow;

      if (isSmartPointFlexStyle) {
        try {
          window.LeftToolbar.Add(smartButton);
        }
        catch (Exception) {
          // ignored
        }
      }
      else {
        try {
          window.CommandToolbar.Add(smartButton);
        }
        catch (Exception) {
          // ignored
        }
      }
    }

    /// <summary>
    /// Collapses this window's button when the current Gds equals gdsToInhibit. The Gds is read
    /// from the current terminal control, not from the window passed in, and a window with no
    /// button is left alone.
    /// </summary>
    private void InhibitSmartButton(ISmartpointWindow smartpointWindow, Gds gdsToInhibit) {
      SmartCommandToolbarButton smartButtonsToolbarButton = WindowsContext.GetSmartButtonToolBarFor(smartpointWindow);

      if (smartButtonsToolbarButton != null) {
        Gds? gds = GetGds();

        // A null Gds never equals gdsToInhibit, so an unreadable Gds leaves the button visible.
        smartButtonsToolbarButton.Visibility = gds == gdsToInhibit ? Visibility.Collapsed : Visibility.Visible;
      }
    }

    /// <summary>
    /// Returns null rather than throwing when the current terminal control or its Gds cannot be
    /// read, logging the cause.
    /// </summary>
    private static Gds? GetGds() {
      Gds? gds = null;

      try {
        gds = UIHelper.Instance.CurrentTEControl.Gds;
      }
      catch (Exception e) {
        Logger.Write($"Problem occurred while fetching Gds: {e}");
      }

      return gds;
    }
  }
}
