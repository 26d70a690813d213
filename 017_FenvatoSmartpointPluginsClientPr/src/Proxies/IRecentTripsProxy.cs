namespace Fenvato.Smartpoint.Plugins.ClientProfileManager.Proxies
{
    using Fenvato.Smartpoint.Enterprise.Model;

    /// <summary>
    /// Has no access modifier, so it is internal to this assembly. RecentTripsProxy implements it.
    /// </summary>
    interface IRecentTripsProxy
    {
        /// <summary>
        /// Gets/sets a value indicating the current recent trip provider configuration.
        /// </summary>
        ProviderConfiguration ProviderConfiguration { get; set; }

        /// <summary>
        /// Determines whether the recent trip gateway is configured
        /// </summary>
        /// <returns>True if it is configured, else false</returns>
        bool IsProviderConfigured();

        /// <summary>
        /// Displays the traveller statistics.
        /// </summary>
        void DisplayTravellerStatistics();

        /// <summary>
        /// Displays the recent trips.
        /// </summary>
        void DisplayRecentTrips();
    }
}
