// Stand-in for the host's view model base: property change notification.
using System.ComponentModel;

namespace Fenvato.MvvmHelper.ViewModels
{
    public class SimpleViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
