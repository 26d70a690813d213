using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.HybridCommonModule.Wrappers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Banner;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Extensions;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Views;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using System.Windows.Controls;
using Fenvato.TravelData;
using System.Linq;
using Logging = Fenvato.Logging;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
    /// <summary>
    /// Decides whether the direct-offer feature applies to a launch source, and uses that decision
    /// to add or remove the booking-screen banner and to open the cloud web app.
    /// </summary>
    public class SmartpointCloudFacade : ISmartpointCloudFacade
    {
        private readonly IFeatureChecker featureChecker;
        private readonly IPluginHelperWrapper pluginHelper;
        private readonly IPnrHelperWrapper pnrHelper;
        public SmartpointCloudFacade(IFeatureChecker featureChecker, IPluginHelperWrapper pluginHelper, IPnrHelperWrapper pnrHelper)
        {
            this.featureChecker = featureChecker;
            this.pluginHelper = pluginHelper;
            this.pnrHelper = pnrHelper;
        }

        /// <summary>
        /// Determines whether the feature is enabled based on the provided parameters.
        /// It also checks and validates the enablement of other files or features such as booking file display.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(Dictionary<string, object> parameters)
        {
            string source = ExtractSource(parameters);
            if (string.IsNullOrEmpty(source))
            {
                return false;
            }

            // An empty mapping means the source has no feature of its own, so the request is
            // treated as disabled rather than falling back to a default feature.
            string featureName = source.ToFeatureName(parameters);
            if(string.IsNullOrEmpty(featureName))
            {
                Tracing.LogWarning($"Feature mapping not found for source: {source}");
                return false;
            }

            Tracing.LogInformation($"Source to feature : {source} -> {featureName}");
            bool isEnabled = featureChecker.IsFeatureEnabled(featureName);
            Tracing.LogInformation($"Feature '{featureName}' enabled: {isEnabled}");
            if (!isEnabled)
            {
                // Since no feature is enabled, no need to check further.
                return isEnabled;
            }

            // Fetched before the display flag is known, so a host-command source may pay for a
            // booking file refresh even when no second flag turns out to apply.
            var currentBookingFile = GetBookingFile(source);
            string bookingFileFeatureDisplayFlag = LaunchPointExtensions.GetBookingFileDisplayFeatureFlag(source, parameters);
            Tracing.LogInformation($"Booking file display feature flag for source '{source}': '{bookingFileFeatureDisplayFlag}'");
            // With no display flag for this source, the first feature alone decides the result.
            if (string.IsNullOrEmpty(bookingFileFeatureDisplayFlag))
            {
                // No additional check needed
                return isEnabled;
            }
            bool bookingFileFeatureEnabled = featureChecker.IsFeatureEnabled(bookingFileFeatureDisplayFlag);
            if(!bookingFileFeatureEnabled)
            {
                // The feature will be 1002 which is not a segment specific feature. 
                Tracing.LogInformation($"Booking file display feature '{bookingFileFeatureDisplayFlag}' is disabled. Overall feature enabled.");
                return isEnabled;
            }
            // Stays false for a null or segment-less booking file, so an empty booking file never
            // suppresses the feature.
            bool isOnlyNdcAirSegments = false;
            if (currentBookingFile?.Segments?.Any() == true)
            {
                // Non-air segments are filtered out before All and at least one air segment is
                // required, so a file of only hotel or car segments yields false. "N" or "S" from GetAirNDCInd, or an "N" read through
                // reflection, counts as direct-offer content.
                isOnlyNdcAirSegments =  currentBookingFile.Segments
                                            .OfType<AirSegment>()
                                            .All(s =>   "N".IsSameAs(s.GetAirNDCInd()) || 
                                                        "S".IsSameAs(s.GetAirNDCInd()) || 
                                                        s.HasAirNdcIndicator()) &&
                                            currentBookingFile.Segments.OfType<AirSegment>().Any();
            }
            Tracing.LogInformation($"Booking file is only NDC_Air segments: {isOnlyNdcAirSegments}");
            
            // When the display flag is on and every air segment is already direct-offer content,
            // the feature is reported off, which also removes any banner.
            if(isOnlyNdcAirSegments)
            {
                Tracing.LogInformation($"Booking file has segments. Feature '{bookingFileFeatureDisplayFlag}' is enabled. Overall feature disabled.");
                return false;
            }
            return isEnabled;
        }
        private BookingFile GetBookingFile(string source)
        {
            var bf = pnrHelper.GetCurrentBookingFile();
            // A null segment list or one with entries is used as it stands. Only an empty list
            // triggers a refresh.
            if(bf?.Segments == null || bf.Segments.Any())
            {
                // Booking file is cached or, 
                // Changes have been made with MO or MA, but not refreshed explicitly.
            }
            else
            {
                // Booking file segments are empty. Trying to refresh the booking file in case any changes 
                // were made with MO or MA commands without refreshing the booking file.
                // This is much expensive call than pnrHelper.GetCurrentBookingFile(). 
                // Only used in this scenario.
                if (source?.StartsWith(Properties.Resources.HostCommand, StringComparison.OrdinalIgnoreCase) == true)
                {
                    // Refreshes through the static helper instance rather than the injected
                    // wrapper, then re-reads the booking file through the wrapper below.
                    PnrHelper.Instance.RefreshCurrentBookingFile();
                }
            }
            // Read again so a refresh above is reflected in the returned booking file.
            return pnrHelper.GetCurrentBookingFile(); 
        }
        private LaunchRouteConfig GetLaunchRouteConfig(Dictionary<string, object> parameters)
        {
            string source = ExtractSource(parameters);
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            var launchRoute = source.ToLaunchRoute(parameters);
            Tracing.LogInformation($"Source to route key : {source} -> {launchRoute?.LaunchRouteKey ?? string.Empty}");
            return launchRoute;
        }

        private static string ExtractSource(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                Tracing.LogWarning("No parameters provided for launching Smartpoint Cloud.");
                return string.Empty;
            }

            // A source whose ToString is empty is treated the same as a missing key. A null value
            // stored under "source" throws here.
            if (!parameters.ContainsKey("source") || string.IsNullOrEmpty(parameters["source"].ToString()))
            {
                Tracing.LogWarning("Feature parameter is missing. Cannot launch Smartpoint Cloud.");
                return string.Empty;
            }
            return parameters["source"].ToString();
        }


        /// <summary>
        /// This function is used to launch Smartpoint Cloud hosted web app 
        /// with launch route like: the trip summary page.
        /// windows application will be invoked and then
        /// the browser will launch the bow the windows application.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Dictionary<string, object> TryLaunch(Dictionary<string, object> parameters)
        {
            // Launching is gated by the same check as the banner, including the all-direct-offer
            // rule.
            if (!IsFeatureEnabled(parameters))
            {
                Tracing.LogWarning("Feature is not enabled. Cannot launch Smartpoint Cloud.");
                return PluginResult.Failure();
            }
            return LaunchSpc(parameters);
        }

        /// <summary>
        /// This function is used see if we can add a banner to view. 
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Dictionary<string, object> TryAddBanner(Dictionary<string, object> parameters)
        {
            object view = null;
           
            // First handle branch conditions of view parameter.
            if(parameters?.TryGetValue("view", out view) == false || view == null)
            {
                if (!IsFeatureEnabled(parameters))
                {
                    Tracing.LogWarning("Feature is not enabled. No view to clean up.");
                    return PluginResult.Failure();
                }
                Tracing.LogWarning("View parameter is missing. Adding banner to new paragraph.");
                // The banner goes into a new, detached paragraph, which the caller gets back under
                // the "banner" key.
                return AddBanner(parameters, new Paragraph());
            }

            // If feature is not enabled, attempt to remove any existing banners and return.
            if (!IsFeatureEnabled(parameters))
            {
                Tracing.LogWarning("Feature is not enabled. Attempting to remove any existing banners.");
                // Attempt to remove any existing banners
                if (view is UIElement uiElement)
                {
                    return RemoveExistingBanner(uiElement);
                }
                Tracing.LogInformation("Feature disabled for non-UIElement view. No cleanup needed.");
                return PluginResult.Failure();
            }

            // if view is Paragraph, add banner to the paragraph
            if (view is Paragraph paragraph)
            {
                Tracing.LogInformation("Adding banner to paragraph.");
                return AddBanner(parameters, paragraph);
            }
            
            // if view is UIElement, add banner to the UIElement
            if (view is UIElement element)
            {
                Tracing.LogInformation("Adding banner to UIElement.");
                return AddBanner(parameters, element);
            }

            Tracing.LogWarning("Unsupported view type. Cannot show banner.");
            return PluginResult.Failure();
            
        }
        private Dictionary<string, object> AddBanner(Dictionary<string, object> parameters, UIElement uiElement)
        {
            if(uiElement == null) return PluginResult.Failure();

            // A DockPanel passed in as the view is taken as already wrapped, so no second banner
            // is added.
            if(uiElement is DockPanel)
            {
                Tracing.LogInformation("Element already a DockPanel. Skipping banner wrap.");
                // Another converter may have ran before us and banner is already there.
                return PluginResult.Failure();
            }

            if (!(uiElement is ContentControl contentControl))
            {
                Tracing.LogWarning("UIElement is not a ContentControl. Cannot add banner.");
                return PluginResult.Failure();
            }
            
            // Get the Content.  This function will be supported for all FlowDocumentViews and sub-panels..  
            // but that means we need to limit banners to 1 per parent flowdocument  Something to increase complexity.
            NdcBannerView banner = NdcBannerFactory.Create(this, parameters);
            banner.HorizontalAlignment = HorizontalAlignment.Left;
            banner.VerticalAlignment = VerticalAlignment.Top;

            // Get Content of control.  If this is not a Docpanel, we will wrap the contenr
            object content = contentControl.Content;
       
            // An existing DockPanel is reused. Any earlier banner is removed first, so one panel
            // holds at most one banner.
            if (content is DockPanel existingDockPanel)
            {
                // remove any exiosiing banners
                RemoveExistingBannerFromDockPanel(existingDockPanel);

                // Existing DOckPanel.  Assumption will be if this exists, it is not
                // fill last child so we can make it a child with positining.
                existingDockPanel.LastChildFill = true;
                DockPanel.SetDock(banner, Dock.Top);
                // Inserting at index 0 keeps the original last child last, so LastChildFill still
                // makes it fill the remaining space.
                existingDockPanel.Children.Insert(0, banner);
                return PluginResult.Success();
            }
            else
            {
                var dockPanel = new DockPanel { LastChildFill = true };
                DockPanel.SetDock(banner, Dock.Top);
                dockPanel.Children.Add(banner);

                // instead of trying to to add to the contents, clear the controls content and
                // place into a dockpanel
                contentControl.Content = null;

                // add content back to content control
                if (content is UIElement element)
                {
                    dockPanel.Children.Add(element);
                }
                else if (content != null)
                {
                    // Content can be anything such as string, object, etc.
                    dockPanel.Children.Add(new TextBlock { Text = content.ToString() });
                }
                // Result shape is DockPanel[banner docked top, original content filling the rest].
                contentControl.Content = dockPanel;
            }
            return PluginResult.Success();
        }
        /// <summary>
        /// Reports success whenever the view is a ContentControl, even if nothing was removed.
        /// Failure means the view could not be inspected.
        /// </summary>
        private Dictionary<string, object> RemoveExistingBanner(UIElement uiElement)
        {
            if (uiElement == null)
            {
                Tracing.LogWarning("UIElement is null. Cannot remove banner.");
                return PluginResult.Failure();
            }
            
            if (!(uiElement is ContentControl contentControl))
            {
                Tracing.LogWarning("UIElement is not a ContentControl. Cannot remove banner.");
                return PluginResult.Failure();
            }
            
            var content = contentControl.Content;
            if (content is DockPanel existingDockPanel)
            {
                var removed = RemoveExistingBannerFromDockPanel(existingDockPanel);
                if (removed)
                {
                    Tracing.LogInformation("Existing banner removed successfully.");
                    return PluginResult.Success();
                }
                else
                {
                    Tracing.LogInformation("No existing banner found to remove.");
                    return PluginResult.Success();
                }
            }

            Tracing.LogInformation("ContentControl does not contain a DockPanel. No banner to remove.");
            return PluginResult.Success();
        }
        private bool RemoveExistingBannerFromDockPanel(DockPanel dockPanel)
        {
            if (dockPanel == null)
            {
                return false;
            }

            NdcBannerView existingBanner = null;
            // Only the first banner found is removed. The add path keeps at most one per panel.
            foreach (var child in dockPanel.Children)
            {
                if (child is NdcBannerView banner)
                {
                    existingBanner = banner;
                    break;
                }
            }

            if (existingBanner != null)
            {
                // Removal happens after the loop, because changing Children while enumerating
                // would invalidate the enumerator.
                dockPanel.Children.Remove(existingBanner);
                Tracing.LogInformation("Existing banner found and removed from DockPanel.");
                return true;
            }

            Tracing.LogInformation("No existing banner found in DockPanel.");
            return false;
        }
        /// <summary>
        /// Replaces the whole terminal content with a new document that holds only the banner.
        /// </summary>
        private Dictionary<string, object> AddBanner(Dictionary<string, object> parameters, TEControl teControl)
        {
            // Create the inline container with the banner
            var container = new System.Windows.Documents.InlineUIContainer(CreateNdcBanner(parameters));

            // Set the terminal content using UIHelper
            UIHelper.Instance.SetTerminalContent(teControl, new FlowDocument(new Paragraph(container)), true);
            return PluginResult.Success();
        }

        private Dictionary<string, object> AddBanner(Dictionary<string, object> parameters, Paragraph paragraph)
        {

            // Create an InlineUIContainer to hold the custom UI element
            InlineUIContainer container = new InlineUIContainer(CreateNdcBanner(parameters));

            // Insert the container into the paragraph at the beginning
            if (paragraph.Inlines.FirstInline != null)
            {
                paragraph.Inlines.InsertBefore(paragraph.Inlines.FirstInline, container);
            }
            else
            {
                paragraph.Inlines.Add(container);
            }

            return PluginResult.Success(new KeyValuePair<string, object>("banner", paragraph));
        }

        private NdcBannerView CreateNdcBanner(Dictionary<string, object> parameters)
        {
            return NdcBannerFactory.Create(this, parameters);
        }

        private Dictionary<string, object> LaunchSpc(Dictionary<string, object> parameters)
        {
            try
            {
                LaunchRouteConfig launchRoute = GetLaunchRouteConfig(parameters);
                // A source with no route mapping fails without opening any window.
                if(launchRoute == null || string.IsNullOrEmpty(launchRoute.LaunchRouteKey))
                {
                    Tracing.LogWarning("Route key is empty. Cannot launch Smartpoint Cloud.");
                    return PluginResult.Failure();
                }
                pluginHelper.ShowWindow(launchRoute.LaunchRouteOption, true, launchRoute.LaunchRouteKey, "");
                // The usage event is recorded only after ShowWindow returns without throwing.
                LaunchedSuccessfully(parameters);
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, "An error occurred while launching Smartpoint Cloud");
                return PluginResult.Failure();
            }
            return PluginResult.Success("result", true);
        }

        /// <summary>
        /// Falls back to the shared telemetry category when the source is absent or empty.
        /// Otherwise the event name is derived from the source.
        /// </summary>
        static void  LaunchedSuccessfully(Dictionary<string, object> parameters)
        {
            string eventName;
            // Prefer the source parameter if available
            if (parameters != null && parameters.TryGetValue("source", out var sourceObj) && sourceObj != null)
            {
                var sourceString = sourceObj.ToString();
                eventName = string.IsNullOrEmpty(sourceString)
                    ? NonLocalizableTelemetryResources.NdcTelemetryCategory
                    : sourceString.ToEventName(parameters);
            }
            else
            {
                // If no source, use default event name
                eventName = NonLocalizableTelemetryResources.NdcTelemetryCategory;
            }
            ApplicationsInsightsTraceListenerWrapper.TraceEvent(
                        message: "SPC launched successfully",
                        eventType: Logging.TraceCustomEvent.EventType.User,
                        eventCategory: eventName,
                        eventLabel: Properties.Settings.Default.BrowserId);
        }
    }
}
