/*
 * Backs a smart-tile button whose command is created on first use and cached. On each click it
 * resolves the plugin helper from the global container and opens the window for the
 * RouteOptionShop setting.
 */
using System.Runtime.CompilerServices;
using Autofac;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.Smartpoint.Container;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Enums;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Properties;
namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.ViewModels
{
    public class NdcSmartTileViewButtonViewModel : ViewModelBase
    {
        private RelayCommand openNdcWindow;
        public RelayCommand OpenNdcWindow => openNdcWindow ?? (openNdcWindow = new RelayCommand((a) => OpenWindow()));

        private void OpenWindow()
        {
            // The helper is looked up per click, not kept in a field.
            var _helper = SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>();
            _helper.ShowWindow(Settings.Default.RouteOptionShop, true);
        }
    }
}
