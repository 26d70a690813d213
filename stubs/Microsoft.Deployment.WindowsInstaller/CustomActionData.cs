// Stand-in for the Windows Installer API's CustomActionData: the key=value pairs a deferred action is given.
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    public sealed class CustomActionData : Dictionary<string, string>
    {
    }
}
