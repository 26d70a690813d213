// Stand-in for the Focalpoint Shopping plug-in's map of the options, shown in the left panel.
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.FocalpointShopping.Views.Maps
{
    public class MapScreenView : UserControl
    {
    }
}
