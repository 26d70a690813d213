/*
 * Holds the editable booking fields of the landing page, seeded from one ad. Labels and section
 * visibility are derived from the vendor flag "A", "H" or "C". The constructor copies the ad's
 * values and formats dates as upper-case day and month text. It drops dates before today, and
 * drops the end date when the start is later. The label, vendor type and visibility properties
 * compute their values on every read from BookVendorTypeFlag, so they always match the current
 * flag.
 */
using System;
using System.Globalization;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Advertisement.Helper;
using Fenvato.Smartpoint.Advertisement.Properties;
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.TravelData.Advertisement;
namespace Fenvato.Smartpoint.Advertisement.ViewModels
{
    class AdditionalFieldsViewModel : ViewModelBase
    {
        #region Private & Constant Members

        private string _origin;
        private string _destination;
        private string _startDate;
        private string _endDate;
        private string _classOfService;
        private string _carrier;
        private string _flightNumber;
        private string _chainCode;
        private string _vehicleCode;
        private string _rateCode;
        private string _propertyCode;
        private string _bookVendorTypeFlag;
        private string _noInParty;
        private string _pickupTime;
        private string _dropTime;
        #endregion

        #region Constructor

        /// <summary>
        /// With a null ad, text fields become "", dates and times become null, and the party size
        /// becomes "1".
        /// </summary>
        public AdditionalFieldsViewModel(AdInfo adInfo)
        {
            string startDate = null;
            string returnDate = null;
            if (adInfo != null)
            {
                // InvariantCulture keeps English month abbreviations whatever the UI culture. For
                // example, a start on the 5th of March, not before today, gives "05MAR"; a start
                // before today's date gives null.
                startDate = adInfo.StartDate < DateTime.Now.Date ? null : adInfo.StartDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper();
                returnDate = adInfo.EndDate < DateTime.Now.Date ? null : adInfo.EndDate.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpper();
            }

            _origin = adInfo != null ? adInfo.OrgCity : "";
            _destination = adInfo != null ? adInfo.DesCity : "";
            _startDate = startDate;
               
            // Compares the full DateTime values, so the end is dropped whenever the start is
            // later, even if the end itself is still in the future.
            if (adInfo != null && adInfo.StartDate > adInfo.EndDate)
            {
                _endDate = null;
            }
            else
            {
                _endDate = returnDate;
            }
            _carrier = adInfo != null ? adInfo.Airline : "";
            _flightNumber = adInfo != null ? adInfo.FlightNumber : "";
            _classOfService = adInfo != null ? adInfo.ClassOfService : "";
            _chainCode = adInfo != null ? adInfo.ChainCode : "";
            _rateCode = adInfo != null ? adInfo.RateCode : "";
            _vehicleCode = adInfo != null ? adInfo.VehicleCode : "";
            _bookVendorTypeFlag = adInfo != null ? adInfo.BookVendorTypeFlag : "";
            _propertyCode = adInfo != null ? adInfo.PropertyCode : "";
            // A missing or empty party size defaults to "1".
            _noInParty = adInfo != null ? (!string.IsNullOrEmpty(adInfo.NoInParty) ? adInfo.NoInParty : "1") : "1";
            _pickupTime = adInfo != null ? adInfo.CarPickupTime : null;
            _dropTime = adInfo != null ? adInfo.CarDropTime : null;
        }
        #endregion
        #region Public Properties
        public string Origin
        {
            get { return _origin; }
            set
            {
                _origin = value;
                OnPropertyChanged("Origin");
            }
        }
        public string Destination
        {
            get { return _destination; }
            set
            {
                _destination = value;
                OnPropertyChanged("Destination");
            }
        }
        public string StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }
        public string EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }
        public string ClassOfService
        {
            get { return _classOfService; }
            set
            {
                _classOfService = value;
                OnPropertyChanged("ClassOfService");
            }
        }
        public string Carrier
        {
            get { return _carrier; }
            set
            {
                _carrier = value;
                OnPropertyChanged("Carrrier");
            }
        }
        public string FlightNumber
        {
            get { return _flightNumber; }
            set
            {
                _flightNumber = value;
                OnPropertyChanged("FlightNumber");
            }
        }
        public string ChainCode
        {
            get { return _chainCode; }
            set
            {
                _chainCode = value;
                OnPropertyChanged("ChainCode");
            }
        }
        public string VehicleCode
        {
            get { return _vehicleCode; }
            set
            {
                _vehicleCode = value;
                OnPropertyChanged("VehicleCode");
            }
        }
        public string RateCode
        {
            get { return _rateCode; }
            set
            {
                _rateCode = value;
                OnPropertyChanged("RateCode");
            }
        }
        public string PropertyCode
        {
            get { return _propertyCode; }
            set
            {
                _propertyCode = value;
                OnPropertyChanged("PropertyCode");
            }
        }
        public string BookVendorTypeFlag
        {
            get { return _bookVendorTypeFlag; }
            set
            {

                _bookVendorTypeFlag = value;
                OnPropertyChanged("BookVendorTypeFlag");
            }
        }
        public string NumberInParty
        {
            get { return _noInParty; }
            set
            {
                _noInParty = value;
                OnPropertyChanged("NumberInParty");
            }
        }
        public string PickupTime
        {
            get { return _pickupTime; }
            set
            {
                _pickupTime = value;
                OnPropertyChanged("PickupTime");
            }
        }
        public string DropTime
        {
            get { return _dropTime; }
            set
            {
                _dropTime = value;
                OnPropertyChanged("DropTime");
            }
        }
        public string StartDateLabel { get { return GetStarDateLabel(); } }
        public string EndDateLabel { get { return GetEndDateLabel(); } }
        public string OriginLabel { get { return GetOriginLabel(); } }
        public string DestinationLabel { get { return GetDestinationLabel(); } }

        /// <summary>
        /// Any other flag, including null, "" and "N", maps to Unkown.
        /// </summary>
        public BookVendorType BookVendorType
        {
            get
            {
                BookVendorType type = BookVendorType.Unkown;
                switch (BookVendorTypeFlag)
                {
                    case "A":
                        type = BookVendorType.Air;
                        break;
                    case "H":
                        type = BookVendorType.Hotel;
                        break;
                    case "C":
                        type = BookVendorType.Car;
                        break;
                    default:
                        type = BookVendorType.Unkown;
                        break;
                }

                return type;
            }
        }

        /// <summary>
        /// Because the three visibility properties test distinct flags, at most one of them is
        /// Visible at a time.
        /// </summary>
        public System.Windows.Visibility AirContentVisibility
        {
            get
            {
                if (BookVendorTypeFlag == "A")
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }
        public System.Windows.Visibility HotelContentVisibility
        {
            get
            {
                if (BookVendorTypeFlag == "H")
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }
        public System.Windows.Visibility CarContentVisibility
        {
            get
            {
                if (BookVendorTypeFlag == "C")
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }
        #endregion

        /// <summary>
        /// Uses the same flag mapping as the other label getters; unknown flags give an empty
        /// label.
        /// </summary>
        string GetStarDateLabel()
        {
            switch (BookVendorTypeFlag)
            {
                case "A":
                    return Resources.ADDITIONAL_DEPARTUREDATE;
                case "H":
                    return Resources.ADDITIONAL_CHECKINDATE;
                case "C":
                    return Resources.ADDITIONAL_PICKUPDATE;
                default:
                    return "";
            }
        }
        string GetEndDateLabel()
        {
            switch (BookVendorTypeFlag)
            {
                case "A":
                    return Resources.ADDITIONAL_ARRIVEDATE;
                case "H":
                    return Resources.ADDITIONAL_CHECKOUTDATE;
                case "C":
                    return Resources.ADDITIONAL_DROPDATE;
                default:
                    return "";
            }
        }

        /// <summary>
        /// For hotels, origin and destination share the hotel location label.
        /// </summary>
        string GetOriginLabel()
        {
            switch (BookVendorTypeFlag)
            {
                case "A":
                    return Resources.ADDITIONAL_ORIGIN;
                case "H":
                    return Resources.ADDITIONAL_HOTELLOCATION;
                case "C":
                    return Resources.ADDITIONAL_CARPICKLOCATION;
                default:
                    return "";
            }
        }

        string GetDestinationLabel()
        {
            switch (BookVendorTypeFlag)
            {
                case "A":
                    return Resources.ADDITIONAL_DEST;
                case "H":
                    return Resources.ADDITIONAL_HOTELLOCATION;
                case "C":
                    return Resources.ADDITIONAL_CARDROPLOCATION;
                default:
                    return "";
            }
        }

    }
}
