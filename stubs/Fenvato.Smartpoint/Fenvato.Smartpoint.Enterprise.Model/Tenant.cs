// Stand-in for the host's tenant (the agency organisation's PnrAssist settings) and its gateway provider settings.
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class Tenant
    {
        public string Name { get; set; }
        public ProviderConfiguration RecentTripProvider { get; set; }
        public ProviderConfiguration UTTProvider { get; set; }
        /// <summary>"A": show automatically.</summary>
        public string RecentTripsOption { get; set; }
        public string UnusedTicketsDataOption { get; set; }
        public string GalileoParentBarMarkingElement { get; set; }
        public string GalileoParentBarMarkingText { get; set; }
        public string ApolloParentBarMarkingElement { get; set; }
        public string ApolloParentBarMarkingText { get; set; }
    }

    /// <summary>A remote gateway's configuration for a tenant.</summary>
    public class ProviderConfiguration
    {
    }
}
