/*
 * Adds client profile, recent trips and unused-ticket features to the host terminal UI. The
 * constructor registers one view model and two proxies with the shared container. Execute only
 * subscribes to the plugins-loaded event, and that handler resolves services, builds the menu item
 * lists and hooks the host events, so every later handler relies on that order. Tenant, workarea,
 * connection, emulation and record-locator events all remove and then re-add the recent-trips and
 * unused-ticket controls for the current tenant: toolbar buttons in single-window layout, or menu
 * items on the history toolbar button in multi-window layout. Two configured terminal entries are
 * intercepted before sending, one to open the client profile dialog and one to redisplay unused
 * tickets.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Autofac;

using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Controls.MultiWindow;
using Fenvato.Smartpoint.Controls.MultiWindow.SmartTileViewButtons;
using Fenvato.Smartpoint.Enterprise.Helpers;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.ClientProfileManager.Proxies;
using Fenvato.Smartpoint.Plugins.ClientProfileManager.ViewModels;
using Fenvato.Smartpoint.Plugins.ClientProfileManager.Views;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.SmartpointPro.Container;
using Fenvato.SmartpointPro.Framework.Interfaces;
using Fenvato.SmartpointPro.Utils;
using Fenvato.SmartpointPro.Utils.Events;
using Fenvato.SmartpointPro.Utils.Proxies;
using Fenvato.SmartpointPro.Utils.ViewModels;
using Fenvato.SmartpointPro.Utils.Views;
using Fenvato.TravelData;
using Fenvato.UnusedTicketGateway;
using Fenvato.UnusedTicketGateway.Models;
#endregion

namespace Fenvato.Smartpoint.Plugins.ClientProfileManager
{
    /// <summary>
    /// Plugin attribute that marks this class for the host and carries its description, version and
    /// build.
    /// </summary>
    [SmartPointPlugin(Developer = "Jane Doe, John Roe", Company = "Fenvato", Description = "Client Profile Manager", Version = "1.0", Build = "1")]
    public class Plugin : HostPlugin
    {
        #region Private Fields
        
        /// <summary>
        /// Service fields stay null until OnPluginsLoaded resolves them from the container, so no
        /// handler may run before that event.
        /// </summary>
        private ISmartpointCoreService smartpointCoreService;
        private IToolbarButtonService toolbarButtonService;
        private IPnrAssistCoreService pnrAssistCoreService;
        private IUnusedTicketsProxy unusedTicketsProxy;
        private IRecentTripsProxy recentTripsProxy;
        private IBookingFileService bookingFileService;
        private ITenantService tenantService;
        /// <summary>
        /// Both menu lists are built once at plugin load and reused; removal passes these same
        /// MenuItem instances, so they must stay the objects that were added.
        /// </summary>
        private IList<MenuItem> recentTripsMenuItemList;
        private IList<MenuItem> unusedTicketsMenuItemList;

        #endregion Private Fields

        #region Public Constructors

        public Plugin()
        {
            // Registrations go on the container builder here, ahead of OnPluginsLoaded, which
            // initializes the container and resolves the proxies registered here.
            RegisterTypes();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Execution of the plugin, pluginsLoaded Event is handled.
        /// </summary>
        public override void Execute()
        {
            // All setup waits for the host's plugins-loaded signal, when the container and host
            // services can be resolved.
            CoreHelper.Instance.OnPluginsLoaded += OnPluginsLoaded;
        }                

        /// <summary>
        /// Emulating another user can change the tenant, so the tenant-dependent controls are
        /// rebuilt.
        /// </summary>
        public void SmartpointCoreService_OnUserEmulated(object sender, CoreHelperEventArgs e)
        {
            AssignUttAndRecentTripsToCurrentTenant();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        ///  items will be initialized
        /// </summary>
        /// <param name="sender">pluginsLoaded event handler object</param>
        /// <param name="coreHelperEventArgs">pluginsLoaded event handler type</param>
        private void OnPluginsLoaded(object sender, CoreHelperEventArgs coreHelperEventArgs)
        {
            // The container is initialized only if that has not already happened.
            if (!PnrAssistContainer.IsInitialized)
                PnrAssistContainer.Initialize();

            // Hooks every terminal entry before it is sent, so OnTerminalPreSend can intercept the
            // two configured commands.
            CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += OnTerminalPreSend;
            // The proxies are registered as single instances, so these fields, the view models and
            // the menu options all share one proxy object each.
            unusedTicketsProxy = PnrAssistContainer.Instance.Resolve<IUnusedTicketsProxy>();
            recentTripsProxy = PnrAssistContainer.Instance.Resolve<IRecentTripsProxy>();
            smartpointCoreService = PnrAssistContainer.Instance.Resolve<ISmartpointCoreService>();
            toolbarButtonService = PnrAssistContainer.Instance.Resolve<IToolbarButtonService>();
            pnrAssistCoreService = PnrAssistContainer.Instance.Resolve<IPnrAssistCoreService>();
            bookingFileService = PnrAssistContainer.Instance.Resolve<IBookingFileService>();
            tenantService = PnrAssistContainer.Instance.Resolve<ITenantService>(); 

            //Flexible UI can call Trips Stats Menu Options.
            recentTripsMenuItemList =
                new TripsStatsToolbarButtonViewModel(recentTripsProxy.DisplayRecentTrips, recentTripsProxy.DisplayTravellerStatistics,    smartpointCoreService.IsMultiWindowLayout)
                .GetFlexibleMenuOptions();

            // The layout flag is read once here, so both menu lists reflect the layout at plugin
            // load.
            unusedTicketsMenuItemList =
                new UnusedTicketsToolbarButtonViewModel(smartpointCoreService.IsMultiWindowLayout)
                .GetFlexibleMenuOptions();

            // Event handlers are attached last, after every service field and menu list is set,
            // because each handler uses them.
            pnrAssistCoreService.OnTenantChanged += PnrAssistCoreServiceOnOnTenantChanged;            
            pnrAssistCoreService.OnRecordLocatorChangedEvent += PnrAssistCoreService_OnRecordLocatorChangedEvent;
            smartpointCoreService.OnTerminalConnectionChanged += OnTerminalConnectionChanged;
            smartpointCoreService.OnWorkareaChanged += SmartpointCoreService_OnWorkareaChanged;
            smartpointCoreService.OnUserEmulated += SmartpointCoreService_OnUserEmulated;
            smartpointCoreService.OnBookingFileDisplayed += OnBookingFileDisplayed;
        }              

        private void OnTerminalConnectionChanged(object sender, TerminalConnectionChangedArgs e)
        {
            // A changed terminal connection rebuilds the controls for the tenant now current.
            AssignUttAndRecentTripsToCurrentTenant();
        }

        private void OnBookingFileDisplayed(object sender, BookingFileDisplayedEventArgs e)
        {
            BookingFile bf = e.BookingFile;
            var smartTerminalWindow = UIHelper.Instance.CurrentSmartTerminalWindow;            

            // A null or empty booking file clears the unused-ticket controls and the recent-trips
            // controls.
            if (bf == null || bf.IsEmpty)
            {
                RemoveUnusedTicketsControls(smartTerminalWindow);
                var sw = UIHelper.Instance.GetWindowFromMultiWindowControl(0);

                // Recent-trips cleanup only runs when a trips toolbar button or a history button
                // exists.
                if (smartTerminalWindow.PnrCustomToolbar.OfType<TripsStatsToolbarButtonView>().Any() || CheckHistoryButtonExist())
                {
                    // In single-window layout the toolbar button is removed; menu item removal is
                    // attempted in either layout.
                    if (!smartpointCoreService.IsMultiWindowLayout)
                        RemoveNotConfiguredButtons<TripsStatsToolbarButtonView>(smartTerminalWindow);

                    RemoveRecentTripsMenuItem();
                }

                // In single-window layout a host plugin command is sent to reactivate the default
                // content area.
                if (!smartpointCoreService.IsMultiWindowLayout)
                    smartpointCoreService.InvokePluginCommand("SMARTCONTAINERAREA_RACTIVATE_DEFAULTCONTENT", null);
            }
        }

        private void OnTerminalConnectionSuccessful(Object sender, TerminalEventArgs e)
        {
            AssignUttAndRecentTripsToCurrentTenant();
        }

        private void SmartpointCoreService_OnWorkareaChanged(object sender, CoreHelperEventArgs e)
        {            
            AssignUttAndRecentTripsToCurrentTenant();
        }

        private void AssignUttAndRecentTripsToCurrentTenant()
        {            
            // The tenant is read once and the same object goes to both assign methods.
            Tenant currentTenant = tenantService.GetCurrentTenant();
            AssignUttToCurrentTenant(currentTenant);
            AssignRecentTripsToCurrentTenant(currentTenant);
        }

        /// <summary>
        /// Handles the on record locator changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void PnrAssistCoreService_OnRecordLocatorChangedEvent(object sender, RecordLocatorEventArgs e)
        {
            // For a booking file taken from a queue, the default content is reactivated and the
            // tenant controls are left untouched.
            if (bookingFileService.CurrentBookingFile.IsFromQueue)
            {
                smartpointCoreService.InvokePluginCommand("SMARTCONTAINERAREA_RACTIVATE_DEFAULTCONTENT", null);
                return;
            }

            AssignUttAndRecentTripsToCurrentTenant();
        }

        /// <summary>
        /// Called once tenant has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="tenantChangedEventArgs">The <see cref="TenantChangedEventArgs"/> instance containing the event data.</param>
        private void PnrAssistCoreServiceOnOnTenantChanged(object sender, TenantChangedEventArgs tenantChangedEventArgs)
        {
            // Uses the new tenant from the event arguments instead of asking the tenant service.
            Tenant currentTenant = tenantChangedEventArgs.NewTenant;
            AssignUttToCurrentTenant(currentTenant);
            AssignRecentTripsToCurrentTenant(currentTenant);
        }

        private void AssignRecentTripsToCurrentTenant(Tenant currentTenant)
        {
            var smartTerminalWindow = UIHelper.Instance.CurrentSmartTerminalWindow;
            // Existing controls are always removed first, so a button from the previous tenant
            // never stays; with no tenant or an empty booking file they stay removed.
            RemoveRecentTripsControls(smartTerminalWindow);

            if (currentTenant != null && !bookingFileService.CurrentBookingFile.IsEmpty)
            {
                // The tenant's provider is set on the proxy before IsProviderConfigured, which
                // judges the configuration just assigned.
                recentTripsProxy.ProviderConfiguration = currentTenant.RecentTripProvider;
                if (recentTripsProxy.IsProviderConfigured())
                {
                    // Skips adding when a trips button is already on the custom toolbar, which
                    // prevents duplicates.
                    if (!smartTerminalWindow.PnrCustomToolbar.OfType<TripsStatsToolbarButtonView>().Any())
                    {
                        var tripsStatsToolbarButtonView = new SmartToolbarButtonBase();
                        // Menu items are used only in multi-window layout with a history button;
                        // otherwise, including multi-window without one, a toolbar button is
                        // added.
                        if (smartpointCoreService.IsMultiWindowLayout && CheckHistoryButtonExist())
                        {
                            AddRecentTripsMenuItem();
                        }
                        else
                        {
                            tripsStatsToolbarButtonView = new TripsStatsToolbarButtonView();

                            var tripsStatsToolbarButtonViewModel =
                                new TripsStatsToolbarButtonViewModel(
                                    recentTripsProxy.DisplayRecentTrips,
                                    recentTripsProxy.DisplayTravellerStatistics,
                                    smartpointCoreService.IsMultiWindowLayout);
                            tripsStatsToolbarButtonView.DataContext = tripsStatsToolbarButtonViewModel;
                            toolbarButtonService.AddToolbarButton(tripsStatsToolbarButtonView);
                        }
                    }

                    // In single-window layout, a tenant whose RecentTripsOption is "A" gets recent
                    // trips shown right away for a non-empty booking file.
                    if (smartpointCoreService.IsMultiWindowLayout == false && bookingFileService.CurrentBookingFile != null && !bookingFileService.CurrentBookingFile.IsEmpty && currentTenant != null && currentTenant.RecentTripsOption == "A")
                        recentTripsProxy.DisplayRecentTrips();
                }
            }
        }

        /// <summary>
        /// Looks at the first window of the multi-terminal control and returns true only if its
        /// toolbar holds a HistoryTerminalButton; any missing control, window or toolbar gives
        /// false.
        /// </summary>
        private bool CheckHistoryButtonExist()
        {
            if (UIHelper.Instance.CurrentSmartpointUserControl != null && UIHelper.Instance.CurrentSmartpointUserControl.MultiTerminalControl != null)
            {
                var sw = UIHelper.Instance.GetWindowFromMultiWindowControl(0);

                if (sw != null && sw.Toolbar != null)
                {
                    var historyTerminalButton = sw.Toolbar.OfType<HistoryTerminalButton>().ToList();

                    if (historyTerminalButton.Any())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matching buttons are copied into a new list before removal, because removing from the
        /// live collection while enumerating it would throw.
        /// </summary>
        private void RemoveNotConfiguredButtons<TType>(ISmartTerminalWindow window)
        {
            if (smartpointCoreService.IsMultiWindowLayout)
            {
                // Multi-window layout keeps these buttons on the left toolbar, and each is cast to
                // SmartToolbarButtonBase for removal.
                foreach (TType toolbarButton in new List<TType>(window.LeftToolbar.OfType<TType>()))
                {
                    window.LeftToolbar.Remove(toolbarButton as SmartToolbarButtonBase);
                }
            }
            else
            {
                // Single-window layout keeps them on the PNR custom toolbar, and each is cast to
                // SmartPnrCustomToolbarButton.
                foreach (TType toolbarButton in new List<TType>(window.PnrCustomToolbar.OfType<TType>()))
                {
                    window.PnrCustomToolbar.Remove(toolbarButton as SmartPnrCustomToolbarButton);
                }
            }
        }

        private void SetUttButtonPosition(ISmartTerminalWindow window, UnusedTicketsToolbarButtonView unusedTicketsToolbarButtonView)
        {
            // IndexOf returns -1 when the button is absent, and then nothing moves.
            if (window.PnrCustomToolbar.IndexOf(unusedTicketsToolbarButtonView) != -1)
            {
                // Moves the button to the last slot: with four buttons and this one at index 1, it
                // moves to index 3.
                window.PnrCustomToolbar.Move(window.PnrCustomToolbar.IndexOf(unusedTicketsToolbarButtonView), window.PnrCustomToolbar.Count - 1);
            }
        }

        private void AssignUttToCurrentTenant(Tenant currentTenant)
        {
            var smartTerminalWindow = UIHelper.Instance.CurrentSmartTerminalWindow;
            // Removal always comes first; the controls are re-added only if every condition below
            // holds.
            RemoveUnusedTicketsControls(smartTerminalWindow);

            // With no tenant, the null-conditional leaves the proxy with a null provider
            // configuration.
            unusedTicketsProxy.ProviderConfiguration = currentTenant?.UTTProvider;
            // Needs a non-empty booking file, a configured provider and PNR builder authorization
            // before adding anything.
            if (!bookingFileService.CurrentBookingFile.IsEmpty && unusedTicketsProxy.IsProviderConfigured() && TenantHelper.Instance.IsPnrBuilderAuthorized())
            {
                if (smartpointCoreService.IsMultiWindowLayout)
                {
                    AddUnusedTicketsMenuItem();
                }
                else
                {
                    // Adds the button only when the custom toolbar exists and has no
                    // unused-tickets button yet.
                    if (smartTerminalWindow.PnrCustomToolbar != null && !smartTerminalWindow.PnrCustomToolbar.OfType<UnusedTicketsToolbarButtonView>().Any())
                    {
                        var unusedTicketsToolbarButtonViewModel =
                            new UnusedTicketsToolbarButtonViewModel(smartpointCoreService.IsMultiWindowLayout);

                        // The view model gets the shared proxy, so the button acts on the same
                        // configuration set above.
                        unusedTicketsToolbarButtonViewModel.UnusedTicketsProxy = unusedTicketsProxy;
                        var unusedTicketsToolbarButtonView = new UnusedTicketsToolbarButtonView();
                        unusedTicketsToolbarButtonView.DataContext = unusedTicketsToolbarButtonViewModel;
                        toolbarButtonService.AddToolbarButton(unusedTicketsToolbarButtonView);
                        // Positioning runs after AddToolbarButton, when the button can be found in
                        // the toolbar.
                        SetUttButtonPosition(smartTerminalWindow, unusedTicketsToolbarButtonView);
                    }
                }                    

                if (
                    (bookingFileService.CurrentBookingFile == null) ||
                    (bookingFileService.CurrentBookingFile != null && bookingFileService.CurrentBookingFile.IsEmpty))
                {
                    UnusedTicketGateway.UnusedTicketGateway.Instance.CleanUtt();
                }

                // In single-window layout, a tenant whose UnusedTicketsDataOption is "A" gets all
                // unused-ticket data for the current PNR displayed at once.
                if (smartpointCoreService.IsMultiWindowLayout == false 
                    && bookingFileService != null
                    && bookingFileService.CurrentBookingFile != null 
                    && currentTenant != null 
                    && currentTenant.UnusedTicketsDataOption == "A"
                    && !(bookingFileService.CurrentBookingFile.IsEmpty))
                {
                    unusedTicketsProxy.DisplayUTT(UttRequestModeEnum.SinglePnrAllData);
                }
            }
        }

        /// <summary>
        /// term send event is overlapped and CPM, UTT, Terminal Command functionalities
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="terminalEventArgs">The event arguements.</param>
        private void OnTerminalPreSend(object sender, TerminalEventArgs terminalEventArgs)
        {
            // Two separate checks run on every entry: the client profile command, then the
            // redisplay command.
            ISmartTerminalWindow smartTerminalWindow = UIHelper.Instance.CurrentSmartTerminalWindow;

            // Matches case-insensitively against the configured command (default "#CPM"), and only
            // for a user authorized for PNR assist.
            if (pnrAssistCoreService.IsAuthorizedPNRAssit &&
                terminalEventArgs.TerminalEntry.Equals(Properties.Settings.Default.ClientProfileMoveCommand, StringComparison.InvariantCultureIgnoreCase))
            {
                var clientProfileManagerView = new ClientProfileManagerView();
                // The view model is registered without a lifetime setting, so Autofac gives a new
                // instance on each resolve and each dialog starts fresh.
                clientProfileManagerView.DataContext = PnrAssistContainer.Instance.Resolve<ClientProfileManagerViewModel>();
                var clientProfileManagerViewModel = clientProfileManagerView.DataContext as ClientProfileManagerViewModel;
                
                // Without a tenant the handler returns before marking the entry handled, leaving
                // the entry unchanged.
                if (clientProfileManagerViewModel != null &&
                    !clientProfileManagerViewModel.HaveTenant)
                {
                    return;
                }
                // Marking the entry handled and clearing it and the terminal message keeps the
                // command text from the terminal.
                terminalEventArgs.Handled = true;
                terminalEventArgs.TerminalEntry = string.Empty;
                smartpointCoreService.SetMessageInCurrentTerminal(string.Empty);

                ISmartDialogWindow window =
                    UIHelper.Instance.CreateNewSmartDialogWindow(
                        Properties.Resource.Client_Profile_Manager_Title);
                window.SizeToContent = SizeToContent.WidthAndHeight;
                window.Title = Properties.Resource.CPM_WINDOW_TITLE;
                window.Content = clientProfileManagerView;
                window.ResizeMode = ResizeMode.NoResize;                
                
                // The focus handler is attached to Loaded before the dialog is shown, so it runs
                // when the window first loads.
                SetFocusOnTextBox(window);

                // The dialog is shown only if it is not already visible.
                if (window.IsVisible == false)
                    window.ShowDialog();

                CommonHelper.Instance.HideBusy();
                window.Focus();

                // Afterwards the unused-ticket controls are rebuilt for the current tenant when a
                // booking file is loaded, and removed otherwise.
                if (!bookingFileService.CurrentBookingFile.IsEmpty)
                {
                    var currentTenant = tenantService.GetCurrentTenant();
                    AssignUttToCurrentTenant(currentTenant);
                }
                else
                {
                    RemoveUnusedTicketsControls(smartTerminalWindow);
                }
            }

            // Matches the redisplay command (default "#CI") case-insensitively and rebuilds the
            // unused-ticket controls for the current tenant.
            if (terminalEventArgs.TerminalEntry.Equals(Properties.Settings.Default.RedisplayUTTCommand, StringComparison.InvariantCultureIgnoreCase))
            {
                var currentTenant = tenantService.GetCurrentTenant();
                AssignUttToCurrentTenant(currentTenant);

                // The entry is consumed and the terminal message cleared, so the command text is
                // not sent.
                terminalEventArgs.Handled = true;
                terminalEventArgs.TerminalEntry = string.Empty;
                smartpointCoreService.SetMessageInCurrentTerminal(string.Empty);
            }
        }

        private void SetFocusOnTextBox(ISmartDialogWindow window)
        {
            // After the dialog loads, the text box named CompanyNameBox is looked up among the
            // window's descendants; if none exists, focus is left alone.
            window.Loaded += (sender, args) =>
            {
                var view = sender as Window;
                var textBox =
                    view.Descendants<TextBox>().OfType<TextBox>().FirstOrDefault(t => t.Name.Equals("CompanyNameBox"));
                if (textBox != null)
                {
                    // A background task waits 300 ms and then posts focus to the UI dispatcher at
                    // ContextIdle priority, which runs after higher-priority layout and render
                    // work.
                    var task = new Task(() =>
                        {
                            System.Threading.Thread.Sleep(300);
                            Application.Current.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    // The window is focused before the text box so that keyboard
                                    // focus can land inside it.
                                    window.Focus();
                                    textBox.Focus();
                                }),
                                DispatcherPriority.ContextIdle);
                        });
                    task.Start();
                }
            };
        }

        /// <summary>
        /// remove recent trips button when tenant changed or menu items in multiwindow layout
        /// </summary>
        /// <param name="window">The window.</param>
        private void RemoveRecentTripsControls(ISmartTerminalWindow window)
        {
            // Multi-window layout keeps recent trips as menu items on the history button;
            // single-window layout keeps them as a toolbar button.
            if (smartpointCoreService.IsMultiWindowLayout)
            {
                RemoveRecentTripsMenuItem();
            }
            else if (window.PnrCustomToolbar != null && window.PnrCustomToolbar.OfType<TripsStatsToolbarButtonView>().Any())
            {
                RemoveNotConfiguredButtons<TripsStatsToolbarButtonView>(window);
            }          
        }

        private void AddRecentTripsMenuItem()
        {
            AddMenuItemsToHistoryToolbarButton(recentTripsMenuItemList);
        }

        private void RemoveRecentTripsMenuItem()
        {            
            RemoveMenuItemsFromHistoryToolbarButton(recentTripsMenuItemList);
        }

        /// <summary>
        /// remove utt buttons when tenant changed
        /// </summary>
        /// <param name="window">The window.</param>
        private void RemoveUnusedTicketsControls(ISmartTerminalWindow window)
        {
            // Same layout split as for recent trips, applied to the unused-tickets menu items or
            // toolbar button.
            if (smartpointCoreService.IsMultiWindowLayout)
            {
                RemoveUnusedTicketsMenuItem();
            }
            else if (window.PnrCustomToolbar != null && window.PnrCustomToolbar.OfType<UnusedTicketsToolbarButtonView>().Any())
            {
                RemoveNotConfiguredButtons<UnusedTicketsToolbarButtonView>(window);
            }
        }

        private void AddUnusedTicketsMenuItem()
        {
            AddMenuItemsToHistoryToolbarButton(unusedTicketsMenuItemList);
        }

        private void RemoveUnusedTicketsMenuItem()
        {
            RemoveMenuItemsFromHistoryToolbarButton(unusedTicketsMenuItemList);
        }

        /// <summary>
        /// ForEach is a List&lt;T&gt; method, hence the cast; each item is handed to UIHelper to
        /// attach to the history toolbar button.
        /// </summary>
        private void AddMenuItemsToHistoryToolbarButton(IList<MenuItem> menuItems)
        {
            ((List<MenuItem>)menuItems).ForEach(mItem => UIHelper.Instance.AddItemToHistoryToolbarButtonInWindow(mItem));
        }

        /// <summary>
        /// Passes the same item instances that were added, so UIHelper can find and detach them.
        /// </summary>
        private void RemoveMenuItemsFromHistoryToolbarButton(IList<MenuItem> menuItems)
        {
            ((List<MenuItem>)menuItems).ForEach(mItem => UIHelper.Instance.RemoveItemToHistoryToolbarButtonInWindow(mItem));
        }

        /// <summary>
        /// registers the types of view model unused ticket proxy and recent trips proxy using PnrAssistContainer
        /// </summary>
        private void RegisterTypes()
        {
            // The view model gets Autofac's default lifetime, while both proxies are single
            // instances exposed only through their interfaces.
            PnrAssistContainer.Builder.RegisterType<ClientProfileManagerViewModel>();
            PnrAssistContainer.Builder.RegisterType<UnusedTicketsProxy>().SingleInstance().As<IUnusedTicketsProxy>();
            PnrAssistContainer.Builder.RegisterType<RecentTripsProxy>().SingleInstance().As<IRecentTripsProxy>();
        }
        #endregion Private Methods
    }
}
