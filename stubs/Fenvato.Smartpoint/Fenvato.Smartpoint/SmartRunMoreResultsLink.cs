// Stand-in for the host's "more results" link run of a shopping option line.
namespace Fenvato.Smartpoint
{
    public class SmartRunMoreResultsLink : SmartRunHyperlink
    {
    }
}
