// Stand-in for the host's hybrid (web) plug-in module: a hybrid plug-in's browser window. The plain host
// shows no browser; it keeps the route of the connection and what the window was opened with.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.HybridCommonModule.Models;

namespace Fenvato.Smartpoint.HybridCommonModule.Wrappers
{
    public class BrowserHelperWrapper : IBrowserHelperWrapper
    {
        private readonly IUIHelperWrapper uiHelperWrapper;
        private readonly Dictionary<string, string> insights = new Dictionary<string, string>();
        private Action<string> beforeBookingFileRefreshed;
        private bool forceClose;

        public BrowserHelperWrapper(IUIHelperWrapper uiHelperWrapper)
        {
            this.uiHelperWrapper = uiHelperWrapper;
        }

        /// <summary>The host's settings of hybrid plug-ins: its environment switch entries.</summary>
        public Dictionary<string, object> CommonSettings { get; } = new Dictionary<string, object>
        {
            { "EnvEnableCommand", "#ENVON" },
            { "EnvEnableInternalCommand", "#ENVONINT" },
            { "EnvDisableCommand", "#ENVOFF" },
            { "UatEnable", "#UATON" },
            { "UatDisable", "#UATOFF" },
        };

        public string ConnectionRoute { get; private set; }

        public HybridCommonModel OpenedModel { get; private set; }

        public IUIHelperWrapper GetUIHelperWrapper() => uiHelperWrapper;

        public void Open(HybridCommonModel model, string mute, Dictionary<string, object> properties, object jsFunctions, int width, int height, int marginRight)
        {
            OpenedModel = model;
            ConnectionRoute = model?.RouteOption;
            Tracing.LogInformation($"browser opened on route {model?.RouteOption} (force close {forceClose})");
        }

        public void UpdateConnection(string routeOption) => ConnectionRoute = routeOption;

        public void AddInsights(Dictionary<string, string> values)
        {
            foreach (var value in values) insights[value.Key] = value.Value;
        }

        public void SubscribeOnBeforeBookingFileRefreshed(Action<string> handler) => beforeBookingFileRefreshed += handler;

        public void EnableHideBrowserWindowFeature()
        {
        }

        public void SetForceCloseBrowserWindow() => forceClose = true;

        public void ResetForceCloseBrowserWindow() => forceClose = false;
    }
}
