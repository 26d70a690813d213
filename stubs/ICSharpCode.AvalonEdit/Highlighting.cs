// Stand-in for AvalonEdit's syntax highlighting definitions: a definition is known by its name ("XML", "C#" ...).
using System;
using System.ComponentModel;
using System.Globalization;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    [TypeConverter(typeof(HighlightingDefinitionTypeConverter))]
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    internal class NamedHighlightingDefinition : IHighlightingDefinition
    {
        public NamedHighlightingDefinition(string name) => Name = name;

        public string Name { get; }
    }

    public class HighlightingDefinitionTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        /// <summary>
        /// Any string, even an unknown name, gives a new definition that carries only that name.
        /// The library looks the name up among its registered definitions.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string name ? new NamedHighlightingDefinition(name) : null;

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            (value as IHighlightingDefinition)?.Name;
    }
}
