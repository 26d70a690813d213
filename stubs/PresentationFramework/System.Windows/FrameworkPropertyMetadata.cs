// Stand-in for WPF's dependency property metadata of elements (System.Windows.FrameworkPropertyMetadata): it
// holds the default value and change callback like its base; its layout options are not used here.
namespace System.Windows
{
    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata(PropertyChangedCallback propertyChangedCallback)
            : base(propertyChangedCallback)
        {
        }

        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags)
            : base(defaultValue)
        {
        }
    }
}
