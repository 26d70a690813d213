/*
 * Bindable model for one flight shopping option. At construction it wraps a shop option and
 * derives details, amount, currency, rules, segments and all fare quotes through
 * ShoppingOptionServices. CreateFaresFamiliesByFlexibility later groups those quotes into families
 * and picks an initial one. Setting SelectedFaresFamily cascades: it sets SelectedFareQuote and
 * the amount. SelectedFareQuote then refreshes currency, decimal places and rules, raises
 * OnSelectedFareQuoteChanged, and copies details and rules into the selected family. Details must
 * therefore exist before a family is selected, and the families must be created before the
 * family-selection commands are used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Fenvato.MvvmHelper;
using Fenvato.PolicyGateway.Models.Highlighting;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.Smartpoint.Enterprise.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels;
using Fenvato.Smartpoint.Plugins.FocalpointShopping.Helpers;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
	/// <summary>
	/// Holds per-option display state. Most setters raise PropertyChanged so that bound views
	/// refresh.
	/// </summary>
	[CLSCompliant(false)]
	public class ShoppingOptionModel : BasePropertyChangedModel
	{
		#region Private members

		private string bookSelectHyperlinkTooltip;
		private string bookSelectHyperlinkCaption;
		private bool isMapRulesButtonVisible;
		private bool bookViaApliLinkVisibility;
		/// <summary>
		/// Receives a new GUID string in the constructor, so each instance gets its own value.
		/// </summary>
		private string familyShopOptionID;
		private FlightShopOption shopOption;
		private ObservableCollection<ShoppingSegmentViewModel> segmentViewModels;
		private bool isTwoWay;
		private Collection<AirSegment> segments;
		private FaresFamily selectedFaresFamily;
		private AirfareQuote selectedFareQuote;
		private ObservableCollection<FaresFamily> faresFamilies;
		private ObservableCollection<RulesModel> rules;
		private OptionDetails details;
		private string firstLineBreak;
		/// <summary>
		/// Set first from the service total in the constructor, and later replaced by the selected
		/// family's total.
		/// </summary>
		private double shopOptionAmount;
		private string currency;
		private int decimalPlaces;
		private bool isTotalAmountLink;
		private ShopOptionPadding shopOptionPadding;
		/// <summary>
		/// The four command fields are created lazily on first read and then reused.
		/// </summary>
		private RelayCommand storeFareCommand;
		private RelayCommand selectFaresFamilyCommand;
		private RelayCommand menuSelectFareCommand;
		private RelayCommand setShopOptionAsSelectedCommand;

		#endregion Private members

		/// <summary>
		/// Raised from the SelectedFareQuote setter, with this model as the sender, after currency,
		/// decimal places and rules have been updated.
		/// </summary>
		public event SelectedFareQuoteChanged OnSelectedFareQuoteChanged;

		public delegate void SelectedFareQuoteChanged(object sender);

		#region Properties

		/// <summary>
		/// Shop Option from Focalpoint
		/// </summary>
		public FlightShopOption ShopOption
		{
			get
			{
				return shopOption;
			}

			set
			{
				shopOption = value;
			}
		}

		public String ShopRequestLocalCacheKey
		{
			get;
			set;
		}

		public String ShopResponseServiceCacheKey
		{
			get;
			set;
		}

		public String ShopResponseSessionInfos
		{
			get;
			set;
		}

		public String OriginalCrypticCommand
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a collection of air segment collections,
		/// where each organizes all of the air segments for a particular air itinerary
		/// within a given shopping solution.
		/// </summary>
		public Collection<AirSegment> Segments
		{
			get
			{
				return segments;
			}

			set
			{
				segments = value;
			}
		}

		public OperationModel CurrentSearchDetails
		{
			get;
			set;
		}

		public string FamilyShopOptionID
		{
			get
			{
				return familyShopOptionID;
			}

			set
			{
				familyShopOptionID = value;
				OnPropertyChanged("FamilyShopOptionID");
			}
		}

		public ObservableCollection<RulesModel> Rules
		{
			get
			{
				return rules;
			}

			set
			{
				// The family keeps its own list copy, so later changes to this collection don't
				// reach it.
				rules = value;
				if (SelectedFaresFamily != null)
				{
					SelectedFaresFamily.Rules = value.ToList();
				}

				OnPropertyChanged("Rules");
			}
		}

		/// <summary>
		/// Gets or sets list of line of the details of this shopping option
		/// </summary>
		public List<string> DetailsLines
		{
			// Set-only. It creates Details when it is missing and raises "Details", because the
			// lines are exposed through Details.FirstLine.
			set
			{
				if (Details == null)
				{
					Details = new OptionDetails();
					Details.FirstLine = new Collection<string>();
				}

				Details.FirstLine = value;
				OnPropertyChanged("Details");
			}
		}

		public OptionDetails Details
		{
			get
			{
				return details;
			}

			set
			{
				details = value;
				OnPropertyChanged("Details");
			}
		}

		public bool BOOKVIAAPILinkVisibility
		{
			get
			{
				return bookViaApliLinkVisibility;
			}

			set
			{
				bookViaApliLinkVisibility = value;
				OnPropertyChanged("BOOKVIAAPILinkVisibility");
			}
		}

		public bool IsMapRulesButtonVisible
		{
			get
			{
				return isMapRulesButtonVisible;
			}

			set
			{
				isMapRulesButtonVisible = value;
				OnPropertyChanged("IsMapRulesButtonVisible");
			}
		}

		public string BookSelectHyperlinkTooltip
		{
			get
			{
				return bookSelectHyperlinkTooltip;
			}

			set
			{
				bookSelectHyperlinkTooltip = value;
				OnPropertyChanged("BookSelectHyperlinkTooltip");
			}
		}

		public string BookSelectHyperlinkCaption
		{
			get
			{
				return bookSelectHyperlinkCaption;
			}

			set
			{
				bookSelectHyperlinkCaption = value;
				OnPropertyChanged("BookSelectHyperlinkCaption");
			}
		}

		public ObservableCollection<FaresFamily> FaresFamilies
		{
			get
			{
				return faresFamilies;
			}

			set
			{
				faresFamilies = value;
				OnPropertyChanged("FaresFamilies");
			}
		}

		public bool IsTwoWay
		{
			get
			{
				return isTwoWay;
			}

			set
			{
				isTwoWay = value;
				OnPropertyChanged("IsTwoWay");
			}
		}

		public List<AirfareQuote> FareQuotes { get; set; }

		public FaresFamily SelectedFaresFamily
		{
			get
			{
				return selectedFaresFamily;
			}

			set
			{
				// The field is assigned before SelectedFareQuote so that the Rules and Details
				// copies triggered by that setter land on this new family.
				selectedFaresFamily = value;
				// The value is dereferenced here, so callers must pass a non-null family. Its
				// SelectedFareQuote must be chosen before assignment.
				SelectedFareQuote = value.SelectedFareQuote;
				ShopOptionAmount = value.TotalAmount;
				OnPropertyChanged("SelectedFaresFamily");
			}
		}

		public AirfareQuote SelectedFareQuote
		{
			get
			{
				return selectedFareQuote;
			}

			set
			{
				selectedFareQuote = value;
				// With no quote, the currency falls back to empty and the decimal places to 2.
				Currency = value != null ? value.TotalFareCurrency : string.Empty;
				DecimalPlaces = value != null ? value.TotalFareDecimalPlaces : 2;
				// Rules are rebuilt from the quote on every change. The Rules setter then pushes
				// them into the selected family.
				Rules = new ObservableCollection<RulesModel>(ShoppingOptionServices.Instance.GetRulesFromFareQuote(value));

				if (OnSelectedFareQuoteChanged != null)
				{
					OnSelectedFareQuoteChanged(this);
				}

				if (SelectedFaresFamily != null)
				{
					// Copies the current detail lines into the selected family. Details must
					// already be set at this point.
					SelectedFaresFamily.Details = Details.FirstLine.ToList();
				}

				OnPropertyChanged("SelectedFareQuote");
			}
		}

		public ObservableCollection<ShoppingSegmentViewModel> SegmentViewModels
		{
			get
			{
				return segmentViewModels;
			}

			set
			{
				segmentViewModels = value;
				OnPropertyChanged("SegmentViewModels");
			}
		}

		public string FirstLineBreak
		{
			get
			{
				return firstLineBreak;
			}

			set
			{
				firstLineBreak = value;
				OnPropertyChanged("FirstLineBreak");
			}
		}

		public int ItineraryIndex { get; set; }

		public double ShopOptionAmount
		{
			get
			{
				return shopOptionAmount;
			}

			set
			{
				shopOptionAmount = value;
				OnPropertyChanged("ShopOptionAmount");
			}
		}

		public string Currency
		{
			get
			{
				return currency;
			}

			set
			{
				currency = value;
				OnPropertyChanged("Currency");
			}
		}

		public int DecimalPlaces
		{
			get
			{
				return decimalPlaces;
			}

			set
			{
				decimalPlaces = value;
				OnPropertyChanged("DecimalPlaces");
			}
		}

		public bool IsFaresFamiliesVisible
		{
			get
			{
				// Computed on each read from FaresFamilies. It is false for both null and empty.
				return FaresFamilies != null && FaresFamilies.Any();
			}
		}

		public bool IsTotalAmountLink
		{
			get
			{
				return isTotalAmountLink;
			}

			set
			{
				isTotalAmountLink = value;
				OnPropertyChanged("IsTotalAmountLink");
			}
		}

		public bool IsTotalAmountLinkInvert => !IsTotalAmountLink;

		public bool IsBestBuyDisplay { get; set; }

		public bool IsPolicyEnabled { get; set; }

		public Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>> Policies { get; set; }

		public Dictionary<string, List<HighlightingWarningRuleModel>> Risks { get; set; }

		public ShopOptionPadding ShopOptionPadding
		{
			get
			{
				return shopOptionPadding;
			}

			set
			{
				shopOptionPadding = value;
				OnPropertyChanged("ShopOptionPadding");
			}
		}

		public bool IsShoppingOptionSelected { get; set; }

		#endregion Properties

		#region Events

		public RelayCommand StoreFareCommand
		{
			get
			{
				// The command parameter is ignored. Each click stores the wrapped shop option.
				return storeFareCommand ?? (storeFareCommand = new RelayCommand(x => { StoreFareClick(); }));
			}
		}

		public RelayCommand SelectFaresFamilyCommand
		{
			get
			{
				// The command parameter is expected to be the clicked element, whose DataContext
				// holds the family.
				return selectFaresFamilyCommand ?? (selectFaresFamilyCommand = new RelayCommand(x => { SelectFaresFamily(x); }));
			}
		}

		public RelayCommand MenuSelectFareCommand
		{
			get
			{
				// The command parameter is expected to be the quote chosen from a family's menu.
				return menuSelectFareCommand ?? (menuSelectFareCommand = new RelayCommand(x => { MenuSelectFare(x); }));
			}
		}

		/// <summary>
		/// Not created here, so it stays null unless a caller assigns it.
		/// </summary>
		public RelayCommand TotalAmountCommand { get; set; }

		public RelayCommand SetShopOptionAsSelectedCommand
		{
			get
			{
				return setShopOptionAsSelectedCommand ?? (setShopOptionAsSelectedCommand = new RelayCommand(a => { SetShopOptionAsSelected(); }));
			}
		}

		#endregion Events

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ShoppingOptionModel" /> class.
		/// </summary>
		/// <param name="shopOption">Shopping Option from shop result from Focalpoint.</param>
		/// <param name="itineraryIndex">Selected itinerary index.</param>
		/// <param name="isBestBuyDisplay">Is best by display.</param>
		/// <param name="isPolicyEnabled">Is policy enabled.</param>
		/// <param name="policies">The policies.</param>
		/// <param name="risks">The risks.</param>
		public ShoppingOptionModel(FlightShopOption shopOption, int itineraryIndex, bool isBestBuyDisplay, bool isPolicyEnabled, Dictionary<string, Dictionary<string, HighlightingRankingRuleModel>> policies, Dictionary<string, List<HighlightingWarningRuleModel>> risks)
		{
			ShopOption = shopOption;
			ItineraryIndex = itineraryIndex;
			// This runs before any family exists, so the setter skips the family copy that needs
			// Details.
			SelectedFareQuote = ShopOption.FareQuote;
			DetailsLines = ShoppingOptionServices.Instance.GetDetailsFromShopOption(ShopOption, ItineraryIndex, null);
			// The amount comes from the quote through the service. Selecting a family later
			// overwrites it with the family total.
			ShopOptionAmount = ShoppingOptionServices.Instance.GetTotatAmountFromFareQuote(SelectedFareQuote);
			DecimalPlaces = SelectedFareQuote != null ? SelectedFareQuote.TotalFareDecimalPlaces : 2;
			Currency = SelectedFareQuote != null ? SelectedFareQuote.TotalFareCurrency : string.Empty;
			IsTotalAmountLink = true;
			BookSelectHyperlinkCaption = NonLocalizableResources.BOOK_LINK_TEXT;
			BookSelectHyperlinkTooltip = NonLocalizableResources.BOOK_LINK;
			FamilyShopOptionID = Guid.NewGuid().ToString();
			// All quotes of the option, kept for later grouping into families.
			FareQuotes = ShoppingOptionServices.Instance.GetAllFareQuotes(this.shopOption);
			SegmentViewModels = new ObservableCollection<ShoppingSegmentViewModel>();
			Segments = new Collection<AirSegment>();
			IsBestBuyDisplay = isBestBuyDisplay;
			IsPolicyEnabled = isPolicyEnabled;
			Policies = policies;
			Risks = risks;
			ShopOptionPadding = new ShopOptionPadding(isPolicyEnabled);
			// Runs after the segment collections are created, so the service can fill them through
			// this instance.
			ShoppingOptionServices.Instance.LoadShopOptionSegments(this);
			Rules = new ObservableCollection<RulesModel>(ShoppingOptionServices.Instance.GetRulesFromFareQuote(SelectedFareQuote));
		}

		#endregion Constructors

		#region Methods

		public void CreateFaresFamiliesByFlexibility()
		{
			// Groups the stored quotes by flexibility, using the option's original search
			// parameters. A family is then selected straight away.
			FaresFamilies = new ObservableCollection<FaresFamily>(ShoppingOptionServices.Instance.CreateFaresFamiliesByFlexibility(FareQuotes, shopOption.OriginalSearchParameters));
			SelectInitialFaresFamily();
		}

		private void StoreFareClick()
		{
			ShoppingOptionServices.Instance.StoreFare(shopOption);
		}

		private void SelectFaresFamily(object item)
		{
			FrameworkElement element = item as FrameworkElement;
			if (element != null)
			{
				FaresFamily faresFamily = element.DataContext as FaresFamily;
				if (faresFamily != null && faresFamily.FareQuotes != null && faresFamily.FareQuotes.Any())
				{
					// A family with one quote is selected immediately. With several quotes, the
					// element's context menu is bound to the family and opened so the user can
					// choose one.
					if (faresFamily.FareQuotes.Count == 1)
					{
						// The family's quote is set first, because the SelectedFaresFamily setter
						// copies it into SelectedFareQuote.
						faresFamily.SelectedFareQuote = faresFamily.FareQuotes.First();
						SelectedFaresFamily = faresFamily;
						ShoppingOptionServices.Instance.UpdateSelectedFaresFamilyInfo(this);
					}
					else
					{
						element.ContextMenu.DataContext = faresFamily;
						element.ContextMenu.IsOpen = true;
					}
				}
			}
		}

		private void MenuSelectFare(object item)
		{
			if (item != null && item is AirfareQuote)
			{
				AirfareQuote fareQuoteSelected = (AirfareQuote)item;

				// Finds the first non-empty family that contains the chosen quote. Quotes that
				// belong to no family are ignored.
				FaresFamily faresFamily = FaresFamilies
					.Where(ff => ff.FareQuotes != null && ff.FareQuotes.Any())
					.FirstOrDefault(ff => ff.FareQuotes.Contains(fareQuoteSelected));

				if (faresFamily != null)
				{
					faresFamily.SelectedFareQuote = fareQuoteSelected;
					SelectedFaresFamily = faresFamily;
					ShoppingOptionServices.Instance.UpdateSelectedFaresFamilyInfo(this);
				}
			}
		}

		private void SetShopOptionAsSelected()
		{
			// Only sets the flag. No change notification is raised.
			IsShoppingOptionSelected = true;
		}

		private void SelectInitialFaresFamily()
		{
			// With no families, nothing is selected and the service is not called.
			if (FaresFamilies.Any())
			{
				// If the current quote belongs to no family, the first quote of the first family
				// becomes the selected quote.
				if (FaresFamilies.FirstOrDefault(ff => ff.FareQuotes != null && ff.FareQuotes.Contains(SelectedFareQuote)) == null)
				{
					SelectedFareQuote = FaresFamilies.FirstOrDefault()?.FareQuotes.FirstOrDefault();
				}

				// Fallback chain: keep an already selected family, then the family containing the
				// quote, then the first non-empty family, then the first family. For example, with
				// A{q1,q2} and B{q3} and q3 selected, B is chosen. Each assignment runs the
				// setter, which replaces SelectedFareQuote with that family's own selected quote.
				SelectedFaresFamily = SelectedFaresFamily ?? FaresFamilies.FirstOrDefault(ff => ff.FareQuotes != null && ff.FareQuotes.Contains(SelectedFareQuote));
				SelectedFaresFamily = SelectedFaresFamily ?? FaresFamilies.FirstOrDefault(ff => ff.FareQuotes != null && ff.FareQuotes.Any());
				SelectedFaresFamily = SelectedFaresFamily ?? FaresFamilies.First();
				if (SelectedFaresFamily != null)
				{
					// Marks the chosen family itself as selected.
					SelectedFaresFamily.IsSelected = true;
				}

				// Lets the service refresh the information derived from the newly selected family.
				ShoppingOptionServices.Instance.UpdateSelectedFaresFamilyInfo(this);
			}
		}

		#endregion Methods
	}
}
