// Stand-in for the host air availability plug-in's order of results.
namespace Fenvato.Smartpoint.Plugins.AirAvailability.Enums
{
    public enum ResultSortOrder
    {
        None,
        Asc
    }
}
