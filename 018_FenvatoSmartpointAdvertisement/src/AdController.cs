using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenvato.Logging;
using Fenvato.Smartpoint.Advertisement.Properties;
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.TravelData;
using Fenvato.TravelData.Advertisement;
using Fenvato.Smartpoint.Helpers.Core;

namespace Fenvato.Smartpoint.Advertisement
{
    /// <summary>
    /// Processes and coordinates ad updates.
    /// </summary>
    public class AdController : IAdController
    {
        private const string GLOBAL_ACTIVITY = "Global";
        
        private readonly object _contextCountLock = new object();
        private readonly object _syncLock = new object();
        private int _contextLockCount;

        /// <summary>
        /// This context is shared by all controllers and also serves as the lock object for
        /// updating and merging it.
        /// </summary>
        private static readonly AdSearchParameters _globalAdContext = new AdSearchParameters();

        private string _currentHost = null;
        private string _currentPCC = null;

        private readonly AdLoaderFactory _adLoaderFactory;

        private bool _shouldDisableAds;
        // The ticketing pnrAdController will never disable preferences.
        private bool _shouldDisablePreferences = true;
        private string _newActivityName;
        private bool _isLandingPageRequest;

        // The ad formats that the currentOwner is expecting an advertisement in.
        // NOTE: In the event that two formats use the same ad controller, we will need
        // to pass around the requested ad format instead of the registered formats.
        private List<AdFormat> _adFormatsRegistered = new List<AdFormat>();
        private List<AdFormat> _storedFormats = new List<AdFormat>();
        
        /// <summary>
        /// Handles the overhead of considering and conditionally publishing and formatting
        /// ad requests that came from outside this object.
        /// </summary>
        public AdController(AdLoaderFactory loaderFactory)
        {
            _adLoaderFactory = loaderFactory;
            _adLoaders = new Dictionary<string, AdLoader>();
            _taskDoneSearching = new List<string>();
            MergeGlobalContext();
        }

        /// <summary>
        /// Flags whether or not ads from this object should be disabled.
        /// So long as _shouldDisableAds is true, ad requests will be immediately
        /// turned around.
        /// </summary>
        public bool ShouldDisableAds
        {
            // The getter ignores the value from the setter. Ads are disabled whenever the agency's
            // GraphicalAdsIndicator is true or any link in that chain is null or throws.
            get
            {
                try
                {
                    return UIHelper.Instance.CurrentTEControl.Connection.HostUserSettings.CurrentAgencyInformation.AAAandAATInformation.GraphicalAdsIndicator;
                }
                catch (Exception)
                {
                    return true;
                }
            }
            set { _shouldDisableAds = value; }
        }

        /// <summary>
        /// Flags whether uses' ad preferences should be ignored.  Mostly applies
        /// during ticketing processes, where they have to see ads.
        /// </summary>
        public bool ShouldDisablePreferences
        {
            get { return _shouldDisablePreferences; }
            set { _shouldDisablePreferences = value; }
        }

        /// <summary>
        /// Current hostname (LL) value.
        /// </summary>
        public string CurrentHost
        {
            get { return _currentHost; }
            set { _currentHost = value; }
        }

        /// <summary>
        /// Current PCC value.
        /// </summary>
        public string CurrentPCC
        {
            get { return _currentPCC; }
            set { _currentPCC = value; }
        }

        public bool IsLandingPageAvailability
        {
            get { return _isLandingPageRequest;}
            set { _isLandingPageRequest = value;}
        }

        private readonly List<string> _taskDoneSearching;
        
        private readonly Dictionary<string, AdLoader> _adLoaders;

        /// <summary>
        /// Gets the ad context for a particular activity
        /// </summary>
        /// <param name="activity">the name of an activity</param>
        /// <returns>the relevant ad context</returns>
        public AdLoader GetAdLoader(string activity)
        {
            // A null or empty activity maps to the shared "Global" loader.
            string adActivity = !string.IsNullOrEmpty(activity) ? activity : GLOBAL_ACTIVITY;
            lock (_syncLock)
            {
                // Loaders are created lazily, one per activity name, under _syncLock so concurrent
                // callers cannot add the same key twice.
                if (_adLoaders.ContainsKey(adActivity))
                {
                    return _adLoaders[adActivity];
                }
                else
                {
                    AdLoader newLoader = _adLoaderFactory.CreateLoader();
                    _adLoaders.Add(adActivity, newLoader);
                    return newLoader;
                }
            }
        }

