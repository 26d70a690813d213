// Stand-in for the host's PnrAssist configuration services: each returns what the example or a test configured
// and records what the plug-in asked of it. Nothing is authorized or configured by default.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Business.Services
{
    public class ActivityService : IActivityService
    {
        /// <summary>The configured triggers: entry, GDS and the activity it opens.</summary>
        public List<(ActivityTrigger Trigger, Gds Gds, Activity Activity)> Triggers { get; } = new List<(ActivityTrigger, Gds, Activity)>();
        public Dictionary<string, AccountActivity> Bars { get; } = new Dictionary<string, AccountActivity>();
        public List<AccountActivity> CurrentFlowActivities { get; } = new List<AccountActivity>();
        public List<AccountActivity> DefaultFlowActivities { get; } = new List<AccountActivity>();

        public Activity GetActivityByTrigger(string trigger, Gds gds, out string activityName)
        {
            var found = Triggers.FirstOrDefault(t => t.Gds == gds && string.Equals(t.Trigger.Command, trigger, StringComparison.OrdinalIgnoreCase));
            activityName = found.Activity?.ActivityName;
            return found.Activity;
        }

        public ActivityTrigger GetTriggerByCommand(string command, Gds gds) =>
            Triggers.FirstOrDefault(t => t.Gds == gds && string.Equals(t.Trigger.Command, command, StringComparison.OrdinalIgnoreCase)).Trigger;

        public bool IsTrigger(string command) => Triggers.Any(t => string.Equals(t.Trigger.Command, command, StringComparison.OrdinalIgnoreCase));

        public List<string> GetBarTemplateList() => Bars.Keys.ToList();

        public AccountActivity GetBarByName(string name) => Bars.TryGetValue(name, out AccountActivity bar) ? bar : null;

        public AccountActivity GetCurrentFlowtActivity(Activity activity) => CurrentFlowActivities.FirstOrDefault(a => a.Activity == activity);

        public AccountActivity GetDefaultFlowActivity(Activity activity) => DefaultFlowActivities.FirstOrDefault(a => a.Activity == activity);

        public AccountActivity GetAccountActivityById(long id) => CurrentFlowActivities.Concat(DefaultFlowActivities).Concat(Bars.Values).FirstOrDefault(a => a.Id == id);

        /// <summary>The forms configured for an activity in an account flow.</summary>
        public List<(Activity Activity, CorporateAccount Flow, AccountActivity Form)> FlowActivities { get; } = new List<(Activity, CorporateAccount, AccountActivity)>();

        /// <summary>The flow's form for the activity; more than one is a configuration error (InvalidOperationException).</summary>
        public AccountActivity GetActivityByFlow(Activity activity, CorporateAccount corporateAccount) =>
            FlowActivities.SingleOrDefault(f => f.Activity == activity && f.Flow == corporateAccount).Form;
    }

    public class TenantService : ITenantService
    {
        public object CurrentTenantImage { get; set; }
        public Tenant CurrentTenant { get; set; }
        public HashSet<string> GlobalValuesDisplayedPccs { get; } = new HashSet<string>();
        public PnrBuilderSetting GlobalValuesOnEmulationSetting { get; set; }
        public List<EmailFieldsMapping> EmailFieldsMappings { get; } = new List<EmailFieldsMapping>();

        public bool IsGlobalValuesDisplayed(string pcc, int gds) => pcc != null && GlobalValuesDisplayedPccs.Contains(pcc);

        public PnrBuilderSetting GetGlobalValuesOnEmulationSetting() => GlobalValuesOnEmulationSetting;

        public List<EmailFieldsMapping> GetEmailFieldsMappingsForCurrentTenant() => new List<EmailFieldsMapping>(EmailFieldsMappings);

        public Tenant GetCurrentTenant() => CurrentTenant;

        /// <summary>Trip Quote entitlement: not authorized unless a test's own call sets it.</summary>
        public bool TripQuoteAuthorized { get; set; }

        public bool IsTripQuoteProductAuthorized() => TripQuoteAuthorized;
    }

    public class GlobalValuesService : IGlobalValuesService
    {
        public Dictionary<string, string> GlobalValues { get; private set; } = new Dictionary<string, string>();

        public void WriteToXml(Dictionary<string, string> globalValues) => GlobalValues = new Dictionary<string, string>(globalValues);
    }

    /// <summary>The account flows: a client file belongs to the flow whose BAR identifier one of its lines holds.</summary>
    public class FlowService : IFlowService
    {
        public CorporateAccount CurrentFlow { get; set; } = new CorporateAccount();
        public CorporateAccount DefaultFlow { get; set; } = new CorporateAccount();
        public List<CorporateAccount> Flows { get; } = new List<CorporateAccount>();
        public Dictionary<CorporateAccount, List<ProfileMoveElement>> Overwrites { get; } = new Dictionary<CorporateAccount, List<ProfileMoveElement>>();

        public CorporateAccount GetDefaultFlow() => DefaultFlow;

        public CorporateAccount GetFlowFromClientFileLines(List<ClientFileLine> lines) =>
            Flows.FirstOrDefault(f => !string.IsNullOrEmpty(f.BarIdentifier) && lines.Any(l => l.Text != null && l.Text.Contains(f.BarIdentifier))) ?? DefaultFlow;

        public List<ProfileMoveElement> GetClientFileOverwrites(CorporateAccount corporateAccount) =>
            corporateAccount != null && Overwrites.TryGetValue(corporateAccount, out List<ProfileMoveElement> elements) ? new List<ProfileMoveElement>(elements) : new List<ProfileMoveElement>();
    }

    public class CodeSnippetService : ICodeSnippetService
    {
        public Dictionary<long, CodeSnippet> Snippets { get; } = new Dictionary<long, CodeSnippet>();

        public CodeSnippet GetCodeSnippet(long? id) => id.HasValue && Snippets.TryGetValue(id.Value, out CodeSnippet snippet) ? snippet : null;
    }

    /// <summary>
    /// The host system's client files (those the example or a test put in, and those created), by PCC; records each
    /// client file (BAR or PAR) the plug-in asks the host to create (the host reports no errors) and each move of
    /// client file lines into the booking.
    /// </summary>
    public class ClientFileService : IClientFileService
    {
        public event EventHandler ProfileCreated;

        public List<(string Name, bool IsBar, string Pcc, string ParentBar, List<ClientFileRequestLine> Lines)> Created { get; } =
            new List<(string, bool, string, string, List<ClientFileRequestLine>)>();

        /// <summary>A business file has no personal title.</summary>
        public List<(string Pcc, ClientFile File)> Files { get; } = new List<(string, ClientFile)>();

        public List<(string Pcc, string BusinessFile, string PersonalFile, int[] LineNumbers)> Moves { get; } = new List<(string, string, string, int[])>();

        public List<string> CreateClientFile(List<ClientFileRequestLine> lines, string name, bool isBar, string pcc, string parentBar)
        {
            Created.Add((name, isBar, pcc, parentBar, lines));
            Files.Add((pcc, new ClientFile { BusinessTitle = isBar ? name : parentBar, PersonalTitle = isBar ? null : name,
                Lines = lines.Select(l => new ClientFileLine { LineNumber = l.LineNumber, Text = l.Data }).ToList().AsReadOnly() }));
            ProfileCreated?.Invoke(this, EventArgs.Empty);
            return new List<string>();
        }

        public ClientFileResponse RetrieveBusinessClientFiles(string pcc, string businessFile) => Retrieve(pcc, businessFile, null);

        public ClientFileResponse RetrievePersonalClientFiles(string pcc, string businessFile, string personalFile) => Retrieve(pcc, businessFile, personalFile);

        public List<string> ListPersonalClientFiles(string businessFile, string personalFile, string pcc) =>
            Files.Where(f => Same(f.Pcc, pcc) && Same(f.File.BusinessTitle, businessFile) && !string.IsNullOrEmpty(f.File.PersonalTitle)
                && f.File.PersonalTitle.StartsWith(personalFile ?? string.Empty, StringComparison.OrdinalIgnoreCase)).Select(f => f.File.PersonalTitle).ToList();

        public ClientFileResponse MoveClientFileLinesToBookingFile(string pcc, string businessFile, string personalFile, int[] lineNumbers)
        {
            Moves.Add((pcc, businessFile, personalFile, lineNumbers));
            return Retrieve(pcc, businessFile, string.IsNullOrEmpty(personalFile) ? null : personalFile);
        }

        private ClientFileResponse Retrieve(string pcc, string businessFile, string personalFile)
        {
            ClientFile file = Files.Where(f => Same(f.Pcc, pcc) && Same(f.File.BusinessTitle, businessFile) && Same(f.File.PersonalTitle ?? string.Empty, personalFile ?? string.Empty))
                .Select(f => f.File).FirstOrDefault();
            var response = new ClientFileResponse();
            if (file == null)
                response.Errors.Add($"NO CLIENT FILE {businessFile}{(personalFile == null ? string.Empty : "/" + personalFile)}");
            else if (personalFile == null)
                response.BusinessFile = file;
            else
                response.PersonalFile = file;
            return response;
        }

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Finds the business files whose name starts with the company name entered, by PCC.</summary>
    public class ClientProfileService : IClientProfileService
    {
        private readonly ClientFileService clientFiles;

        public ClientProfileService(ClientFileService clientFiles)
        {
            this.clientFiles = clientFiles;
        }

        public Dictionary<string, List<string>> GetClientFileLines(string companyName, string personName) =>
            clientFiles.Files.Where(f => string.IsNullOrEmpty(f.File.PersonalTitle) && f.File.BusinessTitle.StartsWith(companyName ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                .GroupBy(f => f.Pcc).ToDictionary(g => g.Key, g => g.Select(f => f.File.BusinessTitle).ToList());
    }

    public class TidParametersService : ITidParametersService
    {
        public List<TidParameter> TidParameters { get; } = new List<TidParameter>();

        public List<TidParameter> GetTidParameters() => new List<TidParameter>(TidParameters);
    }

    public class PnrValidationService : IPnrValidationService
    {
        public HashSet<string> PassedChecks { get; } = new HashSet<string>();

        public bool ValidateQualityChecks(string check) => check != null && PassedChecks.Contains(check);
    }

    /// <summary>Evaluates conditions and formulas with the framework's expression engine; "ALWAYS" always holds.</summary>
    public class ExpressionEvaluatorService : IExpressionEvaluatorService
    {
        public bool EvaluateBooleanExpression(string expression) =>
            string.Equals(expression?.Trim(), "ALWAYS", StringComparison.OrdinalIgnoreCase) || Convert.ToBoolean(new DataTable().Compute(expression, null));

        public string EvaluateArithmeticalExpression(string expression)
        {
            try
            {
                return Convert.ToString(new DataTable().Compute(expression, null), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception error) when (error is EvaluateException || error is SyntaxErrorException)
            {
                throw new FormatException(error.Message, error);
            }
        }
    }

    /// <summary>Replaces the host's general %VARIABLES% with the values the example or a test gave.</summary>
    public class GeneralVariableResolverService : IGeneralVariableResolverService
    {
        public Dictionary<string, string> Variables { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string EscapingDashDateText => "~DASH~";

        public string ResolveText(string text, object context) =>
            text == null ? null : Regex.Replace(text, "%[A-Z0-9_.]+%", m => Variables.TryGetValue(m.Value, out string value) ? value : m.Value, RegexOptions.IgnoreCase);

        public string ResolveTextWithEscapedDates(string text, object context) =>
            Regex.Replace(ResolveText(text, context), @"\b(\d{1,4})-(\d{1,2})-(\d{1,4})\b", m => string.Join(EscapingDashDateText, m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value));
    }

    /// <summary>Replaces %PNR.KIND.FIELD% with the FIELD property of the context (a segment or passenger).</summary>
    public class EntityVariablesResolver : IEntityVariablesResolver
    {
        public string ResolveContextualVariables(string text, object context) =>
            context == null || text == null ? text : Regex.Replace(text, @"%PNR\.\w+\.(\w+)%", m =>
                context.GetType().GetProperties().FirstOrDefault(p => p.Name.Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase))?.GetValue(context)?.ToString() ?? m.Value);
    }

    public class WebServiceService : IWebServiceService
    {
        public Dictionary<ExternalConnection, DataTable> Responses { get; } = new Dictionary<ExternalConnection, DataTable>();
        public List<Dictionary<string, string>> Calls { get; } = new List<Dictionary<string, string>>();

        public DataTable GetWebServiceData(ExternalConnection externalConnection, Dictionary<string, string> parameters)
        {
            Calls.Add(parameters);
            return Responses.TryGetValue(externalConnection, out DataTable data) ? data : null;
        }
    }

    /// <summary>Shows the popup in the terminal as "title: message".</summary>
    public class TerminalPopupAlertService : ITerminalPopupAlertService
    {
        public void ShowPopup(string title, string message, int seconds) => HostTerminal.Output.Add(string.IsNullOrEmpty(title) ? message : $"{title}: {message}");
    }
}
