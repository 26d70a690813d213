// Stand-in for the host's terminal window contract.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Fenvato.Smartpoint.Controls;

namespace Fenvato.Smartpoint.Common
{
    public interface ISmartTerminalWindow
    {
        string SmartWindowID { get; }

        ObservableCollection<SmartCustomToolbarButton> CustomToolbar { get; }

        UserControl SmartpointUserControl { get; }
    }
}
