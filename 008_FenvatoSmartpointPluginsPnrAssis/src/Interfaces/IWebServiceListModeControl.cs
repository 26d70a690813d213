using System.Collections.Generic;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces
{
    /// <summary>
    /// Interface for Webservice List Mode control.
    /// </summary>
    public interface IWebServiceListModeControl
    {
        /// <summary>
        /// Updates the specified items.
        /// </summary>
        /// <param name="items">The items obtained from webservice execution.</param>
        void Update(List<ComboboxItem<string>> items);
    }
}
