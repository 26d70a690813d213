/*
 * Gates feature checks on the current GDS. Only when it is exactly "1G" does FeatureChecker ask
 * the feature cache provider; for any other GDS the feature is reported disabled.
 */
using System.Collections.Generic;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Helpers;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
    public class FeatureChecker : IFeatureChecker
    {
        private const string GALILEO_GDS_CODE = "1G";

        private readonly IUIHelperWrapper uiHelper;
        private readonly IFeatureCacheProvider featureCacheProvider;

        public FeatureChecker(
            IUIHelperWrapper uiHelper,
            IFeatureCacheProvider featureCacheProvider)
        {
            this.uiHelper = uiHelper;
            this.featureCacheProvider = featureCacheProvider;
        }
        public bool IsFeatureEnabled(string featureName)
        {
            var currentGds = uiHelper.GetCurrentGds();
            // This is an ordinal string comparison, so "1g" or a null GDS is rejected and logged.
            if (currentGds != GALILEO_GDS_CODE)
            {
                Tracing.LogWarning($"Feature is only supported for GDS: {GALILEO_GDS_CODE}. Current GDS: {currentGds}");
                return false;
            }

            return featureCacheProvider.IsEnabled(featureName);
        }

        /// <summary>
        /// Builds a one-entry map keyed "PCC" that holds the current PCC exactly as returned, with
        /// no lower-casing.
        /// </summary>
        private Dictionary<string, string> GetContext()
        {
            var currentContext = new Dictionary<string, string>
            {
                { "PCC", uiHelper.GetCurrentPcc() }
            };
            return currentContext;
        }
    }
}
