/*
 * A host command ready to send, with the booking-file pattern used to find an existing line for
 * it. Entry and Kind stay writable because the session rewrites them.
 */
#region using

#region Using

using Fenvato.Smartpoint.Enterprise.Model;

#endregion

#endregion

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host
{
    internal class HostEntry : IHostEntry
    {
        public HostEntry(string entry, string pattern, eEditable kind)
        {
            this.Entry = entry;
            this.Pattern = pattern;
            this.Kind = kind;
        }

        public string Entry { get; set; }

        public string Pattern { get; private set; }

        public eEditable Kind { get; set; }
    }
}
