// Stand-in for the host's settings provider that keeps each plug-in's settings in its own config file:
// here every setting starts at its default and keeps, in memory, what the host part sets.
using System.Collections.Specialized;
using System.Configuration;

namespace Fenvato.Smartpoint.Common
{
    public class IndividualConfigFileSettingsProvider : SettingsProvider
    {
        public override string ApplicationName { get; set; } = "Smartpoint";

        public override void Initialize(string name, NameValueCollection config) => base.Initialize(name ?? GetType().Name, config);

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                values.Add(new SettingsPropertyValue(property));
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
        }
    }
}
