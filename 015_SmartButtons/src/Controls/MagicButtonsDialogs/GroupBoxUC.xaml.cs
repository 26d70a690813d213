/*
 * Edits a group box element: its width, height, header text, background colour and variable name.
 * The form is seeded from the live designer element when there is no XML config, or from the
 * config through `LoadData`. `UpdateDesignerControl` pushes the values back to the element, and
 * `GenerateXml` serializes them to a `<GroupBox .../>` element that `LoadData` can read again.
 * When the designer resizes the element, `UpdatePositionAndSize` keeps the size boxes in step. The
 * variable name is generated on first read whenever none is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SmartButtons.Classes;
using SmartButtons.Models;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Border = System.Windows.Controls.Border;
using Colors = System.Windows.Media.Colors;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    public partial class GroupBoxUC
    {
        private string _varName;

        /// <summary>
        /// Defaults to Transparent, which `GenerateXml` treats as "no background" and omits from
        /// the markup.
        /// </summary>
        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                OnPropertyChanged();
            }
        }
        private Color _backgroundColor = Colors.Transparent;

        /// <summary>
        /// Builds a new brush on every read, so each `UpdateDesignerControl` call passes a fresh
        /// brush made from the current colour.
        /// </summary>
        private Brush BackgroundBrush => new SolidColorBrush(_backgroundColor);

        public string VarName
        {
            get
            {
                // The generated name, "SBAuto_GroupBox_" plus a GUID, is stored so later reads
                // return the same name. Setting the property to null or empty leads to a new name
                // being generated on the next read.
                if (string.IsNullOrEmpty(_varName))
                {
                    _varName = "SBAuto_GroupBox_" + Guid.NewGuid();
                }

                return _varName;
            }
            set
            {
                _varName = value;
                OnPropertyChanged();
            }
        }

        public GroupBoxUC()
        {
            InitializeComponent();
        }

        public GroupBoxUC(GuiDesignerModel guiDesignerModel)
            : base(guiDesignerModel)
        {
            InitializeComponent();
        }

        private void GroupBoxUC_OnLoaded(object sender, RoutedEventArgs e)
        {
            BehaviorControl.DesignerModel = DesignerModel;

            if (DesignerXmlConfig == null)
            {
                // Values that do not unbox as double fall back to 200.
                WidthUpDown.Value = (DesignerModel.UiElement.GetValue(WidthProperty) as double?).GetValueOrDefault(200);
                HeightUpDown.Value = (DesignerModel.UiElement.GetValue(HeightProperty) as double?).GetValueOrDefault(200);
                HeaderTextBox.Text = DesignerModel.UiElement.GetValue(System.Windows.Controls.HeaderedContentControl.HeaderProperty) as string ?? "Header name";

                var bgBrush = DesignerModel.UiElement.GetValue(BackgroundProperty) as Brush ?? Brushes.Transparent;
                // The background is read as a solid colour; an unset background counts as
                // Transparent.
                BackgroundColor = ((SolidColorBrush)bgBrush).Color;
            }
        }

        public override void UpdateDesignerControl()
        {
            var properties = new Dictionary<string, object>
            {
                { "Width", WidthUpDown.Value.GetValueOrDefault(200) },
                { "Height", HeightUpDown.Value.GetValueOrDefault(200) },
                { "Header", HeaderTextBox.Text },
                { "Background", BackgroundBrush },
                { "VarName", VarName }
            };

            UpdateDesigner(properties);
        }

        private void UpdateGroupBoxHeaderPadding()
        {
            var element = DesignerModel.UiElement as GroupBox;

            // Execution only continues when both headers are empty or when they differ. For
            // example, element "A" with text "A" returns early, "A" with "B" goes on to set the
            // padding, and both empty goes on and sets zero padding.
            if (!(string.IsNullOrEmpty(element?.Header as string) && string.IsNullOrEmpty(HeaderTextBox.Text)))
            {
                // Skip setting new value if is the same
                if (element == null || Equals(element.Header, HeaderTextBox.Text))
                {
                    return;
                }
            }

            // The padding is applied to the template's Border named PART_Header found in the
            // visual tree, so it changes nothing if the template has no such part.
            var header = element.FindVisualChildren<Border>().FirstOrDefault(a => a.Name == "PART_Header");
            if (header != null)
            {
                // An empty header gets zero padding; otherwise it gets 5 on each side and 1 at the
                // bottom.
                header.Padding = string.IsNullOrEmpty(HeaderTextBox.Text) ? new Thickness(0) : new Thickness(5, 0, 5, 1);
            }
        }

        public override void LoadData()
        {
            if (DesignerXmlConfig == null)
            {
                return;
            }

            var widthAttribute = DesignerXmlConfig.AttributeIC("Width");
            var heightAttribute = DesignerXmlConfig.AttributeIC("Height");

            // Check if values are number, if not, they get default value
            double widthVal;
            // A comma is treated as a decimal separator and parsing uses invariant culture, so
            // "150,5" gives 150.5. A missing or unparsable value falls back to 200.
            if (widthAttribute == null || !double.TryParse(widthAttribute.Value.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out widthVal))
            {
                widthVal = 200;
            }

            double heightVal;
            if (heightAttribute == null || !double.TryParse(heightAttribute.Value.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out heightVal))
            {
                heightVal = 200;
            }

            var headerNameVal = DesignerXmlConfig.AttributeValueIc("HeaderName");
            // A missing VarName becomes empty, which makes the getter generate a fresh name.
            VarName = DesignerXmlConfig.AttributeValueIc("VarName") ?? string.Empty;

            HeightUpDown.Value = heightVal;
            WidthUpDown.Value = widthVal;
            HeaderTextBox.Text = headerNameVal;

            var bgColorValue = DesignerXmlConfig.AttributeValueIc("BackgroundColor");
            // A missing colour keeps the current `BackgroundColor`.
            if (string.IsNullOrEmpty(bgColorValue))
            {
                return;
            }

            // Convert color data from xml to Color object
            try
            {
                // The converter accepts named colours and hex strings such as "#FF336699", and it
                // throws on invalid text. That exception is handled below.
                if (ColorConverter.ConvertFromString(bgColorValue) is Color convertedColor)
                {
                    BackgroundColor = convertedColor;
                }
            }
            catch (Exception ex)
            {
                Logger.Write($"GroupBoxUC -> LoadData() -> Cannot convert color from HEX '{bgColorValue}': {ex.Message}");

                // Set default Transparent color in case of error
                BackgroundColor = Colors.Transparent;
            }
        }

        public override string GenerateXml()
        {
            // `Color.ToString` gives #AARRGGBB, for example "#FF336699", which the conversion in
            // `LoadData` can parse back.
            string backgroundValue = $" BackgroundColor=\"{BackgroundColor}\"";
            // `Convert.ToInt32` rounds halves to even, so 150.5 becomes 150 and 151.5 becomes 152.
            return "<GroupBox HeaderName=\"" + System.Security.SecurityElement.Escape(HeaderTextBox.Text) + "\" " +
                   $"Width=\"{Convert.ToInt32(WidthUpDown.Value.GetValueOrDefault(200))}\" " +  //Width and Height must not have decimal if user set string.Empty in UpDown input. Convert.ToInt32 do rounding in case of decimal. 
                   $"Height=\"{Convert.ToInt32(HeightUpDown.Value.GetValueOrDefault(200))}\"{(BackgroundColor == Colors.Transparent ? string.Empty : backgroundValue)} " +
                   "VarName=\"" + VarName + "\" />";
        }

        public override void UpdatePositionAndSize(Rect rect, bool sizeChanged)
        {
            // Pure moves are ignored; only a resize updates the size boxes.
            if (sizeChanged)
            {
                WidthUpDown.Value = rect.Width;
                HeightUpDown.Value = rect.Height;
            }
        }
        
        private void CloseColorEditorBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // The same button both opens and closes the colour picker's dropdown.
            BackgroundColorPicker.IsDropDownOpen = !BackgroundColorPicker.IsDropDownOpen;
        }

        public override string VariableName => VarName;
    }
}
