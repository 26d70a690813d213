/*
 * Declares the ad controller contract, the ad formats it can register and the provider contract
 * for fetching ads. AdContextBuilder drives a controller by calling ResetContext, then
 * UpdateContext with criteria and shouldDispatch false, then ResetBlocking, and finally
 * UpdateContext with a criterion, shouldDispatch true and a callback. Context updates, blocking,
 * and transaction-type and vendor overrides are all kept behind this interface.
 */
namespace Fenvato.Smartpoint.Advertisement
{
    using System;
    using System.Collections.Generic;
    using global::Fenvato.Smartpoint.Advertisement.Search;
    using global::Fenvato.TravelData.Advertisement;

    public enum AdFormat
    {
        None,
        Teaser,
        Landing
    }

    public interface IAdController
    {
        bool ShouldDisablePreferences { get; set; }

        bool ShouldDisableAds { get; set; }

        string CurrentHost { get; set; }

        string CurrentPCC { get; set; }

        bool IsLandingPageAvailability { get; set; }

        IEnumerable<AdInfo> GetRelevantAds();

        void UpdateContext(AdSearchCriterion criterion, bool shouldDispatch);

        /// <summary>
        /// taskNameUnderSearch is optional and defaults to null.
        /// </summary>
        void UpdateContext(IEnumerable<AdSearchCriterion> criteria, bool shouldDispatch, string taskNameUnderSearch = null);

        /// <summary>
        /// The callback receives the ads along with the provider that returned them.
        /// </summary>
        void UpdateContext(AdSearchCriterion criterion, bool shouldDispatch, Action<IEnumerable<AdInfo>, IAdProvider> callBackMethod);

        void RegisterAdFormat(AdFormat format);

        void SetBlocking(bool shouldBlock);

        void ResetBlocking();

        void SetBlocking(bool shouldBlock, bool shouldDispatchRequest);

        void SetBlocking(int count);

        void UpdateNestedTransTypeContext(AdSearchCriterion newTransTypeCriterion);

        void RestoreOldTransTypeContext();

        void SelectAd(AdInfo ad);

        void CloneAdControllerConfiguration(IAdController adController);

        void UpdateVendor(AdSearchCriterion vendor);

        void RestoreOldVendor();

        void ResetContext();

        void ResetAgentContextDefaults();

        AdLoader GetAdLoader(string activity);
    }

    /// <summary>
    /// Fetches ads for a set of search parameters and issues callback URLs for a given ad.
    /// </summary>
    public interface IAdProvider
    {
        IEnumerable<AdInfo> GetAdvertisements(AdSearchParameters searchParams);

        void IssueCallBackUrl(RequestTypeValue requestType, AdInfo ad, Action<AdInfo> callbackMethod);
    }
}
