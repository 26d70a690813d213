using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host
{
    /// <summary>
    /// Collection of entries to be processed
    /// </summary>
    public interface IHostEntrySession : IList<IHostEntry>
    {
        /// <summary>
        /// Aborts execution
        /// </summary>
        void Abort();

        /// <summary>
        /// Starts execution
        /// </summary>
        void Start();

        /// <summary>
        /// Creates a new entry
        /// </summary>
        /// <param name="context">Command context</param>
        /// <param name="commandEntity">Commmand entity</param>
        void AddNew(object context, AccountActivityActionCommand commandEntity, DynamicFormViewModel dynamicFormViewModel);
    }
}
