/*
 * Dialog and designer panel for setting up a TextBox element. It collects a variable name,
 * question, width, tooltip, watermark, default text and optional validation rules, and turns them
 * into a <TextBox> XML fragment. It acts as its own DataContext, so its bound properties raise
 * change notifications by name. Used on its own (no DesignerModel), OnLoaded takes the host window
 * for drag, maximise, close and the Escape/Return shortcuts, and the insert action passes
 * GenerateXml's output to SpeedListEditor.UpdateTextAction before closing. With a DesignerModel,
 * LoadData fills the fields from DesignerXmlConfig, the dialog footer and question inputs are
 * hidden, and UpdateDesignerControl and UpdatePositionAndSize keep width and text in step with the
 * designer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Fenvato.MvvmHelper;
using RelayCommand = SmartButtons.Classes.RelayCommand;
using Fenvato.Smartpoint.Helpers.UI;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ViewModels;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for TextBoxUC.xaml
    /// </summary>
    public partial class TextBoxUC : DesignerPropertiesControlBase
    {
        /// <summary>
        /// Host window, assigned only in OnLoaded when there is no DesignerModel; the drag, resize,
        /// close and key handlers all use it.
        /// </summary>
        private Window w;
        private bool _enableValidation;
        private string _variableName;
        private TextBoxValidationType _selectedValidationType;

        /// <summary>
        /// Bound variable name; the base class also reads it through VariableName.
        /// </summary>
        public string VarName
        {
            get => _variableName;
            set
            {
                // When Helper.VariableNameExists reports a clash between the current and proposed
                // names, the setter keeps the old name and raises no change notification.
                if (Helper.VariableNameExists(_variableName, value, DesignerModel))
                {
                    return;
                }

                _variableName = value;
                OnPropertyChanged("VarName");
            }
        }

        /// <summary>
        /// Rules shown in the dialog; they are written to XML only while EnableValidation is also
        /// true.
        /// </summary>
        public ObservableCollection<ValidationRule> ValidationRules { get; set; }
        public ICommand AddValidationRuleCommand { get; set; }
        public ICommand RemoveValidationRuleCommand { get; set; }
        public bool EnableValidation
        {
            get => _enableValidation;
            set
            {
                _enableValidation = value;
                OnPropertyChanged("EnableValidation");
            }
        }

        public TextBoxValidationType SelectedValidationType
        {
            get => _selectedValidationType;
            set
            {
                _selectedValidationType = value;
                OnPropertyChanged("SelectedValidationType");
            }
        }

        public override string VariableName => VarName;

        public TextBoxUC()
        {
            CommonConstructorActions();
        }

        public TextBoxUC(GuiDesignerModel designerModel) : base(designerModel)
        {
            CommonConstructorActions();
        }

        /// <summary>
        /// Shared by both constructors. These auto-properties raise no change notification, so they
        /// are created before InitializeComponent, where the XAML bindings to them are set up.
        /// </summary>
        private void CommonConstructorActions()
        {
            this.DataContext = this;

            ValidationRules = new ObservableCollection<ValidationRule>();
            AddValidationRuleCommand = new RelayCommand(AddValidationRuleCommandExecute);
            RemoveValidationRuleCommand = new RelayCommand(RemoveValidationRuleCommandExecute);

            InitializeComponent();

            Loaded += OnLoaded;
        }

        /// <summary>
        /// Adds a rule of the selected type. Every type except RegularExpression may appear only
        /// once: with a Require rule present, adding Require again shows a message and returns,
        /// while RegularExpression rules can be added any number of times.
        /// </summary>
        private void AddValidationRuleCommandExecute(object obj)
        {
            //Only one exemplar for each validation except of RegularExpression type
            if (ValidationRules.Where(a => a.Type != TextBoxValidationType.RegularExpression).Any(a => a.Type == SelectedValidationType))
            {
                UIHelper.Instance.ShowMessageBox("Validation rule with type [" + Helper.GetDescription(SelectedValidationType) + "] is added already.", "Smart Buttons - TextBox creation helper", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return;
            }

            ValidationRules.Add(new ValidationRule { Type = SelectedValidationType });
        }

        /// <summary>
        /// The command parameter is the rule to drop, cast directly to ValidationRule.
        /// </summary>
        private void RemoveValidationRuleCommandExecute(object obj)
        {
            ValidationRule vr = (ValidationRule)obj;
            ValidationRules.Remove(vr);
        }

        /// <summary>
        /// Insert flow for stand-alone use: serialise the form, hand the XML to
        /// SpeedListEditor.UpdateTextAction, then close the host window.
        /// </summary>
        void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            string txt = GenerateXml();
            SpeedListEditor.UpdateTextAction(txt);

            CloseButton_Click(null, null);
        }

        /// <summary>
        /// Pushes the current width and default text to the designer element through the base
        /// UpdateDesigner, keyed by property name.
        /// </summary>
        public override void UpdateDesignerControl()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>{
                    {"Width",width.Value},
                    {"Text",value.Text}
                };

            UpdateDesigner(dic);
        }

        /// <summary>
        /// A move with no size change leaves the form untouched, and only the width is taken from
        /// the rectangle.
        /// </summary>
        public override void UpdatePositionAndSize(Rect rect, bool sizeChanged)
        {
            if (!sizeChanged)
            {
                return;
            }

            width.Value = rect.Width;
        }

        /// <summary>
        /// Fills the form from the stored XML of an existing element; nothing is loaded when there
        /// is no config or the parsed control is not a ValidatedTextBox.
        /// </summary>
        public override void LoadData()
        {
            if (DesignerXmlConfig == null)
            {
                return;
            }

            ConfigContainer cc = ReadXmlUIElements.ReadTextBoxXml(DesignerXmlConfig, -1, null, true);

            if (!(cc.UIControl is ValidatedTextBox tb))
            {
                return;
            }

            // An unset (NaN) width falls back to 100, the same default GenerateXml writes.
            width.Value = !double.IsNaN(tb.Width) ? tb.Width : 100;
            // Goes through the VarName setter, so the name clash check applies here too.
            VarName = cc.Name;
            value.Text = tb.Text;

            if (tb.ToolTip != null)
            {
                tooltip.Text = tb.ToolTip.ToString();
            }

            if (tb.WatermarkContent != null)
            {
                Wathermark.Text = tb.WatermarkContent.ToString();
            }

            // Stored rules switch validation on, so the next GenerateXml writes them back.
            if (cc.Rules.Any())
            {
                ValidationRules.AddRange(cc.Rules);
                EnableValidation = true;
            }

            SetTabIndexProperty();
        }

        /// <summary>
        /// Links the behaviour control to the designer model, then branches between stand-alone
        /// dialog mode and embedded designer mode.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            BehaviorControl.DesignerModel = DesignerModel;

            // FindResource throws when the key is not found; the empty catch lets loading go on
            // with the button's default style.
            try
            {
                //Set the necessary style for the OK button
                Style st = (Style)FindResource("PrimaryButtonStyle");
                SubmitButton.Style = st;
            }
            catch (Exception)
            {
            }

            // Stand-alone dialog: focus the name box and hook window-level keys, then stop before
            // the designer-only steps below.
            if (DesignerModel == null)
            {
                Keyboard.Focus(varname);

                w = Window.GetWindow(this);

                w.KeyDown += ComboBoxUC_KeyDown;

                return;
            }

            // A designer element with no saved XML takes its text and width from the live
            // UiElement; the text is empty when that element is not a TextBox.
            if (DesignerXmlConfig == null)
            {
                value.Text = (DesignerModel.UiElement as System.Windows.Controls.TextBox)?.Text ?? string.Empty;
                width.Value = DesignerModel.UiElement.Width;
            }

            // Embedded in the designer, the dialog buttons and the question prompt are hidden.
            FooterPanel.Visibility = Visibility.Collapsed;
            QuestionToUserTextBox.Visibility = Visibility.Collapsed;
            QuestionToUserLabel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds one TextBox element, and AddAttribute leaves out blank attributes. Example:
        /// VarName "city", width 120 and text "A&amp;B" with validation off give &lt;TextBox
        /// VarName="city" Width="120"&gt;A&amp;amp;B&lt;/TextBox&gt;. With validation on and at
        /// least one rule, the body is the rules block plus DefaultValue instead of the bare text.
        /// </summary>
        public override string GenerateXml()
        {
            var str = new StringBuilder();
            str.Append("<TextBox")
                .Append(AddAttribute("VarName", VarName))
                .Append(AddAttribute("Question", QuestionToUserTextBox.Text))
                .Append(AddAttribute("Width", width.Value != null ? width.Value.ToString() : "100"))
                .Append(AddAttribute("ToolTip", tooltip.Text))
                .Append(AddAttribute("Watermark", Wathermark.Text))
                .Append(ShowTabIndexFields ? AddAttribute("TabIndex", ControlTabIndex.ToString()) : string.Empty)
                .Append(">")
                .Append(_enableValidation && ValidationRules.Any() ? GenerateValidationXml() : SecurityElement.Escape(value.Text))
                .Append("</TextBox>");

            return str.ToString();
        }

        /// <summary>
        /// Emits one child element per rule in list order, each with its escaped ErrorMessage.
        /// Flag-type rules have empty bodies, limit rules carry NumValue as text, and a regular
        /// expression becomes &lt;RegEx&gt; with the pattern in a CDATA section, so characters like
        /// &lt; and &amp; need no escaping. A rule type not listed in the switch adds nothing.
        /// </summary>
        private string GenerateValidationXml()
        {
            var rules = string.Empty;

            foreach (var rule in ValidationRules)
            {
                switch (rule.Type)
                {
                    case TextBoxValidationType.Require:
                    case TextBoxValidationType.NumericOnly:
                    case TextBoxValidationType.AlphabeticalOnly:
                    case TextBoxValidationType.AlphaNumericOnly:
                        rules += $"<{rule.Type} ErrorMessage=\"{SecurityElement.Escape(rule.ErrorMessage)}\"></{rule.Type}>";
                        break;
                    case TextBoxValidationType.RegularExpression:
                        rules += "<RegEx" +
                                 $" ErrorMessage=\"{SecurityElement.Escape(rule.ErrorMessage)}\">" +
                                 $"<![CDATA[{rule.TextValue}]]>" +
                                 "</RegEx>";
                        break;
                    case TextBoxValidationType.MinLength:
                    case TextBoxValidationType.MaxLength:
                    case TextBoxValidationType.MinNumberValue:
                    case TextBoxValidationType.MaxNumberValue:
                        rules += $"<{rule.Type} ErrorMessage=\"{SecurityElement.Escape(rule.ErrorMessage)}\">{rule.NumValue}</{rule.Type}>";
                        break;
                }
            }

            // The default value follows the rules block as a sibling element and is escaped like
            // the plain-text body.
            return $"<ValidationRules>{rules}</ValidationRules>" +
                   $"<DefaultValue>{SecurityElement.Escape(value.Text)}</DefaultValue>";
        }

        /// <summary>
        /// Returns a name="value" pair with a leading space, the value trimmed and XML-escaped, or
        /// an empty string when either name or value is blank; for example ("ToolTip", "  Hi  ")
        /// gives ToolTip="Hi".
        /// </summary>
        string AddAttribute(string attribute, string txt)
        {
            if (string.IsNullOrWhiteSpace(txt))
            {
                return string.Empty;
            }

            if (string.IsNullOrWhiteSpace(attribute))
            {
                return string.Empty;
            }

            return " " + attribute + "=\"" + SecurityElement.Escape(txt.Trim()) + "\"";
        }

        /// <summary>
        /// Dragging the custom header moves the host window.
        /// </summary>
        void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            w.DragMove();
        }

        /// <summary>
        /// A double-click on the header switches between the maximised and normal states.
        /// </summary>
        void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (w.WindowState == WindowState.Maximized)
                {
                    w.WindowState = WindowState.Normal;
                }
                else
                {
                    w.WindowState = WindowState.Maximized;
                }
            }
        }

        /// <summary>
        /// Every close path ends here, including Escape and the insert action.
        /// </summary>
        void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            w.Close();
        }

        void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (w.WindowState == WindowState.Maximized)
            {
                w.WindowState = WindowState.Normal;
            }
            else
            {
                w.WindowState = WindowState.Maximized;
            }
        }

        void BottomCloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButton_Click(null, null);
        }

        /// <summary>
        /// Escape closes the dialog; Return inserts the generated XML and then closes.
        /// </summary>
        void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, null);
            }

            if (e.Key == Key.Return)
            {
                InsertCode_ButtonClisk(null, null);
            }
        }

        /// <summary>
        /// Toggles validation on a mouse click; the property setter notifies the bindings.
        /// </summary>
        private void EnableValidationClick(object sender, MouseButtonEventArgs e)
        {
            EnableValidation = !_enableValidation;
        }
    }
}
