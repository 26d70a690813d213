// Stand-in for the host's PnrAssist designer model: a group of controls of a form.
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;

namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class AccountActivityGroup
    {
        public long AccountActivityIdFky { get; set; }
        public eGroupType Type { get; set; }
        public string UniqueName { get; set; }
        public string Label { get; set; }
        public int ColumnOrder { get; set; }
        public int RowOrder { get; set; }
        public string MandatoryWhen { get; set; }
        public string EmptyFieldAction { get; set; }
        public int? ClientFileLine { get; set; }
        public string MoveIndicator { get; set; }
        public CodeSnippet CodeSnippet { get; set; }
        public GroupVisibility GroupVisibility { get; set; }
        public List<Control> Controls { get; set; } = new List<Control>();
        public List<GroupClientFileLine> GroupClientFileLine { get; set; } = new List<GroupClientFileLine>();
    }

    public class GroupClientFileLine
    {
        public int Host { get; set; }
        public string Command { get; set; }
    }

    public class GroupVisibility
    {
        public long ControlIdFky { get; set; }
        public Control Control { get; set; }
        public string Field { get; set; }
        public string Value { get; set; }
        public int OperatorType { get; set; }
        public int OperationType { get; set; }
    }

    public class CodeSnippet
    {
        public string Snippet { get; set; }
    }
}
