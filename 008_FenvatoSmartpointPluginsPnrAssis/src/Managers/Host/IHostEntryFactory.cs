using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host
{
    /// <summary>
    /// Host entry factory
    /// </summary>
    internal interface IHostEntryFactory
    {
        /// <summary>
        /// Creates an host entry object
        /// </summary>
        /// <param name="entry">Command to process</param>
        /// <param name="pattern">Pattern of command</param>
        /// <param name="kind">Kind of entry</param>
        /// <returns>Host entry object</returns>
        IHostEntry CreateEntry(string entry, string pattern, eEditable kind);
    }
}
