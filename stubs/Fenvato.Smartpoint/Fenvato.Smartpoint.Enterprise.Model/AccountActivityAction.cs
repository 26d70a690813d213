// Stand-in for the host's PnrAssist designer model: an action run when a form is submitted, and its commands.
using System.Collections.Generic;

namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class AccountActivityAction
    {
        public string Action { get; set; }
        public string Condition { get; set; }
        public string Description { get; set; }
        public long? TargetAccountActivityIdFky { get; set; }
        public CodeSnippet CodeSnippet { get; set; }
        public ExternalConnection ExternalConnection { get; set; }
        public List<AccountActivityActionCommand> AccountActivityActionCommand { get; set; } = new List<AccountActivityActionCommand>();
    }

    public class AccountActivityActionCommand
    {
        public string Command { get; set; }
        public int Gds { get; set; }
        public eEditable IsEditable { get; set; }
        public string EmptyFieldAction { get; set; }
    }

    public enum eEditable
    {
        Repeatable,
        Editable,
        ExistingNotEditable,
        Contextual
    }
}
