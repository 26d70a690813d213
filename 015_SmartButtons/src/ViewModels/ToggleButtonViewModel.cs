/*
 * Backs a toggle button with two bindable flags, On and AllowHide, plus a ToggleCommand. The
 * command ignores any parameter that is not a UserControl. For a UserControl, it finds the
 * containing Window and minimizes it, doing nothing when there is no such window. On starts true
 * and AllowHide starts false.
 */
using Telerik.Windows.Controls;

using Fenvato.MvvmHelper;
using Fenvato.MvvmHelper.ViewModels;

using System.Windows;
using System.Windows.Controls;


namespace SmartButtons.ViewModels
{
    internal class ToggleButtonViewModel : Fenvato.MvvmHelper.ViewModels.ViewModelBase
    {
		private bool allowHide;

        private bool on;

        public ToggleButtonViewModel()
        {
            ToggleCommand = new RelayCommand(MinimalizeSpWindow);
            On = true;
        }
        private void MinimalizeSpWindow(object obj)
        {
            UserControl sourceControl = obj as UserControl;

            if (sourceControl == null)
            {
                return;
            }

            Window window = sourceControl.ParentOfType<Window>();
            if (window != null)
                window.WindowState = WindowState.Minimized;
        }
        public bool AllowHide
        {
            get { return this.allowHide; }
			set
			{
                this.allowHide = value;
                this.OnPropertyChanged("AllowHide");
            }
		}

        public bool On
        {
            get { return this.on; }
			set
			{
                this.on = value;
                this.OnPropertyChanged("On");
            }
		}

        public System.Windows.Input.ICommand ToggleCommand { get; private set; }


    }
}
