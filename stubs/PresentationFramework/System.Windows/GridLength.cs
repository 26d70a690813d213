// Stand-in for WPF's grid column/row size (System.Windows.GridLength): only the automatic size is named; nothing lays out.
namespace System.Windows
{
    public struct GridLength
    {
        public static GridLength Auto => default(GridLength);
    }
}
