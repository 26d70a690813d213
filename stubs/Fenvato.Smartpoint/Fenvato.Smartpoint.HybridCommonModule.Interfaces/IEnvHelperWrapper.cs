// Stand-in for the host's hybrid (web) plug-in module: the environment selector of the terminal windows.
using System.Collections.Generic;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.HybridCommonModule.Interfaces
{
    public interface IEnvHelperWrapper
    {
        void AddEnvSelectorInAllWindows(IEnumerable<ISmartTerminalWindow> smartTerminalWindows);

        void ShowOrHideEnvironmentSelector(string terminalEntry);
    }
}
