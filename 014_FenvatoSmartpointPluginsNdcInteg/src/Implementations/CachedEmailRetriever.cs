/*
 * Wraps another IEmailRetriever and caches its result in CoreHelper's general storage under the
 * key "CachedEmailRetriever", so every instance shares one cached email. Retrieve returns the
 * stored value, or else asks the inner retriever and stores its answer; any exception is logged
 * and yields an empty string.
 */
using System;
using System.Linq;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Helpers.Core;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
    internal class CachedEmailRetriever : IEmailRetriever
    {
        private readonly IEmailRetriever _emailRetriever;

        public CachedEmailRetriever(IEmailRetriever emailRetriever)
        {
            _emailRetriever = emailRetriever;
        } 

        public string Retrieve()
        {
            try
            {
                var cachedEmail = CoreHelper.Instance.GetObjectFromGeneralStorage(nameof(CachedEmailRetriever));
                if (cachedEmail != null)
                {
                    Tracing.LogInformation("Retrieving email from cache");
                    var returnValue = cachedEmail as string;

                    // A stored value that is not a string, or is empty, falls through to a fresh
                    // lookup, so an empty result is fetched again on the next call.
                    if (!string.IsNullOrEmpty(returnValue))
                    {
                        return returnValue;
                    }
                }

                var email = _emailRetriever.Retrieve();
                CoreHelper.Instance.StoreValueInGeneralStorage(nameof(CachedEmailRetriever), email);
                return email;
            }
            catch (Exception e)
            {
                Tracing.LogError(e, "An error occurred while retrieving email");
                return string.Empty;
            }
        }
    }
}
