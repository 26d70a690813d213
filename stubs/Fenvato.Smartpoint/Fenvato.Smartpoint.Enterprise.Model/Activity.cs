// Stand-in for the host's PnrAssist activity model (the kind of form a trigger opens).
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class Activity
    {
        public string ActivityName { get; set; }
        public bool RunOnceNotePad { get; set; }
        public string RunOnceNotePadMessageApo { get; set; }
        public string RunOnceNotePadMessageApoElement { get; set; }
        public string RunOnceNotePadMessageGal { get; set; }
        public string RunOnceNotePadMessageGalElement { get; set; }
    }
}
