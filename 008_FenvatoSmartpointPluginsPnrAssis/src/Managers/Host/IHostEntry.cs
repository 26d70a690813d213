using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host
{
    /// <summary>
    /// Command entry to be processed
    /// </summary>
    public interface IHostEntry
    {
        /// <summary>
        /// Type of entry (Protected or Editable)
        /// </summary>
        eEditable Kind { get; set; }

        /// <summary>
        /// Pattern of the command
        /// </summary>
        /// <example>^RT{HOSTLOCATOR}$</example>
        string Pattern { get; }

        /// <summary>
        /// Entry to be processed
        /// </summary>
        /// <example>RT100</example>
        string Entry { get; set; }
    }
}
