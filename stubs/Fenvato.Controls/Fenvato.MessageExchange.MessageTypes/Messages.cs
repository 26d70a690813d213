// Stand-in for the Hotel Retail library's messages between Smartpoint and Galileo Desktop.
using System;

namespace Fenvato.MessageExchange.MessageTypes
{
    public class TmcGuiHasBeenClosedMessage { }

    public class TmcGuiHasBeenStartedMessage
    {
        public IntPtr MainWindowHandle { get; set; }
        public bool UserSignedOut { get; set; }
    }

    public class TmcGuiBookingMessage
    {
        public string SuccessMessage { get; set; }
    }

    public class TmcGuiToggleViewMessage
    {
        public bool TmcGuiIsFocused { get; set; }
    }

    public class TmcGuiValidateTerminalEntry
    {
        public bool SupportedCommand { get; set; }
        public bool CanHandle { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class GdSetFocusMessage
    {
        public bool BringToFront { get; set; }
    }

    public class GdSmartpointIsReadyRequest { }

    public class GdSmartpointIsReadyResponse
    {
        public bool IsReady { get; set; }
    }

    public class GdTerminalEntryMessage
    {
        public string TerminalEntry { get; set; }
        public int WindowId { get; set; }
    }

    public class GdBookingMessage
    {
        public string SuccessMessage { get; set; }
        public int WindowId { get; set; }
    }

    public class GdHriPluginStateChanged
    {
        public bool EnabledState { get; set; }
    }
}
