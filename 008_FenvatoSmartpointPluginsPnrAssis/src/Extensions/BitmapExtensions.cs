/*
 * Converts a GDI+ Bitmap to a WPF BitmapSource of the same width and height through a native
 * HBITMAP handle.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Extensions
{
    using System;
    using System.Drawing;
    using System.Windows.Interop;
    using System.Runtime.InteropServices;

    public static class BitmapExtensions
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        public static BitmapSource ToBitmapSource(this Bitmap bmp)
        {
            var hBitmap = bmp.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
            }
            finally
            {
                // GetHbitmap creates a GDI object that the caller owns. The finally block releases
                // it even when the conversion throws.
                DeleteObject(hBitmap);
            }
        }
    }
}
