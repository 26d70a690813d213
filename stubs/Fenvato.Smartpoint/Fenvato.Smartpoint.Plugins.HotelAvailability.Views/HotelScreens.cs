// Stand-in for the host hotel availability plug-in's screens in the terminal document.
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Views
{
    public class AvailabilityScreenView : Paragraph
    {
    }

    public class HotelIndexScreenView : Paragraph
    {
    }
}
