// Stand-in for the host's PnrAssist activity model (the kind of form a trigger opens).
namespace Fenvato.Smartpoint.Enterprise.Model
{
    public class Activity
    {
        public string ActivityName { get; set; }
    }
}
