using Fenvato.MvvmHelper.ViewModels;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels
{
    /// <summary>
    /// The PNR Assist toggle placed in a form window: whether it is on and whether the form may be hidden.
    /// </summary>
    public class ToggleButtonViewModel : ViewModelBase
    {
        private bool on;
        private bool allowHide;

        public bool On
        {
            get => this.on;
            set
            {
                this.on = value;
                this.OnPropertyChanged(nameof(this.On));
            }
        }

        public bool AllowHide
        {
            get => this.allowHide;
            set
            {
                this.allowHide = value;
                this.OnPropertyChanged(nameof(this.AllowHide));
            }
        }
    }
}
