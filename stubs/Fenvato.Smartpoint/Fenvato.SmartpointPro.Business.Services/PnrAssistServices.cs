// Stand-in for the host's PnrAssist configuration services: each returns what the example or a test configured
// and records what the plug-in asked of it. Nothing is configured by default.
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.StandIn;
using Fenvato.SmartpointPro.Business.Interfaces;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Business.Services
{
    public class ActivityService : IActivityService
    {
        /// <summary>The configured triggers: entry, GDS and the activity it opens.</summary>
        public List<(string Trigger, Gds Gds, Activity Activity)> Triggers { get; } = new List<(string, Gds, Activity)>();
        /// <summary>The forms configured for an activity in an account flow.</summary>
        public List<(Activity Activity, CorporateAccount Flow, AccountActivity Form)> FlowActivities { get; } = new List<(Activity, CorporateAccount, AccountActivity)>();
        public List<AccountActivity> DefaultFlowActivities { get; } = new List<AccountActivity>();

        public Activity GetActivityByTrigger(string trigger, Gds gds, out string activityName)
        {
            var found = Triggers.FirstOrDefault(t => t.Gds == gds && string.Equals(t.Trigger, trigger, StringComparison.OrdinalIgnoreCase));
            activityName = found.Activity?.ActivityName;
            return found.Activity;
        }

        /// <summary>The flow's form for the activity; more than one is a configuration error (InvalidOperationException).</summary>
        public AccountActivity GetActivityByFlow(Activity activity, CorporateAccount corporateAccount) =>
            FlowActivities.SingleOrDefault(f => f.Activity == activity && f.Flow == corporateAccount).Form;

        public AccountActivity GetDefaultFlowActivity(Activity activity) => DefaultFlowActivities.FirstOrDefault(a => a.Activity == activity);
    }

    public class TenantService : ITenantService
    {
        public Tenant CurrentTenant { get; set; }
        public object CurrentTenantImage { get; set; }

        public Tenant GetCurrentTenant() => CurrentTenant;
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

    /// <summary>The host system's client files (those the example or a test put in) and the moves into the booking.</summary>
    public class ClientFileService : IClientFileService
    {
        public event EventHandler ProfileCreated;

        /// <summary>Client files by PCC; a business file has no personal title.</summary>
        public List<(string Pcc, ClientFile File)> Files { get; } = new List<(string, ClientFile)>();
        public List<(string Pcc, string BusinessFile, string PersonalFile, int[] LineNumbers)> Moves { get; } = new List<(string, string, string, int[])>();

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

        public void RaiseProfileCreated() => ProfileCreated?.Invoke(this, EventArgs.Empty);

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
        public ClientProfileService(ClientFileService clientFiles)
        {
            this.ClientFiles = clientFiles;
        }

        private ClientFileService ClientFiles { get; }

        public Dictionary<string, List<string>> GetClientFileLines(string companyName, string personName) =>
            ClientFiles.Files.Where(f => string.IsNullOrEmpty(f.File.PersonalTitle) && f.File.BusinessTitle.StartsWith(companyName ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                .GroupBy(f => f.Pcc).ToDictionary(g => g.Key, g => g.Select(f => f.File.BusinessTitle).ToList());
    }

    /// <summary>Shows the popup in the terminal as "title: message".</summary>
    public class TerminalPopupAlertService : ITerminalPopupAlertService
    {
        public void ShowPopup(string title, string message, int seconds) => HostTerminal.Output.Add(string.IsNullOrEmpty(title) ? message : $"{title}: {message}");
    }
}
