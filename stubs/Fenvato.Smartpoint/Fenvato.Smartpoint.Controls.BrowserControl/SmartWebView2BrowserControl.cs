// Stand-in for the host's embedded web browser control (a WPF control); it keeps the address it is sent to.
using System;

namespace Fenvato.Smartpoint.Controls.BrowserControl
{
    public class SmartWebView2BrowserControl : System.Windows.Controls.Control
    {
        public SmartWebView2BrowserControl(bool isPopup, string browserId, bool ownsWindow)
        {
        }

        public Uri Address { get; private set; }

        public void NavigateTo(Uri uri) => Address = uri;
    }
}
