namespace Fenvato.Smartpoint.Advertisement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Fenvato.Logging;
    using Fenvato.Smartpoint.Advertisement.Search;
    using Fenvato.Smartpoint.Helpers.Cache;
    using Fenvato.Smartpoint.Helpers.UI;
    using Fenvato.Smartpoint.Service.Data.WCF;
    using Fenvato.Smartpoint.Service.Data.WCF.Translators;
    using Fenvato.TravelData;
    using Fenvato.TravelData.Advertisement;

    /// <summary>
    /// The Remote AD Service Provider.
    /// </summary>
    public class RemoteAdProvider : AdProviderBase
    {
        /// <summary>
        /// The service Translator
        /// </summary>
        private readonly AdTranslator _translator;

        /// <summary>
        /// Service call execution time dictionary.
        /// </summary>
        private readonly IDictionary<string, DateTime> _serviceCallTimeTable; 

        /// <summary>
        /// The _logger
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteAdProvider"/> class.
        /// </summary>
        /// <param name="translator">The translator.</param>
        public RemoteAdProvider(AdTranslator translator)
        {
            this._serviceCallTimeTable = new Dictionary<string, DateTime>();
            this._translator = translator;
            this._logger = new TraceLogger(LoggerType.Trace);
        }

        /// <summary>
        /// Retrieves all the ads asynchronously. Must supply <see cref="AdSearchParameters"/> to guide the filtering and request type.
        /// </summary>
        /// <param name="searchParams">The ad service search parameters.</param>
        /// <returns>
        /// The IEnumerable&lt;AdInfo&gt;.
        /// </returns>
        public override IEnumerable<AdInfo> GetAdvertisements(AdSearchParameters searchParams)
        {
            // A missing or invalid parameter set is rejected before any service call is made.
            if (searchParams == null || !searchParams.IsValid())
            {
                throw new ArgumentException("Must supply search parameters with a requested type.");
            }

            AdServiceRequest request = this._translator.ToServiceRequest(searchParams);

            AdServiceResponse response = null;
            SecurityCredentials securityCredentials = new SecurityCredentials();

            var traceId = Guid.NewGuid().ToString();
            try
            {
                this.LogServiceCallBegin(traceId);
                // Any failure during the call or the cache updates is logged below, and the method
                // then returns null, so callers must handle a null result.
                response = new AdvertisingServiceTranslator().CallDataService(request, securityCredentials);

                // Only the last item of the request decides the date handling below.
                AdDataInfoType reqAdDataType = request.Items.LastOrDefault() as AdDataInfoType;

                // remove old session if departure date is set
                if (reqAdDataType != null
                    && reqAdDataType.DepartureDateSpecified
                    && StorageCacheHelper.Instance.KeyExistsInCache(UIHelper.Instance.CurrentTEControl, "AdsCheckOutDate"))
                {
                    // A stored checkout date from an earlier request is removed when this request
                    // sets a departure date.
                    StorageCacheHelper.Instance.RemoveValueFromCache(UIHelper.Instance.CurrentTEControl, "AdsCheckOutDate");
                }

                // if the request contains a return date then store it in TE cache, this date will be use to check the future switch area
                if (reqAdDataType != null
                    && reqAdDataType.ReturnDateSpecified)
                {
                    // The return date is kept in the terminal cache for use on later area
                    // switches.
                    StorageCacheHelper.Instance.StoreValueInCache(UIHelper.Instance.CurrentTEControl, "AdsCheckOutDate", reqAdDataType.ReturnDate);
                }
                
                this.LogServiceCallEnd(traceId);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message);
            }

            return response != null ? response.Items : null;
        }

        /// <summary>
        /// Retrieves the ad asynchronously. Must supply <see cref="AdSearchParameters" /> to guide the filtering and request type.
        /// </summary>
        /// <param name="searchParams">The ad service search parameters.</param>
        /// <returns>
        /// The <see cref="AdInfo" />.
        /// </returns>
        protected override AdInfo GetAdvertisement(AdSearchParameters searchParams)
        {
            // A null result from GetAdvertisements yields no ad here.
            return this.GetAdvertisements(searchParams)?.FirstOrDefault();
        }

        /// <summary>
        /// Logs the Service Call begin.
        /// </summary>
        /// <param name="traceId">The trace id of the service call.</param>
        private void LogServiceCallBegin(string traceId)
        {
            // Each trace id is a fresh GUID, so Add does not collide. An entry is removed only
            // when the call succeeds, so failed calls leave their start time behind.
            _serviceCallTimeTable.Add(traceId, DateTime.Now);
        }

        /// <summary>
        /// Logs the Service Call end.
        /// </summary>
        /// <param name="traceId">The trace id of the service call.</param>
        private void LogServiceCallEnd(string traceId)
        {
            if (_serviceCallTimeTable.ContainsKey(traceId))
            {
                _serviceCallTimeTable.Remove(traceId);
            }

            
        }
    }
}
