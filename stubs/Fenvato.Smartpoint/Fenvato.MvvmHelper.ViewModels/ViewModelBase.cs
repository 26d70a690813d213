// Stand-in for the host's MVVM view model bases: property-changed notification.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Fenvato.MvvmHelper.ViewModels
{
    public class SimpleViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class ViewModelBase : SimpleViewModelBase
    {
    }
}
