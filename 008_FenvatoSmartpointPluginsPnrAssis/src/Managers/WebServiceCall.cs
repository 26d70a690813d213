using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers
{
    /// <summary>
    /// Represents each call to an extenral API.
    /// </summary>
    public class WebServiceCall
    {
        public WebServiceCall()
        {
            // The list starts empty rather than null, so callers can add view models without a
            // null check.
            this.ViewModels = new List<ControlViewModelBase>();
        }

        /// <summary>
        /// Gets or sets the externalConnection associated to this call.
        /// </summary>
        public ExternalConnection ExternalConnection { get; set; }

        /// <summary>
        /// The control view models associated to this call
        /// </summary>
        public List<ControlViewModelBase> ViewModels { get; set; }

        /// <summary>
        /// The uniqueName of the external connection.
        /// </summary>
        public string UniqueName { get; set; }
    }
}
