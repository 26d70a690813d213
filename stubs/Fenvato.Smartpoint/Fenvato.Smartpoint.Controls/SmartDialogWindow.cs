// Stand-in for the host's ad pop-up window and its window manager.
using System;
using System.Collections.Generic;
using System.Windows;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartAdsPopup : Window, ISmartAdsPopup
    {
        public TimeSpan Duration { get; set; }

        public void ClosePopUp() => Close();
    }

    /// <summary>The host's window manager: its dialog windows and pop-ups.</summary>
    public class WindowsManager
    {
        public IEnumerable<ISmartDialogWindow> SmartDialogWindows => Fenvato.Smartpoint.Helpers.UI.UIHelper.Instance.SmartpointWindows;

        public ISmartAdsPopup CreateNewSmartAdsPopup() => new SmartAdsPopup();
    }
}
