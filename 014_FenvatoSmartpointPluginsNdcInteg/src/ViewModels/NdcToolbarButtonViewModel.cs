/*
 * Backs the booking toolbar button. Setting Status recomputes the tooltip before Status change is
 * announced. The cached command downloads through the hybrid plugin and then has the
 * container-resolved helper show its window for the RouteOptionPnr setting.
 */
using System.Windows.Input;
using Autofac;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.HybridCommonModule.Implementations;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Enums;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;


namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.ViewModels
{
    public class NdcToolbarButtonViewModel : ViewModelBase
    {
        private NdcBookingStatus status;
        public NdcBookingStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                // Runs before the Status notification, so listeners reacting to Status already see
                // the matching tooltip.
                SetNdcTooltip();
                OnPropertyChanged(nameof(Status));
            }
        }

        private RelayCommand openBrowserWindow;

        public ICommand OpenBrowserWindow
        {
            // Built on first read and reused afterwards.
            get { return openBrowserWindow ?? (openBrowserWindow = new RelayCommand((a) => OpenBrowser())); }
        }

        /// <summary>
        /// Stays null until Status is first assigned, because nothing else sets it.
        /// </summary>
        private string tooltip;

        public string Tooltip
        {
            get
            {
                return tooltip;
            }
            set
            {
                tooltip = value;
                OnPropertyChanged(nameof(Tooltip));
            }
        }

        private void SetNdcTooltip()
        {
            // Starts from the generic tooltip and overrides it for four statuses; any other status
            // keeps the generic text. For example, Ticketed ends on the ticketed tooltip. An
            // override raises two Tooltip notifications.
            Tooltip = UnlocalizableResources.NdcToolTip;

            if (status == NdcBookingStatus.Invalid)
            {
                Tooltip = UnlocalizableResources.NdcInvalidToolTip;
            }
            else if (status == NdcBookingStatus.Ticketed)
            {
                Tooltip = UnlocalizableResources.NdcTicketedTooltip;
            }
            else if (status == NdcBookingStatus.NoSegments)
            {
                Tooltip = UnlocalizableResources.NdcNoSegmentsTooltip;
            }
            else if (status == NdcBookingStatus.ScheduleChange)
            {
                Tooltip = UnlocalizableResources.NdcScheduleChangeTooltip;
            }
        }

        private void OpenBrowser()
        {
            HybridPlugin.Create().Download();
            var helper = SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>();
            helper.ShowWindow(Settings.Default.RouteOptionPnr, true);
        }
    }
}
