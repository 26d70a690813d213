// Stand-in for the Focalpoint Shopping plug-in's terminal screens: the options screen, the booking response and
// the more-flights screen (paragraphs of the terminal document).
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Plugins.FocalpointShopping.Views
{
    public class ShoppingScreenView : Paragraph
    {
    }

    public class BookResponseScreenView : Paragraph
    {
    }

    public class MoreFlightsScreenView : Paragraph
    {
    }
}
