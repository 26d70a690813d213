/*
 * Looks up the feature-flag API URL for an environment in the application settings, under a key
 * built from the trimmed, lower-cased name. A blank name returns null and an undeclared key
 * returns an empty string.
 */
using System;
using System.Configuration; // << required for SettingsProperty / SettingsPropertyCollection
using System.Linq;          // << required for Any(), Cast()

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Common
{
    /// <summary>
    /// Central access point for external API URLs.
    /// </summary>
    public static class ApiUrls
    {
        public static string ForFeatureFlags(string environment)
        {
            if (string.IsNullOrWhiteSpace(environment))
            {
                return null;
            }
            var env = environment.Trim().ToLowerInvariant();
            var key = $"FeatureFlagApi_{env}";
            var settings = Properties.Settings.Default.Properties;
            // The property list is checked first because indexing the settings with a key that is
            // not declared throws.
            var exists = settings.Cast<SettingsProperty>()
                .Any(p => string.Equals(p.Name, key, StringComparison.Ordinal));
            return exists
            ? Properties.Settings.Default[key] as string
            : string.Empty;
        }
    }
}
