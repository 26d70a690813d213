/*
 * Extends the base rate rules screen view model with a command that opens a passive sell window
 * through a plugin command. The command is built on first access and then reused. When it runs,
 * the current room, search parameters and rules are put into a dictionary under fixed keys and
 * handed to CoreHelper's InvokePluginCommand. Desktop-specific exceptions are logged at verbose
 * level and rethrown to the caller. Any other exception is logged as an error, shown in a dialog
 * and not propagated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Fenvato.Smartpoint.Common;
using Fenvato.MvvmHelper;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.Views;
using Fenvato.Smartpoint.Plugins.HotelAvailability.ViewModels;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;


namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.ViewModels
{
  /// <summary>
  /// Rate rules screen view model with passive sell support
  /// </summary>
  public class HotelRateRulesScreenViewModel : global::Fenvato.Smartpoint.Plugins.HotelAvailability.ViewModels.HotelRateRulesScreenViewModel
    {
        #region Attributes
        /// <summary>
        /// Stays null until LaunchPassiveSellDialogCommand is first read.
        /// </summary>
        private RelayCommand launchPassiveSellDialogCommand;

        #endregion
        #region Commands
        /// <summary>
        /// Command to Launch Passive Sell
        /// </summary>
        public ICommand LaunchPassiveSellDialogCommand
        {
            get
            {
                // Every read returns the same RelayCommand, so all bindings share one instance.
                // The command parameter is ignored.
                return launchPassiveSellDialogCommand ??
                       (launchPassiveSellDialogCommand = new RelayCommand(a => LaunchPassiveSellDialog()));
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Delegated constructor
        /// </summary>
        /// <param name="searchParameters">Search params</param>
        /// <param name="room">Selected room</param>
        /// <param name="previousScreen">Previous screen</param>
        /// <param name="insertAfter">Insert after line</param>
        /// <param name="rules">Hotel rules</param>
        public HotelRateRulesScreenViewModel(HotelSearch searchParameters, HotelRoom room, PositionedFlowDocument previousScreen, int? insertAfter, HotelRules rules) :
          base(searchParameters, room, previousScreen, insertAfter, rules)
        {}
        #endregion

        #region Methods
        /// <summary>
        /// Method to launch passive sell by AB
        /// </summary>
        private void LaunchPassiveSellDialog()
        {
            // The receiving plugin command reads these string keys. The values are taken from the
            // base Room, SearchParameters and HotelRules at the moment of the click.
            var parameters = new Dictionary<string, object>
            {
                {"CurrentHotelRoom", Room},
                {"CurrentHotelRequest", SearchParameters},
                {"CurrentHotelRules", HotelRules}
            };

            try
            {
                // The string names the plugin command to invoke. The parameters dictionary is
                // passed along with it.
                CoreHelper.Instance.InvokePluginCommand("HOTELPASSIVESELL_DISPLAYWINDOW", parameters);
            }
            catch (DesktopUserNotSignedOnException)
            {
                // Each of the five Desktop exception types is logged and rethrown with throw;,
                // which keeps the original stack trace for the caller. These clauses must stay
                // above catch (Exception), which would otherwise absorb them.
                Tracing.LogVerbose("User not sign-on on [" + this + "] executing PassiveSellLinkPreviewMouseLeftButtonDown method");
                throw;
            }
            catch (DesktopGeneralException)
            {
                Tracing.LogVerbose("DesktopGeneralException on [" + this + "] executing PassiveSellLinkPreviewMouseLeftButtonDown method");
                throw;
            }
            catch (DesktopKeyboardLockedException)
            {
                Tracing.LogVerbose("DesktopKeyboardLockedException on [" + this + "] executing PassiveSellLinkPreviewMouseLeftButtonDown method");
                throw;
            }
            catch (DesktopInvalidXmlOrVersionException)
            {
                Tracing.LogVerbose("DesktopInvalidXmlOrVersionException on [" + this + "] executing ***** method");
                throw;
            }
            catch (DesktopResponseNullException)
            {
                Tracing.LogVerbose("DesktopResponseNullException on [" + this + "] executing ***** method");
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure ends here. After logging and showing the exception dialog, the
                // method returns normally, so the command does not throw.
                Tracing.LogError(ex, ex.ToString());
                UIHelper.Instance.ShowExceptionDialog(ex);
            }
        }
        #endregion
    }
}
