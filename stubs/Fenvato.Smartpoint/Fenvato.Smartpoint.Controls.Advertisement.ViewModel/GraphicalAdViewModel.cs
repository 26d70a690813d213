// Stand-in for the host's graphical ads panel view model.
namespace Fenvato.Smartpoint.Controls.Advertisement.ViewModel
{
    public class GraphicalAdViewModel
    {
        public bool ControlIsChecked { get; set; }
    }
}
