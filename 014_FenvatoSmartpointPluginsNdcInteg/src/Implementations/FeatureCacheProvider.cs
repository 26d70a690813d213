/*
 * Caches feature-flag on/off values for each environment and PCC pair, fetched from the Feature
 * Flags API in one request. Initialize reads the current environment and context and force-reloads
 * that pair. IsEnabled reads the same inputs on every call and loads the pair only when it is not
 * yet cached. LoadFlagsForContext gathers flag names from banner configuration and calls
 * FeatureFlagApi, and EnsureContextLoaded stores the result under a key from BuildContextKey. A
 * failed load yields an empty flag set, which is cached like a real one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Banner;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Models;
using Fenvato.Smartpoint.Helpers;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
    public class FeatureCacheProvider : IFeatureCacheProvider
    {
        private readonly IUIHelperWrapper uiHelper;
        private readonly ITasEnvironmentRetriever tasEnvironment;
        private readonly IEmailRetriever emailRetriever;
        /// <summary>
        /// Maps an "ENV|PCC" key to that context's flags, and both levels compare keys ignoring
        /// case. The code here replaces a cached dictionary whole rather than editing it.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, bool>> cacheByContext = new Dictionary<string, Dictionary<string, bool>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards every read and write of cacheByContext. It is not held while flags load over the
        /// network.
        /// </summary>
        private readonly object cacheSync = new object();

        public FeatureCacheProvider(
            IUIHelperWrapper uiHelper,
            ITasEnvironmentRetriever tasEnvironment,
            IEmailRetriever emailRetriever)
        {
            this.uiHelper = uiHelper;
            this.tasEnvironment = tasEnvironment;
            this.emailRetriever = emailRetriever;
        }

        /// <summary>
        /// When the environment or PCC is blank, this only logs a warning and leaves the cache
        /// unchanged. Otherwise it refreshes the current context even if it is already cached, so a
        /// stale or empty entry is replaced.
        /// </summary>
        public void Initialize()
        {
            Tracing.LogInformation("Starting FeatureCacheProvider initialization (single current context)...");

            var environment = tasEnvironment.Retrieve(uiHelper);
            Tracing.LogInformation($"Current TAS environment: {environment}");

            if (string.IsNullOrWhiteSpace(environment))
            {
                Tracing.LogWarning("TAS environment is not set. Feature flags cannot be retrieved.");
                return;
            }

            var context = GetContext();

            if (!context.TryGetValue("pcc", out var currentPcc) || string.IsNullOrWhiteSpace(currentPcc))
            {
                Tracing.LogWarning("PCC is not available in context. Feature flags cannot be retrieved.");
                return;
            }

            EnsureContextLoaded(environment, currentPcc, context, forceReload: true);
        }

        /// <summary>
        /// Returns false for a blank name, a blank environment or PCC, or a name missing from the
        /// loaded flags. Environment and PCC are read again on each call, so a change of PCC moves
        /// lookups to a different cache entry.
        /// </summary>
        public bool IsEnabled(string featureName)
        {
            if (string.IsNullOrWhiteSpace(featureName))
                return false;

            var environment = tasEnvironment.Retrieve(uiHelper);

            if (string.IsNullOrWhiteSpace(environment))
            {
                Tracing.LogWarning("Environment unavailable while checking feature.");
                return false;
            }

            var context = GetContext();

            if (!context.TryGetValue("pcc", out var pcc) || string.IsNullOrWhiteSpace(pcc))
            {
                Tracing.LogWarning("PCC unavailable while checking feature.");
                return false;
            }

            var flags = EnsureContextLoaded(environment, pcc, context);

            if (flags.TryGetValue(featureName, out var isEnabled))
            {
                Tracing.LogInformation($"Feature '{featureName}' enabled status from cache (context {environment}|{pcc}): {isEnabled}");
                return isEnabled;
            }

            Tracing.LogWarning($"Feature '{featureName}' not found in cache for context {environment}|{pcc}. Defaulting to disabled.");
            return false;
        }

        /// <summary>
        /// Returns the cached flags for the environment and PCC, or loads and stores them on a miss
        /// or when forceReload is set. The lock is taken separately around the lookup and the
        /// store. Two callers missing the same key at once may therefore both load, and the later
        /// store replaces the earlier.
        /// </summary>
        private Dictionary<string, bool> EnsureContextLoaded(
            string environment,
            string pcc,
            Dictionary<string, string> context,
            bool forceReload = false)
        {
            var key = BuildContextKey(environment, pcc);

            lock (cacheSync)
            {
                if (!forceReload && cacheByContext.TryGetValue(key, out var existing))
                {
                    return existing;
                }
            }

            // Runs outside the lock, so a slow API call does not block lookups for other contexts.
            // A null result becomes an empty set, which is cached and keeps answering false until
            // Initialize forces a reload.
            var loaded = LoadFlagsForContext(environment, context) ?? new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            lock (cacheSync)
            {
                cacheByContext[key] = loaded;
                Tracing.LogInformation($"Feature cache loaded for context {key} with {loaded.Count} entries.");
                return loaded;
            }
        }

        /// <summary>
        /// Does not throw: any exception, from the banner factory or from the API, is logged and
        /// turned into an empty set.
        /// </summary>
        private Dictionary<string, bool> LoadFlagsForContext(string environment, Dictionary<string, string> context)
        {
            try
            {
                Tracing.LogInformation("Loading feature flags for context...");

                var banner = NdcBannerConfigFactory.Instance.GetAll();

                Tracing.LogInformation($"Loaded {banner?.Count} banner configuration entries.");

                // Collects the banners' FeatureFlag names, dropping blanks and repeats that differ
                // only in case. For example, "Promo", "promo" and " " reduce to just "Promo", the
                // first spelling seen.
                var features = (banner?.Values
                        .Select(v => v.FeatureFlag)
                        .Where(f => !string.IsNullOrWhiteSpace(f))
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .ToArray())
                    ?? Array.Empty<string>();

                Tracing.LogInformation($"Distinct feature flags found: {string.Join(", ", features)}");

                // With no names there is nothing to ask for, so the API is not called.
                if (features.Length == 0)
                {
                    Tracing.LogWarning("No feature flags defined in configuration.");
                    return new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                }

                var request = BuildAggregatedRequest(features, context);
                Tracing.LogInformation($"Built aggregated feature flag request for {request.Flags.Count} flags.");

                var url = ApiUrls.ForFeatureFlags(environment);
                Tracing.LogInformation($"Feature Flags API URL: {url}");

                var result = FeatureFlagApi.Invoke(url, request) ?? new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                Tracing.LogInformation($"Feature Flags API returned {result.Count} results.");

                // Copies the result into a case-insensitive dictionary. If the response held two
                // keys differing only in case, the copy throws and the catch below returns an
                // empty set.
                return new Dictionary<string, bool>(result, StringComparer.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                Tracing.LogError(ex, "Failed to load feature flags for context.");
                return new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Joins the two parts with "|" and upper-cases them, treating null as empty. For example,
        /// "dev" and "ab12" give "DEV|AB12", and a null PCC gives "DEV|".
        /// </summary>
        private string BuildContextKey(string environment, string pcc)
        {
            var safeEnvironment = environment ?? string.Empty;
            var safePcc = pcc ?? string.Empty;
            var combined = $"{safeEnvironment}|{safePcc}";
            return combined.ToUpperInvariant();
        }

        /// <summary>
        /// Sends every flag name along with the lower-cased context keys, which from GetContext are
        /// "pcc" and, when present, "email".
        /// </summary>
        private FeatureFlagRequestDto BuildAggregatedRequest(string[] features, Dictionary<string, string> context)
        {
            return new FeatureFlagRequestDto
            {
                Flags = features.ToList(),
                Context = context.ToDictionary(k => k.Key.ToLowerInvariant(), v => v.Value, StringComparer.OrdinalIgnoreCase)
            };
        }

        /// <summary>
        /// Builds the API context from the current PCC and the retrieved email, both lower-cased. A
        /// blank PCC yields an empty map, which callers treat as unable to load. A blank email only
        /// leaves out the "email" entry.
        /// </summary>
        private Dictionary<string, string> GetContext()
        {
            var pcc = uiHelper.GetCurrentPcc();
            if (string.IsNullOrWhiteSpace(pcc))
            {
                Tracing.LogWarning("PCC is null or empty.");
                return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }

            var context = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "pcc", pcc.ToLowerInvariant() }
        };

            var email = emailRetriever?.Retrieve();
            if (string.IsNullOrWhiteSpace(email))
            {
                Tracing.LogWarning("Email is null or empty.");
            }
            else
            {
                context["email"] = email.ToLowerInvariant();
            }

            return context;
        }
    }
}
