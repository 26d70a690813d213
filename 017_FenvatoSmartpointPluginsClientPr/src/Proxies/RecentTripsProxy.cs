/*
 * Fetches recent trips or traveller statistics for the travellers linked to the current booking
 * file and displays the returned view. The public Display methods read the personal and business
 * titles from the booking file's client file associations, using an empty string when one is
 * absent, along with the current PCC. They then start a BackgroundWorker, but only if the gateway
 * reports a configured provider. DoWork marshals the gateway call onto the terminal control's
 * dispatcher, because the gateway returns a UIElement, and hands the view back in a dictionary
 * under the VIEW key. The completed handler shows the view in a standalone dialog in multi-window
 * layout, or through the smart container area plugin command otherwise.
 */
namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Proxies
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    
    using Fenvato.Smartpoint.Common;
    using Fenvato.Smartpoint.Enterprise.Helpers;
    using Fenvato.Smartpoint.Enterprise.Model;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.PNR;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Plugins.ClientProfileManager.Properties;
    using Fenvato.RecentTripGateway;
    using Fenvato.RecentTripGateway.Models;
    using Fenvato.RecentTripGateway.Models.BookingHistory;
    using Fenvato.RecentTripGateway.Models.TravellerStatistics;
    using BookingHistoryRequestModel = Fenvato.RecentTripGateway.Models.BookingHistory.BookingHistoryRequestModel;
    using BookingHistoryResponseModel = Fenvato.RecentTripGateway.Models.BookingHistory.BookingHistoryResponseModel;
    using TravellerStatisticsRequestModel = Fenvato.RecentTripGateway.Models.TravellerStatistics.TravellerStatisticsRequestModel;
    using TravellerStatisticsResponseModel = Fenvato.RecentTripGateway.Models.TravellerStatistics.TravellerStatisticsResponseModel;
    using Fenvato.TravelData;
    
    /// <summary>
    /// Every gateway access goes through the RecentTripGateway singleton, so all instances of this
    /// proxy share one provider configuration and one configured/not-configured state.
    /// </summary>
    internal sealed class RecentTripsProxy : IRecentTripsProxy
    {
        #region Variables

        /// <summary>
        /// Constants for parameter name
        /// </summary>
        private static class ParameterNameConstants
        {
            /// <summary>
            /// View constant
            /// </summary>
            public const string View = "VIEW";

            /// <summary>
            /// Content constant
            /// </summary>
            public const string Content = "CONTENT";

            /// <summary>
            /// IsDefaultContent constant
            /// </summary>
            public const string IsDefaultContent = "ISDEFAULTCONTENT";
        }

        /// <summary>
        /// The standalone window
        /// </summary>
        private ISmartpointWindow standaloneWindow = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the current recent trip gateway
        /// </summary>
        private RecentTripGateway CurrentRecentTripsGateway
        {
            get
            {
                // Resolved on every access rather than cached, so it always reflects the
                // singleton's current instance.
                return RecentTripGateway.Instance;
            }
        }

        /// <summary>
        /// Gets/sets a value indicating the current recent trip provider configuration.
        /// </summary>
        public ProviderConfiguration ProviderConfiguration
        {
            get
            {
                return this.CurrentRecentTripsGateway.ProviderConfiguration;
            }

            set
            {
                // Writes straight into the shared gateway, so a new configuration immediately
                // changes what IsProviderConfigured reports to the load methods.
                this.CurrentRecentTripsGateway.ProviderConfiguration = value;
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Displays the recent trips.
        /// </summary>
        public void DisplayRecentTrips()
        {
            BookingFile bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            // The first association of personal type supplies the PAR. For example, a booking with
            // only a business association yields par as an empty string and bar as that
            // association's BusinessTitle.
            ClientFileAssociation fileAssociation = bookingFile.ClientFileAssociations.FirstOrDefault(c => c.FileType == ClientFileType.PersonalName);
            string par = (fileAssociation != null) ? fileAssociation.PersonalTitle : String.Empty;

            ClientFileAssociation businessFileAssociation = bookingFile.ClientFileAssociations.FirstOrDefault(c => c.FileType == ClientFileType.BusinessIdentity);
            string bar = businessFileAssociation != null ? businessFileAssociation.BusinessTitle : String.Empty;
            
            // The PCC is read from the active terminal connection at call time, so switching PCC
            // between calls changes the request.
            var currentPCC = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc;

            // Returns at once; the view is displayed later, when the worker completes.
            LoadRecentTripsData(par, bar, currentPCC);
        }

        /// <summary>
        /// Displays the traveller statistics.
        /// </summary>
        public void DisplayTravellerStatistics()
        {
            BookingFile bookingFile = PnrHelper.Instance.RetrieveCurrentBookingFileInfo();
            ClientFileAssociation fileAssociation = bookingFile.ClientFileAssociations.FirstOrDefault(c => c.FileType == ClientFileType.PersonalName);
            string par = fileAssociation != null ? fileAssociation.PersonalTitle : String.Empty;
            
            ClientFileAssociation businessFileAssociation = bookingFile.ClientFileAssociations.FirstOrDefault(c => c.FileType == ClientFileType.BusinessIdentity);
            string bar = businessFileAssociation != null ? businessFileAssociation.BusinessTitle : String.Empty;
            
            // Same PAR, BAR and PCC extraction as DisplayRecentTrips, so both displays query the
            // gateway for the same travellers.
            var currentPCC = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc;

            this.LoadTravellerStatisticsData(par, bar, currentPCC);
        }

        /// <summary>
        /// Determines whether the recent trip gateway is configured
        /// </summary>
        /// <returns>True if it is configured, else false</returns>
        public bool IsProviderConfigured()
        {
            // Plain delegation; the load methods repeat this check themselves, so callers may skip
            // it without a request being sent to an unconfigured provider.
            return this.CurrentRecentTripsGateway.IsProviderConfigured();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Loads the recent trips data.
        /// </summary>
        /// <param name="currentPAR">The current PAR.</param>
        /// <param name="currentBAR">The current bar.</param>
        /// <param name="currentPCC">The current PCC.</param>
        private void LoadRecentTripsData(string currentPAR, string currentBAR, string currentPCC)
        {
            // load recent trips only when the recent trips service is configured 
            if (RecentTripGateway.Instance.IsProviderConfigured())
            {
                // Requests the last 100 trips, and MAR is always sent empty. An unconfigured
                // provider skips the whole block silently, with no message to the user.
                var request = new BookingHistoryRequestModel
                {
                    PCC = currentPCC,
                    MAR = string.Empty,
                    BAR = currentBAR,
                    PAR = currentPAR,
                    NumberOfLastRecentTrips = 100
                };

                // A fresh worker is created per call, so two quick calls run independently and
                // each one displays its own result.
                BackgroundWorker bgWorker = new BackgroundWorker();
                bgWorker.WorkerReportsProgress = true;
                bgWorker.WorkerSupportsCancellation = false;

                // This key must match the one read back in RecentTripsDoWork; changing only one of
                // them makes the dictionary lookup there throw.
                Dictionary<string, object> arguments = new Dictionary<string, object>() { { "RECENT_TRIPS_REQUEST", request } };

                bgWorker.DoWork += new DoWorkEventHandler(this.RecentTripsDoWork);
                bgWorker.RunWorkerCompleted +=
                    new RunWorkerCompletedEventHandler(this.RecentTripsRunWorkerCompleted);

                // DoWork runs on a thread-pool thread. RunWorkerCompleted is raised through the
                // synchronization context captured here, which is the UI thread when this is
                // called from the UI.
                bgWorker.RunWorkerAsync(arguments);
            }
        }

        /// <summary>
        /// Recents the trips do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void RecentTripsDoWork(object sender, DoWorkEventArgs e)
        {
            Dictionary<string, object> parameters = (Dictionary<string, object>)e.Argument;
            BookingHistoryRequestModel recentTripsRequest = (BookingHistoryRequestModel)parameters["RECENT_TRIPS_REQUEST"];

            UIElement view = null;
            // Dispatcher.Invoke is synchronous, so view is assigned before the result dictionary
            // below reads it. The gateway builds a UIElement, which has to be created on the UI
            // thread, so the worker thread mostly waits here.
            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(DispatcherPriority.Render, (Action)(() =>
                {
                    view = RecentTripGateway.Instance.ShowBookingHistory(recentTripsRequest);
                }));

            // Wrapped under the VIEW key, which RecentTripsRunWorkerCompleted casts back to
            // UIElement.
            Dictionary<string, object> recentTripResult = new Dictionary<string, object>() { { ParameterNameConstants.View, view } };
            e.Result = recentTripResult;
        }

        /// <summary>
        /// Creates the pop up.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="title">The title.</param>
        private void CreatePopUp(BookingHistoryRequestModel request, string title)
        {
            UIElement view = null;

            // The title is both passed to the factory and assigned explicitly to the window.
            ISmartpointWindow window = UIHelper.Instance.CreateNewSmartpointWindow(title);
            window.ResizeMode = System.Windows.ResizeMode.NoResize;
            window.Title = title;

            window.Content = (Action)(() =>
                                          {
                                              view = RecentTripGateway.Instance.ShowBookingHistory(request);
                                          });

            window.SizeToContent = SizeToContent.WidthAndHeight;
            // If no active window is reported, the first active WPF window of the application
            // becomes the owner, so CenterOwner has something to centre on.
            window.Owner = UIHelper.Instance.GetActiveWindow();
            if (window.Owner == null)
            {
                window.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            }

            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog is modal and blocks the caller until the window closes, unlike the
            // Show/Activate path used for the standalone dialogs.
            window.ShowDialog();
        }

        /// <summary>
        /// Recently used trips - Run Worker Completed event.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void RecentTripsRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // If DoWork threw, reading e.Result rethrows that error here, so neither display
            // branch runs.
            Dictionary<string, object> result = (Dictionary<string, object>)e.Result;
            UIElement resultView = (UIElement)result[ParameterNameConstants.View];

            // Multi-window layout gets a floating dialog titled with the recent trips resource
            // string; otherwise the view is docked into the smart container area.
            if (UIHelper.Instance.IsMultiWindowLayout)
            {
                ShowStandaloneWindow(resultView, Resource.RECENT_TRIPS_WINDOW_TITLE);
            }
            else
            {
                // A null view is ignored by both display helpers, so a gateway that returns
                // nothing leaves the screen unchanged.
                SetContentInSmartContainerArea(resultView);
            }
        }

        /// <summary>
        /// Loads the traveller statistics data.
        /// </summary>
        /// <param name="currentPAR">The current PAR.</param>
        /// <param name="currentBAR">The current bar.</param>
        /// <param name="currentPCC">The current PCC.</param>
        private void LoadTravellerStatisticsData(string currentPAR, string currentBAR, string currentPCC)
        {
            // Same configuration guard as LoadRecentTripsData; when unconfigured, no busy
            // indicator is shown, because the worker is never started.
            if (this.CurrentRecentTripsGateway.IsProviderConfigured())
            {
                // Unlike the booking history request, there is no trip count, and MAR is again
                // always empty.
                var request = new TravellerStatisticsRequestModel
                {
                    BAR = currentBAR,
                    PAR = currentPAR,
                    MAR = string.Empty,
                    PCC = currentPCC
                };

                BackgroundWorker bgWorker = new BackgroundWorker();
                bgWorker.WorkerReportsProgress = true;
                bgWorker.WorkerSupportsCancellation = false;

                Dictionary<string, object> arguments = new Dictionary<string, object>() { { "TRAVELLER_STATS_REQUEST", request } };

                // Handlers are attached before RunWorkerAsync so the completion event cannot be
                // missed.
                bgWorker.DoWork += this.TravellerStatsDoWork;
                bgWorker.RunWorkerCompleted += this.TravellerStatsRunWorkerCompleted;

                bgWorker.RunWorkerAsync(arguments);
            }
        }

        /// <summary>
        /// Travellers the statistics - Do work event
        /// </summary>
        /// <param name="sender">sender object</param> 
        /// <param name="e">
        /// Do work event arguments
        /// </param> 
        private void TravellerStatsDoWork(object sender, DoWorkEventArgs e)
        {
            // The busy indicator is raised on the UI thread before the request; it must be matched
            // by the HideBusy call in TravellerStatsRunWorkerCompleted.
            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(DispatcherPriority.Render, (Action)(() =>
                {
                    CommonHelper.Instance.ShowBusy(Resource.LOADING_TRAVELLER_STATS);
                }));

            Dictionary<string, object> parameters = (Dictionary<string, object>)e.Argument;
            TravellerStatisticsRequestModel travellerStatisticsRequest = (TravellerStatisticsRequestModel)parameters["TRAVELLER_STATS_REQUEST"];

            UIElement view = null;
            // A second synchronous dispatcher call; the statistics view is built on the UI thread
            // and copied out through the captured local.
            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(DispatcherPriority.Render, (Action)(() =>
                {
                    view = RecentTripGateway.Instance.DisplayTravellerStatistics(travellerStatisticsRequest);
                }));

            Dictionary<string, object> recentTripResult = new Dictionary<string, object>() { { ParameterNameConstants.View, view } };
            e.Result = recentTripResult;
        }

        /// <summary>
        /// Travellers the statistics - Run Worker completed event
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Run worker event arguments</param> 
        private void TravellerStatsRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // HideBusy runs first, so the indicator clears even when reading e.Result rethrows a
            // DoWork error.
            CommonHelper.Instance.HideBusy();

            Dictionary<string, object> result = (Dictionary<string, object>)e.Result;
            UIElement resultView = (UIElement)result[ParameterNameConstants.View];

            // The same layout choice as for recent trips, but the dialog is titled with the
            // traveller statistics resource string, which also serves as its lookup name.
            if (UIHelper.Instance.IsMultiWindowLayout)
            {
                this.ShowStandaloneWindow(resultView, Resource.TRAVELLER_STATS_WINDOW_TITLE);
            }
            else
            {
                SetContentInSmartContainerArea(resultView);
            }
        }

        /// <summary>
        /// Sets the content in smart container area.
        /// </summary>
        /// <param name="contentToDisplay">The content to display.</param>
        private static void SetContentInSmartContainerArea(UIElement contentToDisplay)
        {
            // Null content is dropped, so the container keeps whatever it showed before.
            if (contentToDisplay != null)
            {
                // ISDEFAULTCONTENT is sent as false, marking this view as something other than the
                // container's default content.
                Dictionary<string, object> smartContainerAreaArgumentData = new Dictionary<string, object>
                                                               {
                                                                   { ParameterNameConstants.Content, contentToDisplay },
                                                                   { ParameterNameConstants.IsDefaultContent, false }
                                                               };

                // Pending UI messages are pumped before the content is handed to the plugin
                // command.
                CoreHelper.Instance.DoEvents();
                // The container is reached only through this named plugin command with the CONTENT
                // and ISDEFAULTCONTENT keys; the Dictionary initializer would throw on a duplicate
                // key.
                CoreHelper.Instance.InvokePluginCommand("SMARTCONTAINERAREA_SETCONTENT", smartContainerAreaArgumentData, null);
            }
        }

        /// <summary>
        /// Shows the standalone window.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="windowName">Name of the window.</param>
        private void ShowStandaloneWindow(UIElement view, string windowName)
        {
            if (view != null)
            {
                ISmartDialogWindow smartDialogWindow = null;
                // The lookup is by window name, which is also set as the title below, so a second
                // request with the same title reuses the open dialog rather than opening another.
                smartDialogWindow = UIHelper.Instance.GetSmartDialogWindow(windowName);

                // An existing dialog with the same title is reused, with the new view as its
                // content.
                if (smartDialogWindow == null)
                {
                    smartDialogWindow = UIHelper.Instance.CreateNewSmartDialogWindow(windowName);
                    smartDialogWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
                    smartDialogWindow.SizeToContent = SizeToContent.WidthAndHeight;
                    // With SizeToContent on both axes, this cap keeps a tall view from growing the
                    // dialog beyond the primary screen height.
                    smartDialogWindow.MaxHeight = SystemParameters.PrimaryScreenHeight;
                    
                    smartDialogWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // The owner is derived from the terminal control's window, so the dialog stays
                    // tied to the terminal rather than to whichever window is active.
                    smartDialogWindow.Owner = UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentTEControl.SmartTerminalWindow);
                    smartDialogWindow.Title = windowName;
                }

                // Runs for both new and reused dialogs, so a reused dialog's previous view is
                // replaced.
                smartDialogWindow.Content = view;

                this.ShowPanel(smartDialogWindow);
            }
        }

        /// <summary>
        /// Shows the panel
        /// </summary>
        /// <param name="window">The smart dialog window</param>
        private void ShowPanel(ISmartDialogWindow window)
        {
            // A hidden dialog is shown; one that is already visible is activated instead, bringing
            // it to the front without reopening it.
            if (!window.IsVisible)
            {
                window.Show();
            }
            else
            {
                window.Activate();
            }
        }

        #endregion
    }
}
