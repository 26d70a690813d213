// Stand-in for the host's toolbar buttons (WPF buttons: plug-ins derive their toolbar buttons from them in XAML).
using System.Windows;
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartToolbarButtonBase : Button
    {
    }

    /// <summary>A toolbar button that shows a plug-in's view while it is checked, with a content per state.</summary>
    public class SmartCommandToolbarButton : SmartToolbarButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(SmartCommandToolbarButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public object ButtonContentDefault { get; set; }
        public object ButtonContentSelected { get; set; }
        public object ButtonContentHover { get; set; }
        public object ButtonContentClick { get; set; }

        /// <summary>The view shown while the button is checked.</summary>
        public FrameworkElement View { get; set; }
    }
}
