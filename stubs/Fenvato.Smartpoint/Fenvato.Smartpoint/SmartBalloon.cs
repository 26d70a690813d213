// Stand-in for the host's balloon popup control.
using System.Windows.Controls.Primitives;

namespace Fenvato.Smartpoint
{
    public class SmartBalloon : Popup
    {
    }
}
