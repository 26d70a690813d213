using Autofac;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fenvato.DocumentationLibrary;
using Fenvato.DocumentationLibrary.Model;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Container;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.Smartpoint.FocalpointShopping.Module.Std.ViewModels;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Plugins.FareQuoteDisplay;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Plugins.FareQuoteDisplay.ViewModel;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using Fenvato.Smartpoint.Plugins.FareQuoteDisplayDocumentOptions.Properties;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using Fenvato.Smartpoint.Helpers.UI;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Fenvato.Smartpoint.Plugins.FareQuoteDisplayDocumentOptions
{
    /// <summary>
    /// This plugin Displays a tag in PNR command to show up option from the xml documentation file.  
    /// This Plugin is an independent V3 PnrAssist.
    /// Executes when fare quotes are available.
    /// </summary>
    [SmartPointPlugin(Developer = "Sam Rivera", Company = "Fenvato, Inc",
    Description = "Adds fares information into the PNR", Version = "1.0", Build = "1")]
    public class Plugin : HostPlugin
    {
        /// <summary>
        /// Indicates whether the plugin comes from XML.
        /// </summary>
        private bool isPluginFromXML;

        /// <summary>
        /// Document provider object needed to get all fare documentation options.
        /// </summary>
        private IDocumentOptionsProvider documentOptionsProvider;

        /// <summary>
        /// Documentation Facade object needed to send to the API all 
        /// relevant entries found in the Fare Documentation Options.
        /// </summary>
        private IDocumentationFacade documentationFacade;

        /// <summary>
        /// PNR Assist Core service to check for product authorization.
        /// </summary>
        private IPnrAssistCoreService pnrAssistCoreService;

        /// <summary>
        /// Smartpoint core service to resolve the product monitor.
        /// </summary>
        private ISmartpointCoreService smartpointCoreService;

        /// <summary>
        /// Contains the list of air segments available based on the FQ or FXD entries captured
        /// </summary>
        private List<AirSegment> segments = new List<AirSegment>();

        /// <summary>
        /// Tenant service to check for Trip Quote product authorization. 
        /// </summary>
        private ITenantService tenantService;

        /// <summary>
        /// Delegate for document map configurations.
        /// </summary>
        public delegate void DlgDocumentConfiguration();

        /// <summary>
        /// Regular expression for parsing account codes.
        /// </summary>
        private Regex accountCodeRegex = new Regex
                    (@"/{0,1}(?<!TE)-(:){0,1}(([A-Z0-9]{2,20})(?<!(PREMF|FIRST|BUSNS|PREME|ECON|AB)))(?![A-Z])", RegexOptions.Compiled);

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public Plugin()
        {
            // Registration goes into the container builder, so it has to happen here, before
            // OnPluginsLoaded initializes the container and resolves these types.
            RegisterTypes();
        }

        /// <summary>
        /// Executes the plug-in.
        /// </summary>
        public override void Execute()
        {
            // The fare quote handler uses the services resolved in OnPluginsLoaded without null
            // checks, so it depends on plugins being loaded before Smartpoint is ready.
            CoreHelper.Instance.OnPluginsLoaded += OnPluginsLoaded;
            CoreHelper.Instance.OnSmartpointReady += OnSmartpointReady;
        }

        /// <summary>
        /// Fires when the Smartpoint is ready
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSmartpointReady(object sender, CoreHelperEventArgs e)
        {
            // This is subscribed only once Smartpoint is ready; quotes handled before then get no
            // links.
            FareQuoteDisplay.Plugin.FareQuoteCommandHandled += FareQuoteDisplay_FareQuoteCommandHandled;
        }

        /// <summary>
        /// Registers the types for Autofac.
        /// </summary>
        private void RegisterTypes()
        {
            PnrAssistContainer.Builder.RegisterType<PnrAssistDocumentationProvider>();
            PnrAssistContainer.Builder.RegisterType<PNRAssistDocumentationFacade>();
            PnrAssistContainer.Builder.RegisterType<EntriesManager>();            
        }

        /// <summary>
        /// When all plugins are loaded get the PnrAssist cor service and the PnrAssist documentation provider.
        /// </summary>
        private void OnPluginsLoaded(object sender, CoreHelperEventArgs e)
        {
            if (!PnrAssistContainer.IsInitialized)
            {
                // Initialize runs only once; the resolves below need the initialized container.
                PnrAssistContainer.Initialize();
            }

            // Retrieve the PnrAssist core service.
            this.pnrAssistCoreService = PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>();

            // Retrieve the documentation provider and documentation facade.
            this.documentOptionsProvider = PnrAssistContainer.Instance.Resolve<PnrAssistDocumentationProvider>();
            this.documentationFacade = PnrAssistContainer.Instance.Resolve<PNRAssistDocumentationFacade>();

            this.smartpointCoreService = PnrAssistContainer.Instance.Resolve<ISmartpointCoreService>();
            this.tenantService = PnrAssistContainer.Instance.Resolve<ITenantService>();
        }

        /// <summary>
        /// Fires after handling the FareQuoteCommand
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FareQuoteDisplay_FareQuoteCommandHandled(object sender, TerminalEventArgs e)
        {
            Boolean pnrAssistAuthorized = this.pnrAssistCoreService.IsPnrAssistProductAuthorized();
            Boolean tq = tenantService.IsTripQuoteProductAuthorized();

            // Either product is enough to add a line. Each link is then wired only for its own
            // product, and the PNR link is also wired when isPluginFromXML is set.
            if (pnrAssistAuthorized || tq)
            {
                string tag = string.Empty;

                if (e.TEControl != null)
                {
                    // The last entry is the fare quote entry. It is cached on the terminal and
                    // used to look the fare up again when a link is clicked.
                    tag = e.TEControl.LastEntry;
                }

                // Dashes are removed because a WPF element name must be a valid identifier. For
                // example, a Guid of 1b4e28ba-2fa1-11d2-883f-0016d3cca427 gives
                // PNRDocumentLinkSpacer1b4e28ba2fa111d2883f0016d3cca427. The Guid keeps the names
                // distinct per terminal.
                string guidString = "PNRDocumentLinkSpacer" + e.TEControl.Guid.ToString().Replace("-", string.Empty);
                string guidStringTQ = "TQDocumentLinkSpacer" + e.TEControl.Guid.ToString().Replace("-", string.Empty);

                // Links are added only when exactly one «Display Rules» line is on the terminal;
                // none or several add nothing.
                bool validate = UIHelper.Instance.GetLinesFromTerminal(UIHelper.Instance.CurrentTEControl).ToList().Count(l => l.Contains("«Display Rules»")) == 1;
                FlowDocument outputDocument = UIHelper.Instance.GetTerminalRTB(e.TEControl).Document;
                // A branded fare screen takes precedence; the plain fare quote screen is used only
                // when none is found.
                FareQuoteBrandedFareScreenView brandedFareScreen = FareQuoteDisplayHelper.GetFareQuoteBrandedFareScreen(outputDocument);
                // An inline can belong to only one collection, so fresh spacer runs are made for
                // every handled quote.
                SmartRun spacerRunBefore = new SmartRun { Text = " " };
                SmartRun spacerRunAfter = new SmartRun { Text = " " };
                if (validate)
                {
                    if (brandedFareScreen != null)
                    {
                        FareQuoteBrandedFareScreenViewModel viewModel = brandedFareScreen.DataContext as FareQuoteBrandedFareScreenViewModel;
                        // TAS quotes and quotes whose rules are hidden get no links.
                        if (viewModel != null && !FareQuoteDisplayHelper.IsTASFareQuote(viewModel) && viewModel.FareQuoteScreenViewModel.VisibilityRules)
                        {
                            List<DocumentationOption> options = this.documentOptionsProvider.GetDocumentationOptions();
                            if (brandedFareScreen.Inlines.LastInline.PreviousInline != null)
                            {
                                // The links go before the third-from-last inline. If there is
                                // none, the entry is still cached but nothing is inserted.
                                Inline splitInline = brandedFareScreen.Inlines.LastInline.PreviousInline.PreviousInline;
                            
                                // With no documentation options the PNR link is still built, but
                                // it has no text, so nothing shows.
                                string linkText = options.Any() ? "‹+PNR›" : string.Empty;
                            
                                /*Cache the Follow Up Entry*/
                                this.CacheFollowUpEntry(tag);

                                SmartRunHyperlink linkTQ = new SmartRunHyperlink { Text = "‹+TQ›", Name = guidStringTQ };
                                SmartRunHyperlink linkPNR = new SmartRunHyperlink { Text = linkText, Name = guidString };
                                if (this.isPluginFromXML || pnrAssistAuthorized)
                                {
                                    /* Set the value for style of link and Mouse-over text*/
                                    linkPNR.Style = Application.Current.FindResource("ActionRunLink") as Style;
                                    // A single option shows its own title in upper case; zero or
                                    // several show the generic menu tooltip.
                                    linkPNR.ToolTip = options.Count == 1 ? options.First().Title.ToUpper() : Resources.PNR_OPTIONS_TOOLTIP;
                                    
                                    /* Register the click of the PNR Link */
                                    linkPNR.PreviewMouseLeftButtonDown += PNRLinkClick;
                                }
                                if (tq)
                                {
                                    linkTQ.Style = Application.Current.FindResource("ActionRunLink") as Style;
                                    linkTQ.ToolTip = Resources.ADD_TO_TRIP_QUOTES_TOOLTIP;
                                    linkTQ.PreviewMouseLeftButtonDown += TQLink;
                                }
                              
                                if (splitInline != null)
                                {
                                    brandedFareScreen.Inlines.InsertBefore(splitInline, new LineBreak());
                                    brandedFareScreen.Inlines.InsertBefore(splitInline, spacerRunBefore);
                                    if(tq)
                                    {
                                        // Each insert goes before a node placed earlier, so the
                                        // line builds backwards: after these two calls it reads
                                        // LineBreak, spacerRunAfter, linkTQ, spacerRunBefore, then
                                        // splitInline.
                                        brandedFareScreen.Inlines.InsertBefore(spacerRunBefore, linkTQ);
                                        brandedFareScreen.Inlines.InsertBefore(linkTQ, spacerRunAfter); 
                                    }

                                    if (this.isPluginFromXML || pnrAssistAuthorized)
                                    {
                                        if(tq)
                                        {                                           
                                            // Placed before spacerRunAfter, the final order is
                                            // LineBreak, linkPNR, spacerRunAfter, linkTQ,
                                            // spacerRunBefore, which shows "‹+PNR› ‹+TQ› " on its
                                            // own line.
                                            brandedFareScreen.Inlines.InsertBefore(spacerRunAfter, linkPNR);
                                        }
                                        else
                                        {
                                            // Without the TQ link the line is LineBreak, linkPNR,
                                            // spacerRunBefore, so only "‹+PNR› " appears.
                                            brandedFareScreen.Inlines.InsertBefore(spacerRunBefore, linkPNR);
                                        }
                                        
                                        /*This is required to set the control as framework element*/
                                        if (brandedFareScreen.FindName(guidString) == null && brandedFareScreen.FindName(guidStringTQ) == null)
                                        {
                                            // RegisterName throws if the name is already
                                            // registered in this name scope, hence the FindName
                                            // check. Both names are registered together, and only
                                            // when the PNR link is inserted, so a line with only
                                            // the TQ link registers no names.
                                            brandedFareScreen.RegisterName(guidString, linkPNR);
                                            brandedFareScreen.RegisterName(guidStringTQ, linkTQ);                                           
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        FareQuoteScreenView Screen = FareQuoteDisplayHelper.GetFareQuoteScreen(outputDocument);

                        if (Screen != null)
                        {
                            FareQuoteScreenViewModel viewModel = Screen.DataContext as FareQuoteScreenViewModel;

                            if (viewModel != null && !FareQuoteDisplayHelper.IsTASFareQuote(viewModel) && viewModel.VisibilityRules)
                            {
                                List<DocumentationOption> options = this.documentOptionsProvider.GetDocumentationOptions();
                                if (Screen.Inlines.LastInline.PreviousInline != null && Screen.Inlines.LastInline.PreviousInline.SiblingInlines != null)
                                {
                                    // Links go before the last inline of the screen's collection.
                                    Inline lastLineBreak = Screen.Inlines.LastInline.PreviousInline.SiblingInlines.LastInline;
                                    string linkText = options.Any() ? "‹+PNR›" : string.Empty;
                                    SmartRunHyperlink linkPNR = new SmartRunHyperlink{Text = linkText, Name = guidString};
                                    SmartRunHyperlink linkTQ = new SmartRunHyperlink { Text = "‹+TQ›", Name = guidStringTQ };
                                    /*Cache the Follow Up Entry*/
                                    this.CacheFollowUpEntry(tag);
                                    if (this.isPluginFromXML || pnrAssistAuthorized)
                                    {
                                        /* Set the value for style of link and Mouse-over text*/
                                        linkPNR.Style = Application.Current.FindResource("ActionRunLink") as Style;
                                        linkPNR.ToolTip = options.Count == 1 ? options.First().Title.ToUpper() : Resources.PNR_OPTIONS_TOOLTIP;
                                      
                                        /* Register the click of the PNR Link */
                                        linkPNR.PreviewMouseLeftButtonDown += PNRLinkClick;  
                                       
                                    }
                                    
                                    if (tq)
                                    {
                                        linkTQ.Style = Application.Current.FindResource("ActionRunLink") as Style;
                                        linkTQ.ToolTip = Resources.ADD_TO_TRIP_QUOTES_TOOLTIP;
                                        linkTQ.PreviewMouseLeftButtonDown += TQLink;
                                    }
                                   
                                    Screen.Inlines.InsertBefore(lastLineBreak, new LineBreak());
                                    Screen.Inlines.InsertBefore(lastLineBreak, spacerRunBefore);
                        
                                      
                                    if (tq)
                                    {                                      
                                        // This is the same backward build as on the branded
                                        // screen: LineBreak, spacerRunAfter, linkTQ,
                                        // spacerRunBefore, then lastLineBreak.
                                        Screen.Inlines.InsertBefore(spacerRunBefore, linkTQ);
                                        Screen.Inlines.InsertBefore(linkTQ, spacerRunAfter);
                                    }
                                    if (this.isPluginFromXML || pnrAssistAuthorized)
                                    {
                                        if (tq)
                                        {
                                            // This gives LineBreak, linkPNR, spacerRunAfter,
                                            // linkTQ, spacerRunBefore, so the PNR link always
                                            // comes first.
                                            Screen.Inlines.InsertBefore(spacerRunAfter, linkPNR);
                                        }
                                        else
                                        {
                                            Screen.Inlines.InsertBefore(spacerRunBefore, linkPNR);
                                        }

                                        /*This is required to set the control as framework element*/
                                        if (Screen.FindName(guidString) == null && Screen.FindName(guidStringTQ) == null)
                                        {
                                            // The FindName check matters for the same reason as on
                                            // the branded screen, since RegisterName throws on a
                                            // duplicate name.
                                            Screen.RegisterName(guidString, linkPNR);
                                            Screen.RegisterName(guidStringTQ, linkTQ);
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Caches the follow up Entry only if it is not FQBBK (for EBU) or $BBQ (for WRPRO).
        /// </summary>
        /// <param name="entry"></param>
        /// <returns>True if it was cached.</returns>
        private bool CacheFollowUpEntry(string entry)
        {
            // The entry is stored on the current terminal's Tag, which both link handlers read.
            // FQBBK on Galileo and $BBQ on Amadeus are not stored, so the Tag keeps the previous
            // quote entry. On any other GDS nothing is stored.
            if (this.smartpointCoreService.CurrentConnection.ConnectionType.Gds.Equals(Gds.Galileo) && entry != "FQBBK")
            {
                this.smartpointCoreService.CurrentTEControl.Tag = entry;
                return true;
            }
            else if (this.smartpointCoreService.CurrentConnection.ConnectionType.Gds.Equals(Gds.Amadeus) && entry != "$BBQ")
            {
                this.smartpointCoreService.CurrentTEControl.Tag = entry;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles the click event of the TQ link that performs the send to trip 
        /// quotes command.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TQLink(object sender, MouseButtonEventArgs e)
        {
            LowCostFareSearch originalSearch = null;
            // This overwrites this.segments, which SendToTripQuotes reads instead of taking
            // segments as a parameter, so the lookup must run before the call. A Tag that is not a
            // string is passed as null.
            AirfareQuote selectedFare = FareQuoteDisplayHelper.GetLowestItineraryFare(this.smartpointCoreService.CurrentTEControl.Tag as string, out originalSearch, out this.segments);
            this.SendToTripQuotes(selectedFare, originalSearch);
        }

        /// <summary>
        /// It performs the Send To TripQuotes Doc Gen command by
        /// simulating the user click to a Flight Description link.
        /// </summary>
        /// <param name="option">Air Fare quote object found from the FQ/FXD entry that needs to be sent to TQ</param>
        /// <param name="originalSearch">Air Fare search object that is also needed to parse request</param>
        public void SendToTripQuotes(AirfareQuote option, LowCostFareSearch originalSearch)
        {
            // The segments come from the field, so a direct call sends the segments of the most
            // recent fare lookup, whatever option is passed.
            Collection<AirSegment> airSegments = new Collection<AirSegment>(this.segments);
            
            /*If some error messages were gathered by the Calculator, then displays them in a message box to the user*/
            if (option.ErrorMessages.Any())
            {
                UIHelper.Instance.ShowMessageBox(option.ErrorMessages.ToStringWithLineBreaks(), MessageBoxButton.OK);
                return;
            }

            /*
             * Create a FlightShopOption object based on the fare/search information.
             */
            FlightShopOption flightShopOption = new FlightShopOption(
                DocumentationHelper.ConvertToLowCostFareSearch(originalSearch, airSegments, originalSearch.Passengers),
                option,
                null,
                airSegments,
                string.Empty,
                true);       

            /*Some required fields are initialized using a default value.*/
            ShoppingOptionViewModel shoppingOptionViewModel = new ShoppingOptionViewModel(flightShopOption);
            // The receiving command reads these values by key, so key names and value types must
            // match what it expects; ItineraryIndex is fixed at 0.
            Dictionary<string, object> args = new Dictionary<string, object>
                    {
                        { "ShopOption", flightShopOption }, 
                        { "BookActions", new List<Tuple<string, ICommand>> { new Tuple<string, ICommand>("Book", shoppingOptionViewModel.BookCommand) } },
                        { "RebookActions",  new List<Tuple<string, ICommand>> { new Tuple<string, ICommand>("Rebook", shoppingOptionViewModel.RebookCommand) } },
                        { "ItineraryIndex", 0 },
                        { "IsFareQuoteCommand", true }
                    };
            // The command is looked up by this exact name, spelling included.
            CoreHelper.Instance.InvokePluginCommand("AddFlightShopOptionToWhislistCommand", args);
        }

        /// <summary>
        /// Handle the Click event generated from PNR link.
        /// </summary>
        /// <param name="sender">Fare Quote screen</param>
        /// <param name="mouseButtonEventArgs">parameter to pass to the options, the tag</param>
        private void PNRLinkClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (this.smartpointCoreService.CurrentTEControl != null)
            {
                MenuItem firstMenuItem;

                /* This will be called once we create the context menu that has the documentation options*/
                ContextMenu menu = this.CreateContextMenu((string)this.smartpointCoreService.CurrentTEControl.Tag);

                // The menu opens only with two or more options. With exactly one, its click is
                // raised directly and no menu appears.
                if (menu.Items.Count > 1 && menu.Items[0] is MenuItem) /*check for multiple headers to open the menu*/
                {
                    // This replaces any context menu the terminal already had.
                    this.smartpointCoreService.CurrentTEControl.ContextMenu = menu;
                    this.smartpointCoreService.CurrentTEControl.ContextMenu.IsOpen = true;
                }
                else if ((firstMenuItem = menu.Items.OfType<MenuItem>().First()) != null)
                {
                    firstMenuItem.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
                }
            }
        }

        /// <summary>
        /// Create a context menu based on the fare documentation options.
        /// </summary>
        /// <param name="quoteEntry">Entry that needs to be travaled in the context option tag.</param>
        private ContextMenu CreateContextMenu(string quoteEntry)
        {
            ContextMenu menu = new ContextMenu();
            List<DocumentationOption> optionsList = documentOptionsProvider.GetDocumentationOptions();
            foreach (DocumentationOption option in optionsList)
            {
                // The Tag holds the option's entries first and the quote entry last, and
                // MenuItemClick reads them with First and Last, so that order must be kept.
                MenuItem menuItem = new MenuItem
                {
                    Header = option.Title,
                    Tag = new List<object>
                                    { /*This list is the strong typing of the Tag/Object, the list will have the entries for option*/
                                        option.Entries,
                                        quoteEntry
                                    }
                };

                menuItem.Click += this.MenuItemClick;
                menu.Items.Add(menuItem);
            }

            return menu;
        }

        /// <summary>
        /// Handles the Fare Documentation Options menu item Click event.
        /// </summary>
        /// <param name="sender">MenuItem object</param>
        /// <param name="e">Routed Event Arguments</param>
        private void MenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                List<object> tagValue = item.Tag as List<object>;

                if (tagValue != null)
                {
                    // If the entries are not a List<string> or the quote entry is not a string,
                    // the click does nothing.
                    List<string> options = tagValue.First() as List<string>;
                    string quoteEntry = tagValue.Last() as string;

                    if (options != null && quoteEntry != null)
                    {
                        LowCostFareSearch originalSearch = null;

                        EntriesManager entriesManager = new EntriesManager(this.documentationFacade);
                        // C# evaluates arguments left to right, so the out assignment to
                        // this.segments happens before the third argument reads the field.
                        // Reordering the arguments would pass the segments from the previous
                        // lookup.
                        entriesManager.SendEntries(options, FareQuoteDisplayHelper.GetLowestItineraryFare(quoteEntry, out originalSearch, out this.segments), this.segments);
                    }
                }
            }
        }
    }
}
