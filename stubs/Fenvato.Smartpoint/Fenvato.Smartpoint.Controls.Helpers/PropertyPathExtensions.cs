// Stand-in for the host's property-path helper: reads a dotted property path of an object.
namespace Fenvato.Smartpoint.Controls.Helpers
{
    public static class PropertyPathExtensions
    {
        /// <summary>The value at the path ("A.B"), default when a step is null; InvalidCastException when it is no T.</summary>
        public static T GetPropertyValue<T>(this object source, string path)
        {
            object value = source;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                {
                    return default(T);
                }
                value = value.GetType().GetProperty(name)?.GetValue(value);
            }
            return value == null ? default(T) : (T)value;
        }
    }
}
