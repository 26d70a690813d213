// Stand-in for the host's PnrAssist configuration service contracts (activities, tenant, global values, flows, code
// snippets, client files and profiles, TIDs and quality checks).
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Business.Interfaces
{
    public interface IActivityService
    {
        Activity GetActivityByTrigger(string trigger, Gds gds, out string activityName);
        ActivityTrigger GetTriggerByCommand(string command, Gds gds);
        bool IsTrigger(string command);
        List<string> GetBarTemplateList();
        AccountActivity GetBarByName(string name);
        AccountActivity GetCurrentFlowtActivity(Activity activity);
        AccountActivity GetDefaultFlowActivity(Activity activity);
        AccountActivity GetAccountActivityById(long id);
        AccountActivity GetActivityByFlow(Activity activity, CorporateAccount corporateAccount);
    }

    public interface ITenantService
    {
        object CurrentTenantImage { get; }
        Tenant GetCurrentTenant();
        bool IsGlobalValuesDisplayed(string pcc, int gds);
        PnrBuilderSetting GetGlobalValuesOnEmulationSetting();
        List<EmailFieldsMapping> GetEmailFieldsMappingsForCurrentTenant();
        bool IsTripQuoteProductAuthorized();
    }

    public static class TenantServiceExtensions
    {
        public static System.Windows.Media.ImageSource GetCurrentTenantImage(this ITenantService tenantService) => tenantService.CurrentTenantImage as System.Windows.Media.ImageSource;
    }

    public interface IGlobalValuesService
    {
        Dictionary<string, string> GlobalValues { get; }
        void WriteToXml(Dictionary<string, string> globalValues);
    }

    public interface IFlowService
    {
        CorporateAccount CurrentFlow { get; }
        CorporateAccount GetDefaultFlow();
        CorporateAccount GetFlowFromClientFileLines(List<ClientFileLine> lines);
        List<ProfileMoveElement> GetClientFileOverwrites(CorporateAccount corporateAccount);
    }

    public interface ICodeSnippetService
    {
        CodeSnippet GetCodeSnippet(long? id);
    }

    public interface IClientFileService
    {
        List<string> CreateClientFile(List<ClientFileRequestLine> lines, string name, bool isBar, string pcc, string parentBar);
        event EventHandler ProfileCreated;
        ClientFileResponse RetrieveBusinessClientFiles(string pcc, string businessFile);
        ClientFileResponse RetrievePersonalClientFiles(string pcc, string businessFile, string personalFile);
        List<string> ListPersonalClientFiles(string businessFile, string personalFile, string pcc);
        ClientFileResponse MoveClientFileLinesToBookingFile(string pcc, string businessFile, string personalFile, int[] lineNumbers);
    }

    public interface IClientProfileService
    {
        /// <summary>The business file names that match, by PCC.</summary>
        Dictionary<string, List<string>> GetClientFileLines(string companyName, string personName);
    }

    public interface ITidParametersService
    {
        List<TidParameter> GetTidParameters();
    }

    public interface IPnrValidationService
    {
        bool ValidateQualityChecks(string check);
    }
}
