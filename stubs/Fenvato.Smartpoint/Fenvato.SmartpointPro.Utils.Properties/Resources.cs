// Stand-in for the host's shared resource strings.
namespace Fenvato.SmartpointPro.Utils.Properties
{
    public static class Resources
    {
        public static string DefaultErrorMessage => "Please correct the highlighted fields.";
    }
}
