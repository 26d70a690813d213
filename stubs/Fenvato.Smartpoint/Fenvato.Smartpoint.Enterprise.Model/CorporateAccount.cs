// Stand-in for the host's corporate account (an account flow) and the PNR elements a profile move may overwrite.
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class CorporateAccount
    {
        public string AccountName { get; set; }
        public string BarIdentifier { get; set; }
        public bool? AllowParCreation { get; set; }
        public bool? AllowNonProfileTraveller { get; set; }
        public bool? AllowThirdPartyParCreation { get; set; }
        public bool? UseDefaultNonConfigItem { get; set; }
        public string CaptionButton { get; set; }
        public string ThirdPartyURL { get; set; }
    }

    public class ProfileMoveElement
    {
        /// <summary>The element's prefix, e.g. "R." or "T:T".</summary>
        public string PNRElement { get; set; }
    }
}
