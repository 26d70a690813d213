// Stand-in for the Windows Installer API's custom-action results.
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        Failure
    }
}
