/*
 * Catalog of the controls a user can drop into a designed form, kept as one static list. Each
 * DragDropUiControl entry receives a lambda that builds a new, preconfigured WPF or Telerik
 * control when invoked, and carries a display name, a quick-access digit and sometimes a
 * property-view or XML element name. Digits 1 to 9 appear once each, in list order. The Button,
 * CheckBox and Image aliases pin those names to the WPF types, while GroupBox resolves to the
 * Telerik one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SmartButtons.Models;
using Telerik.Windows.Controls;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using GroupBox = Telerik.Windows.Controls.GroupBox;
using Image = System.Windows.Controls.Image;

namespace SmartButtons.AvalonEditor
{
    /// <summary>
    /// Holds no state besides the list below, so every caller in the assembly sees the same
    /// entries.
    /// </summary>
    static class UiElementsStaticStorage
    {
        /// <summary>
        /// readonly only stops the field from being reassigned; the list and its entries stay
        /// mutable.
        /// </summary>
        internal static readonly List<DragDropUiControl> PossibleUiControls =
            new List<DragDropUiControl>()
            {
                new(
                    
                    () => new System.Windows.Controls.TextBox
                    {
                        Width = 100,
                        Height = 25,
                    })
                {
                    // Digit 1; the view name matches the WPF TextBox type the lambda creates.
                    DisplayName = "Text Field",
                    QuickAccessDigit = 1,
                    CustomPropertyViewControlName = "TextBox"
                },
                new(() => new Controls.ComboBoxWithComment()
                {
                    Width = 100,
                    Height = 25,
                })
                {
                    // Digit 2; the view name is ComboBox although the lambda creates
                    // ComboBoxWithComment.
                    DisplayName = "Drop-Down list",
                    QuickAccessDigit = 2,
                    CustomPropertyViewControlName = "ComboBox"
                },
                new(() => new Controls.MyTextBlock
                {
                    Content = "Some text....",
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 25,
                })
                {
                    // Digit 3; the label starts with placeholder content and a fixed height of 25.
                    DisplayName = "Text Label",
                    QuickAccessDigit = 3,
                    CustomPropertyViewControlName = "TextBlock"
                },
                new(() => new Controls.MyCheckbox()
                {
                    Content = "Test checkbox",
                    VerticalAlignment = VerticalAlignment.Center,
                    Height = 25,
                })
                {
                    // Digit 4; as with the label, the view name names the WPF type, not
                    // MyCheckbox.
                    DisplayName = "Checkbox",
                    QuickAccessDigit = 4,
                    CustomPropertyViewControlName = "CheckBox"
                },
                new(() => new DatePicker()
                {
                    SelectedDate = DateTime.Now,
                    Height = 25,
                    Width = 100,
                    Style = Application.Current.FindResource("MyDatePickerStyle") as System.Windows.Style
                })
                {
                    // Digit 5; DateTime.Now and the style lookup run each time the lambda runs,
                    // not when the list is built, and FindResource needs Application.Current at
                    // that moment.
                    DisplayName = "Date Selector",
                    QuickAccessDigit = 5,
                },
                new(() => new GroupBox()
                {
                    Height = 200,
                    Width = 200,
                    Header = "Header name",
                    BorderThickness = new Thickness(1),
                    Style = Application.Current.FindResource("GroupBoxWithNoHeaderStyle") as Style
                })
                {
                    // Digit 6; the Telerik group box takes its style from application resources
                    // when created.
                    DisplayName = "Group Box",
                    QuickAccessDigit = 6
                },
                new(() => new Image()
                {
                    Height = 40, Width = 40,
                    Stretch = System.Windows.Media.Stretch.Uniform,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Source = Classes.Helper.LoadDefaultImage()
                })
                {
                    // Digit 7; the image source is fetched anew on every call of the lambda.
                    DisplayName = "Image",
                    QuickAccessDigit = 7
                },
                new(() => new Controls.CheckListB
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    NumberOfDisplayItems = 5,
                    Width = 200
                })
                {
                    // Digit 8; the only entry that sets XmlElementName, which differs from its
                    // view name.
                    XmlElementName = "CheckListBox",
                    CustomPropertyViewControlName = "CheckListB",
                    DisplayName = "List Elements",
                    QuickAccessDigit = 8
                },
                new(() => new Button()
                {
                    Height = 25,
                    Width = 100,
                    Style = Application.Current.FindResource("DefaultButtonStyle") as Style,
                    Margin = new Thickness(0)
                })

                {
                    // Digit 9, the last entry; like the date, group box and image entries, it sets
                    // no view name.
                    DisplayName = "Button",
                    QuickAccessDigit = 9
                }
            };
    }
}
