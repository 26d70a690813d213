using System;
using System.Collections.Generic;
using Fenvato.Logging;
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.TravelData.Advertisement;

namespace Fenvato.Smartpoint.Advertisement
{
    /// <summary>
    /// Base for ad providers. It turns a previously served ad into a follow-up request for an
    /// impression, click, book or banner click.
    /// </summary>
    public abstract class AdProviderBase: IAdProvider
    {
        private ILogger logger = new TraceLogger(LoggerType.Smartpoint);
        protected AdProviderBase()
        {
        }

        public abstract IEnumerable<AdInfo> GetAdvertisements(AdSearchParameters searchParams);

        protected abstract AdInfo GetAdvertisement(AdSearchParameters searchParams);

        public ILogger Logger
        {
            get { return logger; }
            set { logger = value; }
        }

        /// <summary>
        /// Notifies the provider to issue the impression url.
        /// </summary>
        /// <param name="requestType">Type of the request.</param>
        /// <param name="ad">The ad.</param>
        /// <param name="callbackMethod">The callback method.</param>
        /// <remarks>
        /// Impressionist must always fire the 'Impression' type request.
        /// <para>
        /// Impressionist can optionally fire either a 'Click' or a 'Banner Click' request.
        /// </para>
        /// <para>
        /// Impressionist may optionally fire a request to get the Ad unit re-rendered after 
        /// the users initial action (click banner or book button) has been completed. The 'Book' request
        /// is used to re-render the Ad in the case where the user has clicked the 'Book' button.
        /// </para>
        /// </remarks>
        public virtual void IssueCallBackUrl(RequestTypeValue requestType, AdInfo ad,
                                             Action<AdInfo> callbackMethod)
        {
            // A null ad gives no request and no callback.
            if (ad == null)
            {
                return;
            }
            AdInfo adInfo = null;
            try
            {
                // Only Click returns the newly fetched ad and Impression echoes the original ad.
                // Book and BannerClick, and any unlisted type, pass null to the callback.
                switch (requestType)
                {
                    case RequestTypeValue.Click:
                        adInfo = GetAdvertisement(requestType, ad);
                        break;
                    case RequestTypeValue.Impression:
                        GetAdvertisement(requestType, ad);
                        adInfo = ad;
                        break;
                    case RequestTypeValue.Book:
                        GetAdvertisement(requestType, ad);
                        break;
                    case RequestTypeValue.BannerClick:
                        GetAdvertisement(requestType, ad);
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, e.Message);
            }
            if (callbackMethod != null)
            {
                callbackMethod(adInfo);
            }
        }


        protected AdInfo GetAdvertisement(RequestTypeValue requestType, AdInfo ad)
        {
            AdSearchParameters searchParams = ApplyParamsForSecondaryAdRequest(requestType, ad);
            AdInfo adInfo = GetAdvertisement(searchParams);

            // The follow-up response may omit the vendor type, so it inherits the one from the
            // originating ad.
            if ((adInfo != null) && (string.IsNullOrEmpty(adInfo.VendorType)))
            {
                adInfo.VendorType = ad.VendorType;
            }
            return adInfo;
        }

        /// <summary>
        /// Builds a fresh context holding only the request type and the ad's tracking URLs. None of
        /// the original search criteria are carried over.
        /// </summary>
        private static AdSearchParameters ApplyParamsForSecondaryAdRequest(RequestTypeValue requestType,
                                                                           AdInfo localAd)
        {
            AdSearchParameters context = new AdSearchParameters();
            context.AddCriterion(QualifiedAdSearchCriteria.ConstructRequestType(requestType));

            if (IsValueValid(localAd.BookUrl))
            {
                context.AddCriterion(QualifiedAdSearchCriteria.ConstructBookUrl(localAd.BookUrl));
            }
            if (IsValueValid(localAd.ClickUrl))
            {
                context.AddCriterion(
                    QualifiedAdSearchCriteria.ConstructClickUrl(localAd.ClickUrl));
            }
            if (IsValueValid(localAd.CancelUrl))
            {
                context.AddCriterion(QualifiedAdSearchCriteria.ConstructCancelUrl(localAd.CancelUrl));
            }
            if (IsValueValid(localAd.BannerClickUrl))
            {
                context.AddCriterion(
                    QualifiedAdSearchCriteria.ConstructBannerClickUrl(localAd.BannerClickUrl));
            }

            return context;
        }

        private static bool IsValueValid(string value)
        {
            // Rejects null, empty and whitespace-only values. The first check keeps Trim from
            // running on null.
            return (string.IsNullOrEmpty(value)==false) && (string.IsNullOrEmpty(value.Trim()) == false);
        }

    }
}
