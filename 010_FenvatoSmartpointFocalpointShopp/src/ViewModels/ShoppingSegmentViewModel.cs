/*
 * Presents one air or rail segment of a shopping result, extending the plugin's
 * ShoppingSegmentViewModel. The constructor copies codes, booking class, aircraft and item number
 * from the segment and its helper into bindable properties, padding the codes to fixed widths. It
 * also takes the policy and risk indicator view models from a PolicyShoppingSegmentHelper. Six
 * commands each flip one of the base class's Show flags and then rebuild PropertiesInformation, a
 * multi-line text covering whichever details are switched on. Most setters raise OnPropertyChanged
 * with their own property name.
 */
using System;
using System.Text;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Enterprise.Highlighting.ViewModels;
using Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels;
using System.Windows.Input;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels
{
    using System.Globalization;

    using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;

    using TravelData = Fenvato.TravelData;

    /// <summary>
    /// AirSegment View Model
    /// </summary>
    public class ShoppingSegmentViewModel : Fenvato.Smartpoint.Plugins.FocalpointShopping.ViewModels.ShoppingSegmentViewModel
    {
        /// <summary>
        /// A visible fare basis longer than this is cut to 9 characters, and a hidden one is stored
        /// as 9 spaces.
        /// </summary>
        private const int MaxFareBasisLength = 9;
        private bool isTwoWay;
        private string fareBasis;
        private string bookingClass;
        private int segmentNumber;
        private bool visibilityLine;
        private PolicyIndicatorViewModel policyIndicatorsViewModel;
        private RiskIndicatorViewModel riskIndicatorsViewModel;
        private string originCode; 
        private string destinationCode;
        private string equipmentTypeCode;
        private string aircraft;
        private string itemNumber;
        private bool fareBasisVisible;
        private SegmentPadding segmentPadding;
        private string instantPurchaseIdentifier;

        /// <summary>
        /// Each command is created lazily by its getter and then cached in its field.
        /// </summary>
        private RelayCommand showEquipmentCommand;
        private RelayCommand showVendorCommand;
        private RelayCommand operatingCarrierCommand;
        private RelayCommand showOriginCommand;
        private RelayCommand showDestinationCommand;
        private RelayCommand showFlightCommand;

        public ShoppingSegmentViewModel(ShoppingSegmentHelper segmentHelper, TravelData.AirSegment segment, Fenvato.Smartpoint.CommonLibrary.Shopping.FlightShopOption shopOption, bool isRoundTrip, bool isPolicyEnabled)
            : base(segmentHelper)
        {
            // Rail locations that carry supplier information show the supplier's code, and all
            // other locations show their own Code. The same rule applies to the destination on the
            // next line.
            this.OriginCode = (segment.Origin is TravelData.ContentBroker.Models.Rail.IATALocationWithSupplierInfo) ? ((TravelData.ContentBroker.Models.Rail.IATALocationWithSupplierInfo)segment.Origin).SupplierCode : segment.Origin.Code;
            this.DestinationCode = (segment.Destination is TravelData.ContentBroker.Models.Rail.IATALocationWithSupplierInfo) ? ((TravelData.ContentBroker.Models.Rail.IATALocationWithSupplierInfo)segment.Destination).SupplierCode : segment.Destination.Code;
            // Right-padded to width 3, so "73" becomes "73 ". With no equipment type the value is
            // three spaces, and longer codes are not shortened.
            this.EquipmentTypeCode = segment.EquipmentType != null ? segment.EquipmentType.Code.PadRight(3) : new string(' ', 3);
            this.IsTwoWay = isRoundTrip;
            this.ItemNumber = segmentHelper.ItemNumber.ToString();
            // Segment comes from the helper, and later getters and toggles read this.Segment. The
            // codes and aircraft values above come from the segment argument instead.
            this.Segment = segmentHelper.Segment;
            this.segmentNumber = segmentHelper.ItemNumber;
            // True from the second item onward. Item 1, or any number below it, gives false.
            this.VisibilityLine = segmentHelper.ItemNumber > 1;
            // Trimmed and then left-padded to width 2, so "Y" becomes " Y". Null, empty or
            // whitespace-only values give two spaces.
            this.BookingClass =  string.IsNullOrEmpty(this.Segment.BookingClass) ? new string(' ', 2) :  this.Segment.BookingClass.Trim().PadLeft(2);
            // Falls back to NOT_ASSIGNED when there is no equipment type or it has no name.
            this.Aircraft = segment.EquipmentType != null && segment.EquipmentType.Name != null ? segment.EquipmentType.Name : Module.ContentBroker.Properties.NonLocalizableResources.NOT_ASSIGNED;
            this.EquipmentTypeCodeVisible = true;
            // Copies the base class's InstantPurchaseIdentifier into this class's property of the
            // same name, which hides it, so bindings against this type see the copied value.
            this.InstantPurchaseIdentifier = base.InstantPurchaseIdentifier;
            // Set before any FareBasis assignment because the FareBasis setter checks this flag at
            // the moment of assignment.
            this.FareBasisVisible = true;
            this.SegmentPadding = new SegmentPadding(isPolicyEnabled);
            // The as-cast gives null for any other helper type, and then both indicator view
            // models stay null.
            PolicyShoppingSegmentHelper policyShoppingSegmentHelper = segmentHelper as PolicyShoppingSegmentHelper;

            if (policyShoppingSegmentHelper != null)
            {
                // These are the same objects the helper holds, so any change made through either
                // side is visible to both.
                this.PolicyIndicatorViewModel = policyShoppingSegmentHelper.PolicyIndicatorViewModel;
                this.RiskIndicatorViewModel = policyShoppingSegmentHelper.RiskIndicatorViewModel;

                // When policy is disabled, both indicators are hidden. When it is enabled, their
                // visibility is left exactly as the helper set it.
                if(!isPolicyEnabled)
                {
                    this.PolicyIndicatorViewModel.IsPolicyIndicatorVisible = isPolicyEnabled;
                    this.RiskIndicatorViewModel.IsRiskIndicatorVisible = isPolicyEnabled;
                }
            }
        }

        /// <summary>
        /// Reference to instant purchase field
        /// </summary>
        public string InstantPurchaseIdentifier
        {
            get
            {
                return this.instantPurchaseIdentifier;
            }

            set
            {
                this.instantPurchaseIdentifier = value;
                this.OnPropertyChanged("InstantPurchaseIdentifier");
            }
        }

        /// <summary>
        /// Segment Equipment Type
        /// </summary>
        public string EquipmentTypeCode
        {
            get
            {
                return this.equipmentTypeCode;
            }

            set
            {
                this.equipmentTypeCode = value;
                this.OnPropertyChanged("EquipmentTypeCode");
            }
        }        

        /// <summary>
        /// Segment Aircraft
        /// </summary>
        public string Aircraft
        {
            get
            {
                return this.aircraft;
            }

            set
            {
                this.aircraft = value;
                this.OnPropertyChanged("Aircraft");
            }
        }

        /// <summary>
        /// Segment Origin
        /// </summary>
        public string Origin
        {
            get
            {
                // Returns "NAME, CITY", upper-cased with the invariant culture. A null location
                // name leaves just ", CITY".
                return string.Format(CultureInfo.InvariantCulture, "{0}, {1}", this.Segment.Origin.Name != null ? this.Segment.Origin.Name.ToUpper(CultureInfo.InvariantCulture) : string.Empty, this.Segment.Origin.CityName.ToUpper(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Segment Destination
        /// </summary>
        public string Destination
        {
            get
            {
                // Built the same way as Origin, from the destination's name and city.
                return string.Format(CultureInfo.InvariantCulture, "{0}, {1}", this.Segment.Destination.Name != null ? this.Segment.Destination.Name.ToUpper(CultureInfo.InvariantCulture) : string.Empty, this.Segment.Destination.CityName.ToUpper(CultureInfo.InvariantCulture));
            }
        }       

        /// <summary>
        /// Segment booking class
        /// </summary>
        public string BookingClass
        {
            get
            {
                return this.bookingClass;
            }

            set
            {
                this.bookingClass = value;
                this.OnPropertyChanged("BookingClass");
            }
        }

        /// <summary>
        /// Is Round Trip
        /// </summary>
        public bool IsTwoWay
        {
            get
            {
                return this.isTwoWay;
            }

            set
            {
                this.isTwoWay = value;
                this.OnPropertyChanged("IsTwoWay");
            }
        }

        /// <summary>
        /// Item number
        /// </summary>
        public string ItemNumber 
        { 
            get 
            {
                return this.itemNumber;
            } 
            
            set 
            {
                this.itemNumber = value;
                this.OnPropertyChanged("ItemNumber");
            } 
        }

        /// <summary>
        /// Fare basis
        /// </summary>
        public string FareBasis
        {
            get
            {
                return this.fareBasis;
            }

            set
            {
                // When visible, null or blank values are stored as given and longer values are cut
                // to 9 characters, so "ABCDEFGHIJK" is stored as "ABCDEFGHI". When hidden, the
                // value is replaced by 9 spaces. Changing FareBasisVisible later does not rework a
                // value already stored.
                if (this.fareBasisVisible)
                {
                    this.fareBasis = string.IsNullOrWhiteSpace(value) || value.Length <= MaxFareBasisLength ? value : value.Substring(0, MaxFareBasisLength);
                }
                else
                {
                    this.fareBasis = new string(' ', MaxFareBasisLength);
                }

                this.OnPropertyChanged("FareBasis");
            }
        }

        /// <summary>
        /// Fare basis visibility
        /// </summary>
        public bool FareBasisVisible
        {
            get
            {
                return this.fareBasisVisible;
            }

            set
            {
                this.fareBasisVisible = value;
                this.OnPropertyChanged("SelectedFamilyVisible");
            }
        }

        /// <summary>
        /// Set only in the constructor from the helper's item number. ItemNumber holds the same
        /// number as text.
        /// </summary>
        public int SegmentNumber 
        { 
            get 
            {
                return this.segmentNumber;
            } 
        }
        
        public PolicyIndicatorViewModel PolicyIndicatorViewModel
        {
            get
            {
                return policyIndicatorsViewModel;
            }
            set
            {
                policyIndicatorsViewModel = value;
                OnPropertyChanged("PolicyIndicatorViewModel");
            }
        }

        public RiskIndicatorViewModel RiskIndicatorViewModel
        {
            get
            {
                return riskIndicatorsViewModel;
            }
            set
            {
                riskIndicatorsViewModel = value;
                OnPropertyChanged("RiskIndicatorViewModel");
            }
        }
       
        public bool VisibilityLine 
        { 
            get
            { 
                return this.visibilityLine; 
            } 

            set 
            { 
                this.visibilityLine = value;
                OnPropertyChanged("VisibilityLine");
            } 
        }

        public string OriginCode
        {
            get
            {
                return this.originCode;
            }

            set
            {
                this.originCode = value;
                this.OnPropertyChanged("OriginCode");
            }
        }

        public string DestinationCode
        {
            get
            {
                return this.destinationCode;
            }

            set
            {
                this.destinationCode = value;
                this.OnPropertyChanged("DestinationCode");
            }
        }

        public SegmentPadding SegmentPadding
        {
            get
            {
                return segmentPadding;
            }
            set
            {
                segmentPadding = value;
                OnPropertyChanged("SegmentPadding");
            }
        }

        public string EndTimeTrimmed
        {
            get
            {
                // Takes the base class's EndTime with surrounding whitespace removed.
                return this.EndTime.Trim();
            }
        }
        /// <summary>
        /// Command to show or hide the Equiment description under the Equiment icon
        /// </summary>
        public RelayCommand ShowEquipmentCommand
        {
            get
            {
                // Built on the first read and reused afterwards. The command parameter is ignored,
                // as it is in every command below.
                return showEquipmentCommand ?? (showEquipmentCommand = new RelayCommand((x) => { this.ToggleEquipmentDescription(); }));
            }
        }

        /// <summary>
        /// Command to show or hide the Vendor name under the Vendor icon
        /// </summary>
        public RelayCommand ShowVendorCommand
        {
            get
            {
                return showVendorCommand ?? (showVendorCommand = new RelayCommand((x) => { this.ToggleVendor(); }));
            }
        }

        /// <summary>
        /// Command to show or hide the Operating carrier under the Operatng carrier icon
        /// </summary>
        public RelayCommand OperatingCarrierCommand
        {
            get
            {
                return operatingCarrierCommand ?? (operatingCarrierCommand = new RelayCommand((x) => { this.ToggleOperatingCarrier(); }));
            }
        }

        /// <summary>
        /// Command to show or hide the Origin name under the Origin icon
        /// </summary>
        public RelayCommand ShowOriginCommand
        {
            get
            {
                return showOriginCommand ?? (showOriginCommand = new RelayCommand((x) => { this.ToggleOrigin(); }));
            }
        }

        /// <summary>
        /// Command to show or hide the destination name under the Destination icon
        /// </summary>
        public RelayCommand ShowDestinationCommand
        {
            get
            {
                return showDestinationCommand ?? (showDestinationCommand = new RelayCommand((x) => { this.ToggleDestination(); }));
            }
        }

        /// <summary>
        /// Command to show or hide the flying time under the Flight icon
        /// </summary>
        public ICommand ShowFlightCommand
        {
            get
            {
                // Exposed as ICommand rather than RelayCommand, although the backing field is a
                // RelayCommand.
                return showFlightCommand ?? (showFlightCommand = new RelayCommand((x) => { this.ToggleFlight(); }));
            }
        }

        /// <summary>
        /// Each toggle flips one base Show flag and then rebuilds the whole information text.
        /// </summary>
        private void ToggleEquipmentDescription()
        {
            this.ShowEquipment = !this.ShowEquipment;

            this.SetPropertiesInformation();
        }

        private void ToggleVendor()
        {
            this.ShowVendor = !this.ShowVendor;

            this.SetPropertiesInformation();
        }

        private void ToggleOperatingCarrier()
        {
            // Toggles only when the segment names an operating carrier, either through OperatedBy
            // or OperatingFlightName. Otherwise the command does nothing and the text is not
            // rebuilt.
            if (this.Segment.OperatedBy != null
                || !string.IsNullOrEmpty(this.Segment.OperatingFlightName))
            {
                this.ShowOperatingCarrier = !this.ShowOperatingCarrier;
                this.SetPropertiesInformation();
            }
        }

        private void ToggleOrigin()
        {
            this.ShowOrigin = !this.ShowOrigin;

            this.SetPropertiesInformation();
        }

        private void ToggleDestination()
        {
            this.ShowDestination = !this.ShowDestination;

            this.SetPropertiesInformation();
        }

        private void ToggleFlight()
        {
            this.ShowFlight = !this.ShowFlight;

            this.SetPropertiesInformation();
        }

        private void SetPropertiesInformation()
        {
            // The text is rebuilt in full each time from all six flags, so switching one detail
            // off leaves the others in place. Lines always appear in this order: origin,
            // destination, vendor, operating carrier, flying time, aircraft. Each line ends with a
            // line break, so ShowOrigin plus ShowFlight gives two lines, and all flags off gives
            // the empty string.
            StringBuilder information = new StringBuilder();

            if(this.ShowOrigin)
            {
                information.AppendLine(string.Format(Module.ContentBroker.Properties.Resources.SEGMENTPROPSINFO_ORIGIN, this.Origin));
            }

            if (this.ShowDestination)
            {
                information.AppendLine(string.Format(Module.ContentBroker.Properties.Resources.SEGMENTPROPSINFO_DESTINATION, this.Destination));
            }

            if (this.ShowVendor)
            {
                information.AppendLine(string.Format(Module.ContentBroker.Properties.Resources.SEGMENTPROPSINFO_VENDOR, this.Vendor));
            }

            if (this.ShowOperatingCarrier)
            {
                // Uses OperatedBy's name when it is present and non-empty. Otherwise it uses the
                // base OperatingCarrier text.
                information.AppendLine(string.Format(Module.ContentBroker.Properties.Resources.SEGMENTPROPSINFO_OPERATINGCARRIER, this.Segment.OperatedBy != null && !string.IsNullOrEmpty(this.Segment.OperatedBy.Name) ? this.Segment.OperatedBy.Name : this.OperatingCarrier));
            }

            if (this.ShowFlight)
            {
                information.AppendLine(string.Format(Module.ContentBroker.Properties.Resources.SEGMENTPROPSINFO_FLYINGTIME, FlyingTime));
            }

            if (this.ShowEquipment)
            {
                // The aircraft text is upper-cased here and reads NOT_ASSIGNED when the segment
                // had no equipment name.
                information.AppendLine(string.Format(Module.ContentBroker.Properties.Resources.SEGMENTPROPSINFO_AIRCRAFT, this.Aircraft.ToUpper()));
            }

            // Replaces the previous text in one assignment rather than editing it line by line.
            this.PropertiesInformation = information.ToString();
        }

    }    
}
