// Stand-in for the host's date picker control.
namespace Fenvato.Smartpoint.CommonLibrary.Controls
{
    public class SmartRadDatePicker : System.Windows.Controls.Control
    {
    }
}
