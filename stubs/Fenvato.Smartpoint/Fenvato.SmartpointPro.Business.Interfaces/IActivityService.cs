// Stand-in for the host's PnrAssist configuration service contracts (activities, tenant, global values, flows, code
// snippets, client files, TIDs and quality checks).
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
    }

    public interface ITenantService
    {
        object CurrentTenantImage { get; }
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
        Flow CurrentFlow { get; }
    }

    public interface ICodeSnippetService
    {
        CodeSnippet GetCodeSnippet(long? id);
    }

    public interface IClientFileService
    {
        List<string> CreateClientFile(List<ClientFileRequestLine> lines, string name, bool isBar, string pcc, string parentBar);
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
