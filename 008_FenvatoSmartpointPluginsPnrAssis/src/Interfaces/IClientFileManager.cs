/*
 * Declares the CreatePar, CreateBar and CreatePnr operations, each driven by a
 * ProfileCreationFormViewModel; only CreatePar returns a bool.
 */
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Form;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces
{
    public interface IClientFileManager
    {
        bool CreatePar(string parentBarName, string parentBarPcc, ProfileCreationFormViewModel dynamicFormViewModel);
        void CreateBar(ProfileCreationFormViewModel dynamicFormViewModel);
        void CreatePnr(string parentBar, ProfileCreationFormViewModel viewModel);
    }
}
