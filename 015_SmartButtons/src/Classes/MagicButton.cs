/*
 * Holds the bindable state of one button in the panel: its brushes, label, visibility and enabled
 * flags, control name and XML, tooltip, shared flag, and the ButtonConfig it was built from. Most
 * settable properties store the value and then raise PropertyChanged with their own name, so WPF
 * bindings refresh. QuickCommand and QuickMenuData are read live from ButtonConfig without a null
 * check, so ButtonConfig must be set before either is read. Two setters change the value on the
 * way in: toolTip turns an empty string into null, and dataC stores pretty-printed XML.
 */
using SmartButtons.Models;
using SmartButtons.Models.Trigger;
using System.Windows.Media;
using System.Xml;
using System.ComponentModel;
using SmartButtons.Classes;

namespace SmartButtons.Classes
{
    public class MagicButton : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every notifying setter below calls this helper. When no handler is attached the event is
        /// null, and the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private TriggerStore _buttonTriggerStore;
        /// <summary>
        /// Obiekt przechowujący dane Triggerów przycisku
        /// </summary>
        public TriggerStore ButtonTriggerStore
        {
            get => _buttonTriggerStore;
            set{_buttonTriggerStore = value;OnPropertyChanged(nameof(ButtonTriggerStore));}
        }
        /// <summary>
        /// Builds a new QuickMenuDataModel on every read. Edits to the returned object are
        /// therefore not kept on the button, and two reads give two different instances.
        /// </summary>
        public IQuickMenu QuickMenuData => new QuickMenuDataModel()
        {
            ButtonName = ButtonConfig.ButtonName,
            QuickCommand = QuickCommand,
            Description = ButtonConfig.Description
        };

        /// <summary>
        /// Computed from ButtonConfig and raises no notification of its own. Raising a change for
        /// ButtonConfig does not refresh a binding that targets this name.
        /// </summary>
        public string QuickCommand => ButtonConfig.QuickCommand;

        private Brush _buttonBackground;
        /// <summary>
        /// Tlo przycisku
        /// </summary>
        public Brush ButtonBackground
        {
            get => _buttonBackground;
            set
            {
                _buttonBackground = value;
                OnPropertyChanged(nameof(ButtonBackground));
            }
        }

        private Brush _buttonForeground;
        /// <summary>
        /// Kolor fontu przycisku
        /// </summary>
        public Brush ButtonForeground
        {
            get => _buttonForeground;
            set
            {
                _buttonForeground = value;
                OnPropertyChanged(nameof(ButtonForeground));
            }
        }

        private bool _isButtonEnabled;
        /// <summary>
        /// Flaga aktywacji przycisku
        /// </summary>
        public bool IsButtonEnabled
        {
            get => _isButtonEnabled;
            set
            {
                _isButtonEnabled = value;
                OnPropertyChanged(nameof(IsButtonEnabled));
            }
        }

        private string _controlName;
        /// <summary>
        /// Ctrl Name
        /// </summary>
        public string controlName
        {
            get => _controlName;
            set{_controlName = value;OnPropertyChanged(nameof(controlName));}
        }

        private string _controlXmlElement = string.Empty;
        /// <summary>
        /// Xml kontrolki
        /// </summary>
        public string controlXmlElement
        {
            get => _controlXmlElement;
            set { _controlXmlElement = value; OnPropertyChanged(nameof(controlXmlElement)); }
        }
        private string _labelText;
        /// <summary>
        /// Tekst na przycisku
        /// </summary>
        public string labelText
        {
            get => _labelText;
            set
            {
                _labelText = value;
                OnPropertyChanged(nameof(labelText));
            }
        }

        private bool _isButtonVisible;
        /// <summary>
        /// Widocznosc przycisku
        /// </summary>
        public bool IsButtonVisible
        {
            get => _isButtonVisible;
            set
            {
                _isButtonVisible = value;
                OnPropertyChanged(nameof(IsButtonVisible));
            }
        }

        private bool _isSectionElement;
        public bool IsSectionElement
        {
            get => _isSectionElement;
            set
            {
                _isSectionElement = value;
                OnPropertyChanged(nameof(IsSectionElement));
            }
        }

        private string _toolTip;
        public string toolTip
        {
            get => _toolTip;
            set
            {
                // An empty string is stored as null, so both null and "" read back as null.
                _toolTip = string.IsNullOrEmpty(value) ? null : value;
                OnPropertyChanged(nameof(toolTip));
            }
        }

        private ButtonConfig _buttonConfig;
        public ButtonConfig ButtonConfig
        {
            get => _buttonConfig;
            set
            {
                _buttonConfig = value;
                OnPropertyChanged(nameof(ButtonConfig));
            }
        }

        private string _dataContext;
        public string dataC
        {
            get => _dataContext;
            set
            {
                // The getter never returns the raw input. The setter prefixes CR LF to the output
                // of Helper.MakeXmlPretty, so assigning the getter's result back adds one more
                // leading line break each time.
                _dataContext = "\r\n" + Helper.MakeXmlPretty(value, true) ;
                OnPropertyChanged(nameof(dataC));
            }
        }

        /// <summary>
        /// A plain auto-property that raises no PropertyChanged, so bindings to IsOffice do not
        /// update after it changes.
        /// </summary>
        public bool IsOffice { get; set; }

        private bool _isShared;

        public bool IsShared { get => _isShared; set { _isShared = value; OnPropertyChanged(nameof(IsShared)); } }

        public override string ToString()
        {
            // Gives a one-line summary, for example "Name: Send, Command: X, Is visible: True".
            return $"Name: {ButtonConfig?.ButtonName}, Command: {QuickCommand}, Is visible: {IsButtonVisible}";
        }
    }
}
