/*
 * Hooks advertisement display into a terminal host: it answers plug-in commands, listens to
 * terminal send, response and connection events, and shows ads in a panel. Sign-on ads are built
 * from the agency settings on the UI thread, fetched on a background task, then pushed back
 * through the terminal's dispatcher. Search and sell ads are routed by parameter key to an
 * AdContextBuilder. The controller's CurrentPCC is the shared state that suppresses repeat sign-on
 * fetches, and sign-off commands reset it so the next sign-on loads ads again.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Fenvato.CrypticConverter;
using Fenvato.Smartpoint.Advertisement.Builders;
using Fenvato.Smartpoint.Advertisement.Helper;
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.Smartpoint.Advertisement.ViewModels;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Advertisement;
using Fenvato.TravelData.Search;
using Gds = Fenvato.TravelData.Gds;

namespace Fenvato.Smartpoint.Advertisement
{
    [SmartPointPlugin(Id = "{F093750A-E042-4D1C-89D8-C59E0A265667}", Organisation = "{0613EB37-52BB-4B9E-9F8A-1447CA70634D}", Developer = "Alex Morgan", Company = "Fenvato, Inc", Description = "This Plugin implements an Advertisement")]
    public class Advertisement : HostPlugin
    {
        /// <summary>
        /// Matches a whole entry of SV, HL or AH* followed by exactly one character that is A or a
        /// digit, in any letter case, so "SVA", "hl3" and "AH*0" match while "SV12" or "AH1" do
        /// not.
        /// </summary>
        private static readonly Regex CmdParser = new Regex(@"^(SV|HL|AH[*])[A0-9]{1}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Implements a plug-in method
        /// </summary>
        public override void Execute()
        {
            // Publishes the flag before the ready event so that other plug-ins can see the plug-in
            // is loaded even before terminal handlers are attached.
            CoreHelper.Instance.StoreValueInGeneralStorage("IsAdvertisementPlugginPresent", true);
            // Terminal events are subscribed only once the host reports ready; none of the
            // handlers below run before that point.
            CoreHelper.Instance.OnSmartpointReady += delegate
            {
                CoreHelper.Instance.TerminalCommunication.OnTerminalPreSend += OnTerminalPreSend;
                CoreHelper.Instance.TerminalCommunication.OnTerminalResponse += TerminalCommunicationTerminalResponse;
                CoreHelper.Instance.TerminalCommunication.OnTerminalConnectionSuccessful += OnTerminalConnectionSuccessful;
            };
        }

        [PluginInvokedMethod(Command = "REFERSHADVERTISEMENTSIGNOFF")]
        public Dictionary<string, object> RefreshAdvertisementsSignOff(IPlugin pluginSender, Dictionary<string, object> parameter)
        {
            // Clearing the cache and blanking CurrentPCC lets the early return in GetSignonAds
            // pass on the next sign-on, even when the same PCC signs on again.
            AdViewLoader.ClearHostCache();
            AdControllerFactory.GetController().CurrentPCC = string.Empty;
            AdViewLoader.ShowHideAds(null, true);
            return null;
        }

        [PluginInvokedMethod(Command = "CLEARGRAPHICALADS")]
        public Dictionary<string, object> ClearGraphicalAds(IPlugin pluginSender, Dictionary<string, object> parameter)
        {
            AdViewLoader.ClearAgentalertGraphicalAds();
            return null;
        }

        [PluginInvokedMethod(Command = "GETADVERTISEMENTS")]
        public Dictionary<string, object> GetAdvertisements(IPlugin pluginSender, Dictionary<string, object> parameter)
        {
            // Service bureau sessions get no ads from this command; their sign-on ads come from
            // the "SVA" response handler instead.
            if (AdHelper.IsServiceBureau())
            {
                return null;
            }

            // Reading Count means a null dictionary throws here. Only the first matching key in
            // this order is served, so a dictionary holding both "HotelSearch" and "CarSearch"
            // yields hotel ads only; an empty dictionary means sign-on ads.
            if (parameter.Count > 0)
            {
                if (parameter.ContainsKey("AirSearchOutBound"))
                {
                    GetAirAdvertisement(parameter);
                }
                else if (parameter.ContainsKey("HotelSearch"))
                {
                    GetHotelAdvertisement(parameter);
                }
                else if (parameter.ContainsKey("CarSearch"))
                {
                    GetCarAdvertisement(parameter);
                }
                else if (parameter.ContainsKey("CarSell"))
                {
                    GetCarSellAdvertisement(parameter);
                }
                else if (parameter.ContainsKey("AirSellOutBound"))
                {
                    GetAirSellAdvertisement(parameter);
                }
                else if (parameter.ContainsKey("AirShopOutBound"))
                {
                    GetAirShopAdvertisement(parameter);
                }
            }
            else
            {
                GetSignonAds();
            }

            return null;
        }

        private static bool CheckCommand(string command, Gds gds)
        {
            // Both the pattern and the host matter: "SVA" on a Worldspan connection returns false
            // and is left to the normal send path.
            return CmdParser.Match(command).Success &&
                !(gds == Gds.Worldspan);
        }

        private void OnTerminalPreSend(object sender, TerminalEventArgs e)
        {
            try
            {
                var terminalEntry = e.TerminalEntry;
                // A matching entry is sent here directly and its answer is rendered as formatted
                // ad text, replacing the host's usual output.
                if (CheckCommand(terminalEntry, e.TEControl.Gds))
                {
                    var response = e.TEControl.Connection.SendEntry(terminalEntry);
                    var formatter = new LoginDmoTextAdFormatter();
                    formatter.Response = response;
                    UIHelper.Instance.ClearTextAfterActiveSOM(e.TEControl);
                    var adResponse = formatter.ParseLogOnAdvertisementText();
                    UIHelper.Instance.SetTerminalContent(e.TEControl, adResponse, true);

                    //ProcessAutoHighlight
                    UIHelper.Instance.AutoHighlight(e.TEControl.TerminalRTB.Document);
                    // Marking the event handled and blanking the entry keeps the terminal from
                    // sending the same command a second time after this handler has already sent
                    // it.
                    e.Handled = true;
                    CoreHelper.Instance.StoreValueInGeneralStorage("CurrentPlugin", "0990.00.Fenvato.Smartpoint.Advertisement");
                    e.TerminalEntry = string.Empty;
                }
            }
            catch (Exception)
            {
                // On failure the terminal history is updated and the content cleared, then the
                // exception is rethrown to the caller.
                UIHelper.Instance.UpdateHistoryAndClearContent(e.TEControl, true);
                throw;
            }
            finally
            {
                // Runs on success, on failure and for entries that do not match, so the window
                // always returns to its ready state.
                e.TEControl.SmartTerminalWindow.ShowReady();
            }
        }

        private void OnTerminalConnectionSuccessful(object sender, TerminalEventArgs e)
        {
            // An empty dictionary steers GetAdvertisements to the sign-on branch, unless the
            // session is a service bureau.
            GetAdvertisements(this, new Dictionary<string, object>());
        }

        private void TerminalCommunicationTerminalResponse(object sender, TerminalEventArgs e)
        {
            // Covers the case GetAdvertisements skips: service bureau sessions load sign-on ads
            // after an "SVA" response.
            if (e.TerminalEntry == "SVA" && AdHelper.IsServiceBureau())
            {
                GetSignonAds();
            }

            // Both sign-off forms clear cached ads and reset the panel. Unlike the sign-off
            // plug-in command, this does not blank CurrentPCC.
            if (e.TerminalEntry == "SOF" || e.TerminalEntry == "SOF/")
            {
                AdViewLoader.ClearHostCache();
                AdViewLoader.ShowHideAds(null, true);
            }
        }

        private void GetSignonAds()
        {
            var posPcc = UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentAgencyInformation.Identifier;
            var key = AdViewLoader.GetKey();
            // Skips fetching when this key already has a sign-on status and the key without its
            // first two characters equals the PCC; the panel is only switched. The key needs at
            // least two characters, or Substring throws.
            if (AdViewLoader.PccSignonStatus != null && AdViewLoader.PccSignonStatus.ContainsKey(key) && key.Substring(2) == posPcc)
            {
                AdViewLoader.ManageAdsOnAreaSwitch();
                return;
            }

            // Criteria are built on the calling thread from the current connection, before the
            // background task reads them.
            var agentPosCriteria = AdContextInterpreter.PopulateContextDefaults(UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings);
            // A "P" indicator in any letter case adds the account and platform criteria; any other
            // value leaves only the defaults.
            if (UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentAgencyInformation.AAAandAATInformation.GraphicalAdsInd.Equals("P", System.StringComparison.InvariantCultureIgnoreCase))
            {
                agentPosCriteria.Add(new AdSearchCriterion("NatAcct", UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentAgencyInformation.AAAandAATInformation.NALAccCode));
                agentPosCriteria.Add(new AdSearchCriterion("MnaAcct", UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentAgencyInformation.AAAandAATInformation.MulNATAccCode));
                agentPosCriteria.Add(new AdSearchCriterion("Platform", "PG"));
            }

            var adTask = new System.Threading.Tasks.Task(() =>
            {
                var adController = AdControllerFactory.GetController();
                // The context is reset before the PCC comparison, so even a skipped repeat clears
                // the controller's context.
                adController.ResetContext();

                // avoid dispatching ad content if the pcc is same as the ad controller's
                if (adController.CurrentPCC == posPcc)
                {
                    return;
                }

                // CurrentPCC is set before the disable check. A second call for the same PCC, for
                // example "ABC" twice, then returns early whether or not ads were shown the first
                // time.
                adController.CurrentPCC = posPcc;

                if (!adController.ShouldDisableAds)
                {
                    adController.RegisterAdFormat(AdFormat.Teaser);
                    adController.UpdateContext(agentPosCriteria, false, null);
                    var ads = adController.GetRelevantAds();

                    // The panel is a UI element, so it is updated through the terminal's
                    // dispatcher rather than from the task thread.
                    UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => AdViewLoader.ShowHideAds(new AdPanelViewModel(ads, adController.GetAdLoader("Global").GetAdProvider()), true)));
                    AdController.UpdateGlobalContext(agentPosCriteria);
                }
                else
                {
                    // When ads are disabled the panel is still refreshed, using a null ad list
                    // with the global provider.
                    UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => AdViewLoader.ShowHideAds(new AdPanelViewModel(null, adController.GetAdLoader("Global").GetAdProvider()), true)));
                }
            });
            adTask.Start();
        }

        private void GetAirAdvertisement(Dictionary<string, object> parameter)
        {
            if (parameter.ContainsKey("AirSearchOutBound"))
            {
                var adContextBuilder = new AdContextBuilder();
                var outBoundAirSearch = (AirAvailabilityCrypticRequest)parameter["AirSearchOutBound"];
                // The inbound key must be present alongside the outbound one, or the indexer
                // throws KeyNotFoundException.
                var inboundAirSearch = (AirAvailabilityCrypticRequest)parameter["AirSearchInBound"];
                adContextBuilder.UpdateAdContextForSearchViewModel(outBoundAirSearch, inboundAirSearch, parameter);
            }
        }

        private void GetHotelAdvertisement(Dictionary<string, object> parameter)
        {
            if (parameter.ContainsKey("HotelSearch"))
            {
                var adContextBuilder = new AdContextBuilder();
                var hotelSearch = (HotelSearch)parameter["HotelSearch"];
                // Hotel, car and car-sell searches pass null as the second argument because they
                // have no return leg.
                adContextBuilder.UpdateAdContextForSearchViewModel(hotelSearch, null, parameter);
            }
        }

        private void GetCarAdvertisement(Dictionary<string, object> parameter)
        {
            if (parameter.ContainsKey("CarSearch"))
            {
                var adContextBuilder = new AdContextBuilder();
                var carSearch = (CarAvailabilitySearch)parameter["CarSearch"];
                adContextBuilder.UpdateAdContextForSearchViewModel(carSearch, null, parameter);
            }
        }

        private void GetCarSellAdvertisement(Dictionary<string, object> parameter)
        {
            if (parameter.ContainsKey("CarSell"))
            {
                var adContextBuilder = new AdContextBuilder();
                var carSell = (CarRentalSegment)parameter["CarSell"];
                adContextBuilder.UpdateAdContextForSearchViewModel(carSell, null, parameter);
            }
        }

        private void GetAirSellAdvertisement(Dictionary<string, object> parameter)
        {
            if (parameter.ContainsKey("AirSellOutBound"))
            {
                var adContextBuilder = new AdContextBuilder();
                var outBoundAirSell = (AirSegment)parameter["AirSellOutBound"];
                // The inbound sell entry is read unconditionally, so "AirSellInBound" must exist
                // in the dictionary.
                var inboundAirSell = (AirSegment)parameter["AirSellInBound"];
                adContextBuilder.UpdateAdContextForSearchViewModel(outBoundAirSell, inboundAirSell, parameter);
            }
        }

        private void GetAirShopAdvertisement(Dictionary<string, object> parameter)
        {
            if (parameter.ContainsKey("AirShopOutBound"))
            {
                var adContextBuilder = new AdContextBuilder();
                var outBoundAirSearch = (AirAvailabilitySearch)parameter["AirShopOutBound"];
                // As with the other air paths, "AirShopInBound" must be present even when there is
                // no return search.
                var inboundAirSearch = (AirAvailabilitySearch)parameter["AirShopInBound"];
                adContextBuilder.UpdateAdContextForSearchViewModel(outBoundAirSearch, inboundAirSearch, parameter);
            }
        }
    }
}
