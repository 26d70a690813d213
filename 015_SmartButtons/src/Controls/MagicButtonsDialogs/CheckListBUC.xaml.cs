/*
 * Edits the settings of a check-list box element and turns them into a `<CheckListBox>` XML
 * fragment. Data arrives in one of two ways: through WPF bindings to the properties, or through
 * `LoadData`, which fills the backing fields from `DesignerXmlConfig` and then raises one change
 * notification per property. `UpdateDesignerControl` pushes the current values to the designer
 * preview. `GenerateXml` writes them back out as attributes plus escaped item text. The
 * `SingleItemSelect`, `DefaultSelectAll` and `IsPreselectedItemsEnabled` setters are linked, so
 * setting one of them can change the others.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint.Helpers.UI;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    public partial class CheckListBUC : DesignerPropertiesControlBase
    {
        private string _itemsSource;
        private string _variableName;
        /// <summary>
        /// Defaults used until `LoadData` or a binding replaces them: a width of 200 and 5 visible
        /// items.
        /// </summary>
        private double _widthValue = 200;
        private int _noOfDisplayItems = 5;
        private bool _showRadioButtons;
        private bool _defaultSelectAll;
        private bool _singleItemSelect;
        private bool _isMandatory;
        private string _displayValue;
        private string _returnValue;
        private string _toolTip;
        private bool _showQuestionFields;
        private string _question;
        private string _preselectedItems;
        private bool _isPreselectedItemsEnabled = true;

        /// <summary>
        /// The list is read from `Helper.ValueKeyList` once, when the control is constructed; later
        /// reads return that same list.
        /// </summary>
        public List<string> DisplayReturnItemSource { get; } = Helper.ValueKeyList;

        public CheckListBUC(GuiDesignerModel guiDesignerModel) : base(guiDesignerModel)
        {
            // With a designer model present, the number of display items is written to the XML and
            // its field is shown.
            AddNumberOfDisplayItemsToXml = true;
            InitializeComponent();
        }

        public CheckListBUC()
        {
            // The parameterless form binds to itself and turns on the question fields, so
            // `GenerateXml` writes a `Question` attribute. It leaves out the number of display
            // items.
            DataContext = this;
            AddNumberOfDisplayItemsToXml = false;
            InitializeComponent();
            ShowQuestionFields = true;
        }

        public bool ShowQuestionFields
        {
            get { return _showQuestionFields; }
            set
            {
                _showQuestionFields = value;
                OnPropertyChanged("ShowQuestionFields");
            }
        }

        public string Question
        {
            get { return _question; }
            set
            {
                _question = value;
                OnPropertyChanged("Question");
            }
        }

        public string Tooltip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                OnPropertyChanged("Tooltip");
            }
        }

        public bool CopyProperties { get; set; }

        public string ReturnValue
        {
            get
            {
                // A null or empty value falls back to "ValueKey". That means the generated XML
                // always carries a non-empty `Return` attribute.
                if (!string.IsNullOrEmpty(_returnValue))
                {
                    return _returnValue;
                }
                else
                {
                    return "ValueKey";
                }

            }
            set
            {
                _returnValue = value;
                OnPropertyChanged("ReturnValue");
            }
        }
        public string DisplayValue
        {
            get
            {
                // Same fallback as `ReturnValue`: a null or empty value reads as "ValueKey".
                if (!string.IsNullOrEmpty(_displayValue))
                {
                    return _displayValue;
                }
                else
                {
                    return "ValueKey";
                }
            }
            set
            {
                _displayValue = value;
                OnPropertyChanged("DisplayValue");
            }
        }
        public bool IsMandatory
        {
            get { return _isMandatory; }
            set
            {
                _isMandatory = value;
                OnPropertyChanged("IsMandatory");
            }
        }

        public bool SingleItemSelect
        {
            get { return _singleItemSelect; }
            set
            {
                _singleItemSelect = value;
                // Single selection and select-all exclude each other. Turning this on clears
                // `DefaultSelectAll`, whose false branch re-enables preselected items. That branch
                // does not touch this property, so the two setters do not recurse.
                if (_singleItemSelect)
                {
                    DefaultSelectAll = false;
                }
                OnPropertyChanged("SingleItemSelect");
            }
        }

        public bool DefaultSelectAll
        {
            get { return _defaultSelectAll; }
            set
            {
                _defaultSelectAll = value;
                // Selecting all clears single selection and disables the preselected-items field.
                // Clearing it enables that field again.
                if (_defaultSelectAll)
                {
                    SingleItemSelect = false;
                    IsPreselectedItemsEnabled = false;
                }
                else
                {
                    IsPreselectedItemsEnabled = true;
                }
                OnPropertyChanged("DefaultSelectAll");
            }
        }

        public string PreselectedItems
        {
            get { return _preselectedItems; }
            set
            {
                _preselectedItems = value;
                OnPropertyChanged("PreselectedItems");
            }
        }

        public bool IsPreselectedItemsEnabled
        {
            get { return _isPreselectedItemsEnabled; }
            set
            {
                _isPreselectedItemsEnabled = value;
                OnPropertyChanged("IsPreselectedItemsEnabled");
            }
        }

        public bool ShowRadioButtons
        {
            get { return _showRadioButtons; }
            set
            {
                _showRadioButtons = value;
                OnPropertyChanged("ShowRadioButtons");
            }
        }

        public string ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }

        public List<string> ItemsSourceList
        {
            // Splits on ';' and drops empty entries, so "a;;b;" gives ["a", "b"]. If `ItemsSource`
            // is null, the result is null.
            get { return ItemsSource?.Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).ToList(); }
        }
        public string VarName
        {
            get
            {
                return _variableName;
            }
            set
            {
                // A name for which `Helper.VariableNameExists` returns true is dropped silently.
                // The old name stays and no notification is raised.
                if (!Helper.VariableNameExists(_variableName, value, DesignerModel))
                {
                    _variableName = value;
                    OnPropertyChanged("VarName");
                }
            }
        }
        
        public double WidthValue
        {
            get { return _widthValue; }
            set
            {
                _widthValue = value;
                OnPropertyChanged("WidthValue");
            }
        }

        public int NumberOfDisplayItems
        {
            get { return _noOfDisplayItems; }
            set
            {
                _noOfDisplayItems = value;
                OnPropertyChanged("NumberOfDisplayItems");
            }
        }

        public bool AddNumberOfDisplayItemsToXml { get; set; }

        public Visibility NumberOfDisplayItemsVisibility
        {
            get
            {
                // Follows `AddNumberOfDisplayItemsToXml`, which each constructor sets once.
                if (!AddNumberOfDisplayItemsToXml) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public override void UpdateDesignerControl()
        {
            // `IsCustomView` is true whenever a designer model exists. A blank or whitespace
            // tooltip is passed as null. The preview items are rebuilt from the item string and
            // the selection flags on every call.
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                {"IsCustomView", DesignerModel != null},
                {"Width", WidthValue},
                {"NumberOfDisplayItems", NumberOfDisplayItems},
                {"ToolTip", string.IsNullOrWhiteSpace(_toolTip) ? null : _toolTip},
                {"ItemsSource", new ObservableCollection<CheckListBoxVm>(Helper.ConstructListBoxVm(DesignerModel?.UiElement as CheckListB, ItemsSource, ShowRadioButtons,IsMandatory,SingleItemSelect,DefaultSelectAll,PreselectedItems,ReturnValue,DisplayValue))
                }
            };
            UpdateDesigner(properties);
        }

        public override void LoadData()
        {
            // Nothing is loaded when there is no XML configuration, so the constructor defaults
            // stay in place.
            if (DesignerXmlConfig == null) return;
            ConfigContainer containers = ReadXmlUIElements.ReadCheckListBoxXml(DesignerXmlConfig, -1, null, true);
            // `TryParse` writes 0 or false to its out field when parsing fails, so a bad value
            // replaces the default rather than keeping it. For example, an unreadable Width gives
            // 0.
            double.TryParse(containers.CustomAttributes["Width"], out _widthValue);
            int.TryParse(containers.CustomAttributes["NumberOfDisplayItems"], out _noOfDisplayItems);
            // A missing or bad count parses to 0 and is raised to 1 here. A count of 3 is kept as
            // it is.
            if (_noOfDisplayItems < 1)
            {
                _noOfDisplayItems = 1;
            }
            _toolTip = containers.CustomAttributes["ToolTip"];
            // These fields are written directly, so the setter coupling and the variable-name
            // check do not run while loading.
            bool.TryParse(containers.CustomAttributes["SelectDefaultAll"], out _defaultSelectAll);
            bool.TryParse(containers.CustomAttributes["SingleSelect"], out _singleItemSelect);
            bool.TryParse(containers.CustomAttributes["IsRadioButton"], out _showRadioButtons);
            bool.TryParse(containers.CustomAttributes["IsMandatory"], out _isMandatory);
            _displayValue = containers.CustomAttributes["Display"];
            _returnValue = containers.CustomAttributes["Return"];
            _variableName = containers.CustomAttributes["VarName"];
            _preselectedItems = containers.CustomAttributes["PreselectedItems"];
            // Newlines are removed from the item list, so "a;\nb" becomes "a;b".
            _itemsSource = containers.CustomAttributes["ItemsSource"]?.Replace("\n", string.Empty);

            // The fields were set without notifications, so each bound property is refreshed here
            // in one pass.
            OnPropertyChanged("WidthValue");
            OnPropertyChanged("NumberOfDisplayItems");
            OnPropertyChanged("Tooltip");
            OnPropertyChanged("DefaultSelectAll");
            OnPropertyChanged("PreselectedItems");
            OnPropertyChanged("SingleItemSelect");
            OnPropertyChanged("ShowRadioButtons");
            OnPropertyChanged("IsMandatory");
            OnPropertyChanged("DisplayValue");
            OnPropertyChanged("ReturnValue");
            OnPropertyChanged("VarName");
            OnPropertyChanged("ItemsSource");
            SetTabIndexProperty();
        }

        public override string GenerateXml()
        {
            StringBuilder xml = new StringBuilder();
            xml.Append("<CheckListBox ");
            // Invariant culture keeps the decimal point fixed, so 200.5 is written as "200.5"
            // under any locale.
            xml.Append(Helper.AddAttribute("Width", WidthValue.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " ");
            // Only written when a designer model was supplied at construction.
            if (AddNumberOfDisplayItemsToXml)
            {
                xml.Append(Helper.AddAttribute("NumberOfDisplayItems", NumberOfDisplayItems.ToString()) + " ");
            }
            xml.Append(Helper.AddAttribute("ToolTip", Tooltip) + " ");
            xml.Append(Helper.AddAttribute("SelectDefaultAll", DefaultSelectAll.ToString()) + " ");
            xml.Append(Helper.AddAttribute("SingleSelect", SingleItemSelect.ToString()) + " ");
            xml.Append(Helper.AddAttribute("IsRadioButton", ShowRadioButtons.ToString()) + " ");
            xml.Append(Helper.AddAttribute("IsMandatory", IsMandatory.ToString()) + " ");
            xml.Append(Helper.AddAttribute("Display", DisplayValue) + " ");
            xml.Append(Helper.AddAttribute("Return", ReturnValue) + " ");
            xml.Append(Helper.AddAttribute("VarName", VarName) + " ");
            xml.Append(Helper.AddAttribute("PreselectedItems", PreselectedItems ) + " ");
            // `TabIndex` and `Question` are optional attributes, each controlled by its own
            // visibility flag.
            if (ShowTabIndexFields)
            {
                xml.Append(Helper.AddAttribute("TabIndex", ControlTabIndex.ToString()) + " ");
            }
            if (ShowQuestionFields)
            {
                xml.Append(Helper.AddAttribute("Question", Question) + " ");
            }
            xml.Append(">");
            // The item list becomes the element's text content, escaped.
            xml.Append(System.Security.SecurityElement.Escape(ItemsSource));
            xml.Append("</CheckListBox>");
            return xml.ToString();
        }
        public override void UpdatePositionAndSize(Rect rect, bool sizeChanged)
        {
            // The width is taken from the new rectangle with update events switched off. Events
            // are switched back on afterwards, whether or not the size changed.
            if (sizeChanged)
            {
                EnableUpdateEvents = false;
                WidthValue = rect.Width;
            }
            EnableUpdateEvents = true;
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            // The generated XML goes to the editor before the hosting window, if any, is closed.
            SpeedListEditor.UpdateTextAction(GenerateXml());
            Window.GetWindow(this)?.Close();
        }
        public override string VariableName
        {
            get
            {
                // Reads the backing field directly, the same value `VarName` returns.
                return _variableName;
            }
        }

        private void CheckListBUC_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Hands the designer model to the behavior control once this control has loaded.
            BehaviorControl.DesignerModel = DesignerModel;
        }
    }
}
