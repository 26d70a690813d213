namespace Fenvato.Smartpoint.Advertisement
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Text;

    using Fenvato.TravelData.Advertisement;

    /// <summary>
    /// Defines the extension methods for the AdInfo
    /// </summary>
    public static class AdInfoExtensions
    {
        /// <summary>
        /// Gets the bitmap from ad.
        /// </summary>
        /// <param name="ad">The ad.</param>
        /// <returns>
        /// The Bitmap
        /// </returns>
        public static Bitmap GetBitmap(this AdInfo ad)
        {
            try
            {
                // A null ad or empty content gives no image, and the callers then skip the image.
                if (ad == null || string.IsNullOrEmpty(ad.Content))
                {
                    return null;
                }

                // Code page 1252 maps each character of the content string to one byte, and the
                // image is decoded from those bytes.
                var imageStream = new MemoryStream(Encoding.GetEncoding(1252).GetBytes(ad.Content)) { Position = 0 };

                return new Bitmap(imageStream);
            }
            catch (ArgumentException)
            {
                // Failed to load bitmap image, returning null.
                return null;
            }
        }
    }
}
