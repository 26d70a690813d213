/*
 * Backs a toolbar button whose command is created on first use and cached. Each click resolves the
 * plugin helper from the global container and shows its window for the RouteOptionShop setting,
 * with no download step first.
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
    public class NdcCommandToolbarButtonViewModel : ViewModelBase
    {
        private RelayCommand openNdcWindow;
        public RelayCommand OpenNdcWindow => openNdcWindow ?? (openNdcWindow = new RelayCommand((a) => OpenWindow()));

        private void OpenWindow()
        {
            // Resolved anew on every click; no helper reference is kept between clicks.
            var _helper = SmartpointContainer.Instance.Resolve<IPluginHelperWrapper>();
            _helper.ShowWindow(Settings.Default.RouteOptionShop, true);
        }
    }
}
