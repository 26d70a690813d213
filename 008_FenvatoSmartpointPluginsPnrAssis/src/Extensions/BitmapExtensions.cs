using System.Windows;
using System.Windows.Media.Imaging;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Extensions
{
    using System;
    using System.Drawing;
    using System.Windows.Interop;

    /// <summary>
    /// Converts a GDI+ bitmap into a WPF image source so resource icons can be bound in XAML.
    /// </summary>
    public static class BitmapExtensions
    {
        public static BitmapSource ToBitmapSource(this Bitmap bmp)
        {
            // Passing the bitmap's own width and height keeps the source's pixel size.
            return Imaging.CreateBitmapSourceFromHBitmap(bmp.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
        }
    }
}
