// Stand-in for the host's ad / notice pop-up contract.
using System;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartAdsPopup
    {
        TimeSpan Duration { get; set; }
        object Content { get; set; }
        event System.ComponentModel.CancelEventHandler Closing;
        void Show();
        void ClosePopUp();
    }
}
