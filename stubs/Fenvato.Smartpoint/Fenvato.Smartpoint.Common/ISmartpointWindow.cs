// Stand-in for the host's contract of any Smartpoint window.
namespace Fenvato.Smartpoint.Common
{
    public interface ISmartpointWindow
    {
        void Close();
    }
}
