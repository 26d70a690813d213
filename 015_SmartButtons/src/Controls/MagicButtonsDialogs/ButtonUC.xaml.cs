/*
 * Edits the settings of one button placed in a GUI designer and turns them into the button's XML
 * element. LoadData fills the form and the bound properties from the element in DesignerXmlConfig,
 * and the user edits them through bindings. GenerateXml writes them back as a Button element,
 * while UpdateDesignerControl pushes the same values to the designer as a name/value dictionary.
 * The action code is edited in a separate modal window that writes its result back into
 * ActionCode. VarName names itself on first read when empty, so every saved button carries a
 * variable name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using SmartButtons.Classes;
using SmartButtons.Models;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using SmartButtons.ViewModels;
using Telerik.Windows.Controls;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for ButtonUC.xaml
    /// </summary>
    public partial class ButtonUC : DesignerPropertiesControlBase
    {
        #region Fields

        /// <summary>
        /// Backing value for VarName; when it is null or empty, the getter replaces it with a
        /// generated name.
        /// </summary>
        string _varName;
        bool _validateControls;
        /// <summary>
        /// These defaults equal the first entries of OnClickActions and PostClickActions, and
        /// GenerateXml compares against the same literal strings.
        /// </summary>
        string _selectedOnClickAction = "Do Nothing";
        string _selectedPostClickAction = "Do Nothing";
        string _otherButtonName = string.Empty;
        /// <summary>
        /// Holds the children of the Action element as concatenated XML text; GenerateXml wraps it
        /// back in an Action element.
        /// </summary>
        string _actionCode = string.Empty;
        private const string CONTENT_ATTRIBUTE_NAME = "Content";
        private const string DEFAULT_CONTENT_VALUE = "BUTTON";
        #endregion

        #region Constructors

        public ButtonUC() : base()
        {
            InitializeComponent();
        }

        public ButtonUC(GuiDesignerModel guiDesignerModel) : base(guiDesignerModel)
        {
            InitializeComponent();
        }

        #endregion

        #region Properties
        /// <summary>
        /// The getter assigns "SBAuto_Button_" plus a new Guid when the name is null or empty, so
        /// the first read fixes the name and later reads return the same one. LoadData stores an
        /// empty string when the attribute is missing, which makes the next read generate a fresh
        /// name.
        /// </summary>
        public string VarName
        {
            get 
            {
                if (string.IsNullOrEmpty(_varName))
                    _varName = "SBAuto_Button_" + Guid.NewGuid();

                return _varName;
            }
            set 
            {
                _varName = value;
                OnPropertyChanged("VarName");
            }
        }

        public string ActionCode
        {
            get
            {
                return _actionCode;
            }

            set
            {
                // The setter keeps HasActionCode in step and raises change notifications for both
                // properties.
                _actionCode = value;
                OnPropertyChanged("ActionCode");

                HasActionCode = !string.IsNullOrEmpty(_actionCode);
                OnPropertyChanged("HasActionCode");
            }
        }

        /// <summary>
        /// Plain auto-property: setting it directly raises no notification, so only the ActionCode
        /// setter keeps bound views current.
        /// </summary>
        public bool HasActionCode { get; set; }

        /// <summary>
        /// Every read returns a new collection; the strings must match those that GenerateXml
        /// tests, ignoring case.
        /// </summary>
        public ObservableCollection<string> OnClickActions
        {
            get
            {                
                return new ObservableCollection<string>
                {
                    "Do Nothing",
                    "Execute Action",
                    "Run Other Button", 
                };
            }
        }

        public ObservableCollection<string> PostClickActions
        {
            get
            {                
                return new ObservableCollection<string>
                {
                    "Do Nothing",
                    "Close Window"                    
                };
            }
        }

        /// <summary>
        /// Lists the labels of the personal buttons other than the one currently being edited. Any
        /// exception while reading the collection gives an empty list instead.
        /// </summary>
        public ObservableCollection<string> OtherButtonNames
        {
            get
            {
                try
                {
                   return new ObservableCollection<string>(WindowsContext.PersonalButtonsCollection.Where(v => v.labelText != SpeedListEditor.CurrentButtonName).Select(a => a.labelText)
                       .ToList());
                }
                catch
                {
                    return new ObservableCollection<string>();
                }               
            }
        }

        public string SelectedOnClickAction
        {
            get 
            {
                return _selectedOnClickAction;
            }

            set
            {
                _selectedOnClickAction = value;
                OnPropertyChanged("SelectedOnClickAction");
            }
        }

        public string SelectedPostClickAction
        {
            get
            {
                return _selectedPostClickAction;
            }

            set
            {
                _selectedPostClickAction = value;
                OnPropertyChanged("SelectedPostClickAction");
            }
        }

        public string SelectedOtherButtonName
        {
            get
            {
                return _otherButtonName;
            }

            set
            {
                _otherButtonName = value;
                OnPropertyChanged("SelectedOtherButtonName");
            }
        }

        /// <summary>
        /// Reading VariableName may trigger the name generation in VarName.
        /// </summary>
        public override string VariableName { get { return VarName; } }

        public bool ValidateControls
        {
            get
            {
                return _validateControls;
            }

            set
            {
                _validateControls = value;
                OnPropertyChanged("ValidateControls");
            }
        }


        #endregion

        #region User Interface Event Handlers & Bindings trrggers
        
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            BehaviorControl.DesignerModel = DesignerModel;
        }

        /// <summary>
        /// Opens an 800x500 modal dialog owned by the enclosing window, hosting a ButtonActionUc
        /// seeded with the current ActionCode. On submit, the callback stores the new code and
        /// closes the dialog with a true DialogResult.
        /// </summary>
        private void ButtonConfigureAction_Click(object sender, RoutedEventArgs e)
        {
            var actionWindow = UIHelper.Instance.CreateNewSmartDialogWindow("SBButtonActionWindow");

            actionWindow.Title = "Configure Button Action";
            actionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            actionWindow.WindowState = WindowState.Normal;
            actionWindow.Width = 800;
            actionWindow.Height = 500;
            actionWindow.ResizeMode = ResizeMode.CanResizeWithGrip;

            Window parent = this.ParentOfType<Window>();
            actionWindow.Owner = parent;
            actionWindow.Name = "SBButtonActionWindow";

            ButtonActionUc buttonAction = new ButtonActionUc
            {
                ActionCode = ActionCode,
                UserControlSubmitted = actionCode => 
                {
                    ActionCode = actionCode;

                    // DialogResult is set before Close so the Closing handler below lets the
                    // window close without the cancel warning.
                    actionWindow.DialogResult = true;
                    actionWindow.Close();
                }
            };

            actionWindow.Content = buttonAction;

            // Any other way of closing (DialogResult not true) asks
            // Helper.ShowCancelWindowWarning, and the close is cancelled when it returns false.
            actionWindow.Closing += (win, cancel) =>
            {
                if ((win as Window)?.DialogResult == true)
                    return;

                cancel.Cancel = !Helper.ShowCancelWindowWarning();
            };

            actionWindow.ShowDialog();
        }

        #endregion

        #region DesignerPropertiesControlBase Abstract Methods

        /// <summary>
        /// Property names here are the keys the designer receives through UpdateDesigner;
        /// ValidateControls is passed as its string form, "True" or "False".
        /// </summary>
        public override void UpdateDesignerControl()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                {"Width", WidthUpDown.Value},
                {"Content", ButtonTextField.Text},
                {"OnClickAction", ComboOnClickAction.SelectedValuePath},
                {"PostClickAction", ComboPostClickAction.SelectedValuePath},
                {"Action", ActionCode},
                {"RunOtherButton", SelectedOtherButtonName },
                {"ValidateControls", ValidateControls.ToString() }, 
                {"VarName", VarName }
            };

            UpdateDesigner(properties);
        }

        /// <summary>
        /// Does nothing without a config element; otherwise each missing attribute falls back to a
        /// default, for example Content to "BUTTON" and both action choices to "Do Nothing".
        /// </summary>
        public override void LoadData()
        {
            if (DesignerXmlConfig == null)
                return;

            string tooltip = DesignerXmlConfig.AttributeIC("ToolTip")?.Value;

            TooltipTextBox.Text = tooltip ?? string.Empty;

            ButtonTextField.Text = DesignerXmlConfig.Attribute(CONTENT_ATTRIBUTE_NAME)?.Value ?? DEFAULT_CONTENT_VALUE;
            WidthUpDown.Value = DesignerXmlConfig.AttributeToInteger("Width");
            SelectedOnClickAction = DesignerXmlConfig.Attribute("OnClickAction")?.Value ?? "Do Nothing";
            SelectedPostClickAction = DesignerXmlConfig.Attribute("PostClickAction")?.Value ?? "Do Nothing";

            // ActionCode is reset first so repeated loads do not add to the previous code; each
            // child of Action is appended as its XML string.
            ActionCode = string.Empty;
            var dataActionXml = DesignerXmlConfig.Element("Action");
            if (dataActionXml != null)
            {
                dataActionXml.Elements().ToList()
                    .ForEach((e) =>
                    {
                        ActionCode += e.ToString();
                    });
            }

            SelectedOtherButtonName = DesignerXmlConfig.Element("RunOtherButton")?.Value ?? string.Empty;

            ValidateControls = DesignerXmlConfig.AttributeToBool("ValidateControls"); 
            VarName = DesignerXmlConfig.AttributeValueIc("VarName") ?? string.Empty;

            SetTabIndexProperty();

            // The two selection notifications are raised again once every field has been loaded.
            OnPropertyChanged("SelectedOnClickAction");
            OnPropertyChanged("SelectedPostClickAction");
        }

        /// <summary>
        /// Only the width follows the designer, and only when the size changed; position and height
        /// are ignored.
        /// </summary>
        public override void UpdatePositionAndSize(Rect rect, bool sizeChanged)
        {
            if(sizeChanged)
                WidthUpDown.Value = rect.Width;
        }

        /// <summary>
        /// Fixed attributes are always written, and ToolTip is added only when not blank. The child
        /// element depends on the click action: with "Run Other Button" and the name "Save", the
        /// element gets &lt;RunOtherButton&gt;Save&lt;/RunOtherButton&gt;.
        /// </summary>
        public override string GenerateXml()
        {
            XElement buttonXElement = new XElement("Button",
                new XAttribute("Width", WidthUpDown.Value.ToString()),
                new XAttribute("Content", ButtonTextField.Text),
                new XAttribute("OnClickAction", SelectedOnClickAction),
                new XAttribute("PostClickAction", SelectedPostClickAction),
                new XAttribute("VarName", VarName),
                new XAttribute("ValidateControls", ValidateControls.ToString()),
                new XAttribute("TabIndex", ControlTabIndex.ToString()));

            if (!string.IsNullOrWhiteSpace(TooltipTextBox.Text))
                buttonXElement.Add(new XAttribute("ToolTip", TooltipTextBox.Text));

            if (SelectedOnClickAction.Equals("Execute Action", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(ActionCode))
                {
                    // Wrapping in Action gives the stored sibling elements a single root;
                    // XElement.Parse throws if ActionCode is not well-formed XML content.
                    buttonXElement.Add(XElement.Parse("<Action>" + ActionCode + "</Action>"));
                }
            }                
            else if (SelectedOnClickAction.Equals("Run Other Button", StringComparison.OrdinalIgnoreCase))            
                buttonXElement.Add(new XElement("RunOtherButton", SelectedOtherButtonName));            

            return buttonXElement.ToString();
        }

        
        #endregion
    }
}