        /// <summary>
        /// Selects an ad.
        /// </summary>
        public void SelectAd(AdInfo currentAd)
        {
            if (currentAd == null)
            {
                throw new ArgumentException(Resources.AdController_SelectAd_Cannot_select_a_null_ad, "currentAd");
            }
        }

        /// <summary>
        /// Gets a collection of Ads that are relevant for the current context
        /// </summary>
        public IEnumerable<AdInfo> GetRelevantAds()
        {
            return GetAdLoader(GLOBAL_ACTIVITY).GetRelevantAds();
        }

        
        /// <summary>
        /// Sets a block flag that will prevent the ad view from updating.
        /// </summary>
        /// <param name="shouldBlock"></param>
        public void SetBlocking(bool shouldBlock)
        {
            SetBlocking(shouldBlock, true);
        }

        /// <summary>
        /// Sets a block flag that will prevent the ad view from updating.
        /// </summary>
        /// <param name="shouldBlock"></param>
        public void SetBlocking(bool shouldBlock, bool shouldDispatchRequest)
        {
            // Blocking is a counter, not a flag. Each block needs a matching unblock, and an extra
            // unblock drives the count negative, which still counts as blocking.
            lock (_contextCountLock)
            {
                if (shouldBlock)
                {
                    _contextLockCount++;
                    // shouldDispatchRequest has no effect on either branch.
                    return;
                }
                else
                {
                    _contextLockCount--;
                }
            }
        }

        /// <summary>
        /// Sets multiple block flags that will prevent the ad view from updating
        /// </summary>
        /// <param name="count"></param>
        public void SetBlocking(int count)
        {
            lock (_contextCountLock)
            {
                // Zero or negative counts are ignored, so this method can only add blocks.
                if (count > 0)
                {
                    _contextLockCount = _contextLockCount + count;  
                }
            }
        }

        /// <summary>
        /// Resets the block flag.  This should be called at the end of any ad update
        /// transaction.
        /// </summary>
        public void ResetBlocking()
        {
            lock (_contextCountLock)
            {
                _contextLockCount = 0;
            }
        }

        /// <summary>
        /// Evaluates the block flag to ensure that no operation should block ad updates
        /// </summary>
        /// <returns>true if there is an operation that is blocking ad updates</returns>
        private bool IsBlockingUpdates()
        {
            lock (_contextCountLock)
            {
                // Any non-zero count blocks updates, including negative values from unbalanced
                // unblocks.
                return _contextLockCount != 0;
            }
        }
        
        /// <summary>
        /// Registers a SizePrototype as one that requires some Ad.
        /// </summary>
        public void RegisterAdFormat(AdFormat format)
        {
            lock (_syncLock)
            {
                if (!_adFormatsRegistered.Contains(format))
                {
                    _adFormatsRegistered.Add(format);
                }
            }
            // The result is discarded.
            DoesFormatRequireDispatch(format);
        }

        public void CloneAdControllerConfiguration(IAdController adController)
        {
            if (adController != null)
            {
                ShouldDisableAds = adController.ShouldDisableAds;
                ShouldDisablePreferences = adController.ShouldDisablePreferences;
            }
        }

        /// <summary>
        /// Calls a thread to request ads from the current loader and relay them back to the current owner
        /// </summary>
        private void DispatchAdRequest(Action<IEnumerable<AdInfo>, IAdProvider> callBackMethod)
        {
            AdLoader currentLoader = GetAdLoader(_newActivityName);

            // pnrAdController forces display of advertisement items in AdSearchView regardless of users' profile settings.
            if (IsDetailsAdRequest(currentLoader.Context) || !ShouldDisableAds && !IsBlockingUpdates())
            {
                // The registered-formats list is captured by reference, and
                // UpdateNestedTransTypeContext can swap it while the task runs.
                var dispatchThread = new Task(() =>
                                                         currentLoader.GetAdAndPublish(_adFormatsRegistered, callBackMethod));
                dispatchThread.Start();
            }
            else
            {
                // When the request is suppressed, ads are hidden instead of left stale.
                AdViewLoader.ShowHideAds(null, true);
            }
        }

        /// <summary>
        /// Is the search context look like we're requesting details.
        /// </summary>
        /// <param name="context">Search context</param>
        /// <returns>True if we're in a details context, otherwise false</returns>
        private static bool IsDetailsAdRequest(AdSearchParameters context)
        {
            bool isDetailsContext = false;

            if (context != null && context.ContainsKey("TransType"))
            {
                // The TransType comparison ignores case.
                isDetailsContext = "DT".Equals(context["TransType"].Value, StringComparison.InvariantCultureIgnoreCase);
            }
            return isDetailsContext;
        }

