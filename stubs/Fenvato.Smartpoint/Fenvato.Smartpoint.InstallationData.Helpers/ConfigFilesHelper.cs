// Stand-in for the host's installation data: the environment (QA, PRE-PROD, PRODUCTION) of this installation,
// read from the application's settings (empty when not set).
using System.Configuration;

namespace Fenvato.Smartpoint.InstallationData.Helpers
{
    public static class ConfigFilesHelper
    {
        public static string GetCurrentEnvironment() => ConfigurationManager.AppSettings["Environment"] ?? string.Empty;
    }
}
