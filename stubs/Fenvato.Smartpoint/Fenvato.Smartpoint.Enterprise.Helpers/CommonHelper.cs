// Stand-in for the host's common helper: the busy indicator (the message shown, none when hidden).
namespace Fenvato.Smartpoint.Enterprise.Helpers
{
    public class CommonHelper
    {
        public static CommonHelper Instance { get; internal set; } = new CommonHelper();

        public string BusyMessage { get; private set; }

        public void ShowBusy(string message = "") => BusyMessage = message;

        public void HideBusy() => BusyMessage = null;
    }
}
