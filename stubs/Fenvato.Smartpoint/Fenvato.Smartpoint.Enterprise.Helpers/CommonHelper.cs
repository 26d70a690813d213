// Stand-in for the host's common helper: the busy indicator (whether shown, and the message shown).
namespace Fenvato.Smartpoint.Enterprise.Helpers
{
    public class CommonHelper
    {
        public static CommonHelper Instance { get; internal set; } = new CommonHelper();

        public bool IsBusy { get; private set; }

        public string BusyMessage { get; private set; }

        public void ShowBusy(string message = "")
        {
            IsBusy = true;
            BusyMessage = message;
        }

        public void HideBusy()
        {
            IsBusy = false;
            BusyMessage = null;
        }
    }
}
