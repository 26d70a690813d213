/*
 * Builds the host command strings the plugin sends by putting each argument, unescaped, into a
 * fixed slash-separated pattern.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Utility
{
    internal static class TerminalCommand
    {
        internal static string ToFetchEmailFor(string user) => $"STD/{user}/*EM";

        internal static string ToRetrieveSessionToken(string email) => $"ZTOKENCREATESPCTAS/{email}";

        internal static string ToCheckFeatureEnabled(string featureName, IDictionary<string, string> context)
        {
            // A context of {a:1, b:2} gives "a:1/b:2", in the dictionary's enumeration order; an
            // empty context gives "", so the command ends in a slash.
            string contextString = string.Join("/", context.Select(kv => kv.Key + ":" + kv.Value));
            return $"ZTASEXECFEATURE/{featureName}/{contextString}";
        }
    }
}
