// Stand-in for the screen metrics that non-visual code reads: this machine has no display, so the stand-in
// screen is a plain 1024-pixel-wide one.
namespace System.Windows
{
    public static class SystemParameters
    {
        public static double PrimaryScreenWidth => 1024;
    }
}
