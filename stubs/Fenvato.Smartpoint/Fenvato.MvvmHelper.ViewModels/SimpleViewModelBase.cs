// Stand-in for the host's simple view model base (a parent view model of result lines).
namespace Fenvato.MvvmHelper.ViewModels
{
    public class SimpleViewModelBase : ViewModelBase
    {
    }
}
