// Stand-in for the host's toolbar button that opens a plug-in's popup view: a toggle button with a content per state.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartCommandToolbarButton : ToggleButton
    {
        public object ButtonContentDefault { get; set; }
        public object ButtonContentSelected { get; set; }
        public object ButtonContentHover { get; set; }
        public object ButtonContentClick { get; set; }

        /// <summary>The popup shown while the button is checked.</summary>
        public FrameworkElement View { get; set; }
    }
}
