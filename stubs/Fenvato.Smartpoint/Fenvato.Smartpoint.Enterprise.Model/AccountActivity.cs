// Stand-in for the host's PnrAssist designer model: a form (account activity) configured for an account flow.
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class AccountActivity
    {
        public long Id { get; set; }
        public Activity Activity { get; set; }
        public long? ParentAccountActivityIdFky { get; set; }
        public AccountActivity ParentAccountActivity { get; set; }
        public bool TabStyle { get; set; }
        public string SubmitButtonLabel { get; set; }
        public List<AccountActivityGroup> AccountActivityGroup { get; set; } = new List<AccountActivityGroup>();
        public List<AccountActivityAction> AccountActivityAction { get; set; } = new List<AccountActivityAction>();
    }
}
