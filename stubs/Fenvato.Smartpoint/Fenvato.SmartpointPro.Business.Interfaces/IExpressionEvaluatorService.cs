// Stand-in for the host's variable resolvers, expression evaluator, web service and popup alert contracts.
using System.Collections.Generic;
using System.Data;
using Fenvato.Smartpoint.Enterprise.Model;

namespace Fenvato.SmartpointPro.Business.Interfaces
{
    public interface IExpressionEvaluatorService
    {
        bool EvaluateBooleanExpression(string expression);
        string EvaluateArithmeticalExpression(string expression);
    }

    public interface IGeneralVariableResolverService
    {
        string EscapingDashDateText { get; }
        string ResolveText(string text, object context);
        string ResolveTextWithEscapedDates(string text, object context);
    }

    public interface IEntityVariablesResolver
    {
        string ResolveContextualVariables(string text, object context);
    }

    public interface IWebServiceService
    {
        DataTable GetWebServiceData(ExternalConnection externalConnection, Dictionary<string, string> parameters);
    }

    public interface ITerminalPopupAlertService
    {
        void ShowPopup(string title, string message, int seconds);
    }
}
