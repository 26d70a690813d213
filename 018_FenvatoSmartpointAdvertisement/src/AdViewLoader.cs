/*
 * Turns advertisement data into agent-alert image messages on the terminal control and remembers
 * the last ad panel shown for each host-and-PCC key, so that it can be replayed when the user
 * switches work areas. HandleTeaserAds first clears earlier graphical ads and then builds messages
 * straight from AdInfo records. ShowHideAds builds them from an AdPanelViewModel, and
 * ManageAdsOnAreaSwitch feeds it the panel cached for the current key. Two static dictionaries,
 * _lastAdvertisement and PccSignonStatus, share the GetKey format, a host code followed by the
 * PCC, whose first two characters are read back as the host code. ClearHostCache drops the current
 * host's entries and sets _isSignOffExecuted, which makes the next ShowHideAds skip recording
 * sign-on status once. Image conversion, button text and the push into the alert collection run
 * inside synchronous Dispatcher.Invoke calls on the terminal control's dispatcher.
 */
namespace Fenvato.Smartpoint.Advertisement
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    using Fenvato.Logging;
    using Fenvato.Smartpoint.Advertisement.Helper;
    using Fenvato.Smartpoint.Advertisement.Properties;
    using Fenvato.Smartpoint.Helpers;
    using Fenvato.Smartpoint.Helpers.AgentAlerts;
    using Fenvato.Smartpoint.Helpers.Cache;
    using Fenvato.Smartpoint.Helpers.Core;
    using Fenvato.Smartpoint.Helpers.PNR;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.TravelData.Advertisement;
    using Fenvato.Smartpoint.Advertisement.ViewModels;

    /// <summary>
    /// Handle Image ads for Area switched area
    /// </summary>
    public static class AdViewLoader
    {
        #region Fields

        /// <summary>
        /// The logger
        /// </summary>
        private static ILogger _logger = new TraceLogger(LoggerType.File);

        #endregion
        
        #region Properties

        /// <summary>
        /// Stores if sign in response contain pcc or not
        /// </summary>
        public static Dictionary<string, bool> PccSignonStatus { get; private set; }

        #endregion

        #region Functions

        /// <summary>
        /// Manages the display of the last cached Teaser Ads in each AreaSwitch
        /// </summary>
        /// <param name="ads">ads parameter</param>
        /// <param name="adsProvider">The advertisements provider.</param>
        public static void HandleTeaserAds(IEnumerable<AdInfo> ads, IAdProvider adsProvider)
        {
            // Deletes the messages tagged "GraphicalAds" and unchecks the PNR viewer's alert
            // control before anything else runs, so teaser ads from an earlier call do not pile
            // up; this happens even when the hidden check below then skips the rest.
            ClearAgentalertGraphicalAds();

            // The stored value is cast to bool only when it is non-null; a missing
            // "SmartpointIsHide" entry counts as not hidden, so ads are processed.
            if (CoreHelper.Instance.GetObjectFromGeneralStorage("SmartpointIsHide") == null || !(bool)CoreHelper.Instance.GetObjectFromGeneralStorage("SmartpointIsHide"))
            {
                // This panel view model is built from the same ads only so it can be cached for
                // area-switch replay; the messages pushed below are built separately from each
                // AdInfo.
                AdPanelViewModel adsPanelViewModel = new AdPanelViewModel(ads, adsProvider);
                
                // An empty panel is not cached, so a panel already cached for this host and PCC
                // survives and can still be replayed.
                if (adsPanelViewModel.AdView.Count > 0)
                {
                    CacheLastAdvertisement(adsPanelViewModel);
                }
                
                // A null ads sequence pushes no messages.
                if (ads != null)
                {
                    foreach (AdInfo adinfo in ads)
                    {
                        // Unnamed ads are skipped, as is any ad whose lowercased name contains
                        // "house-nfd"; for example "HOUSE-NFD-01" is skipped.
                        if (!string.IsNullOrEmpty(adinfo.Name) && !adinfo.Name.ToLower().Contains("house-nfd"))
                        {
                            AgentAlertMessage mess = new AgentAlertMessage();
                            
                            // GetBitmap yields null for empty content or bytes that do not decode
                            // as an image, and such an ad gets a message with no image.
                            AdViewModel adsViewModel = new AdViewModel(adsProvider)
                            {
                                Ad = adinfo,
                                AdImage = adinfo.GetBitmap(),
                                AdRcbCarrier = adinfo.AdRcbCarrier,
                                AdRcbButtonText = adinfo.AdRcbButtonText
                            };

                            // The conversion to a WPF BitmapSource runs on the control's
                            // dispatcher so the image is created on that thread.
                            if (adsViewModel.AdImage != null)
                            {
                                UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                    System.Windows.Threading.DispatcherPriority.Normal,
                                    new Action(
                                    delegate
                                    {
                                        mess.Image = LoadBitmap(adsViewModel.AdImage);
                                    }));
                            }

                            // Button precedence: a carrier value wins, otherwise an external URL,
                            // otherwise a rate-based banner text; exactly one of these three
                            // branches sets the button fields.
                            if (!string.IsNullOrEmpty(adsViewModel.AdRcbCarrier))
                            {
                                UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                    System.Windows.Threading.DispatcherPriority.Normal,
                                    new Action(
                                    delegate
                                    {
                                        mess.AdRcbCarrier = adsViewModel.AdRcbCarrier;
                                        mess.AdRcbButtonText = adsViewModel.AdRcbButtonText;
                                    }));
                            }
                            else if (!string.IsNullOrEmpty(adsViewModel.Ad.ExtUrl))
                            {
                                UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                    System.Windows.Threading.DispatcherPriority.Normal,
                                    new Action(
                                    delegate
                                    {
                                        mess.AdRcbButtonText = adsViewModel.AdRcbButtonText;
                                        mess.ExtUrl = adsViewModel.Ad.ExtUrl;
                                    }));
                            }
                            else
                            {
                                // Example: a status equal to AVAILABLE_TEXT ignoring case, with
                                // rate "120" and currency "USD", gives BOOK_RATE_NOW followed by "
                                // 120 USD"; any other status with a rate uses CHCK_AVAIL_RTS_FRM
                                // instead; with no rate the text stays empty.
                                string bannerText = string.Empty;
                                if (string.Equals(adsViewModel.Ad.Status, Resources.AVAILABLE_TEXT, StringComparison.InvariantCultureIgnoreCase)
                                    && !string.IsNullOrEmpty(adsViewModel.Ad.Rate))
                                {
                                    bannerText = Resources.BOOK_RATE_NOW + " " + adsViewModel.Ad.Rate + " " + adsViewModel.Ad.CurrencyCode;
                                }
                                else if (!string.Equals(adsViewModel.Ad.Status, Resources.AVAILABLE_TEXT, StringComparison.InvariantCultureIgnoreCase)
                                    && !string.IsNullOrEmpty(adsViewModel.Ad.Rate))
                                {
                                    bannerText = Resources.CHCK_AVAIL_RTS_FRM + " " + adsViewModel.Ad.Rate + " " + adsViewModel.Ad.CurrencyCode;
                                }

                                UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                    System.Windows.Threading.DispatcherPriority.Normal,
                                    new Action(
                                    delegate
                                    {
                                        // Empty banner text is stored as null rather than an empty
                                        // string, so the message carries no button text.
                                        mess.AdRcbButtonText = string.IsNullOrEmpty(bannerText) ? null : bannerText;
                                    }));
                            }

                            // Click handlers, content type and source are assigned on the calling
                            // thread; only the push into the alert collection goes through the
                            // dispatcher. ContentType is converted between two enum types by its
                            // numeric value.
                            mess.RcbAction = adsViewModel.HandleRcbAdClicked;
                            mess.Action = adsViewModel.HandleAdClicked;
                            mess.ContentType = (CommonLibrary.Interfaces.MessageContentTypeEnum)MessageContentTypeEnum.Image;
                            mess.Source = Resources.GRAPHICAL_ADS_TEXT;
                            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                delegate
                                {
                                    // Teaser messages are pushed with the third argument true,
                                    // whereas area-switch replay through ShowHideAds passes false.
                                    AgentAlertsHelper.Instance.PushMessage(mess, false, true);
                                }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows or Hides the advertisements in each Area Switch. 
        /// </summary>
        /// <param name="adsPanelViewModel">The ads panel view model.</param>
        public static void ShowHideAds(AdPanelViewModel adsPanelViewModel, bool displayPopup = true)
        {
            // Same hidden check as in HandleTeaserAds: a missing entry counts as not hidden, while
            // true skips everything below, including the sign-on status step.
            if (CoreHelper.Instance.GetObjectFromGeneralStorage("SmartpointIsHide") == null || !(bool)CoreHelper.Instance.GetObjectFromGeneralStorage("SmartpointIsHide"))
            {
                // Image messages already in the alert collection are removed first, so replaying a
                // panel does not show its ads twice.
                if (AgentAlertsHelper.Instance.HasMessages())
                {
                    ClearAdsFromCollection();
                }

                // A null or empty panel skips message creation, but the sign-on status step below
                // still runs.
                if (adsPanelViewModel != null && adsPanelViewModel.AdView.Count > 0)
                {
                    // When called from ManageAdsOnAreaSwitch, this stores the same panel back
                    // under the same key.
                    CacheLastAdvertisement(adsPanelViewModel);

                    // Unlike HandleTeaserAds, this loop applies no name filter; it uses the
                    // panel's view models as they stand, including their already decoded AdImage.
                    foreach (AdViewModel adViewModel in adsPanelViewModel.AdView)
                    {
                        AgentAlertMessage mess = new AgentAlertMessage();

                        if (adViewModel.AdImage != null)
                        {
                            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                delegate
                                {
                                    mess.Image = LoadBitmap(adViewModel.AdImage);
                                }));
                        }

                        if (!string.IsNullOrEmpty(adViewModel.AdRcbCarrier))
                        {
                            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                delegate
                                {
                                    mess.AdRcbCarrier = adViewModel.AdRcbCarrier;
                                    mess.AdRcbButtonText = adViewModel.AdRcbButtonText;
                                }));
                        }
                        else if (!string.IsNullOrEmpty(adViewModel.Ad.ExtUrl))
                        {
                            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                delegate
                                {
                                    mess.AdRcbButtonText = adViewModel.AdRcbButtonText;
                                    mess.ExtUrl = adViewModel.Ad.ExtUrl;
                                }));
                        }
                        else
                        {
                            string bannerText = string.Empty;
                            // Computed once so both banner branches test the same comparison; the
                            // rules match those in HandleTeaserAds.
                            bool availableCaseInsensitive = string.Equals(adViewModel.Ad.Status, Resources.AVAILABLE_TEXT, StringComparison.InvariantCultureIgnoreCase);
                            if (availableCaseInsensitive && !string.IsNullOrEmpty(adViewModel.Ad.Rate))
                            {
                                bannerText = Resources.BOOK_RATE_NOW + " " + adViewModel.Ad.Rate + " " + adViewModel.Ad.CurrencyCode;
                            }
                            else if (!availableCaseInsensitive
                                && !string.IsNullOrEmpty(adViewModel.Ad.Rate))
                            {
                                bannerText = Resources.CHCK_AVAIL_RTS_FRM + " " + adViewModel.Ad.Rate + " " + adViewModel.Ad.CurrencyCode;
                            }

                            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(
                                delegate
                                {
                                    mess.AdRcbButtonText = string.IsNullOrEmpty(bannerText) ? null : bannerText;
                                }));
                        }

                        mess.RcbAction = adViewModel.HandleRcbAdClicked;
                        mess.Action = adViewModel.HandleAdClicked;
                        mess.ContentType = (CommonLibrary.Interfaces.MessageContentTypeEnum)MessageContentTypeEnum.Image;
                        mess.Source = Resources.GRAPHICAL_ADS_TEXT;
                        UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(
                            delegate
                            {
                                // displayPopup defaults to true; ManageAdsOnAreaSwitch passes
                                // false.
                                AgentAlertsHelper.Instance.PushMessage(mess, false, displayPopup);
                            }));
                    }
                }

                try
                {
                    // After ClearHostCache sets the flag, one call skips recording sign-on status,
                    // and the flag is cleared right after, so later calls record again.
                    if (!_isSignOffExecuted)
                    {
                        CachePccSignonStatus();
                    }

                    _isSignOffExecuted = false;
                }
                catch (Exception ex)
                {
                    // Any exception from status caching, including one from the work-area query in
                    // ManageAndRefershCache, is logged and not rethrown.
                    _logger.LogError(ex, Resources.PNRVIEWER_PLUGIN_NOT_INSTALLED + ex.Message);
                }
            }
        }

        /// <summary>
        /// Manages the ads on in Area switch areas
        /// </summary>
        public static void ManageAdsOnAreaSwitch()
        {
            // When nothing is cached for the current key, ShowHideAds receives null, so it only
            // clears existing image messages and updates sign-on status.
            string hostPcc = GetKey();

            ShowHideAds((_lastAdvertisement != null && _lastAdvertisement.ContainsKey(hostPcc)) ? _lastAdvertisement[hostPcc] : null, false);
        }

        /// <summary>
        /// Manages The Teaser Panel for Landing page State
        /// </summary>
        /// <param name="isLandingPageStateOpened">if set to <c>true</c> [is landing page state opened].</param>
        public static void ManageTeaserPanel(bool isLandingPageStateOpened)
        {
            try
            {
                string hostPcc = GetKey();
                // Proceeds only when a panel with ads is cached and a PNR viewer control exists;
                // the indexer throws KeyNotFoundException when the current key is absent from a
                // non-null cache, and the catch below logs it.
                if (_lastAdvertisement != null && _lastAdvertisement[hostPcc].AdView.Count > 0 && PnrHelper.Instance.CurrentPnrViewerControl != null)
                {
                    // The "as" cast yields null when the agent alerts DataContext is some other
                    // type, and in that case nothing is checked.
                    var viewModel = PnrHelper.Instance.CurrentPnrViewerControl.AgentAlerts.DataContext as
                                               Controls.Advertisement.ViewModel.GraphicalAdViewModel;
                    if (viewModel != null)
                    {
                        viewModel.ControlIsChecked = true;
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, Resources.PNRVIEWER_PLUGIN_NOT_INSTALLED + ex.Message);
            }
        }

        /// <summary>
        /// Clears the Cached ads for the current host.
        /// </summary>
        internal static void ClearHostCache()
        {
            if (_lastAdvertisement != null)
            {
                // Removes every key whose first two characters equal the current host code,
                // whatever its PCC. ToArray takes a snapshot first because removing entries from
                // the dictionary while enumerating it would throw. Example: with host "H1",
                // "H1ABC1" and "H1XYZ2" are removed and "H2ABC1" is kept.
                foreach (var setting in _lastAdvertisement.Where(p => p.Key.Substring(0, 2) == AdHelper.GetHostCode()).ToArray())
                {
                    _lastAdvertisement.Remove(setting.Key);
                }
            }

            if (PccSignonStatus != null)
            {
                // Applies the same host-prefix removal to the sign-on status cache, so the host's
                // PCCs are recorded again as new on later calls.
                foreach (var setting in PccSignonStatus.Where(p => p.Key.Substring(0, 2) == AdHelper.GetHostCode()).ToArray())
                {
                    PccSignonStatus.Remove(setting.Key);
                }
            }

            // Read and reset by ShowHideAds, which then skips CachePccSignonStatus once.
            _isSignOffExecuted = true;
        }

        /// <summary>
        /// Get the current host + pcc as on key.
        /// </summary>
        /// <returns>
        /// The host + pcc value as key.
        /// </returns>
        internal static string GetKey()
        {
            // The host code and PCC are joined with no separator; ClearHostCache and
            // ManageAndRefershCache split the key by taking its first two characters as the host
            // code.
            return AdHelper.GetHostCode() + UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentPcc;
        }

        /// <summary>
        /// clears graphical ads from agentalert messages
        /// </summary>
        internal static void ClearAgentalertGraphicalAds()
        {
            // Two separate synchronous dispatcher calls: the first deletes the graphical ad
            // messages, and the second unchecks the alert control only when a PNR viewer control
            // exists.
            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate
                {
                    AgentAlertsHelper.Instance.DeleteMessageFromPlugin("GraphicalAds");
                }));

            UIHelper.Instance.CurrentTEControl.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                delegate
                {
                    if (PnrHelper.Instance.CurrentPnrViewerControl != null)
                    {
                        PnrHelper.Instance.CurrentPnrViewerControl.AgentAlertControlIsChecked = false;
                    }
                }));

        }

        /// <summary>
        /// Converts an instance of <see cref="Bitmap"/> into a <see cref="BitmapSource"/>.
        /// </summary>
        /// <param name="source">The source value.</param>
        /// <returns>
        /// A <see cref="BitmapSource"/> instance of the passed <paramref name="source"/>.
        /// </returns>
        internal static BitmapSource LoadBitmap(Bitmap source)
        {
            // The GDI handle returned by GetHbitmap is released once the conversion is done.
            IntPtr hBitmap = source.GetHbitmap();
            // IntPtr.Zero passes no palette, and Int32Rect.Empty converts the whole bitmap; the
            // finally deletes the handle even when the conversion throws.
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// Win32 GDI DeleteObject, called by LoadBitmap to release the handle that GetHbitmap
        /// returned.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Clears ads from the message collection.
        /// </summary>
        private static void ClearAdsFromCollection()
        {
            // Removes image messages one at a time and recurses after each removal while any
            // remain, so every image message is gone at the end. RefreshAllWindows runs once per
            // recursion level, including when nothing matched.
            if (AgentAlertsHelper.Instance.MessagesCollection.Any(x => x.ContentType == (CommonLibrary.Interfaces.MessageContentTypeEnum)MessageContentTypeEnum.Image))
            {
                AgentAlertMessage removeAd = AgentAlertsHelper.Instance.MessagesCollection.FirstOrDefault(x => x.ContentType == (CommonLibrary.Interfaces.MessageContentTypeEnum)MessageContentTypeEnum.Image);

                if (removeAd != null)
                {
                    AgentAlertsHelper.Instance.MessagesCollection.Remove(removeAd);

                    if (AgentAlertsHelper.Instance.MessagesCollection.Any(x => x.ContentType == (CommonLibrary.Interfaces.MessageContentTypeEnum)MessageContentTypeEnum.Image))
                    {
                        ClearAdsFromCollection();
                    }
                }
            }

            AgentAlertsHelper.Instance.RefreshAllWindows();
        }


        /// <summary>
        /// Caches the last shown AdPanel for current host and pcc
        /// </summary>
        /// <param name="adsPanelViewModel">ads parameter</param>
        private static void CacheLastAdvertisement(AdPanelViewModel adsPanelViewModel)
        {
            // The cache is created on first use, so it stays null until some non-empty panel has
            // been cached.
            if (_lastAdvertisement == null)
            {
                _lastAdvertisement = new Dictionary<string, AdPanelViewModel>();
            }

            string hostPcc = GetKey();

            // Replaces any earlier panel for this key, so only the most recent panel per host and
            // PCC is kept.
            if (_lastAdvertisement.ContainsKey(hostPcc))
            {
                _lastAdvertisement[hostPcc] = adsPanelViewModel;
            }
            else
            {
                _lastAdvertisement.Add(hostPcc, adsPanelViewModel);
            }
        }

        /// <summary>
        /// Last non-empty ad panel per host-and-PCC key, read by ManageAdsOnAreaSwitch and
        /// ManageTeaserPanel and pruned by ClearHostCache and ManageAndRefershCache.
        /// </summary>
        private static Dictionary<string, AdPanelViewModel> _lastAdvertisement;

        /// <summary>
        /// Set by ClearHostCache and cleared by ShowHideAds after it has skipped one status
        /// recording.
        /// </summary>
        private static bool _isSignOffExecuted;

        /// <summary>
        /// Saves the Advertisement status
        /// </summary>
        private static void CachePccSignonStatus()
        {
            // Created lazily, like _lastAdvertisement.
            if (PccSignonStatus == null)
            {
                PccSignonStatus = new Dictionary<string, bool>();
            }

            {
                string hostPcc = GetKey();
                // check if the cache already has a key saved - if so this is switch area so skip
                if (!PccSignonStatus.ContainsKey(hostPcc))
                {
                    // A key is recorded only the first time it is seen, so repeated calls for the
                    // same area add nothing.
                    PccSignonStatus.Add(hostPcc, true);

                    // Pruning runs only when a key is added while another is already recorded, so
                    // a single recorded area never triggers the work-area query.
                    if (PccSignonStatus.Count > 1)
                    {
                        ManageAndRefershCache();
                    }
                }
            }
        }

        /// <summary>
        /// Manages and refershes cache
        /// </summary>
        private static void ManageAndRefershCache()
        {
            // The work-area response lines are searched for every recorded PCC of the current
            // host; keys belonging to other hosts are left untouched.
            List<string> responseLines = AdHelper.GetWorkAreaResponse(UIHelper.Instance.CurrentTEControl.Connection);
            string hostCode = AdHelper.GetHostCode();

            // The keys are copied into an array because the loop may remove entries from
            // PccSignonStatus.
            string[] allKeys = new string[PccSignonStatus.Keys.Count];
            PccSignonStatus.Keys.CopyTo(allKeys, 0);

            foreach (string key in allKeys)
            {
                string keyHostCode = key.Substring(0, 2);
                // Two forms are tried: first "/ " plus the PCC, then "/" plus the PCC; for
                // example, key "H1ABC1" matches a line containing "/ ABC1" or "/ABC1".
                string keyPcc = "/ " + key.Substring(2);
                bool isPccExists = false;

                // same host
                if (keyHostCode == hostCode)
                {
                    if (responseLines.Any(line => line.Contains(keyPcc)))
                    {
                        isPccExists = true;
                    }

                    if (!isPccExists)
                    {
                        keyPcc = "/" + key.Substring(2);
                        if (responseLines.Any(line => line.Contains(keyPcc)))
                        {
                            isPccExists = true;
                        }
                    }

                    // A PCC found in neither form is dropped from both caches, so its panel is no
                    // longer replayed and a later sign-on records it again.
                    if (!isPccExists)
                    {
                        if (_lastAdvertisement != null && _lastAdvertisement.ContainsKey(key))
                        {
                            _lastAdvertisement.Remove(key);
                        }

                        if (PccSignonStatus.ContainsKey(key))
                        {
                            PccSignonStatus.Remove(key);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
