/*
 * Runs the landing dialog that opens after a teaser ad is clicked. HandleClickUrlData receives the
 * ad from the click-URL callback. From it, it sets the additional-fields visibility, the close
 * button label and the image, and adds one AdditionalFieldsViewModel seeded with that ad. The
 * close command issues an exit callback when the ad has a cancel URL, then closes the window
 * passed as its parameter. The select command first validates the air origin and destination. It
 * then records booking data, selects the ad and issues the booking callback. ManageTeaserPanel is
 * called with true on construction and with false when the dialog ends on the cancel, no-book-URL
 * and booking-callback paths.
 */
using Telerik.Windows.Controls;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Advertisement.Properties;
using Fenvato.TravelData.Advertisement;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.Common;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.Smartpoint.Advertisement.Helper;

namespace Fenvato.Smartpoint.Advertisement.ViewModels
{
    class AdLandingPageViewModel : ViewModelBase
    {
        private readonly IAdProvider _adProvider;
        #region Commands
        private readonly DelegateCommand _closeCommand;
        private readonly DelegateCommand _adSelectedCommand;
        #endregion

        #region Private & Constant Members
        
        private string _closeText;
        private AdInfo _adInfo;
        private Bitmap _adImage;
        private string _serverMessage;
        private string _validationMessage;
        private Visibility _serverMessageVisibility;
        /// <summary>
        /// Starts collapsed and is the single backing field for both AddToBookVisibility and
        /// AdditionalFieldsVisibility.
        /// </summary>
        private Visibility _addToBookVisibility = Visibility.Collapsed;
        private Visibility _adImageVisibility;
        /// <summary>
        /// HandleClickUrlData adds one item per call, and ValidateAdiitionalFields and
        /// HandleAdSelected read only the first item.
        /// </summary>
        private ObservableCollection<AdditionalFieldsViewModel> _additionalFields = new ObservableCollection<AdditionalFieldsViewModel>();

        private Visibility _validationMessageVisibility;
        /// <summary>
        /// Derived from the ad's vendor flag by UpdateFromAdInfo and passed to the booking data
        /// helper.
        /// </summary>
        string _activityName;
        string _closeButtonLabel;
        #endregion

        /// <summary>
        /// Assigned by the code that opens the dialog. HandleAdSelected closes it in both branches,
        /// so it must be set before the select command can run.
        /// </summary>
        public ISmartDialogWindow CurrentView;
        
        public AdLandingPageViewModel(IAdProvider provider)
        {
            _adProvider = provider;

            // The close command's parameter must be the hosting Window, because HandleAdCanceled
            // casts it.
            _closeCommand = new DelegateCommand(HandleAdCanceled);
            // The select command ignores its parameter.
            _adSelectedCommand = new DelegateCommand((obj) => { HandleAdSelected(); });
            
            _serverMessageVisibility = Visibility.Collapsed;
            _validationMessageVisibility = Visibility.Collapsed;

            AdViewLoader.ManageTeaserPanel(true);
        }
        #region Public Properties
        public Bitmap AdImage
        {
            get { return _adImage; }
            set
            {
                if (_adImage != value)
                {
                    _adImage = value;
                    OnPropertyChanged("AdImage");
                }
            }
        }
        public ICommand CloseCommand
        {
            get { return _closeCommand; }
        }
        public ICommand AdSelectedCommand
        {
            get { return _adSelectedCommand; }
        }
        public AdInfo AdInfo
        {
            get { return _adInfo; }
            set
            {
                // Assigning the same instance does nothing; a different ad also recomputes
                // _activityName through UpdateFromAdInfo.
                if (_adInfo != value)
                {
                    _adInfo = value;
                    OnPropertyChanged("AdInfo");
                    UpdateFromAdInfo();
                }
            }
        }

        public string CloseText
        {
            get { return _closeText; }
            set
            {
                if (_closeText != value)
                {
                    _closeText = value;
                    OnPropertyChanged("CloseText");
                }
            }
        }

