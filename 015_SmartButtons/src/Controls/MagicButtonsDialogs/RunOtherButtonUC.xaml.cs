/*
 * Shows a drop-down of button labels and inserts a RunOtherButton element naming the chosen button
 * into the speed list editor, then closes the hosting window. The constructor builds the list
 * once: personal buttons other than the one being edited, then all office buttons, with a
 * placeholder entry at the top. Inserting while the placeholder is still selected shows a warning
 * and keeps the dialog open. The hosting window is captured on Loaded and used by the drag,
 * maximize, close and keyboard handlers.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Markup;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.Controls.MagicButtonsDialogs
{
    /// <summary>
    /// Interaction logic for RunOtherButton.xaml
    /// </summary>
    public partial class RunOtherButtonUC : UserControl
    {
        private Window w;

        public RunOtherButtonUC()
        {
            InitializeComponent();
            // Leaves SpeedListEditor.CurrentButtonName out of the personal labels, so the button
            // being edited is not offered as its own target. Office labels are not filtered.
            var personalButtons = WindowsContext.PersonalButtonsCollection.Where(v => v.labelText != SpeedListEditor.CurrentButtonName).Select(a => a.labelText).ToList();
            personalButtons.AddRange(WindowsContext.OfficeButtonsCollection.Select(a => a.labelText).ToList());
            // The placeholder sits at index 0 and is selected below, so the combo never opens
            // empty. InsertCode_ButtonClisk tests for this exact text.
            personalButtons.Insert(0, "Select your button");
            buttonsListCB.ItemsSource = personalButtons;
            buttonsListCB.SelectedIndex = 0;
        }

        private void InsertCode_ButtonClisk(object sender, RoutedEventArgs e)
        {
            // Compares the selection with the placeholder text that the constructor inserted.
            if (buttonsListCB.SelectedItem.ToString() == "Select your button")
            {
                UIHelper.Instance.ShowMessageBox("Select properly button name from drop down list and try again", MessageBoxImage.Exclamation);
                return;
            }

            // Inserts the label unchanged. For example, Login gives
            // <RunOtherButton>Login</RunOtherButton>.
            SpeedListEditor.UpdateTextAction("<RunOtherButton>" + buttonsListCB.SelectedItem?.ToString() + "</RunOtherButton>");
            CloseButton_Click(null, (MouseButtonEventArgs)null);
        }

        private void HederWindowDrag_Event(object sender, MouseButtonEventArgs e)
        {
            w.DragMove();
        }

        private void DoubleClickToMaxMin(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (w.WindowState == WindowState.Maximized)
                {
                    w.WindowState = WindowState.Normal;
                    return;
                }
                w.WindowState = WindowState.Maximized;
            }
        }
        private void CloseButton_Click(object sender, MouseButtonEventArgs e)
        {
            w.Close();
        }

        private void MaxMinWindowButton_Click(object sender, MouseButtonEventArgs e)
        {
            if (w.WindowState == WindowState.Maximized)
            {
                w.WindowState = WindowState.Normal;
                return;
            }
            w.WindowState = WindowState.Maximized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseButton_Click(null, (MouseButtonEventArgs)null);
        }

        private void uc_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses the combo box so the user can choose with the arrow keys and confirm with
            // Enter right away.
            Keyboard.Focus(buttonsListCB);
            w = Window.GetWindow(this);
            // Listens on the window, so Enter and Escape work regardless of which child has focus.
            w.KeyDown += ComboBoxUC_KeyDown;
        }

        private void ComboBoxUC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CloseButton_Click(null, (MouseButtonEventArgs)null);
            }
            if (e.Key == Key.Return)
            {
                InsertCode_ButtonClisk(null, null);
            }
        }
    }
}
