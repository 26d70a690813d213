// Stand-in for the Windows Installer API's message types and the user's answers to them.
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum InstallMessage
    {
        Error = 0x01000000,
        Info = 0x04000000
    }

    public enum MessageResult
    {
        None = 0,
        OK = 1
    }
}
