// Stand-in for the host's base of bindable models.
using System.ComponentModel;

namespace Fenvato.Smartpoint.Enterprise.Models
{
    public class BasePropertyChangedModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
