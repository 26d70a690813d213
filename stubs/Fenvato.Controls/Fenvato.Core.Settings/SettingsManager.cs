// Stand-in for the Hotel Retail library's settings manager: Init reads the environment the library runs against.
using Fenvato.Core.Settings.Interfaces;

namespace Fenvato.Core.Settings
{
    public class SettingsManager : ISettingsManager
    {
        public string Environment { get; private set; }

        public void Init() => Environment = TelemetrySettings.Environment;
    }
}
