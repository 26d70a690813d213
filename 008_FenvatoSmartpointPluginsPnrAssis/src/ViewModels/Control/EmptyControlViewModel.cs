/*
 * A control view model with no data of its own that always validates.
 */
using System.Windows.Controls;
using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Control
{
    internal class EmptyControlViewModel : ControlViewModelBase
    {
        public EmptyControlViewModel(Enterprise.Model.Control control) : base(control)
        {           
        }

        /// <summary>
        /// Valid with an empty message, whatever the state.
        /// </summary>
        public override ValidationResult Validate()
        {
            return new ValidationResult(true, string.Empty);
        }

    }
}
