/*
 * A palette of labels, each carrying a MagicButton in its Tag, whose data can be dragged into
 * other controls or acted on by a click. The mouse handlers share _startPoint and IsDragging.
 * Pressing records the start point, and moving past the system drag distance starts a copy drag of
 * dataC. Releasing without a drag opens the GUI designer, opens a dialog built by reflection from
 * controlName, or passes dataC to SpeedListEditor. Easy mode collapses dialog parts tagged
 * EasyModeOff.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SmartButtons.Classes;
using SmartButtons.ViewModels;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using SmartButtons.Controls.MagicButtonsDialogs;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for MagicButtons.xaml
    /// </summary>
    public partial class MagicButtons
    {
        /// <summary>
        /// Holds the last dialog window opened by a click; each new dialog replaces it.
        /// </summary>
        public ISmartDialogWindow win;

        public MagicButtons()
        {
            this.InitializeComponent();
        }

        #region AllowDrop - DragSource

        // DragDrop Setup
        private bool IsDragging;
        private Point _startPoint;

        #endregion

        #region Drag Source
        private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !IsDragging)
            {
                Point position = e.GetPosition(null);

                // A drag starts once the pointer moves further than the system minimum, in either
                // axis, from the point where the button went down.
                if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    StartDrag(sender, e);
            }
        }

        private void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Both casts expect the sender to be a Label whose Tag is a MagicButton. DoDragDrop blocks
        /// until the drop ends, so IsDragging stays true for the whole drag and move events during
        /// it start no second drag.
        /// </summary>
        private void StartDrag(object sender, MouseEventArgs e)
        {
            IsDragging = true;
            DataObject data = new DataObject(((MagicButton)(((Label) sender).Tag)).dataC);
            DragDrop.DoDragDrop((Label)sender, data, DragDropEffects.Copy);
            IsDragging = false;
        }

        #endregion

        private void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Released && IsDragging == false)
            {
                var btn = ((MagicButton)(((Label)sender).Tag));

                if (btn.controlXmlElement == "<QuestionsBlock>")
                {
                    Helper.RunGuiDesigner(Window.GetWindow(this));
                }
                else if (!string.IsNullOrEmpty(btn.controlName))
                {
                    // The type name is not assembly-qualified, so Type.GetType looks only in the
                    // calling assembly and mscorlib. If it returns null, CreateInstance throws
                    // ArgumentNullException.
                    var instance = Activator.CreateInstance(Type.GetType($"SmartButtons.Controls.MagicButtonsDialogs.{btn.controlName}"));

                    if (btn.controlXmlElement == "<JsSnippet>" && !string.IsNullOrEmpty(btn.controlName))
                    {
                        var screenSize = Helper.GetCurrentScreenSizeWithCurrentDpiScale(0.75);
                        if (instance is UserControl userControl)
                        {
                            Helper.ShowSmartPointWindow(userControl, "XML generator - JavaScript snippet", true, screenSize);
                        }
                    }
                    else
                    {
                        // The window id is controlName plus SbWinId, and ShowDialog below blocks
                        // until the window closes.
                        win = UIHelper.Instance.CreateNewSmartDialogWindow(btn.controlName + "SbWinId");

                        win.Title = "XML generator - " + btn.labelText;
                        win.SizeToContent = SizeToContent.WidthAndHeight;
                        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        win.ResizeMode = ResizeMode.NoResize;
                        win.Owner = this.ParentOfType<Window>();

                        HideControlsForEasyMode(instance);

                        win.Content = instance;
                        win.ShowDialog();
                    }
                }
                else
                {
                    // Buttons with no dialog send their data straight to the speed list editor.
                    SpeedListEditor.UpdateTextAction(btn.dataC);
                }
            }
        }

        /// <summary>
        /// Acts only when the easy-mode box is checked, with null counting as unchecked, and the
        /// instance is a UserControl. It then collapses each logical descendant whose Tag equals
        /// the string EasyModeOff.
        /// </summary>
        internal static void HideControlsForEasyMode(object userControl)
        {
            var easyCheckBox = ButtonsVm.SpeedListEditorUc.EasyModeCheckBox;

            if (easyCheckBox.IsChecked.HasValue && easyCheckBox.IsChecked.Value)
            {
                // For windows it needs to be something like Parent UserControl, UserControls return Parent null
                var uc = userControl as UserControl;

                if (uc != null)
                {
                    var toBeHiddenUElements =
                        Helper.GetLogicalChildCollection<FrameworkElement>(uc)
                            .Where(a => a.Tag != null && a.Tag.Equals("EasyModeOff"));

                    foreach (var uiElement in toBeHiddenUElements)
                    {
                        uiElement.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

    }
}
