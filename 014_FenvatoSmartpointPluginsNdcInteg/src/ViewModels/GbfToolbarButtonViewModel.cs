/*
 * Backs a toolbar button whose command first runs a download through the hybrid plugin and then
 * has the container-resolved plugin helper show its window for the RouteOptionPnr setting. The
 * tooltip starts from a fixed resource string and raises change notification whenever it is
 * replaced.
 */
using System.Windows.Input;
using Autofac;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.HybridCommonModule.Implementations;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;


namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.ViewModels
{
    public class GbfToolbarButtonViewModel : ViewModelBase
    {
        private RelayCommand openBrowserWindow;

        public ICommand OpenBrowserWindow
        {
            // Created on first read and cached, so every binding gets the same command instance.
            get { return openBrowserWindow ?? (openBrowserWindow = new RelayCommand((a) => OpenBrowser())); }
        }

        private string tooltip = UnlocalizableResources.GbfIconToolTip;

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

        private void OpenBrowser()
        {
            HybridPlugin.Create().Download();

            var helper = SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>();
            helper.ShowWindow(Settings.Default.RouteOptionPnr, true);
        }
    }
}
