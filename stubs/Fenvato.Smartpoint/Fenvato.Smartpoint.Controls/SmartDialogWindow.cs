// Stand-in for the host's dialog window and ad pop-up: plain WPF windows.
using System;
using System.Windows;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartDialogWindow : Window, ISmartDialogWindow
    {
        public string SmartWindowID { get; set; }
    }

    public class SmartAdsPopup : Window, ISmartAdsPopup
    {
        public TimeSpan Duration { get; set; }

        public void ClosePopUp() => Close();
    }

    /// <summary>The host's window manager: its dialog windows and pop-ups.</summary>
    public class WindowsManager
    {
        public System.Collections.Generic.IEnumerable<ISmartDialogWindow> SmartDialogWindows => Helpers.UI.UIHelper.Instance.SmartpointWindows;

        public ISmartAdsPopup CreateNewSmartAdsPopup() => new SmartAdsPopup();
    }
}
