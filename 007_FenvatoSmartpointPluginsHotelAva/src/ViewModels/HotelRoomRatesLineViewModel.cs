/*
 * Adds an AmountClick command to the standard room rates line. Clicking an amount fetches the
 * room's rules and wraps the current terminal rich text box as the previous screen. It then
 * replaces the terminal content with a rate rules screen bound to this namespace's passive-sell
 * view model.
 */
using HotelAvailability.Module.Std.ViewModels;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.Views;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.ViewModels
{
    /// <summary>
    /// Hotel room line view model for highlighting
    /// </summary>
    [Common.View(ViewType = typeof(global::HotelAvailability.Module.Std.Views.HotelRoomRatesLineView))]
    public class HotelRoomRatesLineViewModel : global::HotelAvailability.Module.Std.ViewModels.HotelRoomRatesLineViewModel
    {
        #region Attributes
        /// <summary>
        /// Stays null until AmountClick is first read.
        /// </summary>
        private RelayCommand customAmountClick;
        #endregion
        #region Constructors
        /// <summary>
        /// Hotel room rates view model
        /// </summary>
        /// <param name="lineNumber">Terminal line number</param>
        /// <param name="room">Hotel room</param>
        /// <param name="searchParameters">Hotel search parameters</param>
        /// <param name="hotelProperty">Hotel property</param>
        /// <param name="insertAfter">Previous line to stack flow document</param>
        public HotelRoomRatesLineViewModel(
            int lineNumber,
            HotelRoom room,
            HotelSearch searchParameters,
            HotelProperty hotelProperty,
            int? insertAfter) : base(lineNumber, room, searchParameters, hotelProperty, insertAfter)
        {

        }
        #endregion
        #region Methods
        /// <summary>
        /// Method to execute when an amount is clicked
        /// </summary>
        /// 
        public RelayCommand AmountClick
        {
            get
            {
                // Every read returns the same RelayCommand instance. The command parameter is
                // ignored.
                return customAmountClick ??
                       (customAmountClick = new RelayCommand(a => CustomAmountClicked()));
            }
        }

        private void CustomAmountClicked()
        {
          // GetHotelRules comes from the base class. Its result is passed straight into the rules
          // screen view model.
          HotelRules hotelRules = GetHotelRules();

          // The current terminal rich text box is wrapped before its content is replaced, and it
          // is handed on as the previous screen.
          PositionedFlowDocument previousScreen = new PositionedFlowDocument(Helpers.UI.UIHelper.Instance.CurrentTEControl.TerminalRTB);

          // The unqualified type name resolves to this namespace's subclass, which adds the
          // passive sell command, rather than to the base view model.
          HotelRateRulesScreenViewModel viewModel = new HotelRateRulesScreenViewModel(
            SearchParameters, Room, previousScreen, InsertAfter, hotelRules);

          HotelRateRulesScreenView hotelRateRulesScreenView = new HotelRateRulesScreenView();
          // DataContext is set before the view goes into the terminal, so its bindings resolve to
          // this view model when it is shown.
          hotelRateRulesScreenView.DataContext = viewModel;
          var tecontrol = UIHelper.Instance.CurrentTEControl;
          UIHelper.Instance.SetTerminalContent(tecontrol, hotelRateRulesScreenView, true);
        }

        #endregion
    }
}
