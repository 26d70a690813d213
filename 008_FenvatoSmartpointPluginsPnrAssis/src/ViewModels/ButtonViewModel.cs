using System.Windows.Input;
using Fenvato.MvvmHelper.ViewModels;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels
{
    /// <summary>
    /// A button of a form: its label (the submit label actions can change), command and tooltip.
    /// </summary>
    public class ButtonViewModel : ViewModelBase
    {
        private string name;

        public string Name
        {
            get => this.name;
            set
            {
                this.name = value;
                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        public ICommand Command { get; set; }

        public string ToolTip { get; set; }

        public bool IsDefault { get; set; }
    }
}
