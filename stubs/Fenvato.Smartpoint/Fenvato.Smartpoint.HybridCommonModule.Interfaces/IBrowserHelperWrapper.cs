// Stand-in for the host's hybrid (web) plug-in module: the browser window of a hybrid plug-in.
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.HybridCommonModule.Models;

namespace Fenvato.Smartpoint.HybridCommonModule.Interfaces
{
    public interface IBrowserHelperWrapper
    {
        Dictionary<string, object> CommonSettings { get; }

        IUIHelperWrapper GetUIHelperWrapper();

        void Open(HybridCommonModel model, string mute, Dictionary<string, object> properties, object jsFunctions, int width, int height, int marginRight);

        void UpdateConnection(string routeOption);

        void AddInsights(Dictionary<string, string> insights);

        void SubscribeOnBeforeBookingFileRefreshed(Action<string> handler);

        void EnableHideBrowserWindowFeature();

        void SetForceCloseBrowserWindow();

        void ResetForceCloseBrowserWindow();
    }
}
