/*
 * Edits a single checkbox and turns it into a `<CheckBox .../>` markup element, or reads such an
 * element back. It works in two modes, chosen in the Loaded handler by whether a designer model is
 * present. In the standalone mode the variable name box gets focus, the hosting window is
 * captured, and the insert button writes the generated markup through
 * `SpeedListEditor.UpdateTextAction` and then closes that window. In designer mode the footer is
 * hidden. Values then come from the XML config through `LoadData`, or from the live designer
 * element when there is no config. `UpdateDesignerControl` pushes the checked state and the label
 * back to that element.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using SmartButtons.Classes;
using SmartButtons.Models;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    public partial class CheckBoxUC
    {
        private Window _w;
        private bool _isSelectedByDefault;
        private string _variableName;

        public string VarName
        {
            get => _variableName;
            set
            {
                // When `Helper.VariableNameExists` returns true, the new name is dropped silently:
                // the field keeps its old value and no change notification is raised.
                if (Helper.VariableNameExists(_variableName, value, DesignerModel))
                {
                    return;
                }

                _variableName = value;
                OnPropertyChanged();
            }
        }

        public bool IsSelectedByDefault
        {
            get => _isSelectedByDefault;
            set
            {
                _isSelectedByDefault = value;
                OnPropertyChanged();
            }
        }

        public CheckBoxUC()
        {
            InitializeComponent();
        }

        public CheckBoxUC(GuiDesignerModel guiDesignerModel)
            : base(guiDesignerModel)
        {
            InitializeComponent();
        }

        private void InsertCode_ButtonClick(object sender, RoutedEventArgs e)
        {
            var code = GenerateXml();
            SpeedListEditor.UpdateTextAction(code);

            // `_w` is only captured in the Loaded handler in the standalone mode, which is also
            // the only mode where the footer holding this button stays visible.
            _w.Close();
        }

        public override string GenerateXml()
        {
            var inputVal = IsSelectedInput.Text.Trim();
            string isSelected = string.Empty;
            // Only text wrapped in square brackets, such as "[MyVar]", is kept, and it is kept
            // verbatim; any other text in the input is ignored.
            if (!string.IsNullOrEmpty(inputVal) && inputVal.StartsWith("[") && inputVal.EndsWith("]"))
            {
                isSelected = inputVal;
            }

            // A checked default flag overrides any bracketed input and produces IsSelected="True".
            // When the flag is unchecked and there is no bracketed input, `isSelected` stays
            // empty, so `AddAttribute` returns null and the attribute is left out.
            if (_isSelectedByDefault)
            {
                isSelected = _isSelectedByDefault.ToString();
            }
            
            // Attributes whose value is blank become null and add nothing to the string. TabIndex
            // is only written when `ShowTabIndexFields` is set.
            return $"<CheckBox{AddAttribute("VarName", VarName)}{AddAttribute("Label", CheckBoxLabel.Text)}" +
                   $"{AddAttribute("ToolTip", TooltipTextBox.Text)}{(ShowTabIndexFields ? AddAttribute("TabIndex", ControlTabIndex.ToString()) : string.Empty)}{AddAttribute("IsSelected", isSelected)}/>";
        }
        public override void UpdateDesignerControl()
        {
            var properties = new Dictionary<string, object>
            {
                { "IsChecked", _isSelectedByDefault },
                { "Content", CheckBoxLabel.Text }
            };

            UpdateDesigner(properties);
        }

        public override void LoadData()
        {
            if (DesignerXmlConfig == null)
            {
                return;
            }

            var xmlValue = DesignerXmlConfig.AttributeIC("IsSelected");
            if (xmlValue != null)
            {
                var val = xmlValue.Value.Trim();
                // A value that is neither bracketed nor True/False (case-insensitive) is ignored,
                // and both inputs keep their current state.
                if (val.StartsWith("[") && val.EndsWith("]"))
                {
                    IsSelectedInput.Text = val;
                }
                else if (val.Equals("True", System.StringComparison.OrdinalIgnoreCase) || val.Equals("False", System.StringComparison.OrdinalIgnoreCase))
                {
                    IsSelectedByDefault = DesignerXmlConfig.AttributeToBool("IsSelected", false);
                }
            }

            CheckBoxLabel.Text = DesignerXmlConfig.AttributeValueIc("Label");
            // Assigning through the property applies the same name-conflict check as user edits
            // do.
            VarName = DesignerXmlConfig.AttributeValueIc("VarName");

            var newToolTip = DesignerXmlConfig.AttributeIC("ToolTip")?.Value;

            // A blank or missing tooltip leaves the current tooltip text in place.
            if (!string.IsNullOrWhiteSpace(newToolTip))
            {
                TooltipTextBox.Text = newToolTip;
            }

            SetTabIndexProperty();
        }

        private void CheckBoxUC_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerModel == null)
            {
                Keyboard.Focus(varname);
                _w = Window.GetWindow(this);
            }
            else
            {
                FooterPanel.Visibility = Visibility.Collapsed;

                if (DesignerXmlConfig == null)
                {
                    // Without a config, the form is seeded from the live element. Content that is
                    // not a string becomes an empty label, and a null IsChecked becomes false.
                    CheckBoxLabel.Text = DesignerModel.UiElement.GetValue(System.Windows.Controls.ContentControl.ContentProperty) as string ?? string.Empty;
                    IsSelectedByDefault = (DesignerModel.UiElement.GetValue(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty) as bool?).GetValueOrDefault();
                }
            }

            // `FindResource` throws when the key is missing; the exception is swallowed so the
            // button keeps its existing style.
            try
            {
                Style newStyle = (Style)FindResource("PrimaryButtonStyle");
                SubmitButton.Style = newStyle;
            }
            catch (System.Exception) { }

            BehaviorControl.DesignerModel = DesignerModel;
        }
        private string AddAttribute(string attribute, string txt)
        {
            if (string.IsNullOrWhiteSpace(txt) || string.IsNullOrWhiteSpace(attribute))
            {
                // Returning null lets the interpolated call in `GenerateXml` contribute nothing at
                // all.
                return null;
            }

            // The value is trimmed and XML-escaped. For example, a label of `A & "B"` gives `
            // Label="A &amp; &quot;B&quot;"`.
            return " " + attribute + "=\"" + System.Security.SecurityElement.Escape(txt.Trim()) + "\"";
        }

        public override string VariableName => VarName;
    }
}
