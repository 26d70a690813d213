/*
 * Collects standalone terminal-automation routines. Each one reads the active booking file or the
 * terminal screen, may show a WPF dialog, and then sends host entries or returns a value. Most
 * start from UIHelper.Instance.CurrentTEControl and the current booking file from PnrHelper, build
 * command strings from segments, passengers or filed fares, and push them through
 * CoreHelper.Instance.SendHostCommand in a fixed order. Dialog click handlers write into captured
 * local variables, so what a method returns after ShowDialog is whatever those handlers left. A
 * few routines reach plugin members through reflection, and one attaches a long-lived event
 * handler guarded by a general-storage flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Converters;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Controls.MultiWindow;
using Fenvato.Smartpoint.Controls.Pnr;
using Fenvato.Smartpoint.Controls.PnrView;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Telerik.Windows.Controls;
using Fenvato.TravelData;
using Fenvato.TravelData.Concrete;
using Fenvato.TravelData.Domain.Common;
using Path = System.IO.Path;
using Panel = System.Windows.Controls.Panel;
using Fenvato.MvvmHelper.Converters;
using Image = System.Windows.Controls.Image;
using Orientation = System.Windows.Controls.Orientation;
using UIHelper = Fenvato.Smartpoint.Helpers.UI.UIHelper;
using PNR = Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Common.Automation;
using Fenvato.TravelData.Automation;
using Fenvato.TravelData.Factory;
using Microsoft.Web.WebView2.Core;
using System.Security.Policy;
using SmartButtons.Classes;
using Color = System.Windows.Media.Color;
using System.Xml.Serialization;

namespace SmartButtons.Tests
{
    /// <summary>
    /// The class declares no fields. Every routine keeps its state in locals and closures, so the
    /// routines can be called in any order and share nothing between calls.
    /// </summary>
    class SbSnippetsTest
    {
        /// <summary>
        /// Switches the buttons config path stored in ApplicationConfig.xml according to the
        /// connection's client ID, then reloads the plugin settings and refreshes the command
        /// toolbar through reflection. Returns null on every path. When the ID matches neither
        /// pattern, or the stored path already equals the target, it returns before saving or
        /// refreshing anything.
        /// </summary>
        internal static object LoadButtonsConfigDynamicalyBaseOnClientId()
        {
            string mainConfigFile = @"D:\SbScripts\SmartButtonsConfig_MAIN.xml";
            // Per-user config under the roaming ApplicationData folder. It is chosen for IDs that
            // match the second pattern below.
            string personalConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenvato\\SmartButtons", "SmartButtonsConfig.xml");

            // Stays empty unless the connection type is GdConnection. An empty ID matches neither
            // regex below, so the method then exits without writing the file.
            string gdClientId = String.Empty;
            TEControl currentTeControl = UIHelper.Instance.CurrentTEControl;
            if (currentTeControl == null)
            {
                // Without an active terminal control there is no connection to read a client ID
                // from, so nothing is changed.
                return null;
            }
            if(currentTeControl.Connection.ConnectionType is GdConnection)
            {
                gdClientId = ((GdConnection)currentTeControl.Connection.ConnectionType).ConnectionName.ClientId;
            }

            // Same ApplicationData subfolder as the personal config file, built with two nested
            // Path.Combine calls.
            string appConfigFilePath = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fenvato\\SmartButtons"), "ApplicationConfig.xml");
            // The read happens outside the try block further down. A missing or malformed
            // ApplicationConfig.xml therefore throws to the caller instead of ending in a message
            // box.
            XDocument appConfigDoc = XDocument.Parse(File.ReadAllText(appConfigFilePath, Encoding.UTF8));
            // Its text is the path the plugin loads buttons from. Both branches below compare
            // against this element and overwrite it.
            XElement personalConfigFileXElement = appConfigDoc.Root.Element("PersonalButtonsConfigFilePath");

            // Both patterns ignore case and anchor only at the start. "G1234567" matches the
            // first, and "0G1234567" matches the second because extra trailing characters are
            // allowed. No ID can match both, since one must start with "g" and the other with "0".
            bool isTlClient = Regex.IsMatch(gdClientId, @"^g\d{7}", RegexOptions.IgnoreCase);
            bool is0qClient = Regex.IsMatch(gdClientId, @"^0g\d{6}", RegexOptions.IgnoreCase);

            // Writes only when the stored path differs, ignoring case. An ID that matches but
            // already points at the target falls through to the else branch and returns null, so
            // the file and toolbar are left alone.
            if (isTlClient && !personalConfigFileXElement.Value.Equals(mainConfigFile, StringComparison.OrdinalIgnoreCase) && !String.IsNullOrEmpty(mainConfigFile))
            {
                personalConfigFileXElement.Value = mainConfigFile;
            }
            else if (is0qClient && !personalConfigFileXElement.Value.Equals(personalConfigFile, StringComparison.OrdinalIgnoreCase) && !String.IsNullOrEmpty(personalConfigFile))
            {
                personalConfigFileXElement.Value = personalConfigFile;
            }
            else
            {
                return null;
            }

            // Everything from the save to the refresh runs inside one try. The first failure stops
            // the rest and shows only its message.
            try
            {
                // Saving comes first so the updated path is on disk before Load and the toolbar
                // refresh run.
                appConfigDoc.Save(appConfigFilePath);
                ISmartTerminalWindow smartTerminalWindow = UIHelper.Instance.CurrentSmartTerminalWindow;
                // Looks up the toolbar collection by property name because the window is typed
                // only as an interface. LeftToolbar is preferred, and CommandToolbar is used only
                // when LeftToolbar does not exist on the runtime type.
                var toolbar = (smartTerminalWindow.GetType().GetProperty("LeftToolbar") ?? smartTerminalWindow.GetType().GetProperty("CommandToolbar")).GetValue(smartTerminalWindow) as ObservableCollection<SmartToolbarButtonBase>;
                // The button is found by its Name "SmartCommandTB". Its View's DataContext
                // supplies the RefreshCommand executed below.
                var refreshingTbobj = toolbar.FirstOrDefault(a => a.Name.Equals("SmartCommandTB")).View;
                var dataContextVirtualT = refreshingTbobj.GetType().GetProperty("DataContext").GetValue(refreshingTbobj);
                // Resolves the plugin type by assembly-qualified name and reads its public static
                // SettingWindowContent field. Passing null to GetValue is correct for a static
                // field.
                var config = Type.GetType("SmartButtons.Plugin, SmartButtons").GetField("SettingWindowContent", BindingFlags.Static | BindingFlags.Public).GetValue(null);
                // The parameterless Load runs before RefreshCommand, so the toolbar rebuilds from
                // settings that were just reloaded.
                config.GetType().GetMethod("Load").Invoke(config, new object[] { });
                (dataContextVirtualT.GetType().GetProperty("RefreshCommand").GetValue(dataContextVirtualT) as ICommand).Execute(null);
            }
            catch(Exception e)
            {
                UIHelper.Instance.ShowMessageBox(e.Message);
            }

            return null;
        }
        /// <summary>
        /// Adds a new terminal window to the multi-window column that holds the current window. The
        /// two message boxes show the window number and column index it found.
        /// </summary>
        internal static object OpenBookingFileRemarksEditor()
        {
            var currentTerminalWin = UIHelper.Instance.GetCurrentWindowFromMultiWindowControl();
            var columnTerminals = UIHelper.Instance.CurrentSmartTerminalWindow.SmartpointUserControl.MultiTerminalControl.Columns;
            UIHelper.Instance.ShowMessageBox("Current flex window number is: " + currentTerminalWin.Number);

            // The column is matched by window Number, not by reference. The first column whose
            // Windows list holds a window with the same number wins.
            var currentColumn = columnTerminals.FirstOrDefault(a => a.Windows.Any(w => w.Number == currentTerminalWin.Number));
            var index = columnTerminals.IndexOf(currentColumn);

            UIHelper.Instance.ShowMessageBox("Current flex window COLUMN INDEX is: " + index);

            // The index found above decides which column receives the new SmartTerminal tile.
            UIHelper.Instance.AddWindowToMultiWindowControl(SmartTileViewItemType.SmartTerminal, index);

            var newFlexwindow = UIHelper.Instance.GetCurrentWindowFromMultiWindowControl();
            return null;
        }
        /// <summary>
        /// Installs, once per general-storage lifetime, a handler that reports hotel segments newly
        /// added to the displayed booking file. It keeps a list of hotel-segment fingerprints from
        /// the last display and compares each changed booking file against that list.
        /// </summary>
        internal static object SetOnBookingFileDisplayed()
        {
            string generalStorageKey = "SbIsPluginOnBookingFileDisplayedHandlerSet";
            bool isAlreadySetBefore = CoreHelper.Instance.GetAllKeysFromGeneralStorage().Where(a => a.GetType() == typeof(string)).Cast<string>().Any(k => k == generalStorageKey) && (bool)CoreHelper.Instance.GetObjectFromGeneralStorage(generalStorageKey);
            if (isAlreadySetBefore)
            {
                UIHelper.Instance.ShowMessageBox("OnBookingFileDisplayed event handler has been set already!", MessageBoxImage.Warning);
                return null;
            }
            // The flag is stored before the handler is attached. A repeated call is then refused
            // even though each call would otherwise add another handler to the same event.
            CoreHelper.Instance.StoreValueInGeneralStorage(generalStorageKey, true);

            // Builds a text fingerprint for a hotel segment. An active hotel gives, for example,
            // "12345-NAME-<ticks>-2-3" from property number, name, start ticks, persons and
            // nights. A passive one uses its description instead of property data.
            Func<Segment, string> getSegHashFunc = (Segment s) =>
            {
                if (s.SegmentType == SegmentType.OtherHotel)
                {
                    var activeHotel = (HotelSegment)s;
                    return $"{activeHotel.PropertyNumber}-{activeHotel.PropertyName}-{activeHotel.StartDateTime.Ticks}-{activeHotel.NumberOfPersons}-{activeHotel.NumberOfNights}";
                }
                // Every non-OtherHotel segment is cast to OtherSegment. This is valid only because
                // both callers filter to OtherHotel or OtherPassive segments with subtype "HTL".
                var passiveHotel = (OtherSegment)s;
                return $"{((OtherSegment)s).Description}-{passiveHotel.StartDateTime.Ticks}-{passiveHotel.NumberOfPersons}-{passiveHotel.NumberOfNights}";
            };

            var initialBookingFile = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.RetrieveCurrentBookingFile();
            // The fingerprint baseline comes from the booking file open at install time, so hotels
            // already present then are not reported.
            var hotelSegmentHashes = initialBookingFile.Segments.Where(f => f.SegmentType == SegmentType.OtherHotel || (f.SegmentType == SegmentType.OtherPassive && ((OtherSegment)f).SegmentSubtype == "HTL")).Select(g => getSegHashFunc(g)).ToList();

            // The lambda captures the hotelSegmentHashes variable itself. Each reassignment below
            // replaces the baseline that the next event compares against.
            PnrHelper.Instance.OnBookingFileDisplayed += (object s, BookingFileDisplayedEventArgs a) =>
            {
                // Events without a booking file leave the baseline untouched.
                if (a == null || a.BookingFile == null)
                {
                    return;
                }
                var hotelsSegments = a.BookingFile.Segments.Where(f => f.SegmentType == SegmentType.OtherHotel || (f.SegmentType == SegmentType.OtherPassive && ((OtherSegment)f).SegmentSubtype == "HTL"));
                // A file with no hotels resets the baseline to empty, so every hotel that appears
                // later counts as new.
                if (!hotelsSegments.Any())
                {
                    hotelSegmentHashes = new List<string>();
                    return;
                }

                // An unchanged file only refreshes the baseline. Redisplaying the same booking
                // therefore never produces messages.
                if (!a.BookingFile.BookingFileHaveBeenChanged)
                {
                    hotelSegmentHashes = hotelsSegments.Select(g => getSegHashFunc(g)).ToList();
                    return;
                }

                // A hotel is new when its fingerprint is missing from the baseline. A hotel whose
                // nights or persons changed gets a new fingerprint and is reported as new too.
                var newHotelsSegments = hotelsSegments.Where(f => !hotelSegmentHashes.Contains(getSegHashFunc(f))).ToArray();
                if (newHotelsSegments.Any())
                {
                    foreach (var newHotelSegment in newHotelsSegments)
                    {
                        // Exactly one of these two locals is non-null. The message below reads
                        // vendor and segment number from whichever one matches the segment type.
                        var passiveHotel = newHotelSegment.SegmentType == SegmentType.OtherPassive ? (OtherSegment)newHotelSegment : null;
                        var activeHotel = newHotelSegment.SegmentType != SegmentType.OtherPassive ? (HotelSegment)newHotelSegment : null;
                        string newSegmentInfo = @"New hotel segment found: " + (newHotelSegment.SegmentType == SegmentType.OtherPassive ? "PASSIVE -> Vendor: " + passiveHotel.VendorCode + ", Segment number: " + passiveHotel.SegmentNumber : "ACTIVE -> Vendor: " + activeHotel.Vendor.Name + ", Segment number: " + activeHotel.SegmentNumber);
                        UIHelper.Instance.ShowMessageBox(newSegmentInfo + "\nDo whatever you want base on vendor and new hotel segment number :)");
                    }
                }
                // The baseline is replaced after reporting, so each new hotel is announced only
                // once.
                hotelSegmentHashes = hotelsSegments.Select(g => getSegHashFunc(g)).ToList();
            };

            UIHelper.Instance.ShowMessageBox("OnBookingFileDisplayed event handler has been set successfully!", MessageBoxImage.Asterisk);

            return null;
        }
        internal static void RepairSqlCe()
        {
        }
        /// <summary>
        /// Shows a modal two-button dialog built in code and returns "YES" or "NO" as the answer
        /// string.
        /// </summary>
        internal static object CreateCustomYesNoPopup()
        {
            // The result of this first message box is not read. It only delays the custom dialog
            // until the user dismisses it.
            UIHelper.Instance.ShowMessageBox("LO segment found in itinerary", "", MessageBoxButton.YesNoCancel, MessageBoxImage.Asterisk, MessageBoxResult.Yes);
            string question = "Are you happy?";
            // Starts as "YES", so closing the dialog with its window close button also returns
            // "YES".
            string answer = "YES";
            ISmartDialogWindow yesNoPopUp = UIHelper.Instance.CreateNewSmartDialogWindow("SbCustomYesNoPopup");
            yesNoPopUp.Title = "SB script question";
            yesNoPopUp.MinWidth = 300;
            var frame = new StackPanel
            {
                Margin = new Thickness(20),
                Orientation = Orientation.Vertical
            };
            var btnFrame = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            var yesBtn = new Button
            {
                Content = "YES",
                Margin = new Thickness(0, 10, 10, 10)
            };
            var noBtn = new Button
            {
                Content = "NO",
                Margin = new Thickness(0, 10, 0, 10)
            };
            // Each handler records its answer before closing. The captured variable is read after
            // ShowDialog returns.
            yesBtn.Click += (object o, RoutedEventArgs s) =>
            {
                answer = "YES";
                yesNoPopUp.Close();
            };
            noBtn.Click += (object o, RoutedEventArgs s) =>
            {
                answer = "NO";
                yesNoPopUp.Close();
            };
            btnFrame.Children.Add(yesBtn);
            btnFrame.Children.Add(noBtn);
            frame.Children.Add(new TextBlock
            {
                Text = question,
                MaxWidth = 600,
                TextWrapping = TextWrapping.Wrap
            });
            frame.Children.Add(btnFrame);
            yesNoPopUp.Content = frame;
            // SizeToContent with NoResize lets the 600-pixel MaxWidth on the text block decide the
            // wrap width of long questions.
            yesNoPopUp.SizeToContent = SizeToContent.WidthAndHeight;
            yesNoPopUp.ResizeMode = ResizeMode.NoResize;

            // ShowDialog blocks until one of the buttons or the window frame closes the dialog.
            yesNoPopUp.ShowDialog();
            return answer;

        }

        /// <summary>
        /// Returns the distinct carrier codes of the air segments, joined with ';', when every air
        /// segment has status "HS", no filed fare carries fare guarantee code "M", and some fare
        /// has passenger type "SEA". Otherwise it returns an empty string.
        /// </summary>
        internal static object MarineFaresClientButton()
        {
            var tEControl = UIHelper.Instance.CurrentTEControl;
            var currentBookingFile = PnrHelper.Instance.GetCurrentBookingFile(tEControl.Connection);
            if (currentBookingFile.IsEmpty || currentBookingFile.BookingFileContainsNoData || !currentBookingFile.AirSegments.Any())
            {
                UIHelper.Instance.ShowMessageBox("Booking file is empty or contain no data", MessageBoxImage.Exclamation);
            }
            // All returns true for an empty sequence, so a booking without air segments still
            // reaches the filed-fare checks below.
            bool areAllHsSegments = currentBookingFile.AirSegments.All(s => s.SegmentStatusCode == "HS");
            if (areAllHsSegments)
            {
                // A fare guarantee code of "M" in any passenger entry of any filed fare takes
                // precedence. The "M" message is shown and the method returns an empty string.
                bool isMarineClApplicable = currentBookingFile.FiledFares.Where(a => a.AdditionalPassengerInformation.Any(f => f.FareGuaranteeCode == "M")).ToArray().Any();
                if (isMarineClApplicable)
                {
                    UIHelper.Instance.ShowMessageBox("FCPI code in one of the FF is 'M' (manual)", MessageBoxImage.Asterisk);
                }
                else if (currentBookingFile.FiledFares.Any(a => a.Fares.Any(f => f.SpecificPassengerTypeCode == "SEA")))
                {
                    // Carriers from segments such as XX, YY, XX collapse to "XX;YY" in the joined
                    // result.
                    var airlines = currentBookingFile.AirSegments.Select(a => a.Carrier.Code).Distinct().ToArray();
                    return String.Join(";", airlines);
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// Builds a dialog with one row per passenger, each holding an editable combo of document
        /// codes plus a top "select for all" combo. SUBMIT sends one DI.FT-AIAN entry per passenger
        /// row. Rows are found again by their Grid row index, not through stored references.
        /// </summary>
        internal static object ForJiri()
        {
            Grid mygrid = new Grid();
            mygrid.Margin = new Thickness(0, 0, 10, 0);
            ColumnDefinition myGridCd1 = new ColumnDefinition();
            ColumnDefinition myGridCd2 = new ColumnDefinition();
            mygrid.ColumnDefinitions.Add(myGridCd1);
            mygrid.ColumnDefinitions.Add(myGridCd2);
            RowDefinition myGridRd = new RowDefinition();
            // Row 0 holds the title and the shared combo. Passenger rows are added in the loop and
            // start at row 1.
            mygrid.RowDefinitions.Add(myGridRd);

            // Add "Select for all" Title
            var titleSelectForAll = new TextBlock
            {
                Text = "Select for all:",
                FontSize = 14,
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 5, 20)
            };

            // The leading empty string gives every combo a blank choice. The same array instance
            // is the ItemsSource of all combos.
            var comboBoxSource = new[] { "", "TVP", "TVS", "TVQ", "TVL" };
            Grid.SetRow(titleSelectForAll, 0);
            Grid.SetColumn(titleSelectForAll, 0);

            var combotop = new ComboBox
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 0, 20),
                Width = 80,
                IsEditable = true,
                ItemsSource = comboBoxSource,
            };

            Grid.SetRow(combotop, 0);
            Grid.SetColumn(combotop, 1);

            mygrid.Children.Add(titleSelectForAll);
            mygrid.Children.Add(combotop);

            // Counts passenger rows. The handlers use it as the last row index, so rows
            // 1..paxCount are exactly the passenger rows.
            int paxCount = 0;
            foreach (Person pax in UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.RetrieveCurrentBookingFile().Passengers)
            {
                // Add row for Pax separator
                RowDefinition gridRd = new RowDefinition();
                mygrid.RowDefinitions.Add(gridRd);

                // Add PAX lastname & firstname
                TextBlock paxNameTextBlock = new TextBlock();
                paxNameTextBlock.Text = pax.LastName + " " + pax.FirstName;
                paxNameTextBlock.VerticalAlignment = VerticalAlignment.Center;
                paxNameTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
                paxNameTextBlock.Margin = new Thickness(0, 0, 0, 5);

                // The row index is paxCount + 1 because row 0 is taken by the header.
                Grid.SetRow(paxNameTextBlock, paxCount + 1);
                Grid.SetColumn(paxNameTextBlock, 0);
                mygrid.Children.Add(paxNameTextBlock);

                // Add combobox with preassigned values
                ComboBox comboBox = new ComboBox();
                comboBox.VerticalAlignment = VerticalAlignment.Center;
                comboBox.HorizontalAlignment = HorizontalAlignment.Left;
                comboBox.Margin = new Thickness(10, 0, 0, 5);
                comboBox.Width = 80;
                comboBox.IsEditable = true;
                comboBox.ItemsSource = comboBoxSource;
                
                Grid.SetRow(comboBox, paxCount + 1);
                Grid.SetColumn(comboBox, 1);

                mygrid.Children.Add(comboBox);

                paxCount++;
            }

            // FindResource below throws when "PrimaryButtonStyle" cannot be found, unlike the
            // TryFindResource calls used by the other dialogs.
            ISmartDialogWindow spWindow = UIHelper.Instance.CreateNewSmartDialogWindow("di_remarks_for_pax");

            Button cancelBtn = new Button { Content = "CANCEL" };
            cancelBtn.Click += (object o, RoutedEventArgs args) => { spWindow.Close(); };
            Button submitBtn = new Button
            {
                Style = spWindow.FindResource("PrimaryButtonStyle") as Style,
                Content = "SUBMIT"
            };

            // SUBMIT does not close the window. Each click sends one entry per passenger again,
            // using the current combo text.
            submitBtn.Click += (object o, RoutedEventArgs args) =>
            {
                // Scans all grid children for every row. Starting at 1 skips the header row, where
                // the title and the shared combo sit.
                for(int gridRowIndex = 1; gridRowIndex <= paxCount; gridRowIndex++)
                {
                    TextBlock paxNameTb = null;
                    ComboBox selectedDocType = null;
                    // A row contributes the last TextBlock and the last ComboBox found in it. Each
                    // passenger row holds one of each.
                    foreach (var child in mygrid.Children)
                    {
                        if(Grid.GetRow((UIElement)child) == gridRowIndex)
                        {
                            if(child.GetType() == typeof(TextBlock))
                            {
                                paxNameTb = child as TextBlock;
                            }

                            if (child.GetType() == typeof(ComboBox))
                            {
                                selectedDocType = child as ComboBox;
                            }
                        }
                    }

                    // With code TVP and passenger text "LAST FIRST", this sends "DI.FT-AIAN/TVP
                    // for pax LAST FIRST". Free text typed into an editable combo is sent as
                    // typed.
                    CoreHelper.Instance.SendHostCommand($"DI.FT-AIAN/{selectedDocType.Text} for pax {paxNameTb.Text}", UIHelper.Instance.CurrentTEControl);
                }
            };
            // An editable ComboBox raises TextBoxBase.TextChanged from its inner text box.
            // AddHandler on the combo receives that routed event, and a plain event on the combo
            // would not.
            combotop.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler((object o, TextChangedEventArgs args) =>
            {
                for (int gridRowIndex = 1; gridRowIndex <= paxCount; gridRowIndex++)
                {
                    foreach (var child in mygrid.Children)
                    {
                        if (Grid.GetRow((UIElement)child) == gridRowIndex && child.GetType() == typeof(ComboBox))
                        {
                            var comboBox = child as ComboBox;
                            // When the typed text equals one of the preset codes, the selection is
                            // copied. Otherwise the raw text is copied, so custom codes also
                            // spread to every passenger row.
                            if(comboBoxSource.Any(cbSelection => { return (cbSelection == combotop.Text); }))
                            {
                                comboBox.SelectedItem = combotop.SelectedItem;
                            }
                            else
                            {
                                comboBox.Text = combotop.Text;
                            }
                        }
                    }
                }
            }));

            StackPanel submitCancelFrame = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 10, 0, 0)
            };

            submitCancelFrame.Children.Add(submitBtn);
            submitCancelFrame.Children.Add(cancelBtn);

            StackPanel stackPanel = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(15) };

            stackPanel.Children.Add(mygrid);
            stackPanel.Children.Add(submitCancelFrame);

            spWindow.Content = stackPanel;
            spWindow.SizeToContent = SizeToContent.WidthAndHeight;
            spWindow.Title = "RAZITKA2";
            spWindow.ResizeMode = ResizeMode.NoResize;

            spWindow.ShowDialog();
            return null;
        }

        /// <summary>
        /// Recreates a booking's air itinerary as passive segments in another pseudo city. It reads
        /// the source booking after signing into the origin, then replays name, ticketing, phone,
        /// email and segment entries in sequence.
        /// </summary>
        internal static object PassivePnrClone()
        {
            string onePccCode = "[originPcc]";
            string anotherPccCode = "[destPcc]";
            string seAddress = "[emailAddressTo]";
            string recordLocator = "[recordLocator]";

            TEControl control = UIHelper.Instance.CurrentTEControl;
            // The three entries run in order: cross-reference, sign into the origin pseudo city,
            // then retrieve the source booking by record locator.
            CoreHelper.Instance.SendHostCommand($"QXI", control, true);      //CROSS REFERENCE
            CoreHelper.Instance.SendHostCommand($"SEM/{onePccCode}/AG", control, true); //SIGN IN
            CoreHelper.Instance.SendHostCommand($"*{recordLocator}", control, true); // RETRIEVING BF BY RECORD LOCATOR
            // The cached booking file is refreshed first, so the read below reflects the booking
            // just retrieved and not one open earlier.
            PnrHelper.Instance.RefreshCurrentBookingFile();
            BookingFile currentBookingFile = PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (!currentBookingFile.AirSegments.Any())
            {
                UIHelper.Instance.ShowMessageBox($"No air segments found. Please try with different booking file :)", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return string.Empty;
            }
            // Placeholders are carrier, flight number, class, ddMMM date, origin, destination,
            // seat count after "AK", and departure and arrival times after "/". Carrier XX, flight
            // 123, class Y, WAW to MUC, 2 seats, 09:30 to 11:45 give
            // "0XX123Y<ddMMM>WAWMUCAK2/09301145".
            string entryMask = "0{0}{1}{2}{3}{4}{5}AK{6}/{7}{8}";
            // Only the first phone is copied; a booking without one gets no phone entry.
            BookingFilePhone phone = currentBookingFile.PhoneNumbers.FirstOrDefault();
            List<string> entries = new List<string>();
            foreach (var pax in currentBookingFile.Passengers)
            {
                // Each passenger becomes "N.LAST/FIRSTPREFIX". Entries keep the booking's
                // passenger order.
                var entry = @"N." + pax.LastName + @"/" + pax.FirstNameAndPrefix;
                entries.Add(entry);
            }
            // The ticketing date is one day before the end of the first air segment, in English
            // ddMMM form. The air-segment check above guarantees a first segment.
            var title = "T.TAU/" + currentBookingFile.AirSegments.FirstOrDefault().EndDateTime.AddDays(-1).ToString("ddMMM", new CultureInfo("en-GB"));
            entries.Add(title);
            if (phone != null)
            {
                // Builds "P." + city code + type code + "*" + number from the first phone only.
                entries.Add("P." + $"{phone.CityCode}" + phone.TypeCode + "*" + phone.PhoneNumber);
            }
            entries.Add("MT." + seAddress);
            foreach (var airSegment in currentBookingFile.AirSegments)
            {
                var entry = string.Format(entryMask,
                    airSegment.Carrier.Code,
                    airSegment.FlightNumber,
                    airSegment.BookingClass,
                    airSegment.StartDateTime.ToString("ddMMM", new CultureInfo("en-GB")),
                    airSegment.Origin.Code,
                    airSegment.Destination.Code,
                    airSegment.NumberOfSeats,
                    airSegment.StartDateTime.ToString("HHmm"),
                    airSegment.EndDateTime.ToString("HHmm"));
                entries.Add(entry);
            }
            // ER is sent twice.
            entries.AddRange(new[] { "ER", "ER" });

            // "I" is sent before switching pseudo city. The entries below then build a new booking
            // instead of changing the retrieved one.
            CoreHelper.Instance.SendHostCommand("I", control, true);
            // The second sign-in runs only when the destination code is non-empty and contains no
            // '['. Otherwise the entries go to the pseudo city signed in above.
            if (!string.IsNullOrEmpty(anotherPccCode) && !anotherPccCode.Contains("["))
            {
                CoreHelper.Instance.SendHostCommand($"SEM/{anotherPccCode}/AG", control, true);                                 //SIGN IN
            }

            // Entries go out strictly in list order: names, ticketing, phone, email, segments,
            // then the two ER entries.
            foreach (var command in entries)
            {
                CoreHelper.Instance.SendHostCommand(command, control, true);
            }
            return null;
        }

        /// <summary>
        /// Returns the ticket number held in the first invoice remark that starts with
        /// "#TAS01#TKT#". Without such a remark it clears the terminal, prints a notice there and
        /// returns null.
        /// </summary>
        internal static object FindInvoiceRemarkWithTktNumber()
        {
            var tc = UIHelper.Instance.CurrentTEControl;
            var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            int currentSegmentNumber = 1;
            var createDate = bf.FiledFares.First().Fares.Where(a => a.SegmentInformation.FirstOrDefault(s => s.SegmentNumber == currentSegmentNumber) != null).Select(a => a.SegmentInformation.FirstOrDefault(s => s.SegmentNumber == currentSegmentNumber)?.FareBasis).FirstOrDefault();
            var ticketRemark = bf.InvoiceRemarks.FirstOrDefault(r => r.Text.StartsWith("#TAS01#TKT#", StringComparison.OrdinalIgnoreCase));
            if (ticketRemark != null && !string.IsNullOrWhiteSpace(ticketRemark.Text))
            {
                // The last non-empty '/' part is returned. "#TAS01#TKT#A/B/1234567890" yields
                // "1234567890".
                return ticketRemark.Text.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

            }
            UIHelper.Instance.ClearContent(tc);
            UIHelper.Instance.ShowMessageInTerminal("Cannot find TKT number from invoice remarks in current booking file", tc, true, true);
            return null;
        }
        /// <summary>
        /// Lists the .xlsx files in one folder and opens the chosen one through Process.Start.
        /// </summary>
        internal static object SelectFileAndRun()
        {
            var directory = $@"C:\fp";
            var fileMask = $"*.xlsx";
            // Only the top folder is searched. Each file shows as its name without extension and
            // maps to its full path. Directory.GetFiles throws when the folder does not exist.
            var kvpArray = Directory.GetFiles(directory, fileMask, SearchOption.TopDirectoryOnly).Select(a => new KeyValuePair<string, string>(Path.GetFileNameWithoutExtension(a), a)).ToArray();

            ISmartDialogWindow dialogWindow = UIHelper.Instance.CreateNewSmartDialogWindow("SelectFileAndRunWinId");
            dialogWindow.Title = $"Select xlsx file to open";
            dialogWindow.MinWidth = 150;
            dialogWindow.Padding = new Thickness(10);
            dialogWindow.ResizeMode = ResizeMode.NoResize;
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;

            StackPanel content = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(5) };
            StackPanel innerStackPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            // DisplayMemberPath shows the KeyValuePair Key, and SelectedValue returns its Value,
            // which is the full path.
            ComboBox combo = new ComboBox { ItemsSource = kvpArray, DisplayMemberPath = "Key", SelectedValuePath = "Value" };
            TextBlock label = new TextBlock { Text = "Select excel file: ", VerticalAlignment = VerticalAlignment.Center };
            innerStackPanel.Children.Add(label);
            innerStackPanel.Children.Add(combo);

            content.Children.Add(innerStackPanel);

            // TryFindResource returns null when the style is missing. The button then keeps its
            // default look instead of throwing.
            Style buttonPrimaryStyle = dialogWindow.TryFindResource("PrimaryButtonStyle") as Style;

            Button btn = new Button { IsDefault = true, Content = "SUBMIT", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(5, 10, 15, 5) };
            content.Children.Add(btn);
            if (buttonPrimaryStyle != null)
            {
                btn.Style = buttonPrimaryStyle;
            }
            btn.Click += (object s, RoutedEventArgs e) =>
            {
                // With nothing selected, SelectedValue is null and the dialog stays open.
                var selectedFile = combo.SelectedValue as string;
                if (selectedFile == null)
                {
                    return;
                }
                Process.Start(selectedFile);
                dialogWindow.Close();
            };

            dialogWindow.Content = content;
            dialogWindow.ShowDialog();
            return null;
        }

        /// <summary>
        /// Returns the earliest hotel check-in date as upper-case ddMMM, or an empty string when
        /// the booking has no data or no hotel segments.
        /// </summary>
        internal static object SetTauByFirstHotelSegmentDate()
        {
            var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (bf.BookingFileContainsNoData || !bf.HotelSegments.Any())
            {
                return String.Empty;
            }
            // The earliest hotel check-in, for example 05MAR. English month names are
            // upper-cased.
            return bf.HotelSegments.Select(a => a.StartDateTime).Min().ToString("ddMMM", new CultureInfo("en-GB")).ToUpper();
        }

        /// <summary>
        /// Lets the user tick filed fares and adds a fixed credit-card form of payment to each
        /// ticked fare that lacks it. When a fare already has another payment form, the user must
        /// confirm before it is overridden.
        /// </summary>
        internal static object CustomFop()
        {
            string ccNumber = "4444333322221111";
            int expMonth = 09;
            // Month and year are compared with the card's expiration date and formatted into the
            // entry as two digits each.
            int expYear = 2020;

            var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (!bf.FiledFares.Any())
            {
                UIHelper.Instance.ShowMessageBox($"No Filed Fares found in active booking file. Please add some FF first :)", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return string.Empty;
            }

            ISmartDialogWindow dialogWindow = UIHelper.Instance.CreateNewSmartDialogWindow("CustomForPerFfWinId");
            dialogWindow.Title = $"Select FF dialog";
            dialogWindow.MinWidth = 150;
            dialogWindow.Padding = new Thickness(10);
            dialogWindow.ResizeMode = ResizeMode.NoResize;
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;

            StackPanel content = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(5) };

            // Keyed by filed-fare number. Dictionary.Add throws if two filed fares report the same
            // number.
            Dictionary<int, CheckBox> ffDictionary = new Dictionary<int, CheckBox>();
            foreach (var ff in bf.FiledFares)
            {
                int ffNumber = ff.Number;
                // Every filed fare starts ticked, so SUBMIT without changes processes all of them.
                var checkBox = new CheckBox { IsChecked = true, Content = $"FF{ffNumber}", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 5, 5, 0) };
                ffDictionary.Add(ffNumber, checkBox);
                content.Children.Add(checkBox);
            }

            Style buttonPrimaryStyle = dialogWindow.TryFindResource("PrimaryButtonStyle") as Style;

            Button btn = new Button { IsDefault = true, Content = "SUBMIT", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(5, 10, 15, 5) };
            content.Children.Add(btn);
            if (buttonPrimaryStyle != null)
            {
                btn.Style = buttonPrimaryStyle;
            }
            btn.Click += (object s, RoutedEventArgs e) =>
            {
                TEControl control = UIHelper.Instance.CurrentTEControl;

                // Ticked entries are mapped back to filed-fare objects by number, keeping the
                // booking's filed-fare order.
                foreach (var ffToSet in ffDictionary.Where(a => a.Value.IsChecked == true).Select(a => bf.FiledFares.FirstOrDefault(f => f.Number == a.Key)).ToList())
                {
                    var number = ffToSet.Number;
                    // Any existing payment form makes the new one an override. The user is asked
                    // first, and the entry then carries "@".
                    var isOverride = ffToSet.FormOfPayments.Any();
                    // A fare already holding this exact card number, month and year is skipped
                    // with a notice.
                    if (ffToSet.FormOfPayments.FirstOrDefault(f => f.CreditCardNumber == ccNumber && f.CreditCardExpirationDate.Month == expMonth && f.CreditCardExpirationDate.Year == expYear) == null)
                    {
                        bool doOverride = false;
                        if (isOverride)
                        {
                            doOverride = UIHelper.Instance.ShowMessageBox($"Would you like to override existing FOP for filed fare number {number}?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                        }

                        if (!isOverride || doOverride)
                        {
                            // For fare 2 with an override, month 9 becomes "09" and year 2020
                            // becomes "20", giving "TMU2F@VI<card>*D0920". Without an override the
                            // "@" is omitted.
                            var ffCommand = $@"TMU{number}F{(doOverride ? "@" : String.Empty)}VI{ccNumber}*D{expMonth.ToString("D2")}{expYear.ToString().Substring(2)}";
                            CoreHelper.Instance.SendHostCommand(ffCommand, control, true, true);
                        }
                    }
                    else
                    {
                        UIHelper.Instance.ShowMessageBox($"Specyfic credit card already exists in filed fare number {number}?", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                // The dialog closes only after every ticked fare has been handled, including any
                // override prompts.
                dialogWindow.Close();
            };

            dialogWindow.Content = content;
            dialogWindow.ShowDialog();
            return null;
        }
        /// <summary>
        /// Sends one DI.FT-MU fee remark per adult, child or infant passenger. The amount comes
        /// from a per-company table with rates by passenger type.
        /// </summary>
        internal static object AddMuPerPax()
        {
            var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (!bf.Passengers.Any())
            {
                UIHelper.Instance.ShowMessageBox($"No passengers found in active booking file. Please try with different booking file :)", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return string.Empty;
            }
            // Amount per passenger type for each company key. Children and CNN passengers share
            // the Child rate.
            var ppwDictionary = new Dictionary<string, Dictionary<PassengerType, double>>()
            {
                {"ALPHA", new Dictionary<PassengerType, double> { { PassengerType.Adult, 50 },  { PassengerType.Child, 40 }, { PassengerType.Infant, 30 } } },
                {"BRAVO", new Dictionary<PassengerType, double> { { PassengerType.Adult, 50 },  { PassengerType.Child, 40 }, { PassengerType.Infant, 30 } } },
                {"CHARLIE", new Dictionary<PassengerType, double> { { PassengerType.Adult, 35 },  { PassengerType.Child, 35 }, { PassengerType.Infant, 20 } } },
                {"DELTA", new Dictionary<PassengerType, double> { { PassengerType.Adult, 35 },  { PassengerType.Child, 35 }, { PassengerType.Infant, 20 } } },
                {"ECHO", new Dictionary<PassengerType, double> { { PassengerType.Adult, 50 },  { PassengerType.Child, 50 }, { PassengerType.Infant, 40 } } },
                {"FOXTROT", new Dictionary<PassengerType, double> { { PassengerType.Adult, 30 },  { PassengerType.Child, 30 }, { PassengerType.Infant, 10 } } }
            };
            // Passengers of type Other are kept only when their specific type code equals "CNN",
            // ignoring case. All others are dropped before the loop.
            var paxList = bf.Passengers.Where(p => p.PassengerType == PassengerType.Adult || p.PassengerType == PassengerType.Child || p.PassengerType == PassengerType.Infant || (p.PassengerType == PassengerType.Other && p.SpecificPassengerTypeCode.Equals("CNN", StringComparison.OrdinalIgnoreCase))).ToList();
            string companyNameCommand = "[CoName]";
            // The company key is matched case-insensitively against the table keys.
            var companyFees = ppwDictionary.FirstOrDefault(a => a.Key.Equals(companyNameCommand, StringComparison.OrdinalIgnoreCase));
            TEControl control = UIHelper.Instance.CurrentTEControl;
            foreach (Person pax in paxList)
            {
                PassengerType paxType;
                if (pax.PassengerType == PassengerType.Other)
                {
                    // This comparison is ordinal and case-sensitive, so a passenger kept above
                    // with lower-case "cnn" is skipped here.
                    if (pax.SpecificPassengerTypeCode != "CNN")
                    {
                        continue;
                    }
                    paxType = PassengerType.Child;
                }
                else
                {
                    paxType = pax.PassengerType;
                }

                if (paxType != PassengerType.Unknown)
                {
                    // Formatted with two decimals in en-GB, so a rate of 50 becomes "50.00" and
                    // 1234.5 becomes "1,234.50".
                    var amount = companyFees.Value[paxType].ToString("N2", new CultureInfo("en-GB"));
                    // Passenger 1 with name remark "C05" gives "DI.FT-MU
                    // 50.00/P1-LAST/FIRSTMR*C05". Without a name remark the "*" part is left out.
                    CoreHelper.Instance.SendHostCommand($"DI.FT-MU {amount}/P{pax.PassengerNumber}-{pax.LastName}/{pax.FirstNameAndPrefix}{ (String.IsNullOrEmpty(pax.NameRemark) ? String.Empty : "*"+pax.NameRemark)}", control, true);
                }
            }

            return null;
        }

        /// <summary>
        /// Opens a calculator that turns a fixed amount or a percentage fee for one filed fare into
        /// four RI. remark lines. It shows them as a live preview and sends them, then "*RI", on
        /// SUBMIT.
        /// </summary>
        internal static object SimpleFfFeeService()
        {
            TEControl tc = UIHelper.Instance.CurrentTEControl;
            var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (!bf.FiledFares.Any())
            {
                UIHelper.Instance.ShowMessageBox($"No Filed Fares found in active booking file. Please add some FF first :)", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return string.Empty;
            }
            ISmartDialogWindow dialogWindow = UIHelper.Instance.CreateNewSmartDialogWindow("ServiceFeeCalculatorWinId");
            dialogWindow.Title = $"Simple fare+service fee calculation";
            dialogWindow.MinWidth = 150;
            dialogWindow.Padding = new Thickness(10);
            dialogWindow.ResizeMode = ResizeMode.NoResize;
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;

            StackPanel content = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(5) };

            TextBlock textBlockForFeeCalculator = new TextBlock() { Text = "Service fee calculator per FQ", FontSize = 14, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 5, 0, 10) };
            StackPanel selectFfCalculatorStackPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            // Each item shows, for example, "FF2 (500 EUR)": the fare number with the total amount
            // summed over fares times their passenger count and the first fare's currency. The
            // value is the fare number.
            ComboBox ffCombo = new ComboBox
            {
                ItemsSource = bf.FiledFares.Select(a => new KeyValuePair<string, int>($"FF{a.Number} ({a.Fares.Sum(s => s.TotalAmount * s.Passengers.Count)} {a.Fares.FirstOrDefault().TotalAmountCurrency})", a.Number)),
                Margin = new Thickness(0, 0, 5, 0),
                SelectedValuePath = "Value",
                DisplayMemberPath = "Key",
                SelectedIndex = 0
            };

            selectFfCalculatorStackPanel.Children.Add(new TextBlock { Text = "Select FQ number:  " });
            selectFfCalculatorStackPanel.Children.Add(ffCombo);
            content.Children.Add(textBlockForFeeCalculator);
            content.Children.Add(selectFfCalculatorStackPanel);
            StackPanel enterFeeValueStackPanel;
            // Offers the first filed fare's currency and "%". Index 0 means the input is an
            // amount, and "%" means a percentage of the filed fare's total.
            ComboBox valuePercentageCombo = new ComboBox() { MinWidth = 60, ItemsSource = new string[] { bf.FiledFares.FirstOrDefault().Fares.FirstOrDefault().TotalAmountCurrency, "%" }, Margin = new Thickness(0, 0, 5, 0), SelectedIndex = 0 };
            StackPanel commandsPreviewPanel = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(5, 5, 5, 0) };
            // Shared between the preview and SUBMIT. SUBMIT sends whatever the last preview
            // rebuild left here.
            List<string> commands = new List<string>();
            TextBox feeInput = new TextBox { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 5, 0), MinWidth = 80 };
            // Rebuilds both the command list and the preview from scratch on every input or
            // selection change, so the two always match.
            Action updateCommandsAction = () =>
            {
                commands.Clear();
                commandsPreviewPanel.Children.Clear();
                // Empty input leaves no commands. SUBMIT then sends only "*RI".
                if (String.IsNullOrEmpty(feeInput.Text))
                {
                    return;
                }

                commandsPreviewPanel.Children.Add(new TextBlock { Text = "Generated commands:", FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 10) });

                var selectedFq = bf.FiledFares.FirstOrDefault(a => a.Number == (int)ffCombo.SelectedValue);
                var currency = selectedFq.Fares.FirstOrDefault().TotalAmountCurrency;
                var selectedCurrency = valuePercentageCombo.SelectedItem as string;

                double userInputFeeValue = 0;
                // Commas become dots before parsing with en-GB, so "12,5" and "12.5" both read as
                // 12.5.
                if (Double.TryParse(feeInput.Text.Replace(",", "."), NumberStyles.Any, CultureInfo.GetCultureInfo("en-GB"), out userInputFeeValue))
                {
                    var isEquivalentCurrency = selectedFq.Fares.FirstOrDefault().EquivalentAmount != null;
                    // The percentage base is the total amount times passengers, summed over fares.
                    // Totals of 200 for 2 passengers and 100 for 1 give 500, so an input of 10
                    // with "%" yields a fee of 50.
                    var base100Percent = selectedFq.Fares.Sum(a => a.TotalAmount * a.Passengers.Count);
                    var feeAmount = (selectedCurrency == "%" ? (base100Percent * userInputFeeValue) / 100 : userInputFeeValue);
                    // The basic fare uses the equivalent amounts when the first fare has one, and
                    // the base amounts otherwise. Each is multiplied by its passenger count.
                    var ffBaseAmount = isEquivalentCurrency ? selectedFq.Fares.Sum(a => a.EquivalentAmount.Value * a.Passengers.Count) : selectedFq.Fares.Sum(a => a.BaseAmount * a.Passengers.Count);
                    var ffTaxAmount = selectedFq.Fares.Sum(a => a.TaxAmount * a.Passengers.Count);

                    // Every amount is rounded to two decimals and labelled with the selected filed
                    // fare's currency, even when the fee was entered as a percentage.
                    commands.Add("RI.BASIC FARE " + Math.Round(ffBaseAmount, 2) + $" {currency}");
                    commands.Add("RI.TAXES " + Math.Round(ffTaxAmount, 2) + $" {currency}");
                    commands.Add("RI.SERVICE FEE " + Math.Round(feeAmount, 2) + $" {currency}");
                    // The total is basic fare plus taxes plus fee. Base 400, taxes 100 and fee 50
                    // give "RI.TOTAL FARE 550 <currency>".
                    commands.Add("RI.TOTAL FARE " + Math.Round((ffBaseAmount + ffTaxAmount + feeAmount), 2) + $" {currency}");
                    foreach (var command in commands)
                    {
                        commandsPreviewPanel.Children.Add(new TextBlock() { Text = command, Margin = new Thickness(0, 0, 0, 3) });
                    }
                }
                else
                {
                    UIHelper.Instance.ShowMessageBox("Sorry, provided FEE value has wrong format", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            };

            feeInput.TextChanged += (object s, TextChangedEventArgs e) => updateCommandsAction();
            // Key presses outside digits, number-pad digits, separators, Backspace, Delete and the
            // left and right arrows are swallowed before they reach the text box.
            feeInput.PreviewKeyDown += (object s, KeyEventArgs e) =>
            {
                if (e.Key != Key.OemPeriod && e.Key != Key.OemComma && e.Key != Key.Decimal &&
                    e.Key != Key.D0 && e.Key != Key.D1 && e.Key != Key.D2 && e.Key != Key.D3 && e.Key != Key.D4 && e.Key != Key.D5 &&
                    e.Key != Key.D6 && e.Key != Key.D7 && e.Key != Key.D8 && e.Key != Key.D9 && e.Key != Key.Back && e.Key != Key.NumPad0 &&
                    e.Key != Key.NumPad1 && e.Key != Key.NumPad2 && e.Key != Key.NumPad3 && e.Key != Key.NumPad4 && e.Key != Key.NumPad5 &&
                    e.Key != Key.NumPad6 && e.Key != Key.NumPad7 && e.Key != Key.NumPad8 && e.Key != Key.NumPad9 && e.Key != Key.Delete &&
                    e.Key != Key.Right && e.Key != Key.Left)
                {
                    e.Handled = true;
                }
            };

            enterFeeValueStackPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            enterFeeValueStackPanel.Children.Add(new TextBlock { Text = "Enter fee amount/percentage:  " });
            enterFeeValueStackPanel.Children.Add(feeInput);
            enterFeeValueStackPanel.Children.Add(valuePercentageCombo);
            content.Children.Add(enterFeeValueStackPanel);
            content.Children.Add(commandsPreviewPanel);
            valuePercentageCombo.SelectionChanged += (object s, SelectionChangedEventArgs e) => updateCommandsAction();
            ffCombo.SelectionChanged += (object s, SelectionChangedEventArgs e) =>
            {
                // The first item is replaced with the new fare's currency, and the
                // amount-or-percent choice is restored by index so "%" stays selected.
                var oldCurrency = valuePercentageCombo.SelectedIndex;
                var newCurrency = bf.FiledFares.FirstOrDefault(f => f.Number == ((int)ffCombo.SelectedValue)).Fares.FirstOrDefault().TotalAmountCurrency;
                valuePercentageCombo.ItemsSource = new string[] { newCurrency, "%" };
                valuePercentageCombo.SelectedIndex = oldCurrency;
                updateCommandsAction();
            };
            Style buttonPrimaryStyle = dialogWindow.TryFindResource("PrimaryButtonStyle") as Style;

            Button btn = new Button { IsDefault = true, Content = "SUBMIT", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(5, 10, 15, 5) };
            content.Children.Add(btn);
            if (buttonPrimaryStyle != null)
            {
                btn.Style = buttonPrimaryStyle;
            }
            btn.Click += (object s, RoutedEventArgs e) =>
            {
                foreach (var command in commands)
                {
                    CoreHelper.Instance.SendHostCommand(command, tc, true, true);
                }
                // The remark display is requested after all RI. lines are sent, so the terminal
                // ends on the resulting remarks.
                CoreHelper.Instance.SendHostCommand("*RI", tc, true, true);
                dialogWindow.Close();
            };
            dialogWindow.Content = content;
            dialogWindow.ShowDialog();
            return null;
        }


        /// <summary>
        /// Produces a decoded city chain for an FL entry. With air segments it reads origin and
        /// destination city names. Without them it asks for up to 22 city or airport codes in a
        /// dialog. It then sends the FL entry, runs a plugin response routine, and rewrites the
        /// terminal with the decoded line and copies it to the clipboard.
        /// </summary>
        internal static object DecodeLocationsInFlCommand()
        {
            try
            {
                var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
                // Despite the name, true means the booking has air segments. The dialog branch
                // runs only when it is false.
                bool bfIsNotEmpty = bf.AirSegments.Any();
                string cityString = string.Empty;
                string decodedCities = string.Empty;
                if (!bfIsNotEmpty)
                {
                    ISmartDialogWindow dialogWindow = UIHelper.Instance.CreateNewSmartDialogWindow("DecodeLocationsWinId");
                    dialogWindow.Title = $"Decode locations";
                    dialogWindow.ResizeMode = ResizeMode.NoResize;
                    dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;
                    // The dialog layout is parsed from this string at run time. Its named elements
                    // are fetched below with FindName on the parsed root.
                    var xaml = "<DockPanel xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\r\n        xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"\r\n        MinHeight=\"150\" MinWidth=\"200\" Background=\"White\"\r\n        xmlns:tempDataContext=\"clr-namespace:SmartButtons.View\">\r\n    <StackPanel Orientation=\"Vertical\" Margin=\"10\">\r\n        <TextBlock Text=\"List of city/airport code(s):\" FontSize=\"14\" FontWeight=\"Bold\" Foreground=\"DarkGreen\"/>\r\n        <ScrollViewer Margin=\"0 5 0 5\" VerticalScrollBarVisibility=\"Auto\" MaxHeight=\"300\">\r\n            <ItemsControl Name=\"LocationsIc\" HorizontalAlignment=\"Center\">\r\n                <ItemsControl.ItemTemplate>\r\n                    <DataTemplate>\r\n                        <StackPanel Margin=\"5 0 5 3\" Orientation=\"Horizontal\">\r\n                            <TextBlock Text=\"City\" VerticalAlignment=\"Center\"/>\r\n                            <TextBlock Text=\"{Binding Item3}\" Width=\"11\" VerticalAlignment=\"Center\" Margin=\"3 0 0 0\"/>\r\n                            <TextBlock Text=\":\" VerticalAlignment=\"Center\" Margin=\"0 0 3 0\"/>\r\n                            <ContentControl>\r\n                                <ContentPresenter Content=\"{Binding Item1, Mode=OneWay}\"/>\r\n                            </ContentControl>\r\n                            <Button Command=\"{Binding Item2, Mode=OneWay}\" CommandParameter=\"{Binding}\" VerticalAlignment=\"Center\" Margin=\"5 0 0 0\">\r\n                                <Button.Template>\r\n                                    <ControlTemplate>\r\n                                        <Image Source=\"pack://application:,,,/Fenvato.Smartpoint.Skin.Default;component/Images/icons24/icons-24-remove-01.png\"/>\r\n                                    </ControlTemplate>\r\n                                </Button.Template>\r\n                            </Button>\r\n                        </StackPanel>\r\n                    </DataTemplate>\r\n                </ItemsControl.ItemTemplate>\r\n            </ItemsControl>\r\n        </ScrollViewer>\r\n        <Grid>\r\n            <Button Width=\"24\" Name=\"AddBtn\" HorizontalAlignment=\"Right\" Margin=\"0 0 5 5\">\r\n                <Button.Template>\r\n                    <ControlTemplate>\r\n                        <Image Source=\"pack://application:,,,/Fenvato.Smartpoint.Skin.Default;component/Images/icons24/icon-Add-default.png\"/>\r\n                    </ControlTemplate>\r\n                </Button.Template>\r\n            </Button>\r\n        </Grid>\r\n        <StackPanel HorizontalAlignment=\"Right\" Orientation=\"Horizontal\">\r\n            <Button Name=\"SubmitBtn\" IsDefault=\"True\" Style=\"{StaticResource PrimaryButtonStyle}\">SUBMIT</Button>\r\n            <Button Name=\"CancelBtn\" IsCancel=\"True\">CANCEL</Button>\r\n        </StackPanel>\r\n    </StackPanel>\r\n</DockPanel>";


                    // Each row holds its input box, its remove command and its 1-based display
                    // number. The template binds Item1, Item2 and Item3.
                    var LocationCollection = new ObservableCollection<Tuple<SmartButtons.Controls.ValidatedTextBox, ICommand, int>>();
                    // Validation rules are attached to rows only after the first SUBMIT, so empty
                    // starting rows show no errors before the user tries to submit.
                    bool wasFirstSubmit = false;
                    // A row is valid when it is filled and holds exactly three upper-case letters
                    // or digits, such as "WAW".
                    var rules = new SmartButtons.Interfaces.IRule[] { new SmartButtons.Models.Rules.RequireRule("Filed required!"), new SmartButtons.Models.Rules.RegExRule(@"^[A-Z0-9]{3}$", "3 alphanumeric required!") };

                    var dock = XamlReader.Parse(xaml) as DockPanel;
                    var itemTemplate = dock.FindName("LocationsIc") as ItemsControl;
                    var submitBtn = dock.FindName("SubmitBtn") as Button;
                    var addBtn = dock.FindName("AddBtn") as Button;

                    var addNewClityItem = new Action(() =>
                    {
                        // Row numbers stay contiguous because removal renumbers them. The next
                        // number is therefore the last row's number plus one, or 1 for an empty
                        // list.
                        int nextIndex = LocationCollection.Any() ? LocationCollection.Last().Item3 + 1 : 1;
                        // At 22 rows, further presses of the add button do nothing.
                        if (nextIndex > 22) //max itemsPerGrid count
                        {
                            return;
                        }

                        var locationModel = new Tuple<SmartButtons.Controls.ValidatedTextBox, ICommand, int>(new SmartButtons.Controls.ValidatedTextBox { Width = 150, VerticalAlignment = VerticalAlignment.Center, WatermarkContent = "XXX" },
                        new RelayCommand((obj) =>
                        {
                            // After a removal the remaining rows are re-added with numbers 1..n.
                            // Removing row 2 of 1, 2, 3 leaves rows numbered 1 and 2, each keeping
                            // its own text box and command.
                            LocationCollection.Remove((Tuple<SmartButtons.Controls.ValidatedTextBox, ICommand, int>)obj);
                            if (LocationCollection.Any())
                            {
                                var copyOfLocationCollection = LocationCollection.Select(a => a).ToList();
                                LocationCollection.Clear();
                                int i = 1;
                                foreach(var itemFromTemp in copyOfLocationCollection)
                                {
                                    LocationCollection.Add(new Tuple<SmartButtons.Controls.ValidatedTextBox, ICommand, int>(itemFromTemp.Item1, itemFromTemp.Item2, i++));
                                }
                            }
                        }), nextIndex);
                        // Rows added after a submit get the rules at once, matching rows that were
                        // already validated.
                        if (wasFirstSubmit)
                        {
                            locationModel.Item1.Rules.AddRange(rules);
                        }
                        LocationCollection.Add(locationModel);
                    });

                    // The dialog opens with six empty rows.
                    for (int i = 0; i < 6; i++)
                    {
                        addNewClityItem();
                    }

                    addBtn.Click += (object sender, RoutedEventArgs args) => { addNewClityItem(); };
                    submitBtn.Click += (object sender, RoutedEventArgs args) =>
                    {
                        if (LocationCollection.Any())
                        {
                            wasFirstSubmit = true;
                            // Rows without rules receive them, then every row is validated right
                            // away. Errors appear on the first SUBMIT without further typing.
                            foreach(var ll in LocationCollection.Where(a => !a.Item1.Rules.Any()))
                            {
                                ll.Item1.Rules.AddRange(rules);
                            }
                            foreach (var item in LocationCollection)
                            {
                                item.Item1.ValidateNow();
                            }
                            // City and airport entries are merged into one list, so a code is
                            // accepted when it matches either a city code or an airport code.
                            var iataLocations = IataLocation.Search(LocationType.City).ToList();
                            iataLocations.AddRange(IataLocation.Search(LocationType.Airport));

                            var terms = LocationCollection.Select(a => a.Item1.Text).ToList();
                            if (LocationCollection.All(a => !a.Item1.HasErrors))
                            {
                                // Codes that match no entry are listed in a message box, and the
                                // dialog stays open for correction.
                                var notExistLoc = terms.Where(a => iataLocations.All(iataLoc => iataLoc.CityCode != a && iataLoc.Code != a)).ToList();

                                if (notExistLoc.Any())
                                {
                                    UIHelper.Instance.ShowMessageBox("Below location not found", notExistLoc, MessageBoxImage.Exclamation);
                                    return;
                                }
                                else
                                {
                                    // The codes are concatenated with no separator. "WAW" and
                                    // "MUC" give "WAWMUC", which follows "FL" in the entry sent
                                    // below.
                                    cityString = string.Join("", terms);

                                    // Each code is decoded to its first matching location,
                                    // ignoring case. Codes without a match are dropped before the
                                    // names are joined.
                                    var decodeFunc = terms.Select(c => (iataLocations.FirstOrDefault(f => f.CityCode.Equals(c, StringComparison.OrdinalIgnoreCase) || f.Code.Equals(c, StringComparison.OrdinalIgnoreCase)))).Where(a => a != null).ToList();

                                    decodedCities = String.Join("-", decodeFunc.Select(a => a.CityName));
                                    dialogWindow.Close();
                                }
                            }
                        }
                    };

                    itemTemplate.ItemsSource = LocationCollection;

                    dialogWindow.Content = dock;
                    dialogWindow.ShowDialog();
                }

                else
                {
                    var cityNames = new List<string>();
                    foreach (var airSegment in bf.AirSegments)
                    {
                        // Consecutive duplicates are skipped, so the chain records city changes.
                        // WAW-MUC then MUC-BCN gives "WARSAW-MUNICH-BARCELONA"; WAW-MUC then
                        // LON-PAR gives four names.
                        if (!cityNames.Any() || cityNames.Last() != airSegment.Origin.CityName)
                        {
                            cityNames.Add(airSegment.Origin.CityName);
                        }
                        if (cityNames.Last() != airSegment.Destination.CityName)
                        {
                            cityNames.Add(airSegment.Destination.CityName);
                        }
                    }
                    decodedCities = string.Join("-", cityNames);
                }

                // Reached after the dialog closes. With no air segments and no accepted codes (the
                // dialog was cancelled), nothing is sent.
                if (!bf.AirSegments.Any() && String.IsNullOrEmpty(cityString))
                {
                    return null;
                }
                TEControl tc = UIHelper.Instance.CurrentTEControl;

                // With air segments, cityString stays empty and the entry is plain "FL".
                CoreHelper.Instance.SendHostCommand($"FL{cityString}", tc, true);
                
                Type t = typeof(SmartButtons.Classes.ResponseAllClass);
                // ResponseAllStandard is static and non-public, so it is reached through
                // reflection and called with a single null argument.
                MethodInfo dynMethod = t.GetMethod("ResponseAllStandard",BindingFlags.Static | BindingFlags.NonPublic );
                dynMethod.Invoke(null, new object[] { null });

                // Keeps the screen lines up to the first line that is only ">", then adds the
                // decoded chain as a new ">" line and a closing ">" prompt.
                var lines = UIHelper.Instance.GetLinesFromTerminal(tc).TakeWhile(a => a.Trim() != ">").ToList();
                lines.Add(">" + decodedCities.ToUpper());
                lines.Add(">");

                UIHelper.Instance.ShowHostResponseLinesInTEControl(new ReadOnlyCollection<string>(lines), tc, true);
                // The whole rewritten terminal text is selected and copied to the clipboard.
                tc.TerminalRTB.SelectAll();
                ApplicationCommands.Copy.Execute(null, tc.TerminalRTB);
            }
            catch (Exception e)
            {
                // The full exception text, including the stack, is shown.
                UIHelper.Instance.ShowMessageBox(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Scans the terminal screen for numbered "OP/" lines and returns them as PAX1..PAX10
        /// entries plus a "paxList" entry joining the found names with ';'.
        /// </summary>
        internal static object ReadAllPaxFromPar()
        {
            ReadOnlyCollection<string> terminalLines = UIHelper.Instance.GetLinesFromTerminal(UIHelper.Instance.CurrentTEControl); //will read PAR
            string allLines = String.Join("\n", terminalLines);
            Dictionary<string, string> souce = new Dictionary<string, string>();

            for (int i = 1; i <= 10; i++)
            {
                // Passenger i is looked up with the prefix i+1, so PAX1 matches "2OP/" and PAX10
                // matches "11OP/". Only the first match per number is used.
                var match = Regex.Match(allLines,
                    (i + 1).ToString() + "OP/(.*)");
                if (match.Success)
                {
                    // Every "N." in the captured text is removed. "2OP/N.LAST/FIRST" stores
                    // "LAST/FIRST" under PAX1.
                    souce.Add($"PAX{i}", match.Groups[1].Value.Trim().Replace("N.", ""));
                }
            }
            var paxList = String.Join(";", souce.Select(a => a.Value));
            UIHelper.Instance.ShowMessageBox(paxList);
            // "paxList" is added after the join, so its own value is not part of the joined list.
            souce.Add("paxList", paxList);
            return souce;
        }

        internal static object CalcInfoPerPax()
        {
            var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            // A booking without filed fares gets a warning and an empty string instead of null.
            if (!bf.FiledFares.Any())
            {
                UIHelper.Instance.ShowMessageBox($"No field faress found in active booking file. Please add FF or try with different booking file :)", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return string.Empty;
            }

            TEControl control = UIHelper.Instance.CurrentTEControl;
            foreach (AirFiledFareQuote ff in bf.FiledFares)
            {
                foreach (AirFiledFarePassenger coupon in ff.AdditionalPassengerInformation)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Sends "*SVC" for a booking with air segments and leaves the response on the terminal. It
        /// returns null then, or an empty string after a warning when there are none.
        /// </summary>
        internal static object ReadCo2FromSvc()
        {
            BookingFile bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (!bf.AirSegments.Any())
            {
                UIHelper.Instance.ShowMessageBox($"No air segments found. Please try with different booking file :)", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return string.Empty;
            }
            var control = UIHelper.Instance.CurrentTEControl;
            CoreHelper.Instance.SendHostCommand("*SVC", control, true, true);
            return null;
        }

        /// <summary>
        /// Runs "TTB&lt;segment number&gt;" for every air segment and appends each resulting
        /// terminal text to one file on C:, then opens that file.
        /// </summary>
        internal static object SaveSegmentsDetailsToFile()
        {
            BookingFile bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (!bf.AirSegments.Any())
            {
                UIHelper.Instance.ShowMessageBox($"No air segments found. Please try with different booking file :)", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return string.Empty;
            }

            var control = UIHelper.Instance.CurrentTEControl;
            // The file name has the form "<locator>_segmentsDetails<hhmmss>.txt". "hh" is the
            // 12-hour clock, so runs 12 hours apart share a name and their text is appended to the
            // same file.
            string newFileName = @"C:\" + bf.RecordLocator + "_segmentsDetails" + DateTime.Now.ToString("hhmmss") + ".txt";
            string allSegmentsText = String.Empty;
            foreach (var segment in bf.AirSegments)
            {
                CoreHelper.Instance.SendHostCommand("TTB" + segment.SegmentNumber.ToString(), control, true, true);
                // The full terminal content after each entry is taken, not only the new lines. A
                // newline separates the blocks.
                allSegmentsText += control.GetAllTextContent() + Environment.NewLine;
            }

            File.AppendAllText(newFileName, allSegmentsText);
            Process.Start(newFileName);

            return null;
        }

        /// <summary>
        /// Returns one formatted line per air segment joined with ';', or an empty string when
        /// there is no data or no air segment.
        /// </summary>
        internal static object GetSegmentData()
        {
            BookingFile bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (bf.BookingFileContainsNoData || !bf.AirSegments.Any())
            {
                return String.Empty;
            }
            // Fields are carrier, flight, class, date, city pair, then status and seats with no
            // space, then departure and arrival times. Example: "XX 0123 Y <ddMMM> WAWMUC HK1 0930
            // 1145".
            var segmentDataFormat = "{0} {1} {2} {3} {4} {5}{6} {7} {8}";
            var segmentsData = bf.AirSegments.Select(a => string.Format(segmentDataFormat,
                    a.Carrier.Code,
                    a.FlightNumber.ToString("0000", NumberFormatInfo.InvariantInfo),
                    a.BookingClass,
                    a.StartDateTime.Date.ToString("ddMMM", new CultureInfo("en-GB")),
                    a.Origin.Code + a.Destination.Code,
                    a.SegmentStatusCode,
                    a.NumberOfSeats,
                    a.StartDateTime.Hour.ToString().PadLeft(2, '0') + a.StartDateTime.Minute.ToString().PadLeft(2, '0'),
                    a.EndDateTime.Hour.ToString().PadLeft(2, '0') + a.EndDateTime.Minute.ToString().PadLeft(2, '0')));

            return string.Join(";", segmentsData);
        }

        /// <summary>
        /// Returns the earliest last-ticketing date over every fare of every filed fare as
        /// ddMMyyyy, or an empty string when there is nothing to read.
        /// </summary>
        internal static object GetEarliestLastDateToPurchase()
        {
            BookingFile bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (bf.BookingFileContainsNoData || !bf.FiledFares.Any())
            {
                return String.Empty;
            }

            return bf.FiledFares.SelectMany(a => a.Fares.Select(f => f.TrueLastDateToTicket)).Min().ToString("ddMMyyyy");
        }

        internal static object CreateAndCloseSpWindow()
        {
            return null;
        }

        /// <summary>
        /// Retrieves each record locator in a semicolon list, groups its air segments into legs,
        /// and returns a text summary of how many bookings have one, two or more legs.
        /// </summary>
        private object TestGroupSegmentByLeg()
        {
            // Groups segments into legs. A connecting segment starts a chain followed through
            // ConnectingToSegment to its last segment. Segments 1 to 2 connecting plus a separate
            // 3 give legs [1,2] and [3].
            Func<BookingFile, List<AirLeg>> createLegs = (BookingFile bf) =>
            {
                var airLegs = new List<AirLeg>();
                // Null, empty or segment-less bookings give an empty leg list. They then count in
                // none of the buckets below.
                if (bf == null || bf.IsEmpty || bf.BookingFileContainsNoData || !bf.AirSegments.Any())
                {
                    return airLegs;
                }

                foreach (AirSegment airSegment in bf.AirSegments)
                {
                    if (airSegment.Connection)
                    {
                        // A connecting segment already recorded in a leg (by segment number) is
                        // skipped, so chains are not duplicated.
                        if (!airLegs.Any(a => a.SegmentsNumbers.Contains(airSegment.SegmentNumber)))
                        {
                            var currentSegment = airSegment;
                            var airLeg = new AirLeg();
                            while (currentSegment.ConnectingToSegment != null)
                            {
                                airLeg.AirSegmentLegs.Add(currentSegment);
                                currentSegment = currentSegment.ConnectingToSegment;
                            }
                            airLeg.AirSegmentLegs.Add(currentSegment);
                            airLegs.Add(airLeg);
                        }
                        continue;
                    }
                    else if (!airLegs.Any(a => a.AirSegmentLegs.Contains(airSegment)))
                    {
                        // A segment with no onward connection becomes its own leg, unless it
                        // already ended a chain built earlier.
                        var airLeg = new AirLeg(airSegment);
                        airLegs.Add(airLeg);
                    }
                }
                return airLegs;
            };

            string testBfsList = @"";
            // Distinct removes repeated locators, so each booking is retrieved and counted once.
            var recordLocatorsList = testBfsList.Split(';').Distinct().ToArray();
            string logMessage = "Booking File(s) count: " + recordLocatorsList.Length + "\r\n";
            var control = UIHelper.Instance.CurrentTEControl;
            // The cast needs a Galileo communication factory. Any other factory type throws
            // InvalidCastException here.
            var gdFactory = (GalileoFactory)control.Connection.CommunicationFactory;

            List<List<AirLeg>> allLegsInBf = new List<List<AirLeg>>();
            for (int i = 0; i < recordLocatorsList.Length; i++)
            {
                string rl = recordLocatorsList[i];
                var currBf = gdFactory.RetrieveBookingFile(rl);
                List<AirLeg> airLegs = createLegs(currBf);
                allLegsInBf.Add(airLegs);

                ((Window)UIHelper.Instance.CurrentSmartTerminalWindow).Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    // Runs on the window's dispatcher. Invoke waits for the delegate, so the
                    // progress text such as "3/10" shows the current loop index.
                    UIHelper.Instance.ShowHostResponseLinesInTEControl(new ReadOnlyCollection<string>(new List<string> { "Current RL: " + rl + ", PROGRESS: " + (i + 1) + "/" + recordLocatorsList.Length }), control, true);
                }));
            }

            // Buckets: one or two legs, more than two, and exactly one. The exactly-one bucket is
            // a subset of the first.
            int count1 = allLegsInBf.Count(a => a.Count > 0 && a.Count < 3);
            int countMore = allLegsInBf.Count(a => a.Count > 2);
            int count0 = allLegsInBf.Count(a => a.Count == 1);

            logMessage += @"Total BFs number with one or two legs: " + count1 + "\r\n";
            logMessage += @"Total BFs number with more then two legs: " + countMore + "\r\n";
            logMessage += @"Total BFs number with only one leg: " + count0 + "\r\n";
            // Integer division truncates, so 3 of 7 bookings reports 42.
            logMessage += @"Precentage BFs with one or two legs: " + (100 * count1) / recordLocatorsList.Length + "\r\n";
            logMessage += @"Precentage BFs number with more then two legs: " + (100 * countMore) / recordLocatorsList.Length + "\r\n";
            logMessage += @"Precentage BFs number with  only one leg: " + (100 * count0) / recordLocatorsList.Length + "\r\n";
            return logMessage;
        }

        /// <summary>
        /// Builds a debug text that lists every air segment's connection, every leg with its origin
        /// and destination, and, for one or two legs, a search phrase made of each leg's date and
        /// city pair.
        /// </summary>
        private object GetSearchPhraseFromSegments()
        {


            var control = UIHelper.Instance.CurrentTEControl;
            BookingFile bf = PNR.PnrHelper.Instance.GetCurrentBookingFile(control.Connection);
            if (bf.IsEmpty || bf.BookingFileContainsNoData || !bf.AirSegments.Any())
            {
                UIHelper.Instance.ShowMessageBox("Booking file is empty or contain no data", MessageBoxImage.Exclamation);
            }

            string allSegmentsText = string.Empty;
            List<List<AirSegment>> allLegs = new List<List<AirSegment>>();
            // Legs are grouped as in the test above, but here a leg is a plain list and membership
            // is checked by segment reference.
            foreach (AirSegment airSegment in bf.AirSegments)
            {
                if (airSegment.Connection)
                {
                    if (!allLegs.Any(a => a.Contains(airSegment)))
                    {
                        var currentSegment = airSegment;
                        var airLeg = new List<AirSegment>();
                        while (currentSegment.ConnectingToSegment != null)
                        {
                            airLeg.Add(currentSegment);
                            currentSegment = currentSegment.ConnectingToSegment;
                        }
                        airLeg.Add(currentSegment);
                        allLegs.Add(airLeg);
                    }
                }
                else if (!allLegs.Any(a => a.Contains(airSegment)))
                {
                    allLegs.Add(new List<AirSegment> { airSegment });
                }
                // Each segment adds a line such as "Number: 1 Connected: True -> 2". A segment
                // without an onward connection shows "-> 0".
                allSegmentsText += String.Format("Number: {0} Connected: {1} -> {2}\r\n", airSegment.SegmentNumber, airSegment.Connection, (airSegment.ConnectingToSegment != null ? airSegment.ConnectingToSegment.SegmentNumber : 0));
            }

            if (allLegs.Any())
            {
                // Segment numbers in a leg are joined with ", ". Aggregate would throw on an empty
                // leg, but every leg built above holds at least one segment.
                var allLines = allLegs.Select(a => "Leg: { segments: " + a.Select(r => r.SegmentNumber.ToString()).Aggregate((q, w) => q + ", " + w) +
                    "} Origin: " + a.First().Origin +
                    " Destination: " + a.Last().Destination);

                allSegmentsText += "\r\n" + String.Join(Environment.NewLine, allLines) + "\r\n";

                string searchPhrase = String.Empty;
                if (allLegs.Count > 0 && allLegs.Count < 3 && allLegs.All(a => a.Count > 0))
                {
                    string firstLegMask = String.Empty, secondLegMask = String.Empty;
                    // Each leg contributes a yyyyMMdd date plus origin and destination codes, for
                    // example "<yyyyMMdd>WAWBCN". Two legs are concatenated without a separator.
                    firstLegMask = allLegs[0].First().StartDateTime.ToString("yyyyMMdd", new CultureInfo("en-US")) + allLegs[0].First().Origin.Code + allLegs.First().Last().Destination.Code;
                    if (allLegs.Count > 1)
                    {
                        secondLegMask = allLegs[1].First().StartDateTime.ToString("yyyyMMdd", new CultureInfo("en-US")) + allLegs[1].First().Origin.Code + allLegs[1].Last().Destination.Code;
                    }
                    allSegmentsText += "\r\nsearchPhrase: " + firstLegMask + secondLegMask;
                }
            }

            return allSegmentsText;
        }

        /// <summary>
        /// Builds a ticket-information request for one passenger. The root's retrieve part asks for
        /// data ID "TA" on the current record. Its ticket part names the passenger by last-name,
        /// first-name and absolute numbers and asks for ticket type "E".
        /// </summary>
        private XmlDocument GenerateTicketRequest(Person pax)
        {
            XmlDocument doc = new XmlDocument();

            XmlNode rootNode = doc.CreateElement("TicketInfoDisplay_10");
            doc.AppendChild(rootNode);

            XmlNode pnrBFRetrieveModsNode = doc.CreateElement("PNRBFRetrieveMods");
            rootNode.AppendChild(pnrBFRetrieveModsNode);

            XmlNode currentPNRNode = doc.CreateElement("CurrentPNR");
            pnrBFRetrieveModsNode.AppendChild(currentPNRNode);

            XmlNode requiredDataNode = doc.CreateElement("RequiredData");
            pnrBFRetrieveModsNode.AppendChild(requiredDataNode);

            XmlNode PNRDataIDAryNode = doc.CreateElement("PNRDataIDAry");
            requiredDataNode.AppendChild(PNRDataIDAryNode);

            XmlNode PNRDataIDNode = doc.CreateElement("PNRDataID");
            PNRDataIDAryNode.AppendChild(PNRDataIDNode);
            PNRDataIDNode.AppendChild(doc.CreateTextNode("TA"));

            XmlNode validTicketInfoModsNode = doc.CreateElement("ValidTicketInfoMods");
            rootNode.AppendChild(validTicketInfoModsNode);

            XmlNode assocPsgrsNode = doc.CreateElement("AssocPsgrs");
            validTicketInfoModsNode.AppendChild(assocPsgrsNode);

            XmlNode psgrAryNode = doc.CreateElement("PsgrAry");
            assocPsgrsNode.AppendChild(psgrAryNode);

            XmlNode psgrNode = doc.CreateElement("Psgr");
            psgrAryNode.AppendChild(psgrNode);

            XmlNode lNameNumNode = doc.CreateElement("LNameNum");
            psgrNode.AppendChild(lNameNumNode);

            XmlNode psgrNumNode = doc.CreateElement("PsgrNum");
            psgrNode.AppendChild(psgrNumNode);

            XmlNode absNameNumNode = doc.CreateElement("AbsNameNum");
            psgrNode.AppendChild(absNameNumNode);

            // Each number is padded to two digits, so passenger 3 becomes "03".
            lNameNumNode.AppendChild(doc.CreateTextNode(pax.LastNameNumber.ToString("00")));
            psgrNumNode.AppendChild(doc.CreateTextNode(pax.FirstNameNumber.ToString("00")));
            absNameNumNode.AppendChild(doc.CreateTextNode(pax.PassengerNumber.ToString("00")));

            XmlNode ticketTypeModNode = doc.CreateElement("TicketTypeMod");
            validTicketInfoModsNode.AppendChild(ticketTypeModNode);

            XmlNode ticketTypeNode = doc.CreateElement("TicketType");
            ticketTypeModNode.AppendChild(ticketTypeNode);
            ticketTypeNode.AppendChild(doc.CreateTextNode("E"));

            return doc;
        }

        /// <summary>
        /// Shows each passenger's full name with its structured and manual SSRs in one message box
        /// when the refreshed booking has air segments.
        /// </summary>
        private object test2()
        {
            try
            {

                // The booking is refreshed first, so SSRs added since the last read appear.
                PNR.PnrHelper.Instance.RefreshCurrentBookingFile();
                var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
                if (!bf.IsEmpty && !bf.BookingFileContainsNoData && bf.AirSegments.Count > 0)
                {
                    var paxAndSsrLines = bf.Passengers.Select(a => new { Pax = a.FullName, ManualSsr = a.ManualSpecialServiceRequests.Select(s => s.Text), Ssrs = a.SpecialServiceRequests.Select(s => $"Code: {s.Code}, Desc: {s.Description}, FreeText: {s.FreeText}, SegmentRef: {s.SegmentReference}") })
                        .Select(a => String.Format("{0} => SSRs: {1},\r\r Manual SSRs: {2}\r\r\r\r", a.Pax, String.Join("\r\n", a.Ssrs), String.Join("\r\n", a.ManualSsr))).ToList();
                    UIHelper.Instance.ShowMessageBox("Pax vs. SSRs", paxAndSsrLines, MessageBoxImage.Asterisk);
                    return null;
                }
            }
            catch (Exception e)
            {
                // After an exception the message is shown and execution continues to the "No
                // active PNR" notice below.
                UIHelper.Instance.ShowMessageBox(e.Message);
            }
            UIHelper.Instance.ShowMessageBox("No active PNR found. Please open some PNR and try again...", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return null;
        }

        /// <summary>
        /// Reports and returns whether the booking is paid by credit. It returns a bool for a
        /// booking with air segments and null otherwise.
        /// </summary>
        private object test()
        {
            BookingFile bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();

            if (!bf.IsEmpty && !bf.BookingFileContainsNoData && bf.AirSegments.Count > 0)
            {
                bool typeOfPayment = false;
                bool areFops = false;
                // Filed-fare payment forms take precedence. Any credit form on any filed fare
                // makes the answer true.
                if (bf.FiledFares.Any(a => a.FormOfPayments.Any()))
                {
                    areFops = true;
                    typeOfPayment = bf.FiledFares.Any(a => a.FormOfPayments.Any(t => t.TypeOfPaymentIsCredit));
                }

                // The booking-level payment form is consulted only when no filed fare has any
                // payment form.
                if (!areFops && bf.FormOfPayment != null)
                {
                    typeOfPayment = bf.FormOfPayment.TypeOfPaymentIsCredit;
                }
                UIHelper.Instance.ShowMessageBox("Type of payment is credit?: " + (typeOfPayment ? "YES" : "NO"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return typeOfPayment;
            }

            UIHelper.Instance.ShowMessageBox("No active PNR found. Please open some PNR and try again...", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return null;
        }
        /// <summary>
        /// Returns the root element of a fixed two-flight availability request, parsed from the
        /// literal below.
        /// </summary>
        private static XmlNode GetSampleAvailRequestXml()
        {
            var xmlString = @"<AirAvailability_18>
	<AirAvailMods>
		<SpecificAvailFlts>
			<FltAry>
				<Flt>
					<StartDt>20180323</StartDt>
					<StartAirp>WAW</StartAirp>
					<EndAirp>MUC</EndAirp>
					<FltNum>5351</FltNum>
					<OpSuf />
					<AirV>LO</AirV>
					<Conx>N</Conx>
				</Flt>
				<Flt>
					<StartDt>20180323</StartDt>
					<StartAirp>MUC</StartAirp>
					<EndAirp>BCN</EndAirp>
					<FltNum>1816</FltNum>
					<OpSuf />
					<AirV>LH</AirV>
					<Conx>N</Conx>
				</Flt>
			</FltAry>
		</SpecificAvailFlts>
		<SpecificAvailMods>
			<NumSeats>0</NumSeats>
			<Class>S</Class>
			<BusinessRulesAppInd/>
			<InhibitLinkStatus/>
		</SpecificAvailMods>
	</AirAvailMods>
</AirAvailability_18>";

            var avMa = new XmlDocument();
            avMa.LoadXml(xmlString);
            var rootNode = avMa.DocumentElement;

            return rootNode;
        }

        /// <summary>
        /// Keeps the first occurrence of a search string and replaces all later ones. "a-b-c" with
        /// "-" replaced by "+" gives "a-b+c".
        /// </summary>
        private static string ReplaceAllButFirst(string originalStr, string search, string replace)
        {
            // The first occurrence is located ignoring case, and the split point is just after it.
            // The later replacements use string.Replace, which is ordinal and case-sensitive.
            var firstPartIndex = originalStr.IndexOf(search, StringComparison.InvariantCultureIgnoreCase) + search.Length;
            var firstPart = originalStr.Substring(0, firstPartIndex);
            // For "a-b-c", the index 1 plus length 1 gives a split at 2. "a-" is kept and "b-c"
            // becomes "b+c".
            return firstPart + originalStr.Substring(firstPart.Length).Replace(search, replace);
        }

        /// <summary>
        /// Adds a toolbar button showing the embedded image with a red counter that a background
        /// task raises from 0 to 99 once per second. It returns the grid used as the button
        /// content.
        /// </summary>
        private static object ImageWithCountDisplay()
        {
            Grid gridContainer = new Grid();

            string imageInBase64 = @"iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAE70lEQVR4AaVXi09bVRzunzSldsh4zfJY5CGsm7Ss47GOSkGjw2wwZEt0y1yMWdTEhGRGY5AZM10wzoCbmGFUSBbwFS04YEiRxdCW8tza3v4+z/3l3nA8u7ddxkm+/M65Pb3f93udnjoAQNM0GJZBRLwWltfSnK28V54/znCYE1mIas05tAgyG1eBxBtALAjEfQYagNUOYP08sD0EaMu2hKpwOQK2FslxULwLiOpEjbnB+3qA1FTuCGQl1u6BEidzEOZA4iyQWVEjYAIO2I3kj0DUtztyEzGfZTTsBWwPA+u7JZewfhRY84M2RphULnaHpefxnOSkIhe5tuBGOuwUIm7ZdgHnnCt63XyBV8wfAgk82vOtRmDTD1p0IyPIMzMuASfSD5ZtImAUHAtY8+KnsSPou9CGjt4gQr0BEyRZUtaQwN/rOXMIPwwVAndYAFjIQkCtAW41Dpcp4NtvmlDcEEJZY1AFKRbqusIfQvmRdhTW+uCqqMWeUg9Gr5YAsy4WwanYnFBSsNolsCOg8zWV2FIAyesKvyBvDuFAUzuKaxuYPP9AnbB16Hyp2hTA0OZbpRRoEfmQ4dy1vJxDgAJBTlbkJvzHa4C7OwJSYRGJ+8uGgK0v2GtJAOdPIlBBCrKRM4IvVksCjFqIDsIhCoHPdjP8ZgrOvHmMybLB7W9H4NUAnhH5zkbuEug7/aycAoYW6TYExNpkAaQL6P+ghbLlfX9jCKM3/IQHXhoaOkZP1/rJICcJvBY1QJffdZMQQLKA1KzHSMFqgypAb0Ha3xAyiRUbQuBkENjwkn7IYKkMlYd0Ig9MYtnmuT2YGi54OALTxUYEoooA3a55KdDNngoEdYCtIK9peQFLf+p7/EQLbmDGiZ9HCqigsh55FR7KEx4LgCHWxzuqCXNO3XuSBSRnCgwBfPopAtZ168WN4Sb6ZKCZPh44isErzXRzpAmpFa9ODkFOaeOEw6yTEr+6cO2jUrp8yY3+S6XUL+z1gRJk/nIa3isCpkuMFMRCqgDJenWQaVmY4bkgN7wy4YQAQViw5bWyR0rB7GE4iAiUOG+mwAZMziINz2F6bg8mz7pHW+oxUnD/S/McUMEexxZ8dGu0ibDxvx8WFWSkgnF9sIRWJvW1JTm/g+KfcQSgJSPq5UMWgN5zbSjytePs6x4k/3iKCYR3Kkh/vvW7C6+cqMIet4dOn1J6XwGlY/JvQQ+nwUrA99+1kqvar/czSmvq6e0L5SR+4WhpIp/iv7goMp6PsWuFdPFcORVV1XM7PuE+KPYUq71vAqm7bUzr2Ll4TlldJrjP8Y8bA++XkngpxMtZSJ67jgRky8/1z58sO4jPPywhcKSsBDhB25NgAcZ9n4FEn0xu9jmJfBHuOGniq32o9z3HB4sgY0LZiuf0fEst/TZSwG3JZKqAsEAkZH0j4ttrjGvBstq5wOacuP31PrxzsZJzLQ4ZnOiqwntvVYKJ57kIbQtPm9kL0uJMp0aAgdSUfIezbTHomJWQs+2cbGlrEvLgGlAG316ZPMxf3j1MR9ZugocqQIIkYoxV85d3SZ4K74W2cdvyz48DWQal/+ULJAt5zGhoi52gdFwiVgQ8yj/czOY4Mn+3IsUeKTBDzJDmi22cbxtimy7IMSh1DxS7Irw6BW3eA226CMlwPltt7jDSkW6ko58ik4oCgOVffVXIf1K+etsISEEdAAAAAElFTkSuQmCC";

            BitmapImage biImg = new BitmapImage();
            biImg.BeginInit();
            // The base64 text is decoded into a stream that BitmapImage reads between BeginInit
            // and EndInit.
            biImg.StreamSource = new MemoryStream(Convert.FromBase64String(imageInBase64));
            biImg.EndInit();

            var image = new Image
            {
                Width = 32,
                Height = 32,
                Source = biImg,
            };
            gridContainer.Children.Add(image);

            // The counter is shared by the background loop and the dispatcher delegate through the
            // closure.
            var i = 0;
            var textBox = new TextBlock { FontSize = 15, Foreground = Brushes.Red, Text = i.ToString(), VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Right };
            gridContainer.Children.Add(textBox);
            // The loop runs off the UI thread. Each tick marshals to the window's dispatcher,
            // because the text block may only be changed on the UI thread.
            Task.Factory.StartNew(() =>
            {
                while (i < 100)
                {
                    ((Window)UIHelper.Instance.CurrentSmartTerminalWindow).Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        // Display and increment both run inside Invoke, which waits, so the loop
                        // condition always sees the updated value before sleeping.
                        textBox.Text = i.ToString();
                        i++;
                    }));
                    System.Threading.Thread.Sleep(1000);
                }
            });

            var imageButton = new SmartCommandToolbarButton();
            imageButton.ButtonContentDefault = gridContainer;

            // The grid becomes the button content, and the button is added to the window's left
            // toolbar.
            UIHelper.Instance.CurrentSmartTerminalWindow.LeftToolbar.Add(imageButton);

            return gridContainer;
        }

        /// <summary>
        /// Asks which passenger and airline a DOCS, DOCO or DOCA update is for, marking types that
        /// already exist. It returns the answers as "key-value" pairs joined with ';', or
        /// "actionCanceled" when the dialog closes without SUBMIT.
        /// </summary>
        internal static object SelectDocDataForm()
        {
            ISmartDialogWindow dialogWindow = UIHelper.Instance.CreateNewSmartDialogWindow("AirAvailabilitySearchWinId");
            dialogWindow.Title = $"DOC data questions form";
            dialogWindow.Padding = new Thickness(10);
            dialogWindow.ResizeMode = ResizeMode.NoResize;
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;

            var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();

            // The dialog window is created above but is not shown on this path.
            if (bf == null || bf.IsEmpty || bf.BookingFileContainsNoData)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons warning message", new List<string> { "No active booking file found. Open some booking file and try again..." }, MessageBoxImage.Exclamation);
                return null;
            }

            // Distinct code and vendor pairs across all manual SSRs. They decide whether a
            // document type already exists for the chosen airline.
            var docCodeVsCarriers = bf.ManualSsrs.GroupBy(a => new { a.Code, a.VendorCode }).Select(a => a.Key).ToList();
            // Distinct code and passenger-number pairs, limited to SSRs linked to a passenger with
            // a number above zero.
            var docCodeVsPax = bf.ManualSsrs.Where(a => a.Passenger != null && a.Passenger.PassengerNumber > 0).GroupBy(a => new { a.Code, PassengerNumber = a.Passenger.PassengerNumber }).Select(a => a.Key).ToList();

            var paxInfoLabel = new System.Windows.Controls.Label { Content = "Select passenger: " };

            var pax1 = bf.Passengers.FirstOrDefault();
            var pax1NameAndPrefix = $"{pax1.LastName} {pax1.FirstName} {pax1.Prefix}";
            // Each passenger shows as "FULL NAME (n)" with the passenger number as the selected
            // value.
            var kvpArray = bf.Passengers.Select(a => new KeyValuePair<int, string>(a.PassengerNumber, $"{a.FullName} ({a.PassengerNumber})"));
            var paxListTbox = new ComboBox()
            {
                ItemsSource = kvpArray,
                DisplayMemberPath = "Value",
                SelectedValuePath = "Key",
                SelectedIndex = -1,
                Width = 160,
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            var carrierLabel = new System.Windows.Controls.Label { Content = "Select airline: " };

            var kvpArray2 = bf.AirSegments.GroupBy(a => new { a.Carrier.Code, a.Carrier.Name }).Select(a => a.Key).Select(a => new KeyValuePair<string, string>(a.Code, a.Name)).ToList();
            // "YY" is inserted at index 0 as the all-carriers choice. It is selected when the
            // dialog loads.
            kvpArray2.Insert(0, new KeyValuePair<string, string>("YY", "All carriers"));
            var carriersTbox = new ComboBox()
            {
                ItemsSource = kvpArray2,
                DisplayMemberPath = "Value",
                SelectedValuePath = "Key",
                SelectedIndex = -1,
                Width = 160,
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            var docsDefaultContent = "Do you want to add any DOCS?";
            var docoDefaultContent = "Do you want to add any DOCO?";
            var docaDefaultContent = "Do you want to add any DOCA?";

            var docsCheckBox = new CheckBox { Content = docsDefaultContent, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 5, 5, 0) };
            var docoCheckBox = new CheckBox { Content = docoDefaultContent, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 5, 5, 0) };
            var docaCheckBox = new CheckBox { Content = docaDefaultContent, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 5, 5, 0) };

            var selectedCarrier = "YY";
            // Defaults used until a selection event fires. The pax handler falls back to 1 when
            // SelectedValue is not an int.
            var selectedPaxNumber = 1;
            // Sets a checkbox's text and its Tag. Tag is true when that document type already
            // exists for the selected passenger (isPax) or airline. SUBMIT reads Tag to tell an
            // add from an override.
            var updateCheckBoxContentAction = new Action<bool, string, CheckBox>((bool isPax, string docType, CheckBox checkBox) =>
            {
                if (isPax)
                {
                    if (docCodeVsPax.FirstOrDefault(a => a.Code == docType && a.PassengerNumber == selectedPaxNumber) != null)
                    {
                        checkBox.Content = $"{docType} already exists for pax {selectedPaxNumber}. do you want to override the existing {docType}";
                        checkBox.Tag = true;
                        return;
                    }
                    checkBox.Content = $"Do you want to add any {docType}?";
                    checkBox.Tag = false;
                    return;
                }
                if (docCodeVsCarriers.FirstOrDefault(a => a.Code == docType && a.VendorCode == selectedCarrier) != null)
                {
                    checkBox.Content = $"{docType} already exists for airline {selectedCarrier}. do you want to override the existing {docType}";
                    checkBox.Tag = true;
                    return;
                }

                checkBox.Content = $"Do you want to add any {docType}?";
                checkBox.Tag = false;
            });

            // Whichever selection changed last rewrites all three checkboxes, so their text and
            // Tag reflect either the airline or the passenger, not both.
            carriersTbox.SelectionChanged += (object sender, SelectionChangedEventArgs args) => {
                selectedCarrier = carriersTbox.SelectedValue as string;
                updateCheckBoxContentAction(false, "DOCS", docsCheckBox);
                updateCheckBoxContentAction(false, "DOCO", docoCheckBox);
                updateCheckBoxContentAction(false, "DOCA", docaCheckBox);
            };
            paxListTbox.SelectionChanged += (object sender, SelectionChangedEventArgs args) => {
                // A passenger change sets the passenger number and rewrites all three checkboxes
                // against passenger data.
                selectedPaxNumber = paxListTbox.SelectedValue is int ? (int)paxListTbox.SelectedValue : 1;
                updateCheckBoxContentAction(true, "DOCS", docsCheckBox);
                updateCheckBoxContentAction(true, "DOCO", docoCheckBox);
                updateCheckBoxContentAction(true, "DOCA", docaCheckBox);
            };

            Dictionary<string, string> dynamicVarDictionary = new Dictionary<string, string>();
            Style buttonPrimaryStyle = dialogWindow.TryFindResource("PrimaryButtonStyle") as Style;
            Button submitBtn = new Button { IsDefault = true, Content = "Submit", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(5, 5, 15, 10) };
            if (buttonPrimaryStyle != null)
            {
                submitBtn.Style = buttonPrimaryStyle;
            }
            // Stays false when the window is closed any other way, which gives the
            // "actionCanceled" return.
            bool subClicked = false;
            submitBtn.Click += (object s, RoutedEventArgs e) =>
            {
                subClicked = true;

                selectedCarrier = carriersTbox.SelectedValue as string;
                // The handler goes on filling the dictionary after Close. The values are read only
                // after ShowDialog returns.
                dialogWindow.Close();

                dynamicVarDictionary["airile"] = selectedCarrier;         
                dynamicVarDictionary["paxNumber"] = selectedPaxNumber.ToString();

                // The selected passenger is looked up by number again, so the name fields match
                // the choice in the combo.
                var selectedPax = bf.Passengers.FirstOrDefault(p => p.PassengerNumber == selectedPaxNumber);
                dynamicVarDictionary["paxFirstName"] = selectedPax.FirstNameAndPrefix;
                dynamicVarDictionary["paxLastName"] = selectedPax.LastName;
                dynamicVarDictionary["paxPassport"] = String.Empty;

                var docsForSelectedPaxNumberInBfIfExists = bf.Passengers.FirstOrDefault(p => p.PassengerNumber == selectedPaxNumber).ManualSpecialServiceRequests.FirstOrDefault(a => a.Code == "DOCS");
                DateTime selectedPaxDob = DateTime.Now;
                if (docsForSelectedPaxNumberInBfIfExists != null)
                {
                    dynamicVarDictionary["paxPassport"] = docsForSelectedPaxNumberInBfIfExists.TextMaskedPassportNumber;
                    // The date of birth is read from the first DOCS text as ddMMMyy in en-GB. A
                    // missing DOCS or a parse failure leaves the current date, written out as
                    // dd/MM/yyyy.
                    if(!DateTime.TryParseExact(docsForSelectedPaxNumberInBfIfExists.TextDateOfBirth.Trim(), "ddMMMyy", CultureInfo.GetCultureInfo("en-GB"), DateTimeStyles.None, out selectedPaxDob))
                    {
                        selectedPaxDob = DateTime.Now;
                    }
                    
                }
                dynamicVarDictionary["paxDob"] = selectedPaxDob.ToString("dd/MM/yyyy", new CultureInfo("en-GB"));

                // Add is true only for a checked box whose type does not already exist. Override
                // is true only for a checked box whose type already exists.
                dynamicVarDictionary["docsAdd"] = ((!(bool)docsCheckBox.Tag) && docsCheckBox.IsChecked.HasValue ? docsCheckBox.IsChecked.Value : false).ToString();
                dynamicVarDictionary["docsOverride"] = ((bool)docsCheckBox.Tag && docsCheckBox.IsChecked == true).ToString();

                dynamicVarDictionary["docoAdd"] = ((!(bool)docoCheckBox.Tag) && docoCheckBox.IsChecked.HasValue ? docoCheckBox.IsChecked.Value : false).ToString();
                dynamicVarDictionary["docoOverride"] = ((bool)docoCheckBox.Tag && docoCheckBox.IsChecked == true).ToString();

                dynamicVarDictionary["docaAdd"] = ((!(bool)docaCheckBox.Tag) && docaCheckBox.IsChecked.HasValue ? docaCheckBox.IsChecked.Value : false).ToString();
                dynamicVarDictionary["docaOverride"] = ((bool)docaCheckBox.Tag && docaCheckBox.IsChecked == true).ToString();
            };

            StackPanel content = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(5) };

            // UniformGrid places children in row order, giving label and combo pairs for passenger
            // and then airline.
            var gridId = new System.Windows.Controls.Primitives.UniformGrid() { Rows = 2, Columns = 2, Margin = new Thickness(0), Children =
            {
                paxInfoLabel,
                paxListTbox,
                carrierLabel,
                carriersTbox,
            } };

            content.Children.Add(gridId);
            content.Children.Add(docsCheckBox);
            content.Children.Add(docoCheckBox);
            content.Children.Add(docaCheckBox);
            content.Children.Add(submitBtn);

            dialogWindow.Content = content;

            // Selecting index 0 on load raises both SelectionChanged handlers. They set every
            // checkbox Tag that SUBMIT casts to bool, and the carrier handler runs last and
            // decides the initial text.
            dialogWindow.Loaded += delegate {
                paxListTbox.SelectedIndex = 0;
                carriersTbox.SelectedIndex = 0;
            };

            dialogWindow.ShowDialog();

            if (!subClicked)
            {
                return "actionCanceled";
            }
            // Produces, for example,
            // "airile-YY;paxNumber-1;paxFirstName-FIRST;...;docaOverride-False" in dictionary
            // insertion order.
            return dynamicVarDictionary.Select(a => a.Key + "-" + a.Value).Aggregate((i, j) => i + ";" + j);
        }

        /// <summary>
        /// Signs into each pseudo city in a fixed list, reads its agency information, and writes
        /// name, code, time city and ISO alpha-3 country code as JSON to a file on C:.
        /// </summary>
        private void GetPccInfo()
        {
            // Codes may be separated by ',' or ';'. Blank parts are dropped and each code is
            // trimmed.
            var lines =
                "73XV,760U"
                .Trim()
                .Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Trim())
                .ToList();
            var results = new List<string>
            {
                "Pcc code;Customer name;Country;Currency;City"
            };

            var control = UIHelper.Instance.CurrentTEControl;
            var gdFactory = (GalileoFactory)control.Connection.CommunicationFactory;

            ReadOnlyCollection<string> sendTerminalCommand = new ReadOnlyCollection<string>(new List<string>());
            int numberOfLines = 0;
            int lastProgressInPercentage = 0;
            var pccAndNameTuble = new List<Tuple<string, string, string, string>>();

            foreach (string pcc in lines)
            {
                numberOfLines++;

                try
                {
                    // Reset before each sign-in. If the sign-in itself throws, the error message
                    // shows an empty response instead of the previous pseudo city's.
                    sendTerminalCommand = new ReadOnlyCollection<string>(new List<string>());
                    sendTerminalCommand = gdFactory.SendTerminalCommand("SEM/" + pcc + "/AG");
                    var retrieveAgencyInformation = gdFactory.GetAgencyInformation();
                    var aatInfo = retrieveAgencyInformation.AAAandAATInformation;
                    var currency = aatInfo.AatCurrency.Code;
                    var city = aatInfo.TimeCity;
                    var country = retrieveAgencyInformation.Country.Name;
                    var name = retrieveAgencyInformation.Name;

                    // Tuple order is name, code, time city, ISO alpha-3 country. The JSON below
                    // maps these to Name, Pcc, City and IsoCode.
                    pccAndNameTuble.Add(new Tuple<string, string, string, string>(name, pcc, aatInfo.TimeCity, retrieveAgencyInformation.Country.IsoCodeAlpha3));
                    results.Add(pcc + ";" + name + ";" + country + ";" + currency + ";" + city);
                }
                catch (Exception e)
                {
                    // A failing pseudo city is reported and skipped. The loop carries on with the
                    // next code.
                    UIHelper.Instance.ShowMessageBox("Pcc: " + pcc + ", Response: " + String.Join("\r\n", sendTerminalCommand) + "\r\n" + e.Message);
                }

                // Integer percentage of codes processed. With two codes it reports 50 and then
                // 100.
                int percentage = (numberOfLines * 100) / lines.Count;
                if (lastProgressInPercentage != percentage)
                {
                    UIHelper.Instance.ShowMessageInTerminal("Progress is: " + percentage + "%", control);
                }
            }

            string json = JsonConvert.SerializeObject(pccAndNameTuble.Select(a => new { Name = a.Item1, Pcc = a.Item2, City = a.Item3, IsoCode = a.Item4}));
            File.WriteAllText(@"C:\PccInfoFromAAT.json", json);
        }
        
        /// <summary>
        /// Prices each passenger with an FQBB entry chosen by passenger type, after cancelling
        /// existing filed fares with FXALL. It stops at the first entry with no valid fare and
        /// performs the rebook step when the response offers it.
        /// </summary>
        private object CalculatePrivateFare()
        {
            var bf = PNR.PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            if (bf == null || bf.IsEmpty || bf.BookingFileContainsNoData)
            {
                UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons warning message", new List<string> { "No active booking file found. Open some booking file and try again..." }, MessageBoxImage.Exclamation);
                return null;
            }

            TEControl control = UIHelper.Instance.CurrentTEControl;
            CoreHelper.Instance.SendHostCommand("FXALL", control, true, true);

            ReadOnlyCollection<Person> passengers = bf.Passengers;
            List<string> entries = new List<string>();

            foreach (Person passenger in passengers)
            {
                // The default entry for adults, children without a name remark, and other types.
                var entry = $"FQBBP{passenger.PassengerNumber}**ITX-:HT";
                string entryWithAccCode = null;
                if (passenger.PassengerType == PassengerType.Child && !string.IsNullOrEmpty(passenger.NameRemark))
                {
                    // Takes the text after the first "C" of a child's name remark. Remark "C05"
                    // gives "05" and the entry "FQBBP2**I05-:HT/ACCITX" for passenger 2. Non-digit
                    // text falls back to the default entry.
                    var firstNameRemarkPart = passenger.NameRemark.IndexOf("C", StringComparison.Ordinal);
                    var restValue = passenger.NameRemark.Substring(firstNameRemarkPart + 1).Trim();
                    if (restValue.All(Char.IsDigit))
                    {
                        entryWithAccCode = $"FQBBP{passenger.PassengerNumber}**I{restValue}-:HT/ACCITX";
                    }
                    else
                    {
                        entryWithAccCode = entry;
                    }
                }
                else if (passenger.PassengerType == PassengerType.Infant)
                {
                    // Infants always get the INN entry regardless of name remark.
                    entryWithAccCode = $"FQBBP{passenger.PassengerNumber}**INN-:HT/ACCITX";
                }
                else
                {
                    entryWithAccCode = entry;
                }
                entries.Add(entryWithAccCode);
            }

            // All entries are shown before any is sent. The message box only previews them and
            // cannot cancel.
            UIHelper.Instance.ShowMessageBox("commands fqbb", entries, MessageBoxImage.Asterisk);
            foreach (var entry in entries)
            {
                CoreHelper.Instance.SendHostCommand(entry, control, true, true);
                ReadOnlyCollection<string> linesFromTerminal = UIHelper.Instance.GetLinesFromTerminal(control);
                // A no-fare response stops the loop, so later passengers are not priced.
                if (linesFromTerminal.Any(a => a.Contains("NO VALID FARE FOR INPUT CRITERIA")))
                {
                    UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons warning message", new List<string> { $"Calculation failed for entry [{entry}] - NO VALID FARE FOR INPUT CRITERIA" }, MessageBoxImage.Exclamation);
                    break;
                }

                // When the pricing response contains ">FQBBK", FQBBK is sent. Anything other than
                // the success banner is shown together with the full response.
                if (linesFromTerminal.Any(a => a.Contains(">FQBBK")))
                {
                    CoreHelper.Instance.SendHostCommand("FQBBK", control, true, true);
                    var linesWhenRebooking = UIHelper.Instance.GetLinesFromTerminal(control);
                    if (!linesWhenRebooking.Any(a => a.Contains("***  REBOOK SUCCESSFUL  ***")))
                    {
                        List<string> lines = new List<string> { "REBOOK UNSUCCESSFUL... :-(" };
                        lines.AddRange(linesWhenRebooking);
                        UIHelper.Instance.ShowMessageBox("Fenvato Smart Buttons warning message", lines, MessageBoxImage.Exclamation);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Shows one clickable seat-map search link per air segment of the current booking in a
        /// dialog above an image and a browser control. Clicking a link opens it with
        /// Process.Start.
        /// </summary>
        private void SeatMap()
        {
            var jpgUrgLink = "http://images.example/jpeg/site_logo.png";
            // The placeholders are carrier short name, carrier code, four-digit flight number,
            // MM/dd/yyyy date, origin and destination.
            var carrierNameVsCodeUrlMask = "http://www.seatguru.com/findseatmap/findseatmap.php?airlinetext={0}&carrier={1}&flightno={2}&date={3}&from_loc={4}&to_loc={5}&search_type";
            
            var control = UIHelper.Instance.CurrentTEControl;
            var gdFactory = (GalileoFactory)control.Connection.CommunicationFactory;
            var pcc = control.Connection.HostUserSettings.CurrentPcc;
            var lines = new List<string>();

            var spWindow = UIHelper.Instance.CreateNewSmartDialogWindow("SeatGuruWinId");
            spWindow.Owner = UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentSmartTerminalWindow);
            spWindow.Title = $"Find seat maps with SeatGuru";
            spWindow.MaxWidth = 1000;
            spWindow.MinHeight = 700;
            spWindow.SizeToContent = SizeToContent.WidthAndHeight;
            spWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            DockPanel dockPanel = new DockPanel { Margin = new Thickness(10), LastChildFill = true, Background = Brushes.CadetBlue };
            StackPanel linksPanel = new StackPanel { Margin = new Thickness(0, 5, 0, 5), Orientation = Orientation.Vertical };

            var currentBf = gdFactory.RetrieveCurrentBookingFile();
            
            Action<string> openBrowser =  (string url) => { System.Diagnostics.Process.Start(url); };

             // The dialog is built and shown only for a booking with data and at least one air
             // segment.
             if (!currentBf.IsEmpty && !currentBf.BookingFileContainsNoData && currentBf.AirSegments.Count > 0)
             {
                foreach (AirSegment airSegment in currentBf.AirSegments)
                {
                    // Flight 45 is padded to "0045". The date uses the invariant culture, so the
                    // separator is always '/'.
                    string segLink = string.Format(carrierNameVsCodeUrlMask, airSegment.Carrier.ShortName, airSegment.Carrier.Code, airSegment.FlightNumber.ToString("D4"), airSegment.StartDateTime.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), airSegment.Origin.Code, airSegment.Destination.Code);
                    var segLinkText = new TextBlock { Text = segLink, Foreground = Brushes.DarkBlue, TextDecorations = TextDecorations.Underline, Cursor = System.Windows.Input.Cursors.Hand, Margin = new Thickness(0, 0, 0, 3) };
                    // segLink is declared inside the loop body, so each handler opens its own
                    // segment's link.
                    segLinkText.MouseLeftButtonUp += (object s, MouseButtonEventArgs args) => { openBrowser(segLink); };
                    linksPanel.Children.Add(segLinkText);
                }
                    
                WebBrowser browser = new WebBrowser();
                var seatGuruJpgUrl = new Image { Height = 70, Source = new BitmapImage(new Uri(jpgUrgLink, UriKind.Absolute)), HorizontalAlignment = HorizontalAlignment.Left };
                // The links and the image dock to the top, and LastChildFill lets the browser take
                // the remaining space.
                DockPanel.SetDock(linksPanel, Dock.Top);
                DockPanel.SetDock(seatGuruJpgUrl, Dock.Top);

                dockPanel.Children.Add(linksPanel);
                dockPanel.Children.Add(seatGuruJpgUrl);
                dockPanel.Children.Add(browser);

                spWindow.Content = dockPanel;
                spWindow.ShowDialog();
             }   
        }

        /// <summary>
        /// Checks the booking against carrier-by-destination rules, plating-carrier messages, APIS
        /// data, and mobile and email contact SSRs. When everything is satisfied it returns true.
        /// Otherwise it lists the findings in a window whose form can add missing contact SSRs, and
        /// it returns an empty string.
        /// </summary>
        private object CustomValidation()
        {
            TEControl tc = UIHelper.Instance.CurrentTEControl;
            var bf = PNR.PnrHelper.Instance.GetCurrentBookingFile(tc.Connection);
            var prefix = "";
            if (bf.IsEmpty || bf.BookingFileContainsNoData || !bf.AirSegments.Any())
            {
                UIHelper.Instance.ShowMessageBox("Booking file is empty or contain no data", MessageBoxImage.Exclamation);
            }
            else
            {
                try
                {
                    // Keyed by destination code. Each entry holds the carriers allowed on that
                    // destination and the message shown when a segment's carrier is not in the
                    // list.
                    Dictionary<string, Tuple<string[], string>> clualdCountryCodeBasiOnArrivalCityVsCarriers = new Dictionary<string, Tuple<string[], string>>() {
                        { "ORD", new Tuple<string[], string>(new []{ "BA" , "LH"}, "Please use promotional commission! 5% on BUD-PAR route, 2% on any other route. ") },
                        { "EWR", new Tuple<string[], string>(new []{ "LO" , "UA"}, "Please use promotional commission! 25% on XXX-YYY route, 12% on any other route :) ") },
                    };
                    Dictionary<string, string> validatingCarrierVsMessage = new Dictionary<string, string>() {
                        { "AF", "Please use promotional commission! 5% on BUD-PAR route, 2% on any other route. " },
                        { "LO", "Please use promotional commission! 15% on BUD-PAR route, 12% on any other route. " },
                    };
                    List<Tuple<string, bool, bool>> Notifications = new List<Tuple<string, bool, bool>>();

                    // Maps the level to the tuple flags. Error gives (false, false), a passing
                    // check gives (true, false), and an informational message (null) gives (false,
                    // true). The template shows an OK icon for Item2, an error icon when Item2 is
                    // false, and the notice icon for Item3.
                    Action<string, bool?> addAction = (string message, bool? isError) =>
                    {
                        if (isError != null && (bool)isError)
                        {
                            Notifications.Add(new Tuple<string, bool, bool>(message, false, false));
                            return;
                        }
                        Notifications.Add(new Tuple<string, bool, bool>(message, isError != null, isError == null));
                    };
                    foreach (var airSegment in bf.AirSegments)
                    {
                        if (clualdCountryCodeBasiOnArrivalCityVsCarriers.ContainsKey(airSegment.Destination.Code))
                        {
                            var carrierInfoForDestination = clualdCountryCodeBasiOnArrivalCityVsCarriers[airSegment.Destination.Code];
                            // A segment to a listed destination flown by an unlisted carrier is an
                            // error. A listed carrier records the same text as a passed check.
                            if (!String.IsNullOrEmpty(carrierInfoForDestination.Item2) &&
                                !carrierInfoForDestination.Item1.Any(a => a.Equals(airSegment.Carrier.Code, StringComparison.OrdinalIgnoreCase)))
                            {
                                addAction(carrierInfoForDestination.Item2, true);
                            }
                            else
                            {
                                addAction(carrierInfoForDestination.Item2, false);
                            }
                        }
                    }

                    // Plating carriers are collected once per distinct code. Each code with a
                    // message adds an informational entry.
                    var validatingCarriers = bf.FiledFares.Select(a => a.PlatingCarrier.Code).Distinct().ToList();
                    foreach (var validatingCarrier in validatingCarriers)
                    {
                        if (validatingCarrierVsMessage.ContainsKey(validatingCarrier))
                        {
                            addAction(validatingCarrierVsMessage[validatingCarrier], null);
                        }
                    }
                    // The "checked" entry is added only when filed fares exist and none of their
                    // plating carriers has a message.
                    if (validatingCarriers.Any() && validatingCarriers.All(a => !validatingCarrierVsMessage.ContainsKey(a)))
                    {
                        addAction("Plating carrier policy checked", false);
                    }

                    // APIS counts as present when any manual SSR has code "DOCS".
                    if (bf.ManualSsrs.All(a => a.Code != "DOCS"))
                    {
                        addAction("Please enter APIS data! Click on the 'Name' in the PNR view and follow instructions.", true);
                    }
                    else
                    {
                        addAction("APIS data exists", false);
                    }


                    var isMobileSsrExists = bf.ManualSsrs.Any(a => a.Code == "CTCM");
                    var isEmailSsrExists = bf.ManualSsrs.Any(a => a.Code == "CTCE");
                    // Drives the form's visibility: Item1 shows the form when either SSR is
                    // missing, Item2 and Item3 show the mobile and email rows, and Item4 supplies
                    // passenger numbers 1..9 for both combos.
                    var missingSsrsDockValues = new Tuple<bool, bool, bool, int[]>((!isMobileSsrExists || !isEmailSsrExists), !isMobileSsrExists, !isEmailSsrExists, new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });

                    if (!isMobileSsrExists && !isEmailSsrExists)
                    {
                        addAction("Mobile and Email SSR codes does not exist. Please enter at least one of those SSRs using form below.", true);
                    }
                    else
                    {
                        if (isMobileSsrExists)
                        {
                            addAction("Mobile SSR code exists", false);
                        }

                        if (isEmailSsrExists)
                        {
                            addAction("Email SSR code exists", false);
                        }
                    }

                    // With both SSRs present and no error the method returns true here, and the
                    // window below is not shown.
                    if (isMobileSsrExists || isEmailSsrExists)
                    {
                        if (isEmailSsrExists)
                        {
                            // SSR text stores '@' as "//". The address is converted back before it
                            // is compared with the booking's email addresses.
                            var emailSsrsFromSsr = bf.ManualSsrs
                                .Where(a => a.Code == "CTCE")
                                .Select(a => a.TextEmailAddress.Replace("//", "@"));
                            bool smthChanged = false;
                            foreach (var emailFromSsr in emailSsrsFromSsr)
                            {
                                // An SSR address without a matching "To" email address is added
                                // with MT.
                                if (!bf.EmailAddresses.Any(a => a.IsToAddress && a.Address.Equals(emailFromSsr, StringComparison.OrdinalIgnoreCase)))
                                {
                                    var entry = string.Format("MT.{0}", emailFromSsr);
                                    CoreHelper.Instance.SendHostCommand(entry, tc, true, true);
                                    smthChanged = true;
                                }
                                // A matching BUD phone entry with "//" in place of '@' is also
                                // required, and a missing one is added with P.BUDE*.
                                if (!bf.PhoneNumbers.Any(p => p.CityCode.CityCode == "BUD" && p.PhoneNumber.Equals(emailFromSsr.Replace("@", "//"), StringComparison.OrdinalIgnoreCase)))
                                {
                                    var entry = string.Format("P.BUDE*{0}", emailFromSsr.Replace("@", "//"));
                                    CoreHelper.Instance.SendHostCommand(entry, tc, true, true);
                                    smthChanged = true;
                                }
                            }
                        }
                        // The early true return needs both SSRs and no error entry, because every
                        // notification must have Item2 or Item3 set.
                        if (isMobileSsrExists && isEmailSsrExists && Notifications.All(n => n.Item2 || n.Item3))
                        {
                            return true;
                        }
                    }

                    var xaml = "<DockPanel xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\r\n             xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"\r\n             xmlns:views=\"clr-namespace:SmartButtons.View\"\r\n             xmlns:converters=\"clr-namespace:Fenvato.MvvmHelper.Converters;assembly=Fenvato.MvvmHelper\"\r\n             xmlns:telerik=\"http://schemas.telerik.com/2008/xaml/presentation\"\r\n             LastChildFill=\"True\" Grid.IsSharedSizeScope=\"True\" Margin=\"15\"\r\n             Background=\"White\" HorizontalAlignment=\"Left\" VerticalAlignment=\"Top\">\r\n    <DockPanel.Resources>\r\n        <converters:BooleanToVisibilityConverter x:Key=\"BooleanToVisibilityConverter\"/>\r\n        <converters:BoolInverterConverter x:Key=\"BoolInverterConverter\"/>\r\n    </DockPanel.Resources>\r\n    <TextBlock Text=\"Validation messages:\" DockPanel.Dock=\"Top\" Margin=\"0 0 0 10\" FontSize=\"14\" FontWeight=\"Bold\" Foreground=\"DarkGreen\"/>\r\n    <StackPanel Orientation=\"Horizontal\" DockPanel.Dock=\"Bottom\" HorizontalAlignment=\"Right\" Margin=\"0 5 0 0\">\r\n        <Button Content=\"Execute\" IsDefault=\"True\" IsCancel=\"False\" Name=\"ExecuteButton\"/>\r\n        <Button Content=\"Close\" IsDefault=\"False\" IsCancel=\"True\" Name=\"CloseButton\"/>\r\n    </StackPanel>\r\n    \r\n    <Grid Margin=\"0 0 0 0\" DockPanel.Dock=\"Bottom\" Name=\"SsrsForm\" Visibility=\"{Binding Item1, Converter={StaticResource BooleanToVisibilityConverter}}\" >\r\n        <Grid.ColumnDefinitions>\r\n            <ColumnDefinition Width=\"Auto\"/>\r\n            <ColumnDefinition Width=\"Auto\"/>\r\n            <ColumnDefinition Width=\"Auto\"/>\r\n            <ColumnDefinition Width=\"*\"/>\r\n        </Grid.ColumnDefinitions>\r\n        <Grid.RowDefinitions>\r\n            <RowDefinition Height=\"Auto\"/>\r\n            <RowDefinition Height=\"5\"/>\r\n            <RowDefinition Height=\"Auto\"/>\r\n        </Grid.RowDefinitions>\r\n\r\n        <Label Content=\"Mobile SSR for pax \" Visibility=\"{Binding Item2, Converter={StaticResource BooleanToVisibilityConverter}}\"/>\r\n        <ComboBox ItemsSource=\"{Binding Item4}\" Grid.Column=\"1\" Name=\"MobilePaxCombo\" SelectedItem=\"1\" SelectedValuePath =\"{Binding}\"\r\n                  VerticalAlignment=\"Center\" Visibility=\"{Binding Item2, Converter={StaticResource BooleanToVisibilityConverter}}\"/>\r\n        <Label Content=\":\" Grid.Row=\"0\" Grid.Column=\"2\" Margin=\"2 0 5 0\" Visibility=\"{Binding Item2, Converter={StaticResource BooleanToVisibilityConverter}}\"/>\r\n        <telerik:RadWatermarkTextBox Grid.Row=\"0\" Grid.Column=\"3\" x:Name=\"MobileSsrTextBox\" \r\n                                     WatermarkContent=\"Please Enter mobile phone number\" MaxLength=\"12\"\r\n                                     Margin=\"0 0 10 0\" Visibility=\"{Binding Item2, Converter={StaticResource BooleanToVisibilityConverter}}\"/>\r\n\r\n        <Label Content=\"Email SSR for pax\" Grid.Row=\"2\" Grid.Column=\"0\" Visibility=\"{Binding Item3, Converter={StaticResource BooleanToVisibilityConverter}}\"/>\r\n        <ComboBox ItemsSource=\"{Binding Item4}\" Name=\"EmailPaxCombo\" SelectedItem=\"1\" VerticalAlignment=\"Center\" SelectedValuePath=\"{Binding}\"\r\n                  Grid.Row=\"2\" Grid.Column=\"1\" Visibility=\"{Binding Item3, Converter={StaticResource BooleanToVisibilityConverter}}\"/>\r\n        <Label Content=\":\" Grid.Column=\"2\" Grid.Row=\"2\" Margin=\"2 0 5 0\" Visibility=\"{Binding Item3, Converter={StaticResource BooleanToVisibilityConverter}}\"/>\r\n        <telerik:RadWatermarkTextBox Grid.Row=\"2\" Grid.Column=\"3\" x:Name=\"EmailSsrTextBox\" \r\n                                     WatermarkContent=\"Please Enter email address\" CharacterCasing=\"Upper\"\r\n                                     Margin=\"0 0 10 0\" Visibility=\"{Binding Item3, Converter={StaticResource BooleanToVisibilityConverter}}\"/>\r\n    </Grid>\r\n    \r\n    <ScrollViewer VerticalScrollBarVisibility=\"Auto\" HorizontalScrollBarVisibility=\"Auto\" MaxHeight=\"500\">\r\n        <StackPanel Orientation=\"Vertical\">\r\n\r\n            <ItemsControl Name=\"NotificationsItemControl\" >\r\n                <ItemsControl.ItemTemplate>\r\n                    <DataTemplate>\r\n                        <Grid Margin=\"0 0 0 15\">\r\n                            <Grid.ColumnDefinitions>\r\n                                <ColumnDefinition Width=\"*\" SharedSizeGroup=\"a\"/>\r\n                                <ColumnDefinition Width=\"Auto\" SharedSizeGroup=\"b\"/>\r\n                            </Grid.ColumnDefinitions>\r\n                            <CheckBox Visibility=\"Collapsed\" Name=\"CheckBoxId\" IsChecked=\"{Binding Item2, Converter={StaticResource BoolInverterConverter}, Mode=OneWay}\"/>\r\n                            <TextBlock Grid.Column=\"0\" TextWrapping=\"Wrap\" MaxWidth=\"500\" Text=\"{Binding Item1}\" Margin=\"0 0 10 0\" VerticalAlignment=\"Center\"/>\r\n                            <Image Visibility=\"{Binding Item2, Converter={StaticResource BooleanToVisibilityConverter}}\" \r\n                               Grid.Column=\"1\" Width=\"20\" Height=\"20\" Source=\"C:\\FenvatoEE\\SmartButtons\\Dev\\SbPlugin\\Images\\SpImages\\OK.png\" Margin=\"0 0 15 0\"/>\r\n                            <Image Visibility=\"{Binding ElementName=CheckBoxId, Path=IsChecked, Converter={StaticResource BooleanToVisibilityConverter}}\" \r\n                               Grid.Column=\"1\" Width=\"20\" Height=\"20\" Source=\"C:\\FenvatoEE\\SmartButtons\\Dev\\SbPlugin\\Images\\SpImages\\ExclamationError.png\" Margin=\"0 0 15 0\"/>\r\n                            <Grid Background=\"White\" Visibility=\"{Binding Item3, Converter={StaticResource BooleanToVisibilityConverter}}\"\r\n                              Grid.Column=\"1\" Width=\"22\" Height=\"22\" Margin=\"0 0 15 0\">\r\n                                <Image Source=\"pack://application:,,,/Fenvato.Smartpoint.Skin.Default;component/Images/MessageBoxService/Exclamation.png\"/>\r\n                            </Grid>\r\n                        </Grid>\r\n                    </DataTemplate>\r\n                </ItemsControl.ItemTemplate>\r\n            </ItemsControl>\r\n\r\n        </StackPanel>\r\n    </ScrollViewer>\r\n</DockPanel>";
                    // With no notifications at all, no window is shown and the method returns an
                    // empty string.
                    if (Notifications.Any())
                    {
                        var dockPanelFromXaml = XamlReader.Parse(xaml) as DockPanel;
                        var notificationControl = dockPanelFromXaml.FindName("NotificationsItemControl") as ItemsControl;
                        var ssrForm = dockPanelFromXaml.FindName("SsrsForm") as Grid;
                        var emailSsrTextBox = dockPanelFromXaml.FindName("EmailSsrTextBox") as RadWatermarkTextBox;
                        var mobileSsrTextBox = dockPanelFromXaml.FindName("MobileSsrTextBox") as RadWatermarkTextBox;
                        var mobilePaxCombo = dockPanelFromXaml.FindName("MobilePaxCombo") as ComboBox;
                        var emailPaxCombo = dockPanelFromXaml.FindName("EmailPaxCombo") as ComboBox;
                        var executeButton = dockPanelFromXaml.FindName("ExecuteButton") as Button;
                        var spWinId = "ValidationWindowId";
                        // An existing window with this ID is reused, so repeated calls do not
                        // stack windows.
                        var win = UIHelper.Instance.CurrentWindowsManager.SmartDialogWindows.FirstOrDefault(a => a.SmartWindowID == spWinId) ?? UIHelper.Instance.CreateNewSmartDialogWindow(spWinId);

                        var emailPattern = @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$";
                        // The mobile number counts as valid only above this length, meaning at
                        // least 10 digits. The XAML caps input at 12 characters.
                        var minCarsNumber = 9;

                        executeButton.Click += delegate (object s, RoutedEventArgs a)
                        {
                            bool isEmailMatched = Regex.IsMatch(emailSsrTextBox.Text, emailPattern, RegexOptions.IgnoreCase);
                            bool isMobileMatched = mobileSsrTextBox.Text.Length > minCarsNumber;

                            // Combo items are ints taken from Item4. Without a selection, -1 goes
                            // into the entry.
                            var emailPaxNumber = emailPaxCombo.SelectedItem != null ? (int)emailPaxCombo.SelectedItem : -1;
                            var emailCommand = string.Format("SI.P{0}/SSRCTCEYYHK1/{1}", emailPaxNumber, emailSsrTextBox.Text.Replace("@", "//"));

                            var mobilePaxNumber = mobilePaxCombo.SelectedItem != null ? (int)mobilePaxCombo.SelectedItem : -1;
                            var mobileCommand = string.Format("SI.P{0}/SSRCTCMYYHK1/{1}", mobilePaxNumber, mobileSsrTextBox.Text);

                            // Only a missing SSR is sent. When both are missing, at least one
                            // valid value is required, and each valid one is sent.
                            if (!isEmailSsrExists && isMobileSsrExists)
                            {
                                if (isEmailMatched)
                                {
                                    CoreHelper.Instance.SendHostCommand(emailCommand, tc, true, true);
                                }
                            }
                            else if (isEmailSsrExists && !isMobileSsrExists)
                            {
                                if (isMobileMatched)
                                {
                                    CoreHelper.Instance.SendHostCommand(mobileCommand, tc, true, true);
                                }
                            }
                            else if (!isEmailSsrExists)
                            {
                                if (!isMobileMatched && !isEmailMatched)
                                {
                                    UIHelper.Instance.ShowMessageBox("Current PNR does not contain either phone or email manual SSR. Please enter at lest email or mobile phone SSR.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return;
                                }
                                if (isEmailMatched)
                                {
                                    CoreHelper.Instance.SendHostCommand(emailCommand, tc, true, true);
                                }
                                if (isMobileMatched)
                                {
                                    CoreHelper.Instance.SendHostCommand(mobileCommand, tc, true, true);
                                }
                            }
                            // The window closes after sending, including when a lone missing SSR
                            // had invalid input and nothing was sent.
                            win.Close();
                        };

                        // Typed characters that are not digits are blocked. Pasted text is not
                        // covered by PreviewTextInput.
                        mobileSsrTextBox.PreviewTextInput += (s, e) =>
                        {
                            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
                        };
                        ssrForm.DataContext = missingSsrsDockValues;
                        notificationControl.ItemsSource = Notifications;
                        win.SizeToContent = SizeToContent.WidthAndHeight;
                        win.Title = "Validation summary window";
                        win.ResizeMode = ResizeMode.NoResize;
                        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        win.Content = dockPanelFromXaml;
                        // Escape closes the window as well as the Close button.
                        win.KeyUp += (object ss, KeyEventArgs aa) => { if (aa.Key == Key.Escape) { win.Close(); } };
                        win.ShowDialog();
                    }
                }
                catch (Exception e)
                {
                    UIHelper.Instance.ShowMessageBox("Error :( :" + e.Message, MessageBoxButton.OK);
                }
            }
            // Only the early true return gives another value. Every other path returns this empty
            // string.
            return prefix;
        }

        /// <summary>
        /// Lists hotel bookings over a 331-day window, follows every page of the list, and prints
        /// the combined list on the terminal. For each locator without air segments or an existing
        /// "HTL SEND TO MIR" remark, it issues TKPDAD, adds that remark and a "HOTELROBOT" entry,
        /// and ends the transaction, logging each outcome on the terminal.
        /// </summary>
        internal static object GenerateMirFilesForHotelBookings()
        {
            ReadOnlyCollection<string> linesFromTerminal = new ReadOnlyCollection<string>(new List<string>());

            TEControl control = UIHelper.Instance.CurrentTEControl;

            if (control == null)
            {
                return null;
            }

            // The window runs from today to today plus 331 days, both written as ddMMM in English
            // for the list entry.
            DateTime dateTime = DateTime.Now;
            dateTime = dateTime.Date;
            string scanDateStart = dateTime.ToString("ddMMM", new CultureInfo("en-GB"));
            dateTime = DateTime.Now;
            dateTime = dateTime.AddDays(331);
            dateTime = dateTime.Date;
            string scanDateEnd = dateTime.ToString("ddMMM", new CultureInfo("en-GB"));
            string scanEntry = $"LD/ALL/HHL/{scanDateStart}*{scanDateEnd}-D";
            CoreHelper.Instance.SendHostCommand(scanEntry, control, true);
            string textFromTerminal = UIHelper.Instance.GetTextFromTerminal(control.TerminalRTB.Document);
            control.SmartTerminalWindow.ShowProcessing();
            Connection connection = control.Connection;
            int length = control.Connection.LastResponse.Count;
            // The last line of the response is left out because it is the prompt or continuation
            // line, not a list row.
            List<string> multiLines = (from s in control.Connection.LastResponse.Take(length - 1) select s).ToList();
            // A screen ending with ")>" has more pages. MR is sent until a page no longer
            // continues or repeats the first screen.
            if (textFromTerminal.Trim().EndsWith(")>"))
            {
                var firstText = textFromTerminal;
                while (true)
                {
                    var reading = connection.SendEntry("MR");
                    // Paging stops when the last line starts with ">", the page equals the first
                    // screen's text, or the last line no longer ends with ")>". Each page adds
                    // every line except its last.
                    if (reading[reading.Count - 1].StartsWith(">") || reading.ToStringWithLineBreaks().Equals(firstText) || !(reading[reading.Count - 1].Trim().EndsWith(")>")))
                    {
                        var lastPart = (from a in reading.Take(reading.Count - 1) select a).ToList().AsReadOnly();
                        multiLines.AddRange(lastPart);
                        break;
                    }
                    var intermediatePart = (from a in reading.Take(reading.Count - 1) select a).ToList().AsReadOnly();
                    multiLines.AddRange(intermediatePart);
                    // Lets the UI process queued messages between page requests during the long
                    // read.
                    CoreHelper.Instance.DoEvents();
                }
            }
            textFromTerminal = multiLines.AsReadOnly().ToStringWithLineBreaks();
            var finalLines = multiLines.AsReadOnly();
            Paragraph content = new Paragraph(new Run(textFromTerminal));
            FlowDocument document = new FlowDocument();
            document.Blocks.Add(content);
            UIHelper.Instance.ClearContent(control);
            // The terminal is replaced with the combined pages as one paragraph, then highlighted
            // and scrolled to the last start-of-message marker.
            UIHelper.Instance.SetTerminalContent(control, document, false);
            UIHelper.Instance.AutoHighlight(document);
            UIHelper.Instance.GoToLastSOM(control);
            control.SmartTerminalWindow.ShowReady();

            // Captures six word characters after ">*". A line containing ">*ABC123" yields
            // "ABC123". Lines without a match produce empty strings, which are filtered out.
            Regex myRegex = new Regex(@">\*(\w{6})");
            var recordLocatorsList = (from s in finalLines.Select(a => myRegex.Match(a).Groups[1].Value).Where(s => !String.IsNullOrWhiteSpace(s)) select s).Distinct().ToList();

            var factory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;

            foreach (var rl in recordLocatorsList)
            {
                BookingFile bf = null;
                if (factory != null)
                {
                    bf = factory.RetrieveBookingFile(rl);
                }
                // A locator that cannot be retrieved is reported and skipped.
                if(bf == null)
                {
                    UIHelper.Instance.AddMessageInTerminal($"RL {rl} CANNOT RETRIEVE BF > PNR SKIPPED", control, true);
                    continue;
                }
                // Any air segment excludes the booking.
                if (bf.AirSegments.Any())
                {
                    UIHelper.Instance.AddMessageInTerminal($"RL {rl} AIR SEGMENT FOUND > PNR SKIPPED", control, true);
                    continue;
                }

                bool skipOpt = false;
                if (bf.Remarks != null && bf.Remarks.Any())
                {
                    foreach (var remark in bf.Remarks)
                    {
                        string htlSendToMirText = "HTL SEND TO MIR";
                        // The remark marks a booking already handled by an earlier run. Matching
                        // ignores case, so re-running skips it.
                        if (remark.Text.ToUpper().Contains(htlSendToMirText.ToUpper()))
                        {
                            UIHelper.Instance.AddMessageInTerminal($"RL {rl} HTL SEND TO MIR FOUND > PNR SKIPPED", control, true);
                            skipOpt = true;
                            break;
                        }
                    }
                    if (skipOpt)
                    {
                        continue;
                    }
                }

                // TKPDAD is tried up to three times. The loop stops early on an ERROR line, which
                // is logged, or on "MIR GENERATED".
                for (int i = 1; i <= 3; i++)
                {
                    linesFromTerminal = factory.SendTerminalCommand("TKPDAD");
                    if (linesFromTerminal.Any(a => a.StartsWith("ERROR")))
                    {
                        var errorText = linesFromTerminal.FirstOrDefault(a => a.StartsWith("ERROR"));
                        UIHelper.Instance.AddMessageInTerminal($"RL {rl} {errorText}", control, true);
                        break;
                    }

                    if (linesFromTerminal.Any(a => a.Contains("MIR GENERATED")))
                    {
                        break;
                    }
                }
                // The booking is retrieved again before the remark is added.
                control.Connection.SendEntry($"*{rl}");
                for (int i = 1; i <= 3; i++)
                {
                    if (i > 1)
                    {
                        // Before each retry the pending changes are ignored with IR, so a failed
                        // attempt does not leave a half-added remark.
                        control.Connection.SendEntry("IR");
                    }

                    var result = factory.GeneralRemarkAdd(new BookingFileRemark("HTL SEND TO MIR"));
                    if (result != null && !result.ErrorMessages.Any())
                    {
                        var responseLines = factory.SendTerminalCommand("R.HOTELROBOT");
                        // A first response line of " *" is taken as acceptance, and E then ends
                        // the transaction. Success needs a reply starting "OK" that contains the
                        // locator.
                        if (responseLines != null && responseLines.Any() && responseLines.FirstOrDefault().Equals(" *"))
                        {
                            var resultOpt = factory.SendTerminalCommand("E");
                            if (resultOpt != null && resultOpt.Any() && resultOpt.First().StartsWith("OK") && resultOpt.First().Contains(rl))
                            {
                                UIHelper.Instance.AddMessageInTerminal($"RL {rl} NOTEPAD ADDED", control, true);
                                break;
                            }
                        }
                        // Any other response, and an E that did not confirm, is logged with its
                        // first line and ends the retries as skipped.
                        if(responseLines != null && responseLines.Any())
                        {
                            UIHelper.Instance.AddMessageInTerminal($"{responseLines.FirstOrDefault()} > PNR SKIPPED", control, true);
                            skipOpt = true;
                            break;
                        }

                    }
                    if (result != null && result.ErrorMessages.Any())
                    {
                        // The logged text is the first line of the last TKPDAD response, not the
                        // remark error itself.
                        var text = linesFromTerminal.FirstOrDefault();
                        UIHelper.Instance.AddMessageInTerminal($"RL {rl} {text}", control, true);
                    }
                }
                // skipOpt set inside the retry loop reports this booking as skipped, and the loop
                // carries on with the next locator.
                if(skipOpt)
                {
                    UIHelper.Instance.AddMessageInTerminal($"RL {rl} PNR SKIPPED", control, true);
                    continue;
                }
            }

            return null;
        }
    }
}
