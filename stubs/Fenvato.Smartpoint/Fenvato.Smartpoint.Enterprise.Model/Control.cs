// Stand-in for the host's PnrAssist designer model: a control of a form group and where its value comes from.
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Utilities.Enums.Designer;

namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class Control
    {
        public long Id { get; set; }
        public string UniqueName { get; set; }
        public eControlType Type { get; set; }
        public eTextboxType? TextboxType { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public string Tooltip { get; set; }
        public string Watermark { get; set; }
        public string ValueType { get; set; }
        public string ControlMask { get; set; }
        public string RegularExpression { get; set; }
        public string DateFormat { get; set; }
        public string MandatoryWhen { get; set; }
        public string AutoCalculateFrom { get; set; }
        public string CheckedValueCommand { get; set; }
        public string UncheckedValueCommand { get; set; }
        public int RowOrder { get; set; }
        public int ColumnOrder { get; set; }
        public int TabIndex { get; set; }
        public int? MaximumCharacters { get; set; }
        public int? MinimumCharacters { get; set; }
        public bool IsVisible { get; set; }
        public bool? IsMasked { get; set; }
        public bool? IsActive { get; set; }
        public bool? IsMandatory { get; set; }
        public bool ValidateFromList { get; set; }
        public long? ValidateFromIdFky { get; set; }
        public bool UseGroupLabelfromWs { get; set; }
        public bool UseLabelfromService { get; set; }
        public AutoPopulateSource AutoPopulateSource { get; set; }
        public CorporateAccountSessionVariable CorporateAccountSessionVariable { get; set; }
        public List<ControlSourceItem> ControlSourceItems { get; set; } = new List<ControlSourceItem>();
    }

    public class ControlSourceItem
    {
        public int RowOrder { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }

    public class AutoPopulateSource
    {
        public long? CodeSnippetIdFky { get; set; }
        public string Field { get; set; }
        public Control Control { get; set; }
        public CorporateAccountSessionVariable CorporateAccountSessionVariable { get; set; }
        public ExternalConnectionParameter ExternalConnectionParameter { get; set; }
    }

    public class CorporateAccountSessionVariable
    {
        public long? ExternalConnectionIdFky { get; set; }
        public ExternalConnection ExternalConnection { get; set; }
        public SessionVariable SessionVariable { get; set; }
        public List<SessionVariableDetail> SessionVariableDetail { get; set; } = new List<SessionVariableDetail>();
    }

    public class SessionVariable
    {
        /// <summary>"String" or "List".</summary>
        public string Type { get; set; }
    }

    public class SessionVariableDetail
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public int RowOrder { get; set; }
    }

    public class ExternalConnection
    {
        public bool? IsList { get; set; }
        public bool? IsDefaultValueListInPlugin { get; set; }
        public Control Control { get; set; }
        public List<ExternalConnectionParameter> ExternalConnectionParameter { get; set; } = new List<ExternalConnectionParameter>();
    }

    public class ExternalConnectionParameter
    {
        public string ParameterName { get; set; }
        public string ParameterType { get; set; }
        public string ParameterValue { get; set; }
        public ExternalConnection ExternalConnection { get; set; }
    }
}
