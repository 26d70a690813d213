/*
 * Adapts AvalonEdit's HighlightingDefinitionTypeConverter to WPF binding. Convert turns the bound
 * value into a highlighting definition, and ConvertBack turns a definition back into its string
 * form, both through one shared static instance.
 */
using System.Globalization;
using System.Windows.Data;
using ICSharpCode.AvalonEdit.Highlighting;

namespace SmartButtons.Converter
{
	public class HighlightingDefinitionConverter : IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return Converter.ConvertFrom(value);
		}

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Converter.ConvertToString(value);
		}

		private static readonly HighlightingDefinitionTypeConverter Converter =
			new HighlightingDefinitionTypeConverter();
	}
}
