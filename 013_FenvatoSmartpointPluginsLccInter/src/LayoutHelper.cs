/*
 * Marks a control by setting its background brush and tooltip; a null message removes the tooltip.
 */
namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    using System.Windows.Controls;
    using System.Windows.Media;

    internal class LayoutHelper
    {
        internal static void UpdateControlLayout(Control control, SolidColorBrush color, string errorMessage)
        {
            control.Background = color;
            control.ToolTip = errorMessage;
        }
    }
}
