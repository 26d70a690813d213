// Stand-in for the host's fare quote screens: the inline spans the Fare Quote Display plug-in puts in the
// terminal's document (their DataContext is the screen's view model).
using System.Windows.Documents;

namespace Fenvato.Smartpoint.Plugins.FareQuoteDisplay
{
    public class FareQuoteScreenView : Span
    {
    }

    public class FareQuoteBrandedFareScreenView : Span
    {
    }
}
