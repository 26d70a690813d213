// Stand-in for the host car availability plug-in's line view models.
using Fenvato.MvvmHelper.ViewModels;

namespace Fenvato.Smartpoint.Plugins.CarAvailability.ViewModels
{
    public class SpanCarViewModel : SimpleViewModelBase
    {
        /// <summary>The name of the module that built the line.</summary>
        public string Factory { get; set; }
    }

    public class SpanCarSegmentViewModel : SpanCarViewModel
    {
    }

    public class SpanCarIndexViewModel : SpanCarViewModel
    {
    }

    public class SpanSimilarNameViewModel : SpanCarViewModel
    {
    }
}
