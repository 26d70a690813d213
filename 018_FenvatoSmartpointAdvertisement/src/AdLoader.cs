/*
 * Fetches ads for a list of ad formats and hands each result, with the provider that served it, to
 * a caller's callback. A loader holds one shared set of search parameters in Context. For each
 * format, GetAdAndPublish clones that set and adds the format's style, size, transaction type and
 * request type to the copy. It sends a request only when the copy's TransType is A or S. The
 * private GetRelevantAds overload calls the injected IAdProvider and turns a null reply or an
 * exception into an empty list.
 */
using System;
using System.Collections.Generic;
using Fenvato.Logging;
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.TravelData.Advertisement;
namespace Fenvato.Smartpoint.Advertisement
{
    public class AdLoader
    {
        private readonly Dictionary<string, IEnumerable<AdInfo>> _localAdCache;
        private readonly ILogger _logger = new TraceLogger(LoggerType.Smartpoint);
        private readonly IAdProvider _remoteProvider;
        private readonly AdSearchParameters _context;
        /// <summary>
        /// Leaves the provider null; a loader built this way still runs, because GetRelevantAds
        /// catches the resulting exception, logs it and returns an empty list.
        /// </summary>
        internal AdLoader()
        {
            _context = new AdSearchParameters();
            _localAdCache = new Dictionary<string, IEnumerable<AdInfo>>();
        }

        public AdLoader(IAdProvider remoteAdProvider)
            : this()
        {
            _remoteProvider = remoteAdProvider;
        }

        /// <summary>
        /// Callers fill this shared set before loading; GetAdAndPublish works on clones, so
        /// per-format criteria never reach it.
        /// </summary>
        public AdSearchParameters Context
        {
            get { return _context; }
        }

        public AdSearchCriterion OldTransType { get; set; }
        public AdSearchCriterion OldVendor { get; set; }

        public virtual void GetAdAndPublish(IList<AdFormat> adFormats, Action<IEnumerable<AdInfo>, IAdProvider> callBackMethod)
        {
            if (adFormats == null)
            {
                return;
            }

            foreach (AdFormat adFormat in adFormats)
            {
                AdFormatInfo adFormatInfo = AdFormats.Get(adFormat);
                //need to clone the context in order as changes are made when various parameters are processed. 
                AdSearchParameters localContext = Context.Clone();

                if (string.IsNullOrEmpty(adFormatInfo.ParamStyle) == false)
                {
                    AdSearchCriterion paramsStylesCriterion =
                        QualifiedAdSearchCriteria.ConstructParamsStyles(adFormatInfo.ParamStyle);
                    localContext[paramsStylesCriterion.Name] = paramsStylesCriterion;
                }

                if (string.IsNullOrEmpty(adFormatInfo.AdSize) == false)
                {
                    AdSearchCriterion adSizeCriterion = QualifiedAdSearchCriteria.ConstructAdSize(adFormatInfo.AdSize);
                    localContext[adSizeCriterion.Name] = adSizeCriterion;
                }

                // A TransType already in Context wins over the format's default, so the format
                // value is used only when the caller set none.
                if (!localContext.ContainsKey("TransType"))
                {
                    if (adFormatInfo.TransType.HasValue)
                    {
                        AdSearchCriterion transTypeCriterion =
                            QualifiedAdSearchCriteria.ConstructTransType(adFormatInfo.TransType.Value);
                        localContext[transTypeCriterion.Name] = transTypeCriterion;
                    }
                }

                // Unlike the other criteria, RequestType is always written, replacing any value
                // copied from Context.
                AdSearchCriterion requestTypeCriterion =
                    QualifiedAdSearchCriteria.ConstructRequestType(adFormatInfo.RequestType);
                localContext[requestTypeCriterion.Name] = requestTypeCriterion;

                IEnumerable<AdInfo> ads = null;
                // Example: with Context TransType L, or with no TransType in Context or the
                // format, every format is skipped and the callback never runs.
                if (ShouldDispatchAdRequest(localContext))
                {
                    ads = GetRelevantAds(localContext);

                    // Without a callback the ads are still requested but then discarded.
                    if (callBackMethod != null)
                    {
                        callBackMethod(ads, _remoteProvider);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the configured ad according to the Context search criteria
        /// </summary>
        public virtual IEnumerable<AdInfo> GetRelevantAds()
        {
            return GetRelevantAds(Context);
        }

        public IAdProvider GetAdProvider()
        {
            return _remoteProvider;
        }

        private IEnumerable<AdInfo> GetRelevantAds(AdSearchParameters context)
        {
            IEnumerable<AdInfo> ads = new List<AdInfo>();
            try
            {
                ads = _remoteProvider.GetAdvertisements(context) ?? new List<AdInfo>();

                foreach (var ad in ads)
                {
                    if (Context.ContainsKey("VendorType"))
                    {
                        ad.VendorType = context["VendorType"].Value;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return ads;
        }

        /// <summary>
        /// Only availability (A) and sell (S) transactions trigger a request; a missing key returns
        /// false before the indexer is read.
        /// </summary>
        private static bool ShouldDispatchAdRequest(AdSearchParameters context)
        {
            return context.ContainsKey("TransType") && ("A".Equals(context["TransType"].Value) || "S".Equals(context["TransType"].Value));
        }
    }
}
