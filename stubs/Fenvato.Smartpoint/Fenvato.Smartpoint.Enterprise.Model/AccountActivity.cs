// Stand-in for the host's PnrAssist designer model: a form (account activity) configured for an account flow.
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class AccountActivity
    {
        public long Id { get; set; }
        public Activity Activity { get; set; }
    }
}
