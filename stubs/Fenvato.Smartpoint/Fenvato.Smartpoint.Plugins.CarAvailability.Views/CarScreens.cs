// Stand-in for the host car availability plug-in's screens in the terminal document.
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Plugins.CarAvailability.Views
{
    public class AvailabilityScreenView : Paragraph
    {
    }

    public class CarIndexScreen : Paragraph
    {
    }
}
