// Stand-in for the host air availability plug-in's screen in the terminal document.
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Plugins.AirAvailability.Views
{
    public class AvailabilityScreenView : Paragraph
    {
    }
}