        /// <summary>
        /// Determine if Activity is valid
        /// </summary>
        /// <param name="activityName"></param>
        /// <returns></returns>
        private static bool IsActivityValid(out string activityName)
        {
            bool result = false;
            string _activityName = null;

            // This always reports false with a null name, so ChangeContext never updates the
            // context.
            activityName = _activityName;
            return result;
        }

        private static bool DoesFormatRequireDispatch(AdFormat adFormat)
        {
            return adFormat != AdFormat.Teaser;
        }

        private bool UpdateCriterion(AdSearchCriterion criterion)
        {
            // Criteria with an empty name or value are rejected. Otherwise they replace any
            // existing entry of the same name in the current loader.
            if (criterion != null && !String.IsNullOrEmpty(criterion.Name) && !String.IsNullOrEmpty(criterion.Value))
            {
                GetAdLoader(_newActivityName).Context[criterion.Name] = criterion;
                return true;
            }
            return false;
        }

        private void UpdateContextForActivity(AgencyInformation profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            IList<AdSearchCriterion> criteria = new List<AdSearchCriterion>();
            AdSearchCriterion vendorCriterion = QualifiedAdSearchCriteria.ConstructVendorType("Galileo");
            if (vendorCriterion != null)
            {
                criteria.Add(vendorCriterion);
            }

            UpdateContext(criteria, true);
        }

        private void RemoveContextKey(AdSearchParameters context, string key)
        {
            if (context.ContainsKey(key))
            {
                context.Remove(key);
            }
        }

        private static AdSearchCriterion GetCriterion(AdSearchParameters context, string criterionName)
        {
            AdSearchCriterion result = null;
            if (context != null && context.ContainsKey(criterionName))
            {
                result = context[criterionName];
            }
            return result;
        }

        public void ResetContext()
        {
            AdLoader current = GetAdLoader(_newActivityName);
            RemoveContextKey(current.Context, "VendorType");
            RemoveContextKey(current.Context, "OrgCity");
            RemoveContextKey(current.Context, "DesCity");
            RemoveContextKey(current.Context, "Depcipickdate");
            RemoveContextKey(current.Context, "Retcodropdate");
            RemoveContextKey(current.Context, "PromoDate");
            RemoveContextKey(current.Context, "PromoMonth");
            RemoveContextKey(current.Context, "PromoDay");
            RemoveContextKey(current.Context, "Airline");
            RemoveContextKey(current.Context, "ClassOfService");
            RemoveContextKey(current.Context, "PropertyCode");
            RemoveContextKey(current.Context, "ChainCode");
            RemoveContextKey(current.Context, "VehicleCode");
            RemoveContextKey(current.Context, "NatAcct");
            RemoveContextKey(current.Context, "MnaAcct");
            RemoveContextKey(current.Context, "Platform");
            RemoveContextKey(current.Context, "Rac");
            RemoveContextKey(current.Context, "Rc");
            
        }

        public void ResetAgentContextDefaults()
        {
            AdLoader current = GetAdLoader(_newActivityName);
            RemoveContextKey(current.Context, "PosCity");
            RemoveContextKey(current.Context, "PosCountry");
            RemoveContextKey(current.Context, "PosStateProv");
        }
        /// <summary>
        /// Updates the search context with new values, using the old values as defaults
        /// if non exist.
        /// </summary>
        /// <param name="criterion"></param>
        /// <param name="shouldDispatch">Flags whether or not to dispatch an ad request after the context update</param>
        public void UpdateContext(AdSearchCriterion criterion, bool shouldDispatch)
        {
            // shouldDispatch is ignored here; only the overload with a callback dispatches.
            UpdateCriterion(criterion);
        }

        public void ChangeContext(string newActivity, AgencyInformation profile)
        {
            _newActivityName = null;
            // _newActivityName is overwritten with null before and by this call, so loaders
            // resolve to "Global".
            if (IsActivityValid(out _newActivityName))
            {
                UpdateContextForActivity(profile);
            }
        }

        public static void UpdateGlobalContext(IEnumerable<AdSearchCriterion> globalContext)
        {
            if (globalContext == null)
            {
                throw new ArgumentNullException("globalContext");
            }

            // Later criteria with the same name overwrite earlier ones, both within one call and
            // across calls.
            lock (_globalAdContext)
            {
                foreach (AdSearchCriterion criterion in globalContext)
                {
                    _globalAdContext[criterion.Name] = criterion;
                }
            }
        }

