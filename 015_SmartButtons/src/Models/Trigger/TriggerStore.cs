/*
 * Groups one button's triggers under the button's name, with IsEnabled and IsOfficeButton flags
 * that raise change notifications for bindings.
 */
using System.ComponentModel;

namespace SmartButtons.Models.Trigger
{
    public class TriggerStore : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public TriggerStore()
        {
            // A new store starts disabled. The change event raised here reaches no handler,
            // because none can be attached inside the constructor.
            IsEnabled = false;
        }

        /// <summary>
        /// ButtonName and Triggers raise no change notification, so bindings do not see these
        /// properties reassigned.
        /// </summary>
        public string ButtonName { get; set; }

        private bool _isOfficeButton;
        public bool IsOfficeButton
        {
            get => _isOfficeButton;
            set
            {
                _isOfficeButton = value;
                OnPropertyChanged(nameof(IsOfficeButton));
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public TriggerData[] Triggers { get; set; }
    }
}
