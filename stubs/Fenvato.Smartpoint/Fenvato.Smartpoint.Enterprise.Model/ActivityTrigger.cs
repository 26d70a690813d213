// Stand-in for the host's PnrAssist trigger model (a terminal entry that opens an activity).
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class ActivityTrigger
    {
        public string Command { get; set; }
        public bool EndAndRetrieve { get; set; }
    }
}