        private void MergeGlobalContext()
        {
            lock (_globalAdContext)
            {
                // Runs from the constructor, so only global criteria set before this controller
                // was created are copied into it.
                if (_globalAdContext.Any())
                {
                    _globalAdContext.ToList().ForEach(criterion => GetAdLoader(_newActivityName).Context[criterion.Value.Name] = criterion.Value);
                }
            }
        }

        /// <summary>
        /// Updates search context with new values, using the old values as defaults
        /// if none exist.
        /// The taskNameUnderSearch parameter should only be populated by the task currently
        /// under ad search.  It is being used as a proxy to enable searches when tasks are
        /// activated.
        /// </summary>
        /// <param name="updatedCriteria"></param>
        /// <param name="shouldDispatch">Flags whether or not to dispatch an ad request after the context update</param>
        public void UpdateContext(IEnumerable<AdSearchCriterion> updatedCriteria, bool shouldDispatch,
                                  string taskNameUnderSearch = null)
        {
            bool successfulUpdate = false;

            if (!string.IsNullOrEmpty(taskNameUnderSearch))
            {
                lock (_syncLock)
                {
                    // Task names are recorded once each, with duplicates ignored.
                    if (!_taskDoneSearching.Contains(taskNameUnderSearch))
                        _taskDoneSearching.Add(taskNameUnderSearch);
                }
                successfulUpdate = true;
            }

            // A null updatedCriteria throws here. shouldDispatch is not acted on, and
            // successfulUpdate is never read.
            foreach(AdSearchCriterion updatedCriterion in updatedCriteria)
            {

                if (UpdateCriterion(updatedCriterion))
                {
                    successfulUpdate = true;
                }
            }
        }


        public void UpdateContext(AdSearchCriterion criterion, bool shouldDispatch, Action<IEnumerable<AdInfo>, IAdProvider> callBackMethod)
        {
            // Dispatch happens only if the criterion was actually stored.
            if (UpdateCriterion(criterion))
            {
                if (shouldDispatch)
                {
                    DispatchAdRequest(callBackMethod);
                }
            }
        }

        /// <summary>
        /// Updates search context with new nested TransType.
        /// </summary>
        /// <param name="newTransTypeCriterion"></param>
        /// <returns>None.</returns>
        public void UpdateNestedTransTypeContext(AdSearchCriterion newTransTypeCriterion)
        {
            AdLoader current = GetAdLoader(_newActivityName);
            if (newTransTypeCriterion != null && current.Context != null)
            {
                // Only one previous TransType is kept, so nesting twice loses the outer value. The
                // registered formats are stashed so that no format is requested while nested.
                current.OldTransType = GetCriterion(current.Context, "TransType");
                UpdateContext(newTransTypeCriterion, false);
                _storedFormats = _adFormatsRegistered;
                _adFormatsRegistered = new List<AdFormat>();
            }
        }

        /// <summary>
        /// Updates search context with new Vendor.
        /// </summary>
        /// <param name="vendor"></param>
        /// <returns>None.</returns>
        public void UpdateVendor(AdSearchCriterion vendor)
        {
            AdLoader current = GetAdLoader(_newActivityName);
            if (vendor != null && current.Context != null)
            {
                // This saves the "Vendor" key, while ResetContext clears "VendorType".
                current.OldVendor = GetCriterion(current.Context, "Vendor");
                UpdateContext(vendor, false);
            }
        }

        /// <summary>
        /// Restores old TransType to current Context.
        /// </summary>
        /// <returns>None.</returns>
        public void RestoreOldTransTypeContext()
        {
            AdLoader current = GetAdLoader(_newActivityName);
            if (current.Context == null)
                return;

            // Without a saved TransType, the nested one is removed rather than left in place.
            if (current.OldTransType == null)
            {
                // Delete from the Context
                current.Context.Remove("TransType");
            }
            else
            {
                UpdateContext(current.OldTransType, false);
            }
            // The restore assumes an earlier nested update. Without one, it reinstates the empty
            // stored list and drops the registered formats.
            _adFormatsRegistered = _storedFormats;
            _storedFormats = new List<AdFormat>();
        }

        /// <summary>
        /// Restores old Vendor to current Context.
        /// </summary>
        /// <returns>None.</returns>
        public void RestoreOldVendor()
        {
            AdLoader current = GetAdLoader(_newActivityName);
            if (current.Context == null)
                return;

            // The saved vendor is kept after restoring, so a later restore applies it again.
            if (current.OldVendor != null)
            {
                UpdateContext(current.OldVendor, false);
            }
        }
    }
}
