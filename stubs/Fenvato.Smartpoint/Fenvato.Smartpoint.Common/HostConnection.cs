// Stand-in for the host's terminal connection, its signed-on user's settings and the terminal's text box.
using Fenvato.Smartpoint.Helpers.Core;

namespace Fenvato.Smartpoint.Common
{
    public class HostConnection
    {
        public HostUserSettings HostUserSettings { get; set; } = new HostUserSettings();
    }

    public class HostUserSettings
    {
        /// <summary>The PCC the agent signed on with; null while no agent is signed on.</summary>
        public string SignedOnPcc { get; set; }

        public string CurrentPcc => SignedOnPcc ?? throw new DesktopUserNotSignedOnException();

        /// <summary>The host re-reads the PCC from the host system; here the PCC set is the current one.</summary>
        public void RefreshCurrentPcc()
        {
        }
    }

    /// <summary>The terminal's text box: a plain object that records that it was given the focus.</summary>
    public class TerminalRichTextBox
    {
        public bool IsFocused { get; private set; }

        public bool Focus() => IsFocused = true;
    }
}