        public Visibility AddToBookVisibility
        {
            get { return _addToBookVisibility; }
            set
            {

                if (_addToBookVisibility != value)
                {
                    _addToBookVisibility = value;
                    OnPropertyChanged("AddToBookVisibility");
                }
            }
        }

        /// <summary>
        /// Shares its field with AddToBookVisibility and raises the change for both names, so both
        /// properties always read the same value.
        /// </summary>
        public Visibility AdditionalFieldsVisibility
        {
            get { return _addToBookVisibility; }
            set
            {
                if (_addToBookVisibility != value)
                {
                    _addToBookVisibility = value;
                    OnPropertyChanged("AddToBookVisibility");
                    OnPropertyChanged("AdditionalFieldsVisibility");
                }
            }
        }

        
        public string ServerMessage
        {
            get { return _serverMessage; }
            set
            {
                if (_serverMessage != value)
                {
                    _serverMessage = value;
                    OnPropertyChanged("ServerMessage");
                }
            }
        }
        public Visibility ServerMessageVisibility
        {
            get { return _serverMessageVisibility; }
            set
            {

                if (_serverMessageVisibility != value)
                {
                    _serverMessageVisibility = value;
                    OnPropertyChanged("ServerMessageVisibility");
                }
            }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                if (_validationMessage != value)
                {
                    _validationMessage = value;
                    OnPropertyChanged("ValidationMessage");
                }
            }
        }
        /// <summary>
        /// Raises the change on every assignment, including when the value is unchanged.
        /// </summary>
        public Visibility ValidationMessageVisibility
        {
            get { return _validationMessageVisibility; }
            set
            {
                _validationMessageVisibility = value;
                OnPropertyChanged("ValidationMessageVisibility");
            }
        }

        public Visibility AdImgaeVisibility
        {
            get { return _adImageVisibility; }
            set
            {
                if (_adImageVisibility != value)
                {
                    _adImageVisibility = value;
                    OnPropertyChanged("AdImgaeVisibility");
                }
            }
        }

        public string CloseButtonLabel
        {
            get { return _closeButtonLabel; }
            set { _closeButtonLabel = value; OnPropertyChanged("CloseButtonLabel"); }
        }

        #endregion
        #region Methods
        /// <summary>
        /// The exit callback is issued only when the cancel URL has non-whitespace text, so a URL
        /// of " " is skipped. The window is closed in every case.
        /// </summary>
        void HandleAdCanceled(object objectWindow)
        {
            if (_adInfo != null && !string.IsNullOrEmpty(_adInfo.CancelUrl) && _adInfo.CancelUrl.Trim().Length != 0)
            {
                _adProvider.IssueCallBackUrl(RequestTypeValue.Exit, _adInfo, null);
            }
            ((Window)objectWindow).Close();
            AdViewLoader.ManageTeaserPanel(false);

        }


