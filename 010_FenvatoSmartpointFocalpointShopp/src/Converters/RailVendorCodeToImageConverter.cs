using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Fenvato.Smartpoint.CommonLibrary.Services;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Converters
{
    /// <summary>
    /// Rail Provider Code to list item image converter
    /// </summary>
    public class RailVendorCodeToImageConverter : IValueConverter
    {
        /// <summary>
        /// Converter from rail vendor code to rail vendor image.
        /// </summary>
        /// <param name="value">Rail vendor code.</param>
        /// <param name="targetType">Target Type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Rail vendor image.</returns>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is string)
            {
                RailVendorURLBuilder builder = new RailVendorURLBuilder();
                // The vendor code is turned into a logo URL; the image is loaded only if that URL
                // is absolute.
                string url = builder.GetBigLogoUrl((string)value);
                return GetBitmapFromUrl(url);
            }

            return null;
        }

        /// <summary>
        ///  Rail vendor image to vendor code converter
        /// </summary>
        /// <param name="value">Rail vendor image.</param>
        /// <param name="targetType">Target Type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Vendor Code.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the bitmap source from the URL.
        /// </summary>
        /// <param name="absoluteUrl">
        /// The absolute url.
        /// </param>
        /// <returns>
        /// The <see cref="BitmapSource"/>.
        /// </returns>
        internal BitmapSource GetBitmapFromUrl(string absoluteUrl)
        {
            Uri uri;
            BitmapSource source = null;
            // A URL that is not absolute returns null, so the bound image stays empty.
            if (Uri.TryCreate(absoluteUrl, UriKind.Absolute, out uri))
            {
                source = ImageCacheService.Instance.GetImageFrame(uri);
            }

            return source;
        }
    }
}
