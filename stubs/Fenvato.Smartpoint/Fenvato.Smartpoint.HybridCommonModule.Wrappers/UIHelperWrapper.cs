// Stand-in for the host's hybrid (web) plug-in module: the host's UI, terminal and agent session. Messages go
// to the stand-in terminal, commands to the host terminal, session facts come from the host's session. The
// plain host has no windows, so the window members find none; a question gets the agent's answer (none unless given).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.TravelData.Helpers;

namespace Fenvato.Smartpoint.HybridCommonModule.Wrappers
{
    public class UIHelperWrapper : IUIHelperWrapper
    {
        private readonly ObservableCollection<object> commandToolbar = new ObservableCollection<object>();
        private readonly ObservableCollection<object> headerToolbar = new ObservableCollection<object>();

        public ObservableCollection<object> GetCommandToolbar() => commandToolbar;

        public ObservableCollection<object> GetHeaderToolbar() => headerToolbar;

        public void ShowMessageInTerminal(string message) => HostTerminal.Output.Add(message);

        public void ShowMessage(string message) => HostTerminal.Output.Add(message);

        /// <summary>The question is shown and the agent's answer given to the host (none unless given) comes back.</summary>
        public MessageBoxResult ShowResultMessageWithIcon(string message, MessageBoxButton buttons, MessageBoxImage icon)
        {
            HostTerminal.Output.Add(message);
            return HostSession.MessageBoxAnswer;
        }

        public ISmartpointWindow GetSmartBrowserWindow() => null;

        public void ShowBrowserWindow()
        {
        }

        public void HideBrowserWindow()
        {
        }

        public IWpfWebBrowserAdapter GetSmartChromiumWebBrowser() => null;

        public bool IsPricing() => HostSession.IsPricing;

        public bool IsFareShop() => HostSession.IsFareShop;

        public string GetLastEntry() => HostTerminal.SentEntries.LastOrDefault() ?? string.Empty;

        public IReadOnlyCollection<string> SendTerminalCommand(string command)
        {
            if (string.IsNullOrEmpty(HostSession.AgentSignOn))
            {
                throw new DesktopUserNotSignedOnException();
            }
            return HostTerminal.Send(command).Split('\n').Select(line => line.TrimEnd('\r')).ToList();
        }

        public string GetAgentSignOnInformation() => HostSession.AgentSignOn;

        public string GetCurrentPcc() => UIHelper.Instance.CurrentTEControl?.Connection.HostUserSettings.CurrentPcc;

        public string GetCurrentGds() => UIHelper.Instance.CurrentTEControl?.Gds.ToCode();

        public string GetWorkflowId() => HostSession.WorkflowId;

        public string GetGtid() => HostSession.Gtid;

        public string GetAgencyCountry() => UIHelper.Instance.CurrentTEControl?.Connection.HostUserSettings.CurrentAgencyInformation?.IsoCountryCode;

        public string GetAgencyCity() => UIHelper.Instance.CurrentTEControl?.Connection.HostUserSettings.CurrentAgencyInformation?.City;

        public string GetAgencyState() => UIHelper.Instance.CurrentTEControl?.Connection.HostUserSettings.CurrentAgencyInformation?.State;

        public string GetCurrentWorkArea() => HostSession.WorkArea;

        public string GetEnvironment() => HostSession.Environment;

        public ISmartTerminalWindow GetCurrentSmartTerminalWindow() => UIHelper.Instance.SmartTerminalWindows.FirstOrDefault();

        public IEnumerable<ISmartTerminalWindow> GetSmartTerminalWindows() => UIHelper.Instance.SmartTerminalWindows;

        public void SuscribeOnCreateSmartpointWindow(EventHandler handler) => UIHelper.Instance.OnCreateSmartpointWindow += handler;

        public void SubscribeOnGridViewOpen(EventHandler<UIHelperArgs> handler) => UIHelper.Instance.OnGridViewOpen += handler;

        public void SubscribeOnGridViewClosed(EventHandler<UIHelperArgs> handler) => UIHelper.Instance.OnGridViewClosed += handler;
    }
}
