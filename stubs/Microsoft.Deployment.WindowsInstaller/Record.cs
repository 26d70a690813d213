// Stand-in for the Windows Installer API's record that carries a message's text.
namespace Microsoft.Deployment.WindowsInstaller
{
    public class Record
    {
        public string FormatString { get; set; }
    }
}
