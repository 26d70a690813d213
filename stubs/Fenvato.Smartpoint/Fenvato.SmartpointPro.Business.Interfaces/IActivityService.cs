// Stand-in for the host's PnrAssist configuration service contracts (activities, tenant, flows, client files and
// client profiles).
using System;
using System.Collections.Generic;
using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.TravelData;

namespace Fenvato.SmartpointPro.Business.Interfaces
{
    public interface IActivityService
    {
        Activity GetActivityByTrigger(string trigger, Gds gds, out string activityName);
        AccountActivity GetActivityByFlow(Activity activity, CorporateAccount corporateAccount);
        AccountActivity GetDefaultFlowActivity(Activity activity);
    }

    public interface ITenantService
    {
        object CurrentTenantImage { get; }
        Tenant GetCurrentTenant();
    }

    public static class TenantServiceExtensions
    {
        public static System.Windows.Media.ImageSource GetCurrentTenantImage(this ITenantService tenantService) => tenantService.CurrentTenantImage as System.Windows.Media.ImageSource;
    }

    public interface IFlowService
    {
        CorporateAccount CurrentFlow { get; }
        CorporateAccount GetDefaultFlow();
        CorporateAccount GetFlowFromClientFileLines(List<ClientFileLine> lines);
        List<ProfileMoveElement> GetClientFileOverwrites(CorporateAccount corporateAccount);
    }

    public interface IClientFileService
    {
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
}
