// Stand-in for the host's tenant configuration models used by PnrAssist (settings, e-mail mappings, client-file TIDs).
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class PnrBuilderSetting
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class EmailFieldsMapping
    {
        public int Gds { get; set; }
        public string Character { get; set; }
        public string Mapping { get; set; }
    }

    public class TidParameter
    {
        public long? TID { get; set; }
        public string ApolloFormat { get; set; }
        public string GalileoFormat { get; set; }
    }
}
