// Stand-in for the host's hybrid (web) plug-in module: the environment selector; the plain host has no
// windows to put it in.
using System.Collections.Generic;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;

namespace Fenvato.Smartpoint.HybridCommonModule.Wrappers
{
    public class EnvHelperWrapper : IEnvHelperWrapper
    {
        public void AddEnvSelectorInAllWindows(IEnumerable<ISmartTerminalWindow> smartTerminalWindows)
        {
        }

        public void ShowOrHideEnvironmentSelector(string terminalEntry) => Tracing.LogInformation($"environment selector switched by {terminalEntry}");
    }
}
