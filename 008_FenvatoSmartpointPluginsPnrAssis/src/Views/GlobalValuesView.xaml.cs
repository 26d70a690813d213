/*
 * A user control that, when it is created with canClose false, stops the user from closing its
 * host window. Once loaded, it hides the window's uiCloseButton and marks Alt+F4, Alt+Space and
 * Enter-on-release key events as handled. With the default of true, it only loads its XAML.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views
{
    /// <summary>
    /// Interaction logic for GlobalValuesView.xaml
    /// </summary>
    public partial class GlobalValuesView : UserControl
    {
        public GlobalValuesView(bool canClose = true)
        {
            this.InitializeComponent();
            if (!canClose)
            {
                // This runs on Loaded because the ancestor window exists only once the control is
                // in the visual tree; Single throws unless exactly one button is named
                // uiCloseButton.
                this.Loaded += (sender, args) =>
                {
                    Window window = this.FindAncestor<Window>();
                    window.ChildrenOfType<Button>().Single(b => b.Name.Equals("uiCloseButton")).Visibility = Visibility.Hidden;
                    window.KeyDown += (o, e) =>
                    {
                        // Because && binds tighter than ||, Enter is handled only when IsUp is
                        // set, while Alt+F4 and Alt+Space are handled on any event.
                        if (IsAltF4Pressed(e) || IsAltSpacePressed(e) || IsEnterPressed(e) && e.IsUp)
                        {
                            e.Handled = true;
                        }
                    };
                };
            }
        }

        private bool IsAltF4Pressed(KeyEventArgs e)
        {
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            return e.Key == Key.System && e.SystemKey == Key.F4;
        }

        private bool IsAltSpacePressed(KeyEventArgs e)
        {
            return e.Key == Key.System && Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space;
        }

        private bool IsEnterPressed(KeyEventArgs e)
        {
            return e.Key == Key.Return;
        }
    }
}
