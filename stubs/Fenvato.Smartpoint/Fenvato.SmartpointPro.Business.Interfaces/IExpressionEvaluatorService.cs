// Stand-in for the host's popup alert contract.
namespace Fenvato.SmartpointPro.Business.Interfaces
{
    public interface ITerminalPopupAlertService
    {
        void ShowPopup(string title, string message, int seconds);
    }
}
