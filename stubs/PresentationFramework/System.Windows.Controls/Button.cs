// Stand-in for WPF's button (System.Windows.Controls.Button): the base of the host's toolbar buttons.
namespace System.Windows.Controls
{
    public class Button : Primitives.ButtonBase
    {
    }
}
