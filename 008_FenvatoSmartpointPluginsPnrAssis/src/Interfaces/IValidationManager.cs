using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces
{
    /// <summary>
    /// Classes that implement this interface are responsible for managing the validation workflow of the form.
    /// </summary>
    public interface IValidationManager
    {
        /// <summary>
        /// Sets up the Mandatories if the user has entered a sine.
        /// Sets any mandatory fields in the form to IsMandatory if they meet the criteria of the mandatory sign
        /// </summary>
        /// <param name="viewModel">The ViewModel with the mandatory form and controls.</param>
        void SetUpMandatories(DynamicFormViewModel viewModel);

        /// <summary>
        /// Validates the mandatory sign.
        /// </summary>
        /// <param name="mandatoryWhen">The DynamicControlViewModel MandatorySign </param>
        /// <returns>True if the control is required, otherwise false.</returns>
        bool IsMandatory(string mandatoryWhen);
    }
}
