// Stand-in for the host's shared-services required-fields configuration: the fields the example or a test configured,
// each with its possible values.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fenvato.TravelData;

namespace Fenvato.SmartPoint.SharedServices
{
    public enum RequiredFieldType
    {
        FormOfPayment
    }

    public class FieldValue
    {
        public string Type { get; set; }
    }

    public class FieldDefinition
    {
        public RequiredFieldType RequiredFieldType { get; set; }

        public List<FieldValue> PossibleValues { get; set; } = new List<FieldValue>();
    }

    public class RequiredFieldManager
    {
        public static List<FieldDefinition> ConfiguredFields { get; } = new List<FieldDefinition>();

        public Collection<FieldDefinition> GetRequiredFields(Collection<string> carrierCodes, Gds gds, string pseudoCityCode) =>
            new Collection<FieldDefinition>(ConfiguredFields.ToList());
    }

    public static class FieldDefinitionExtensions
    {
        public static FieldDefinition GetByRequiredFieldType(this IEnumerable<FieldDefinition> fields, RequiredFieldType type) =>
            fields.FirstOrDefault(field => field.RequiredFieldType == type);
    }
}
