/*
 * Intercepts host terminal entries for low-cost carriers and exposes plugin commands that other
 * plugins call to sell, check and book such carriers. Execute runs first and subscribes to the
 * ready event; only after that event fires is the pre-send hook attached, and that hook does the
 * interception. The hook rewrites availability entries into interactive screens, turns sell
 * entries into long sell commands, and records per-terminal storage flags that later sell entries
 * read back. The static IsApisNeeded flag is shared by the sell paths, the cancellation check and
 * the wizard launch, and LccWindow tracks the one open wizard dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;


//Smartpoint references
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers;

//Fenvato references
using Fenvato.TravelData;
using Fenvato.TravelData.Factory;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.SharedServicesHelper.ValidationHelper;
using Fenvato.Smartpoint.Plugins.LccInterceptor.Properties;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Plugin declaration
    /// </summary>
    [SmartPointPlugin(Id = "{0BB371DB-725C-4789-8415-C95E99900019}",
        Organisation = "{0613EB37-52BB-4B9E-9F8A-1447CA70634D}",
        Developer = "Sample Developer",
        Company = "Fenvato",
        Description = "Low Cost Carriers Interceptor Reservation",
        Version = "1.2",
        Build = "1")]

    public class LccInterceptor : HostPlugin
    {
        #region Class Members

        /// <summary>
        /// Holds the most recent wizard dialog so that opening a new one closes the previous one;
        /// static, so one instance is shared across the class.
        /// </summary>
        public static ISmartpointWindow LccWindow;
        internal static Boolean IsApisNeeded { get; set; }
        #endregion


        #region Plugin members

        /// <summary>
        /// Plugin entry point.
        /// This method will run after initialize method.
        /// </summary>
        public override void Execute()
        {
            // Execute resets the shared state before any event handler can run, so a new session
            // starts with no APIS requirement and no tracked window.
            IsApisNeeded = false;
            // Publishes a presence flag in general storage that other code can read without
            // invoking the IsLowCostInterceptorPlugginPressent command.
            CoreHelper.Instance.StoreValueInGeneralStorage("IsLowCostInterceptorPlugginPressent", true);
            LccWindow = null; //Forzameos que al arrancar no haya ninguna ventana asociada.
            // Terminal interception is deferred: OnSmartpointReady attaches the pre-send handler
            // only once the terminal communication object is ready.
            CoreHelper.Instance.OnSmartpointReady += new EventHandler<CoreHelperEventArgs>(OnSmartpointReady);
        }
        #endregion

        #region Exported operations

        /// <summary>
        /// This method executes the LowCostWizard
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "AddLowCostInterceptorData")]
        public Dictionary<string, object> AddLowCostData(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> dictionaryToReturn = new Dictionary<string, object>();

            // Without both keys no dialog is shown and an empty dictionary is returned. PnrWindow
            // is read without a key check.
            if (parameters.ContainsKey("Segment") && parameters.ContainsKey("BookingFile"))
            {
                Segment seg = parameters["Segment"] as Segment;
                BookingFile bookingFile = parameters["BookingFile"] as BookingFile;
                ISmartpointWindow pnrWindow = parameters["PnrWindow"] as ISmartpointWindow;

                UIHelper.Instance.SetBusyState();

                ISmartDialogWindow window = UIHelper.Instance.CreateNewSmartDialogWindow("LowCost Window");

                Boolean useSharedServices = Fenvato.Smartpoint.Properties.Settings.Default.UseSharedServices;
                UserControl pnlLowCost;

                // The setting chooses between the two wizard implementations; only the
                // shared-services one reports a cancel result back to the caller.
                if (useSharedServices)
                {
                    pnlLowCost = new LowCostWizardForSOA(seg, bookingFile, IsApisNeeded);
                }
                else
                {
                    pnlLowCost = new LowCostWizard(seg, bookingFile, IsApisNeeded);
                }

                window.Content = pnlLowCost;
                window.SizeToContent = SizeToContent.WidthAndHeight;
                window.ResizeMode = ResizeMode.NoResize;
                window.Owner = UIHelper.Instance.GetOwnerWindow(pnrWindow);
                window.Title = Resources.LOWCOST_WINDOW_TITLE;
                window.HideFooter();

                //Si ya se habia creado una ventana LowCost, se cierra la vieja
                if (LccWindow != null)
                {
                    // The old dialog is closed before the new one is stored, so at most one wizard
                    // is tracked.
                    LccWindow.Close();
                }

                //Guardamos la referencia en la ventana actual
                LccWindow = window;

                // ShowDialog blocks until the user closes the wizard, so the cancel check below
                // sees the final state.
                window.ShowDialog();                
                
                // The short-circuit keeps the cast valid: when useSharedServices is true,
                // pnlLowCost was built as LowCostWizardForSOA. IsCancelled is added only when
                // true; callers see no key otherwise.
                if (useSharedServices && ((LowCostWizardForSOA)pnlLowCost).IsCancelled)
                {
                    dictionaryToReturn.Add("IsCancelled", true);
                }
            }

            return dictionaryToReturn;
        }

        /// <summary>
        /// This method sell LowCost Carrier segments
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "SellLowCostCarrierSegments")]
        public Dictionary<string, object> SellLowCostCarrierSegments(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> dictionaryToReturn = new Dictionary<string, object>();
            ReadOnlyCollection<string> sellCmdResponse = null;

            if (parameters.ContainsKey("Segments") && parameters.ContainsKey("NumberOfSeats"))
            {
                Collection<AirSegment> segments = parameters["Segments"] as Collection<AirSegment>;
                // The unboxing cast requires the stored value to be a boxed int; any other type
                // throws InvalidCastException.
                int numberOfSeats = (int)parameters["NumberOfSeats"];

                UIHelper.Instance.SetBusyState();
                // The flag is cleared before the loop so it reflects only the segments sold in
                // this call.
                IsApisNeeded = false;

                if (segments != null)
                {
                    // Each segment is sold with its own long sell command; sellCmdResponse is
                    // overwritten each time, so only the last response is returned. The APIS flag,
                    // by contrast, stays true if any response contained the message.
                    foreach (AirSegment airSegment in segments)
                    {
                        SessionedCommunicationFactory factory = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory;
                        string sellCommand = Helper.BuildLongSellCommand(airSegment, numberOfSeats);
                        // The same argument set is used for every host command this class sends.
                        sellCmdResponse = factory.SendTerminalCommand(sellCommand, "MD", string.Empty, ")>", string.Empty, true);
                        if (Helper.CheckThereIsApisMessage(sellCmdResponse))
                        {
                            IsApisNeeded = true;
                        }
                    }
                }
            }

            // The key is always added; its value is null when a key was missing, the segments were
            // not a Collection<AirSegment>, or the collection was empty.
            dictionaryToReturn.Add("SellLowCostCarrierSegments", sellCmdResponse);

            return dictionaryToReturn;
        }


        /// <summary>
        /// This method returns if a carrier is interceptory or not
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "IsLowCostInterceptorCarrier")]
        public Dictionary<string, object> IsLowCostInterceptorCarrier(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> dictionaryToReturn = new Dictionary<string, object>();
            Boolean isLowCost = false;

            if (parameters.ContainsKey("Carrier"))
            {
                // Uses ToString on the raw value, so any object type is accepted; the result
                // defaults to false when no Carrier key is given.
                isLowCost = Helper.CheckCarrier(parameters["Carrier"].ToString());
            }

            dictionaryToReturn.Add("IsLowCost", isLowCost);

            return dictionaryToReturn;
        }

        /// <summary>
        /// This method returns if a carrier is interceptory and visual sell enabled or not
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "IsLowCostCarrierWithVisualSellEnabled")]
        public Dictionary<string, object> IsLowCostCarrierWithVisualSellEnabled(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> dictionaryToReturn = new Dictionary<string, object>();
            Boolean isLowCost = false;
            DirectConnectCarrierSource connectionSource = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.DirectConnectSource;

            // Without shared services, a carrier is checked only on connections other than
            // Speedgate. With shared services, it is checked when the connection is Speedgate or a
            // Carrier key is present.
            if (!Fenvato.Smartpoint.Properties.Settings.Default.UseSharedServices)
            {
                if (connectionSource != DirectConnectCarrierSource.Speedgate &&
                    parameters.ContainsKey("Carrier"))
                {
                    isLowCost = Helper.CheckCarrierVisualSell(parameters["Carrier"].ToString());
                }
            }
            else if (connectionSource == DirectConnectCarrierSource.Speedgate ||
                     parameters.ContainsKey("Carrier"))
            {
                isLowCost = Helper.CheckCarrierVisualSell(parameters["Carrier"].ToString());
            }

            dictionaryToReturn.Add("IsLowCost", isLowCost);

            return dictionaryToReturn;
        }

        /// <summary>
        /// This method returns if LowCostInterceptor plugin is loaded
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "IsLowCostInterceptorPlugginPressent")]
        public Dictionary<string, object> IsLowCostInterceptorPlugginPressent(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> dictionaryToReturn = new Dictionary<string, object>();
            // Always answers true; responding at all proves the plugin is loaded.
            dictionaryToReturn.Add("IsPressent", true);
            return dictionaryToReturn;
        }
                
        /// <summary>
        /// This method returns true if the entry is a Low Cost Entry
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "IsLowCostEntry")]
        public Dictionary<string, object> IsLowCostEntry(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> dictionaryToReturn = new Dictionary<string, object>();
            Boolean isLCCEntry = false;

            // The Command key must exist or the indexer throws; a non-string value reaches the
            // helper as null.
            isLCCEntry = Helper.IsLowCostEntry(parameters["Command"] as string);

            dictionaryToReturn.Add("IsLowCostEntry", isLCCEntry);

            return dictionaryToReturn;
        }

        /// <summary>
        /// This method returns the carrier specific booking class
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "GetCarrierSpecificBookingClass")]
        public Dictionary<string, object> GetCarrierSpecificBookingClass(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> dictionaryToReturn = new Dictionary<string, object>();

            // A missing CarrierCode gives null, while a known code with no specific class gives an
            // empty dictionary, so callers must handle both.
            if (!parameters.ContainsKey("CarrierCode"))
            {
                return null;
            }

            string bookingClass = Helper.GetCarrierSpecificBookingClass(parameters["CarrierCode"] as string);

            if (!string.IsNullOrEmpty(bookingClass))
            {
                dictionaryToReturn.Add("BookingClass", bookingClass);
            }

            return dictionaryToReturn;
        }


        /// <summary>
        /// This method updates the value in Terminal Storage IsLastEntryLCCAvailability
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "UpdateLastLowCostNeutralEntry")]
        public Dictionary<string, object> UpdateLastLowCostNeutralEntry(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            TEControl terminalControl = parameters["Terminal"] as TEControl;
            // Both keys are required; the Boolean unboxing throws if the value is null or not a
            // bool.
            Boolean isLowCostNeutralEntry = (Boolean)parameters["IsLowCostNeutralEntry"];

            if (terminalControl != null)
            {
                // This flag is one of the four conditions that IsLowCostNeutralSegmentsAvailable
                // checks before a sell entry is intercepted.
                terminalControl.StoreValueInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTNEUTRALAVAILABILITY_KEY, isLowCostNeutralEntry);
            }

            return new Dictionary<string, object>();
        }

        /// <summary>
        /// This method updates the value in Terminal Storage IsLastEntryLCCAvailability
        /// </summary>
        [PluginInvokedMethodAttribute(Command = "UpdateLastLowCostLinkEntry")]
        public Dictionary<string, object> UpdateLastLowCostLinkEntry(IPlugin pluginSender, Dictionary<string, object> parameters)
        {
            TEControl terminalControl = parameters["Terminal"] as TEControl;
            Boolean isLowCostLinkEntry = (Boolean)parameters["IsLowCostLinkEntry"];

            if (terminalControl != null)
            {
                // A true value here makes the pre-send hook forward later sell entries unchanged
                // to the host, unless a neutral availability screen is stored.
                terminalControl.StoreValueInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTLINKAVAILABILITY_KEY, isLowCostLinkEntry);
            }

            return new Dictionary<string, object>();
        }

        #endregion

        #region Events

        /// <summary>
        /// Smartpoint ready event
        /// </summary>   
        private void OnSmartpointReady(object sender, CoreHelperEventArgs arguments)
        {
            //Suscribimos a los eventos de terminal
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += new EventHandler<TerminalEventArgs>(TerminalCommunication_TerminalPreSend);
        }

        #endregion

        #region Private Methods

        private bool IsConnectionEquals(DirectConnectCarrierSource connectionType)
        {
            // Reads the direct-connect source of the current terminal, not of the terminal the
            // event came from.
            return UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.DirectConnectSource == connectionType;
        }

        private string GetInboundCommandToken()
        {
            String inboundToken = String.Empty;

            // Only two Gds values have a token, '+' or '++'; for any other value the token stays
            // empty and the entry is treated as outbound only.
            switch (UIHelper.Instance.CurrentTEControl.Gds)
            {
                case Gds.Sabre:
                    inboundToken = "+";
                    break;

                case Gds.Amadeus:
                    inboundToken = "++";
                    break;
            }

            return inboundToken;
        }

        /// <summary>
        /// Returns Outbound command
        /// </summary>
        private string GetOutboundCommand(String command)
        {
            String outboundCommand = String.Empty;
            String inboundToken = GetInboundCommandToken();
            String[] tokens;

            // With no token the whole entry is the outbound command. Otherwise it is the text
            // before the first token; for example, with '+', "A12JUNAAABBB+15JUN" gives
            // "A12JUNAAABBB".
            if (String.IsNullOrEmpty(inboundToken))
            {
                outboundCommand = command;
            }
            else
            {
                // RemoveEmptyEntries drops empty pieces, so a leading token does not yield an
                // empty first element.
                tokens = command.Split(new String[] { inboundToken }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length > 0)
                {
                    outboundCommand = tokens[0];
                }
            }

            return outboundCommand;
        }

        /// <summary>
        /// Returns Inbound command
        /// </summary>
        private string GetInboundCommand(String command)
        {
            String inboundCommand = String.Empty;
            String inboundToken = GetInboundCommandToken();

            // No token means there can be no return leg, so an empty string signals outbound only.
            if (String.IsNullOrEmpty(inboundToken))
            {
                return string.Empty;
            }

            String[] tokens = command.Split(new String[] { inboundToken }, StringSplitOptions.RemoveEmptyEntries);
            
            //Rewrite the outbound command without any condition
            command = tokens[0];
            // With a single piece there is no return-leg text, and inboundCommand stays empty.
            if (tokens.Length > 1)
            {
                String origin = String.Empty;
                String destination = String.Empty;

                //Fill origin and destination obtaining filter by the outbound command
                Regex inboundCommandGroupRegex = new Regex("^A([0-9]{1,2}[a-z]{3})([a-z]{3})([a-z]{3})(.*)$", RegexOptions.IgnoreCase);
                // The outbound part must be 'A', a 1–2 digit day plus three letters, then three
                // letters for the origin and three for the destination; for "A12JUNAAABBB" the
                // groups are "12JUN", "AAA", "BBB". A mismatch yields no inbound command.
                Match inboundCommandGroupMatch = inboundCommandGroupRegex.Match(command);
                if (inboundCommandGroupMatch.Success)
                {
                    origin = inboundCommandGroupMatch.Groups[2].ToString();
                    destination = inboundCommandGroupMatch.Groups[3].ToString();
                }
                else
                {
                    return string.Empty;
                }

                //build the inbound command
                String inboundOnly = tokens[1];
                // The return leg must start with its own day and month. "15JUN" gives
                // "A15JUNBBBAAA": the origin and destination are swapped and any trailing
                // qualifiers are appended.
                Regex inboundCommandRegex = new Regex("^([0-9]{1,2}[a-z]{3})(.*)$", RegexOptions.IgnoreCase);
                Match inboundCommandMatch = inboundCommandRegex.Match(inboundOnly);
                if (inboundCommandMatch.Success)
                {
                    inboundCommand = "A" + inboundCommandMatch.Groups[1].ToString() + destination + origin;
                    inboundCommand += inboundCommandMatch.Groups[2].Success ? inboundCommandMatch.Groups[2].ToString() : string.Empty;
                }
                else
                {
                    return string.Empty;
                }
            }

            return inboundCommand;
        }
     
        /// <summary>
        /// This method makes the availability output interactive
        /// </summary>
        private void BuildInteractiveOutput(String command, TEControl terminal)
        {
            // The screen is built from a fresh host response, not from text already shown in the
            // terminal.
            ReadOnlyCollection<string> availabilityLines = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(command, "MD", string.Empty, ")>", string.Empty, true);

            LccInterceptorAvailabilityScreen lccInterceptorAvailabilityScreen = new LccInterceptorAvailabilityScreen(command, availabilityLines);

            // The screen is stored before it is displayed, so a later sell entry can look up its
            // numbered lines through LCCINTERCEPTORAVAILABILITYSCREEN_KEY.
            terminal.StoreValueInTerminalStorage(NonLocalizableResources.LCCINTERCEPTORAVAILABILITYSCREEN_KEY, lccInterceptorAvailabilityScreen);

            UIHelper.Instance.EnsureTEControlIsVisible(terminal);
            UIHelper.Instance.SetTerminalContent(terminal, lccInterceptorAvailabilityScreen, true);
        }

        /// <summary>
        /// This methods returns if in terminal storage there is information about Low Interceptor Availability List
        /// </summary>
        /// <param name="terminalControl"></param>
        /// <returns></returns>
        private bool IsLowCostNeutralSegmentsAvailable(TEControl terminalControl)
        {
            // Short-circuit order matters: each storage value is cast or compared only after its
            // key is known to exist. The flag must be true and a screen must be stored.
            return (terminalControl.KeyExistsInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTNEUTRALAVAILABILITY_KEY)
                           && (Boolean)terminalControl.GetObjectFromTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTNEUTRALAVAILABILITY_KEY)
                           && terminalControl.KeyExistsInTerminalStorage(NonLocalizableResources.LCCINTERCEPTORAVAILABILITYSCREEN_KEY)
                           && terminalControl.GetObjectFromTerminalStorage(NonLocalizableResources.LCCINTERCEPTORAVAILABILITYSCREEN_KEY) != null);
        }

        /// <summary>
        /// This methods returns if in terminal storage Low Cost Availability Link request was the last one.
        /// </summary>
        /// <param name="terminalControl"></param>
        /// <returns></returns>
        private bool IsLastAvailabilityEntryLccLink(TEControl terminalControl)
        {
           // True only when the link flag exists and is set, which the '*' availability branch of
           // the pre-send hook does.
           return (terminalControl.KeyExistsInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTLINKAVAILABILITY_KEY)
                       && (Boolean)terminalControl.GetObjectFromTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTLINKAVAILABILITY_KEY));
        }

        /// <summary>
        /// This method returns if entry is a Low Cost Carrier sell entry
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Boolean IsLowCostSellEntry(String command)
        {
            Boolean isLCCSellEntry = false;

            // The regex needs one digit, one letter and 1–3 digits after the prefix; "01Y2"
            // matches. It is not anchored at the end, so trailing text is allowed.
            if (command.StartsWith("0", StringComparison.InvariantCultureIgnoreCase)
                || command.StartsWith("N", StringComparison.InvariantCultureIgnoreCase))
            {
                Regex sellSegmentRegex = new Regex(@"^(0|N)[0-9]{1}[a-z]{1}[0-9]{1,3}", RegexOptions.IgnoreCase);

                isLCCSellEntry = sellSegmentRegex.IsMatch(command);
            }

            return isLCCSellEntry;
        }

        /// <summary>
        /// This method returns if entry is a Cancellation command
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private Boolean IsCancellationEntry(string command)
        {
            return (command.Equals("I", StringComparison.InvariantCultureIgnoreCase)
                || command.Equals("XI", StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// This method launch the CustomerDetails window if there is any segment in AV Display that comes from an ACH request
        /// </summary>
        private static void LaunchCustomerDetailsScreen()
        {
            var bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFileInfo();

            //Get the first segment that comes from ACH request
            Fenvato.TravelData.AirSegment airSegment = bookingFile.AirSegments.FirstOrDefault(
                                                        airSegmentTemp => ACHValidationHelper.IsDirectConnectCarrier(airSegmentTemp.Carrier.Code));
            if (airSegment != null)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("Segment", airSegment);
                parameters.Add("BookingFile", bookingFile);
                parameters.Add("PnrWindow", UIHelper.Instance.CurrentTEControl.SmartTerminalWindow);

                // Opens the wizard by going through the plugin command dispatcher to this class's
                // own AddLowCostInterceptorData command, with the same keys that method requires.
                CoreHelper.Instance.InvokePluginCommand("AddLowCostInterceptorData", parameters, null);

                // Shows an empty message so the terminal is left blank after the wizard closes.
                UIHelper.Instance.ShowMessageInTerminal("", UIHelper.Instance.CurrentTEControl);
            }
            else
            {
                UIHelper.Instance.ShowMessageInTerminal(Resources.NO_ACH_SEGMENT_AVAILABLE, UIHelper.Instance.CurrentTEControl);
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Runs before each entry is sent to the host. Setting Handled and blanking TerminalEntry
        /// consumes the entry; branches that do not do this let it pass through. The branches are
        /// tested in order, so an availability entry is never treated as a sell entry.
        /// </summary>
        void TerminalCommunication_TerminalPreSend(object sender, TerminalEventArgs e)
        {
            string typedEntry = e.TerminalEntry;

            //Comprobar si el comando es un availability
            if (Helper.IsLowCostEntry(typedEntry)
                && !IsConnectionEquals(DirectConnectCarrierSource.Speedgate))
            {
                TEControl termControl = e.TEControl;
                TEControl currentTerminalControl = null;
                String inboundCommand = String.Empty;

                String outboundCommand = typedEntry;
                String inboundToken = GetInboundCommandToken();

                // When a return-leg token is present, the sibling lookup sets termControl and
                // currentTerminalControl, and the outbound leg and inbound leg are later drawn on
                // those two terminals.
                if (typedEntry.IndexOf(inboundToken, StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    UIHelper.Instance.SetSiblingForTEControl(e.TEControl, ref termControl, ref currentTerminalControl);

                    outboundCommand = GetOutboundCommand(typedEntry);
                    inboundCommand = GetInboundCommand(typedEntry);
                }

                UIHelper.Instance.SetBusyState();

                // The '/' form is consumed entirely: the storage flags mark a neutral availability
                // as the last entry and clear the link flag, so the next sell entry uses the
                // stored screen.
                if (typedEntry.IndexOf("/", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    e.Handled = true;
                    e.TerminalEntry = String.Empty;
                    e.TEControl.StoreValueInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTNEUTRALAVAILABILITY_KEY, true);
                    e.TEControl.StoreValueInTerminalStorage(NonLocalizableResources.LASTENTRYLOWCOSTAVAILABILITY_KEY, typedEntry);
                    e.TEControl.StoreValueInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTLINKAVAILABILITY_KEY, false);

                    // The outbound screen goes to termControl, which may have been changed by the
                    // sibling lookup rather than being the terminal that was typed into.
                    BuildInteractiveOutput(outboundCommand, termControl);

                    if (!String.IsNullOrEmpty(inboundCommand))
                    {
                        BuildInteractiveOutput(inboundCommand, currentTerminalControl);
                        if (currentTerminalControl != null)
                        {
                            currentTerminalControl.StoreValueInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTNEUTRALAVAILABILITY_KEY, true);
                        }
                    }
                }
                else if (typedEntry.IndexOf("*", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    if (String.IsNullOrEmpty(inboundCommand))
                    {
                        e.TEControl.StoreValueInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTLINKAVAILABILITY_KEY, true);
                        e.TEControl.StoreValueInTerminalStorage(NonLocalizableResources.ISLASTENTRYLOWCOSTNEUTRALAVAILABILITY_KEY, false);
                    }
                    else
                    {
                        e.TerminalEntry = String.Empty;
                        e.Handled = true;

                        string errorMessage = "OUTBOUND/INBOUND DISPLAY NOT AVAILABLE FOR LCC LINK REQUESTS";
                        UIHelper.Instance.ShowMessageInTerminal(errorMessage, e.TEControl, true);
                    }
                }
            }
            //Comprobar si el comando es una venta de segmento LCC
            else if (IsLowCostSellEntry(typedEntry))
            {
                UIHelper.Instance.SetBusyState();
                // A stored neutral screen takes priority over the link flag when both could apply.
                if (IsLowCostNeutralSegmentsAvailable(e.TEControl))
                {
                    e.Handled = true;
                    e.TerminalEntry = String.Empty;

                    IsApisNeeded = false;

                    String sellCommand = String.Empty;

                    //Generamos el comando de venta de segmento               
                    Regex sellSegmentRegex = new Regex(@"^(0|N)([0-9]{1})([a-z]{1})([0-9]{1,3})", RegexOptions.IgnoreCase);
                    Match sellSegmentMatch = sellSegmentRegex.Match(typedEntry);
                    if (sellSegmentMatch.Success)
                    {
                        int segmentNumber = Int32.Parse(sellSegmentMatch.Groups[4].ToString());
                        LccInterceptorAvailabilityScreen availabilityScreen = e.TEControl.GetObjectFromTerminalStorage(NonLocalizableResources.LCCINTERCEPTORAVAILABILITYSCREEN_KEY) as LccInterceptorAvailabilityScreen;

                        // A number absent from the stored screen leaves sellCommand empty, which
                        // leads to the error message box.
                        if (availabilityScreen != null && availabilityScreen.Lines != null
                            && availabilityScreen.Lines.ContainsKey(segmentNumber))
                        {
                            var avLine = availabilityScreen.Lines[segmentNumber];

                            String bookingClass = sellSegmentMatch.Groups[3].ToString().ToUpper();
                            Int32 vendor = Int32.Parse(sellSegmentMatch.Groups[2].ToString());
                            sellCommand = Helper.BuildLongSellCommand(avLine.Flight, bookingClass, vendor);
                        }
                    }

                    if (!String.IsNullOrEmpty(sellCommand))
                    {
                        ReadOnlyCollection<string> pnr = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(
                            sellCommand,
                            "MD",
                            String.Empty,
                            ")>",
                            String.Empty,
                            true);
                                                
                        TerminalOutputScreen paragraph = new TerminalOutputScreen(pnr);
                        UIHelper.Instance.SetTerminalContent(e.TEControl, paragraph, true);

                        // The response collection is copied into a new read-only list before the
                        // APIS check.
                        if (Helper.CheckThereIsApisMessage(pnr.ToList().AsReadOnly()))
                        {
                            IsApisNeeded = true;
                        }

                        // Refreshes the PNR after the host response so the booking reflects the
                        // new segment.
                        Helper.RefreshPNR();
                    }
                    else
                    {
                        //Mensaje de error de venta de segmento
                        UIHelper.Instance.ShowMessageBox(Resources.SELL_SEGMENT_ERROR, MessageBoxImage.Error);
                    }
                }
                else if (IsLastAvailabilityEntryLccLink(e.TEControl))
                {
                    // The entry is read before TerminalEntry is blanked; otherwise the forwarded
                    // command would be empty.
                    String lccLinkCommand = e.TerminalEntry;
                    e.Handled = true;
                    e.TerminalEntry = String.Empty;

                    IsApisNeeded = false;

                    UIHelper.Instance.SetBusyState();
                    ReadOnlyCollection<string> pnr = UIHelper.Instance.CurrentTEControl.Connection.CommunicationFactory.SendTerminalCommand(lccLinkCommand,
                                                                                        "MD",
                                                                                            String.Empty, 
                                                                                        ")>",
                                                                                        String.Empty, 
                                                                                        true);

                    if (Helper.CheckThereIsApisMessage(pnr.ToList().AsReadOnly()))
                    {
                        IsApisNeeded = true;
                    }

                    // Shows the raw host response with one inline and one line break per row,
                    // rather than as an interactive screen.
                    SmartParagraph paragraph = new SmartParagraph();
                    foreach (string row in pnr)
                    {
                        paragraph.Inlines.Add(row);
                        paragraph.Inlines.Add(new LineBreak());
                    }
                    UIHelper.Instance.SetTerminalContent(e.TEControl, paragraph, true);

                    Helper.RefreshPNR();
                }
            }
            //Comprobar si el comando es I o XI y hay segmentos LCC vendidos para enviar posteriormente el APIS.
            else if (IsApisNeeded && IsCancellationEntry(typedEntry))
            {
                // A cancellation entry is not consumed; it still reaches the host, and only the
                // pending APIS requirement is dropped.
                IsApisNeeded = false;
            }
            else if (typedEntry.ToUpper().Equals("#CUSTOMERDETAILS"))
            {
                // The custom #CUSTOMERDETAILS entry is matched in any case and never sent to the
                // host.
                e.Handled = true;
                e.TerminalEntry = String.Empty;

                LaunchCustomerDetailsScreen();
            }
        }

        #endregion        
    }
}