        /// <summary>
        /// Used when there is no ad or no bitmap. The add-to-book area is set to Hidden rather than
        /// Collapsed, so it keeps its layout space.
        /// </summary>
        void ServiceUnavailableState()
        {
            ServerMessage = Resources.LANDINGPAGE_NOSERVICE;
            ServerMessageVisibility = Visibility.Visible;
            AdImgaeVisibility = Visibility.Collapsed;
            AddToBookVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Leaves AddToBookVisibility as HandleClickUrlData set it.
        /// </summary>
        void ServiceAvailableState()
        {
            ServerMessageVisibility = Visibility.Collapsed;
            AdImgaeVisibility = Visibility.Visible;
        }
        
        /// <summary>
        /// Nothing happens while validation fails, and the validation message stays visible. With a
        /// book URL, the dialog closes before the booking data is processed. The booking callback,
        /// HandleAdBookingData, then resets the teaser panel. Without a book URL, only the close
        /// and the reset happen.
        /// </summary>
        void HandleAdSelected()
        {
            if (ValidateAdiitionalFields())
            {
                if (_adInfo != null && !string.IsNullOrEmpty(_adInfo.BookUrl))
                {
                    CurrentView.Close();

                    AdHelper.ProccessAdBookingData(AdditionalFields.FirstOrDefault(), _activityName);
                    AdControllerFactory.GetController().SelectAd(_adInfo);
                    _adProvider.IssueCallBackUrl(RequestTypeValue.Booking, _adInfo, HandleAdBookingData);
                }
                else
                {
                    CurrentView.Close();
                    AdViewLoader.ManageTeaserPanel(false);
                }
            }
        }
        /// <summary>
        /// Only air ads with flag "A" are checked, and only when a fields item exists. For example,
        /// an empty origin and an empty destination give "Missing " + origin text + " and " +
        /// destination text.
        /// </summary>
        bool ValidateAdiitionalFields()
        {
            bool isValid = true;
            AdditionalFieldsViewModel fields = AdditionalFields.FirstOrDefault();
            string validationMessages = "Missing ";
            // _adInfo must be non-null here.
            if (_adInfo.BookVendorTypeFlag == "A")
            {
                if (fields != null && string.IsNullOrEmpty(fields.Origin))
                {
                    validationMessages = validationMessages + Resources.ADDITIONAL_MISSINGORIGIN;
                    isValid = false;
                }
                if (fields != null && string.IsNullOrEmpty(fields.Destination))
                {
                    // The " and " joiner is added only when the origin was already reported
                    // missing.
                    validationMessages = validationMessages + ((!isValid) ? " and " : "") + Resources.ADDITIONAL_MISSINGDESTINATION;

                    isValid = false;
                }

            }

            if (!isValid)
            {
                ValidationMessageVisibility = Visibility.Visible;
                ValidationMessage = validationMessages;
            }

            return isValid;
        }
              
        /// <summary>
        /// Completion callback for the booking request; it ignores the ad and only resets the
        /// teaser panel.
        /// </summary>
        void HandleAdBookingData(AdInfo ad)
        {
            AdViewLoader.ManageTeaserPanel(false);
        }

        void UpdateFromAdInfo()
        {
            _activityName = AdTranslator.ToLocalActivityName(_adInfo.BookVendorTypeFlag);
        }
        
        /// <summary>
        /// Callback for the click-URL request, where the ad may be null. The fields are collapsed
        /// when there is no ad or the vendor flag is null, blank or "N". For example, flag "H"
        /// gives Visible and the label "Cancel"; flag "N" gives Collapsed and "Close".
        /// </summary>
        public void HandleClickUrlData(AdInfo ad)
        {
            AdInfo = ad;
            AdditionalFieldsVisibility = AdInfo == null ? Visibility.Collapsed : Visibility.Visible;

            if (AdInfo != null)
            {
                AdditionalFieldsVisibility = AdInfo.BookVendorTypeFlag == null || AdInfo.BookVendorTypeFlag.Trim() == "" || AdInfo.BookVendorTypeFlag == "N" ? Visibility.Collapsed : Visibility.Visible;
            }


            CloseButtonLabel = AdditionalFieldsVisibility == Visibility.Visible ? "Cancel" : "Close";
            // Added even when the ad is null, in which case the fields start as empty strings with
            // a party of "1".
            _additionalFields.Add(new AdditionalFieldsViewModel(_adInfo));

            if (AdInfo != null)
            {
                // Stores the bitmap and tests it in one step; a null bitmap falls through to the
                // unavailable state.
                if ((AdImage = AdInfo.GetBitmap()) != null)
                {
                    ServiceAvailableState();
                    return;
                }
            }
            ServiceUnavailableState();
        }

        #endregion

        public ObservableCollection<AdditionalFieldsViewModel> AdditionalFields
        {
            get
            {
                return _additionalFields;
            }

            set
            {
                _additionalFields = value;
            }
        }


    }

}
