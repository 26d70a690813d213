// Stand-in for the host's hybrid (web) plug-in module: the host's UI, terminal and agent session. Its members name
// no WPF type but the message box's (which stubs/PresentationFramework holds for Mono), so that it loads without WPF.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.HybridCommonModule.Interfaces
{
    public interface IUIHelperWrapper
    {
        ObservableCollection<object> GetCommandToolbar();

        ObservableCollection<object> GetHeaderToolbar();

        void ShowMessageInTerminal(string message);

        void ShowMessage(string message);

        MessageBoxResult ShowResultMessageWithIcon(string message, MessageBoxButton buttons, MessageBoxImage icon);

        ISmartpointWindow GetSmartBrowserWindow();

        void ShowBrowserWindow();

        void HideBrowserWindow();

        IWpfWebBrowserAdapter GetSmartChromiumWebBrowser();

        bool IsPricing();

        bool IsFareShop();

        string GetLastEntry();

        IReadOnlyCollection<string> SendTerminalCommand(string command);

        string GetAgentSignOnInformation();

        string GetCurrentPcc();

        string GetCurrentGds();

        string GetWorkflowId();

        string GetGtid();

        string GetAgencyCountry();

        string GetAgencyCity();

        string GetAgencyState();

        string GetCurrentWorkArea();

        string GetEnvironment();

        ISmartTerminalWindow GetCurrentSmartTerminalWindow();

        IEnumerable<ISmartTerminalWindow> GetSmartTerminalWindows();

        void SuscribeOnCreateSmartpointWindow(EventHandler handler);

        void SubscribeOnGridViewOpen(EventHandler<UIHelperArgs> handler);

        void SubscribeOnGridViewClosed(EventHandler<UIHelperArgs> handler);
    }
}
