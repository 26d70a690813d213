/*
 * Wraps one teaser ad for the panel and handles its two click commands, both gated by IsClickable,
 * which is recomputed whenever Ad is set. A normal click creates AdLandingPageViewModel and issues
 * the click-URL request with that model's HandleClickUrlData as the callback. It then shows the
 * landing dialog modally, but only when a terminal window or a grid view exists. The other click
 * first reports the banner URL. It then either opens the external URL, runs the plugin
 * air-availability command, or starts a one-night hotel search for rate ads, trying them in that
 * order.
 */
using System.Drawing;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Advertisement.Views;
using Fenvato.Smartpoint.Advertisement.Properties;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Controls;
using Fenvato.Smartpoint.Helpers;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.TravelData.Advertisement;
using Fenvato.TravelData.Search;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Helpers.PNR;
using System.Windows;
using System.Windows.Input;
using System;
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Advertisement.ViewModels
{
    public class AdViewModel : ViewModelBase
    {
        private AdInfo _ad;
        private readonly DelegateCommand _adClickedCommand;
        private readonly DelegateCommand _rcbAdClickedCommand;
        private IAdProvider _adProvider;
        private Bitmap _image;
        private bool _isClickable;
        private bool _isBookable;
        private string _adRcbCarrier;
        private string _adRcbButtonText;


        /// <summary>
        /// Both flags start true. Only IsClickable is recomputed, when an ad is assigned; this
        /// class never changes IsBookable.
        /// </summary>
        public AdViewModel(IAdProvider iProvider)
        {
            _adClickedCommand = new DelegateCommand((o) => { HandleAdClicked(); });
            _rcbAdClickedCommand = new DelegateCommand((o) => { HandleRcbAdClicked(); });
            this._adProvider = iProvider;
            _isClickable = true;
            _isBookable = true;
        }

        public Bitmap AdImage
        {
            get
            {
                return _image;
            }
            set
            {
                if (_image != value)
                {
                    _image = value;
                    OnPropertyChanged("Image");
                }
            }
        }

        public string AdRcbCarrier
        {
            get
            {
                return _adRcbCarrier;
            }
            set
            {
                if (_adRcbCarrier != value)
                {
                    _adRcbCarrier = value;
                    OnPropertyChanged("AdRcbCarrier");
                }
            }
        }

        public string AdRcbButtonText
        {
            get
            {
                return _adRcbButtonText;
            }
            set
            {
                if (_adRcbButtonText != value)
                {
                    _adRcbButtonText = value;
                    OnPropertyChanged("AdRcbButtonText");
                }
            }
        }

        public AdInfo Ad
        {
            get
            {
                return _ad;
            }
            set
            {
                if (_ad != value)
                {
                    _ad = value;
                    if (_ad != null)
                    {
                        // The && binds tighter than the || operators. The ad is clickable with a
                        // click URL, or with an external URL, or with a rate together with status
                        // "available" in any case. For example, no URLs, rate "120" and status
                        // "Sold" give false.
                        IsClickable = !string.IsNullOrEmpty(Ad.ClickUrl) || !string.IsNullOrEmpty(Ad.ExtUrl) || !string.IsNullOrEmpty(Ad.Rate) && string.Equals(Ad.Status, "available", System.StringComparison.CurrentCultureIgnoreCase);
                    }
                    OnPropertyChanged("Ad");
                }
            }
        }


        public IAdProvider AdProvider
        {
            get
            {
                return _adProvider;
            }

            set
            {
                _adProvider = value;
            }
        }

        public ICommand AdClicked
        {
            get { return _adClickedCommand; }
        }

        public ICommand RcbAdClicked
        {
            get { return _rcbAdClickedCommand; }
        }


        public bool IsClickable
        {
            get { return _isClickable; }
            set
            {
                if (_isClickable != value)
                {
                    _isClickable = value;
                    OnPropertyChanged("IsClickable");

                }
            }
        }

        public bool IsBookable
        {
            get { return _isBookable; }
            set
            {
                if (_isBookable != value)
                {
                    _isBookable = value;
                    OnPropertyChanged("IsBookable");
                }
            }
        }


        public void HandleAdClicked()
        {
            if (IsClickable)
            {
                // Clears the agent alert check on the current PNR viewer, if one exists.
                if (PnrHelper.Instance.CurrentPnrViewerControl != null)
                {
                    PnrHelper.Instance.CurrentPnrViewerControl.AgentAlertControlIsChecked = false;
                }
                var adLandingPageView = new AdLandingPageView();
                var vm = new AdLandingPageViewModel(AdProvider);
                adLandingPageView.DataContext = vm;

                // The request is sent before the dialog is built, and its callback fills the
                // landing view model. If neither window condition below holds, the request is
                // still sent but no dialog opens.
                AdProvider.IssueCallBackUrl(RequestTypeValue.ClicKURL, Ad, vm.HandleClickUrlData);


                if (Window.GetWindow(UIHelper.Instance.CurrentTEControl) != null || UIHelper.Instance.CurrentSmartpointUserControl.IsInGridView)
                {
                    ISmartDialogWindow dialog = UIHelper.Instance.CreateNewSmartDialogWindow("AdLandingPageDailog");
                    dialog.ResizeMode = System.Windows.ResizeMode.NoResize;
                    dialog.Title = Resources.LANDINGPAGE_DIALOG_WINDOW_TITLE;
                    dialog.Content = adLandingPageView;
                    dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                    dialog.Owner = UIHelper.Instance.GetOwnerWindow(UIHelper.Instance.CurrentTEControl.SmartTerminalWindow);

                    // Must be set before ShowDialog so the select command can close the dialog.
                    vm.CurrentView = dialog;

                    dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    // ShowDialog blocks until the dialog closes, so the teaser panel call after it
                    // runs only once the dialog is gone.
                    dialog.ShowDialog();
                    AdViewLoader.ManageTeaserPanel(false);
                }
            }
        }


        /// <summary>
        /// The banner report carries a fresh AdInfo holding only the banner click URL.
        /// </summary>
        public void HandleRcbAdClicked()
        {
            if (IsClickable)
            {
                AdInfo ad = new AdInfo();
                ad.BannerClickUrl = Ad.BannerClickUrl;
                AdProvider.IssueCallBackUrl(RequestTypeValue.BannerUrl, ad, null);
                if (!String.IsNullOrEmpty(Ad.ExtUrl))
                {
                    // UriBuilder assumes http when the text has no scheme.
                    var formattedUrl = new UriBuilder(Ad.ExtUrl);
                    UIHelper.Instance.LaunchWebBrowser(formattedUrl.Uri, true, string.Empty, "Browser");
                    return;
                }
                else if (!String.IsNullOrEmpty(Ad.AdRcbButtonText))
                {
                    Dictionary<string, object> rcbValues = new Dictionary<string, object>();
                    TEControl control = UIHelper.Instance.CurrentTEControl;
                    rcbValues.Add("Terminal", control);

                    if (!String.IsNullOrEmpty(Ad.AdRcbCarrier))
                    {
                        rcbValues.Add("RcbCarrier", Ad.AdRcbCarrier);
                    }

                    // When the result is non-null, it must hold a bool "IsError", and a string
                    // "Message" when that flag is true, or the casts below throw.
                    Dictionary<string, object> results = CoreHelper.Instance.InvokePluginCommand("ProcessRcbAdAirAvailability", rcbValues, null);

                    if (results != null)
                    {

                        bool isError = (bool)results["IsError"];
                        if (isError)
                        {
                            string AlertMessage = (string)results["Message"];
                            UIHelper.Instance.ShowMessageBox(AlertMessage, MessageBoxImage.Hand);
                            return;
                        }
                    }
                }
                else if (!String.IsNullOrEmpty(Ad.Rate))
                {

                    HandleClickForDynamicRateUpdateAds();

                }
            }
        }

        /// <summary>
        /// Searches one property for one adult and one night, from PromoDate to the next day.
        /// Vendor type "A", "H" or "C" switches the terminal mode; other values leave it unchanged.
        /// The processing indicator is shown before the plugin command runs.
        /// </summary>
        private void HandleClickForDynamicRateUpdateAds()
        {
            HotelSearch hotelSearch = new HotelSearch();
            hotelSearch.PropertyIdentifiers.Add(Ad.PropertyCode);
            hotelSearch.CheckInDate = Ad.PromoDate;
            hotelSearch.CheckOutDate = Ad.PromoDate.AddDays(1);
            hotelSearch.NumberOfAdults = 1;
            hotelSearch.IsHotelAvailabilityFlow = false;
            hotelSearch.IsStandAloneCrypticEntry = false;
            Dictionary<string, object> Hoc = new Dictionary<string, object>();
            TEControl control = UIHelper.Instance.CurrentTEControl;
            switch (Ad.VendorType)
            {
                case "A":
                    control.TerminalMode = TerminalMode.AA;
                    break;
                case "H":
                    control.TerminalMode = TerminalMode.HoteOne;
                    break;
                case "C":
                    control.TerminalMode = TerminalMode.CarOne;
                    break;
            }
            control.SmartTerminalWindow.ShowProcessing();

            Hoc.Add("HotelSearch", hotelSearch);
            Hoc.Add("Terminal", control);

            Dictionary<string, object> result = CoreHelper.Instance.InvokePluginCommand("ProcessStandAloneHOC", Hoc, null);
        }
    }
}
