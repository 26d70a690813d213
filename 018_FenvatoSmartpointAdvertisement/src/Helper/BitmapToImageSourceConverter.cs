namespace Fenvato.Smartpoint.Advertisement.Helper
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Shows an ad's GDI+ bitmap in a WPF image, converted as the teaser ads are.
    /// </summary>
    public class BitmapToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No bitmap (no ad, or its image could not be loaded) gives no image.
            Bitmap bitmap = value as Bitmap;
            return bitmap != null ? AdViewLoader.LoadBitmap(bitmap) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
