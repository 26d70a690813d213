// Stand-in for the host's side panels of the terminal window.
namespace Fenvato.Smartpoint.Common
{
    public enum Panels
    {
        LeftPanel,
        RightPanel
    }
}
