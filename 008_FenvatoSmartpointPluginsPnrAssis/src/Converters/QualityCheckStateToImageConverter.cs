/*
 * WPF converter that turns a quality-check state into a 32-pixel status icon, and an icon back
 * into its state. The table is static and is filled by the first instance created. Later instances
 * find it non-empty and reuse the same images, so each icon resource is converted to a
 * BitmapSource once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Extensions;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Properties;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Converters
{
    public class QualityCheckStateToImageConverter : IValueConverter
    {
        private static readonly IDictionary<QualityCheckState, System.Windows.Media.Imaging.BitmapSource> mappings =
                    new Dictionary<QualityCheckState, System.Windows.Media.Imaging.BitmapSource>();

        public QualityCheckStateToImageConverter()
        {
            // The Count check keeps later constructors from calling Add again, which would throw
            // on the duplicate keys.
            if (mappings.Count == 0)
            {
                mappings.Add(QualityCheckState.MandatoryFixable, Resources.CrossIcon32.ToBitmapSource());
                mappings.Add(QualityCheckState.MandatoryUnfixable, Resources.ErrorIcon32.ToBitmapSource());
                mappings.Add(QualityCheckState.OptionalFixable, Resources.OrangeCrossIcon32.ToBitmapSource());
                mappings.Add(QualityCheckState.OptionalUnfixable, Resources.AlertIcon32.ToBitmapSource());
                mappings.Add(QualityCheckState.Success, Resources.TickIcon32.ToBitmapSource());
                // Undefined has no icon, so it converts to null and the image is left empty.
                mappings.Add(QualityCheckState.Undefined, null);
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Boxed enum Equals matches only a QualityCheckState of the same value. Any other
            // input, such as an int, finds nothing, and the default pair gives a null image.
            return mappings.Where(m => m.Key.Equals(value)).FirstOrDefault().Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The icon is compared by reference equality of the cached BitmapSource objects. A
            // null value matches the Undefined entry, the only one with a null image.
            return mappings.Where(m => Equals(m.Value, value)).FirstOrDefault().Key;
        }
    }
}
