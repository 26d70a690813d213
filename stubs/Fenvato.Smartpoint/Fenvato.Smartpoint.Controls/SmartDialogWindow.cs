// Stand-in for the host's dialog window (the window behind ISmartDialogWindow).
using System.Windows;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Controls
{
    public class SmartDialogWindow : Window, ISmartDialogWindow
    {
        public string SmartWindowID { get; set; }
    }
}
