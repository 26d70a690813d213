/*
 * A WPF user control edits the settings of one text block (text, font size and color, bold,
 * terminal font, wrapping, size, icon, max width, variable name) and turns them into a single
 * TextBlock XML element. It works in two modes, chosen by whether DesignerModel is set. With no
 * designer model it acts as a standalone dialog: it captures its host window, Escape closes it,
 * and Return or the insert button passes the XML to SpeedListEditor and closes. With a designer
 * model it hides the dialog-only fields, pushes its values to the designed element through
 * UpdateDesigner, and LoadData reads existing XML back into the bound properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SmartButtons.Classes;
using SmartButtons.Models;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using SmartButtons.ViewModels;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
  /// <summary>
  /// Interaction logic for TextBlockUC.xaml
  /// </summary>
  public partial class TextBlockUC : DesignerPropertiesControlBase
  {
    /// <summary>
    /// Host window, captured in OnLoaded only in dialog mode; the drag, maximize and close handlers
    /// all act on it.
    /// </summary>
    private Window _w;
    /// <summary>
    /// 12 is the default; GenerateXml omits FontSize while the value still equals 12.
    /// </summary>
    private double _textFontSize = 12;
    /// <summary>
    /// Black is the default; GenerateXml omits FontColor while the color is still black.
    /// </summary>
    Color _fontColor = Colors.Black;
    private bool _isBold;
    private bool _isTerminalFontType;
    private bool _ifWordWrapChecked;
    /// <summary>
    /// NaN means automatic width; the IfWordWrapChecked setter switches between this and a fixed
    /// width.
    /// </summary>
    private double _textBlockWidth = double.NaN;
    /// <summary>
    /// 25 is the default height; GenerateXml omits Height while the value still equals 25.
    /// </summary>
    private double _textBlockHeight = 25;
    /// <summary>
    /// Plain field with no change notification; the IfWordWrapChecked setter reads it as the width
    /// to fix when wrapping is turned on.
    /// </summary>
    public double TextBlockActualWidth;
    private string _varName;

    public string VarName
    {
      get
      {
        // A name is created on first read, so clearing VarName makes the next read produce a new
        // unique name.
        if (String.IsNullOrEmpty(_varName))
          _varName = "SBAuto_TextBlock_" + Guid.NewGuid();

        return _varName;
      }
      set
      {
        _varName = value;
        OnPropertyChanged("VarName");
      }
    }

    public double TextFontSize
    {
      get { return _textFontSize; }
      set
      {
        _textFontSize = value;
        OnPropertyChanged("TextFontSize");
      }
    }

    public Color FontColor
    {
      get { return _fontColor; }
      set
      {
        _fontColor = value;
        OnPropertyChanged("FontColor");
      }
    }

    public bool IsQuestionBlock { get; set; }

    public Brush FontBrush
    {
      // A new brush is built on every read, and no change notification is raised for FontBrush
      // when FontColor changes.
      get { return new SolidColorBrush(_fontColor); }
    }
    public bool IsBold
    {
      get { return _isBold; }
      set
      {
        _isBold = value;
        OnPropertyChanged("IsBold");
      }
    }
    public bool IsTerminalFontType
    {
      get { return _isTerminalFontType; }
      set
      {
        _isTerminalFontType = value;
        OnPropertyChanged("IsTerminalFontType");
      }
    }

    public double TextBlockWidth
    {
      get { return _textBlockWidth; }
      set
      {
        // Rounds up, so 120.2 is stored as 121; NaN stays NaN.
        _textBlockWidth = Math.Ceiling(value);
        OnPropertyChanged("TextBlockWidth");
      }
    }

    public double TextBlockHeight
    {
      get { return _textBlockHeight; }
      set
      {
        _textBlockHeight = value;
        OnPropertyChanged("TextBlockHeight");
      }
    }

    public bool IfWordWrapChecked
    {
      get { return _ifWordWrapChecked; }
      set
      {
        _ifWordWrapChecked = value;
        // Turning wrap on fixes the width at the measured width, and turning it off returns to
        // automatic width; when the measured width is zero or less, the width is left unchanged.
        if (TextBlockActualWidth > 0)
        {
          if (_ifWordWrapChecked)
            TextBlockWidth = TextBlockActualWidth;
          else
            TextBlockWidth = double.NaN;
        }
        OnPropertyChanged("IfWordWrapChecked");
      }
    }

    public TextBlockUC()
    {
      // Only the parameterless constructor sets the DataContext here, binding the XAML to this
      // control's own properties.
      this.DataContext = this;
      CommonConstructorActions();
    }

    public TextBlockUC(GuiDesignerModel guiDesignerModel) : base(guiDesignerModel)
    {
      // IsQuestionBlock is an auto-property, so its change notice has to be raised by hand.
      IsQuestionBlock = true;
      OnPropertyChanged("IsQuestionBlock");
      CommonConstructorActions();
    }

    private void CommonConstructorActions()
    {
      InitializeComponent();
      Loaded += OnLoaded;
    }

    private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
    {
      // Builds the XML, hands it to the editor, then closes the host window.
      var xmlConfig = GenerateXml();
      SpeedListEditor.UpdateTextAction(xmlConfig);
      CloseButton_Click(null, (MouseButtonEventArgs)null);
    }

    private string GetMaxWidthOrDefault()
    {
      // Only values strictly between 50 and 1600 are used, and they are rounded: 420.6 gives
      // "421". Null, 50 or 1600 give "350", which GenerateXml then leaves out.
      if (MaxWidthUpDown.Value != null)
        if (MaxWidthUpDown.Value > 50 && MaxWidthUpDown.Value < 1600)
          return ((int)Math.Round((double)MaxWidthUpDown.Value, 0)).ToString();

      return "350";
    }

    private string AddAttribute(string attribute, string txt)
    {
      // "No icon" counts as no value, and whitespace-only text also yields nothing;
      // AddAttribute("Icon", " Warning ") gives  Icon="Warning".
      if (string.IsNullOrEmpty(txt) || txt == "No icon") return string.Empty;
      var trimmedTxt = txt.Trim();

      if (!string.IsNullOrEmpty(trimmedTxt))
        return " " + attribute + "=\"" + trimmedTxt + "\"";
      return "";
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      this.BehaviorControl.DesignerModel = this.DesignerModel;
      // Unsubscribing makes this setup run once, even if the control is loaded again.
      Loaded -= OnLoaded;
      try
      {
        // FindResource throws when the style is not found; the exception is swallowed and the
        // button keeps its default style.
        SubmitButton.Style = (Style)FindResource("PrimaryButtonStyle");
      }
      catch (Exception)
      {
      }

      if (DesignerModel == null)
      {
        // Dialog mode hides the designer-only size, wrap and behavior controls and wires Escape
        // and Return on the host window.
        BehaviorControl.Visibility = Visibility.Collapsed;
        HeightLabel.Visibility = Visibility.Collapsed;
        RadNumericHeight.Visibility = Visibility.Collapsed;
        WidthLabel.Visibility = Visibility.Collapsed;
        RadNumericWidth.Visibility = Visibility.Collapsed;
        CheckFixedWidthAndWrap.Visibility = Visibility.Collapsed;

        Keyboard.Focus(textValue);
        _w = Window.GetWindow(this);
        if (_w != null)
          _w.KeyDown += OnUcKeyDown;
      }
      else if (DesignerXmlConfig == null)
      {
        // This is a new designer element with no saved XML, so the text starts from the element's
        // current Content and its weight is reset to normal.
        textValue.Text = DesignerModel.UiElement.GetValue(ContentProperty) as String ?? string.Empty;
        MyTextBlock textBlock = DesignerModel.UiElement as MyTextBlock;
        if (textBlock != null)
          textBlock.FontWeight = FontWeights.Normal;
      }

      if (DesignerModel != null)
      {
        // Designer mode hides the dialog-only max width, footer and icon fields.
        MaxWidthUpDown.Visibility = Visibility.Collapsed;
        MaxWidthLabel.Visibility = Visibility.Collapsed;
        FooterPanel.Visibility = Visibility.Collapsed;
        icoCombo.Visibility = Visibility.Collapsed;
        icoLabel.Visibility = Visibility.Collapsed;
      }
    }

    public override string GenerateXml()
    {
      var maxWidth = GetMaxWidthOrDefault();

      // A WPF Color formats as a hex string with alpha, such as #FFFF0000 for red.
      var colorValue = string.Format(" FontColor=\"{0}\"", FontColor);
      // Sizes are rounded to a whole number, so a size of 12.6 is written as "13". The font size
      // takes the current culture's group separators; width and height take none.
      var fontSizeValue = string.Format(" FontSize=\"{0:n0}\"", TextFontSize);
      var widthValue = DesignerModel == null ? string.Empty : string.Format(" Width=\"{0:0}\"", TextBlockWidth);
      var heightValue = DesignerModel == null ? string.Empty : string.Format(" Height=\"{0:0}\"", TextBlockHeight);
      var isBoldValue = string.Format(" Bold=\"{0}\"", IsBold);
      var isTerminalFont = string.Format(" UseTerminalFontType=\"{0}\"", IsTerminalFontType);
      var icoValue = AddAttribute("Icon", icoCombo.SelectedValue as string); //not valid for textblock added inside addMagicElement uc;


      var varName = DesignerModel == null ? string.Empty : " VarName=\"" + VarName + "\"";
      // Text is trimmed and has XML special characters escaped.
      var content = SecurityElement.Escape(textValue.Text.Trim());

      if (DesignerModel != null)
        content = content.Replace("\r\n", "##NewLine##").Replace("\n", "##NewLine##");

      // Values still at their defaults are left out, while Bold is always written. Icon appears
      // only in dialog mode, VarName only in designer mode, and Width only when wrapping. In
      // dialog mode with no icon selected and text "Hi", the result is <TextBlock
      // Bold="False">Hi</TextBlock>.
      return "<TextBlock" +
                      (DesignerModel == null ? icoValue : string.Empty) +
                      (maxWidth != "350" ? AddAttribute("MaxWidth", maxWidth) : string.Empty) +
                      (IfWordWrapChecked ? widthValue : string.Empty) +
                      (_textBlockHeight.Equals(25) ? string.Empty : heightValue) +
                      (_fontColor == Colors.Black ? string.Empty : colorValue) +
                      (_textFontSize.Equals(12) ? string.Empty : fontSizeValue) +
                      isBoldValue +
                      (!IsTerminalFontType ? string.Empty : isTerminalFont) +
                      varName +
                      ">" +
                      content +
                      "</TextBlock>";
    }
    public override void UpdateDesignerControl()
    {
      // The property names and values here are applied to the designed element; the font family
      // choice matches what LoadData checks for to detect the terminal font.
      var fontWeigth = _isBold ? FontWeights.Bold : FontWeights.Normal;
      var propertyValueDict = new Dictionary<string, object>()
                              {
                                { "Content", textValue.Text},
                                { "FontSize", _textFontSize},
                                { "Width", _textBlockWidth},
                                { "Height", _textBlockHeight},
                                { "TextWrapping",  _ifWordWrapChecked ? TextWrapping.Wrap : TextWrapping.NoWrap},
                                { "FontFamily",  _isTerminalFontType ? new FontFamily("Consolas") :  new FontFamily("Segoe UI")},
                                { "Foreground", FontBrush},
                                { "FontWeight", fontWeigth},
                                { "VarName", VarName}
                              };

      UpdateDesigner(propertyValueDict);
    }
    public override void UpdatePositionAndSize(Rect rect, bool sizeChanged)
    {
      if (sizeChanged)
      {
        // Height always follows the new rectangle, and width follows it only when wrapping, going
        // through the setter that rounds it up.
        if (IfWordWrapChecked) // if there is no wordwrap the textblock will change it's with automatically
          TextBlockWidth = rect.Width;

        TextBlockHeight = rect.Height;
      }
    }
    public override void LoadData()
    {
      if (DesignerXmlConfig == null)
        return;

      // Values are applied through the property setters so that bound controls update.
      // TextBlockWidth is set before IfWordWrapChecked, whose setter can replace the width with
      // the measured one.
      var settingsContainer = ReadXmlUIElements.ReadTextBlockXml(DesignerXmlConfig, -1, null, true);
      var textBlock = settingsContainer.UIControl as MyTextBlock;
      if (textBlock == null)
        return;

      textValue.Text = settingsContainer.Value;

      TextFontSize = textBlock.FontSize;
      TextBlockWidth = textBlock.Width;
      TextBlockHeight = textBlock.Height;
      IfWordWrapChecked = textBlock.TextWrapping == TextWrapping.Wrap;
      IsBold = textBlock.FontWeight == FontWeights.Bold;
      IsTerminalFontType = textBlock.FontFamily.Equals(new FontFamily("Consolas"));
      // The foreground is read as a SolidColorBrush to get its color.
      FontColor = ((SolidColorBrush)textBlock.Foreground).Color;

      // An empty name makes the VarName getter generate a fresh one on its next read.
      VarName = textBlock.VariableName ?? string.Empty;
      if (settingsContainer.CustomAttributes.ContainsKey("icoAttributeValue"))
      {
        var icoValue = settingsContainer.CustomAttributes["icoAttributeValue"];
       // Icon names map case-insensitively to combo indices: Information 1, Warning 2, Error 3;
       // any other name leaves index 0.
       icoCombo.SelectedIndex = 0;

        if (icoValue.Equals("Information", StringComparison.OrdinalIgnoreCase))
          {
            icoCombo.SelectedIndex = 1; return;
          }

          if (icoValue.Equals("Warning", StringComparison.OrdinalIgnoreCase))
        {
          icoCombo.SelectedIndex = 2; return;
        }

        if (icoValue.Equals("Error", StringComparison.OrdinalIgnoreCase))
        {
          icoCombo.SelectedIndex = 3;
        }
      }

    }
    private void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
    {
      // Dragging the header moves the host window.
      _w.DragMove();
    }
    private void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
    {
      // A double click toggles between maximized and normal.
      if (e.ClickCount == 2)
      {
        if (_w.WindowState == WindowState.Maximized)
          _w.WindowState = WindowState.Normal;
        else
          _w.WindowState = WindowState.Maximized;
      }
    }
    private void CloseButton_Click(object sender, MouseButtonEventArgs e)
    {
      _w.Close();
    }
    private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
    {
      if (_w.WindowState == WindowState.Maximized)
        _w.WindowState = WindowState.Normal;
      else
        _w.WindowState = WindowState.Maximized;
    }
    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      // The routed-event overload forwards to the mouse overload, so both close the host window.
      CloseButton_Click(null, (MouseButtonEventArgs)null);
    }

    private void OnUcKeyDown(object sender, KeyEventArgs e)
    {
      // Both keys are checked on their own; Return inserts the XML and closes the window.
      if (e.Key == Key.Escape)
        CloseButton_Click(null, (MouseButtonEventArgs)null);

      if (e.Key == Key.Return)
        InsertCode_ButtonClisk(null,null);

    }

    public override string VariableName
    {
      // Reading this goes through VarName, so it may create a generated name.
      get { return VarName; }
    }

    private void CloseColorEditorBtn_OnClick(object sender, RoutedEventArgs e)
    {
      // Each click flips the color picker's dropdown open or closed.
      FontColorPicker.IsDropDownOpen = !FontColorPicker.IsDropDownOpen;
    }
  }
}
