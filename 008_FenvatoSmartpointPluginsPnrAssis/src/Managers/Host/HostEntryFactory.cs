/*
 * Creates a HostEntry from the command text, pattern and editable kind, without altering any of
 * them.
 */
#region using

#region Using

using Fenvato.Smartpoint.Enterprise.Model;

#endregion

#endregion

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host
{
    internal class HostEntryFactory : IHostEntryFactory
    {
        public IHostEntry CreateEntry(string entry, string pattern, eEditable kind)
        {
            return new HostEntry(entry, pattern, kind);
        }
    }
}
