/*
 * Turns the template names into button models once, in the constructor; Templates never changes
 * afterwards, so a new list needs a new view model.
 */
using System.Collections.Generic;
using System.Linq;
using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;
using Fenvato.SmartpointPro.Framework.Interfaces;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels
{
    /// <summary>
    /// The BAR templates listed for "#CBAR": one link per template, which enters "#CBAR:name".
    /// </summary>
    public class BarTemplatesViewModel : ViewModelBase
    {
        public BarTemplatesViewModel(List<string> barTemplates, ISmartpointCoreService smartpointCoreService)
        {
            // Each lambda captures its own name, so template "ABC" sends "#CBAR:ABC"; an empty
            // list gives no buttons, and a null list makes Select throw.
            this.Templates = barTemplates.Select(name => new ButtonViewModel
            {
                Name = name,
                Command = new RelayCommand(o => smartpointCoreService.SendCommandInCurrentTE("#CBAR:" + name, true, true))
            }).ToList();
        }

        public List<ButtonViewModel> Templates { get; }
    }
}
