// Stand-in for the host's action links that plug-ins add to a shopping option's toolbar, and the document
// options link whose menu items it shows.
using System.Collections.Generic;
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.MenuItemInjector.ViewModels
{
    public class CustomActionViewModel
    {
        public string LinkText { get; set; }
    }

    public class DocumentOptionsViewModel : CustomActionViewModel
    {
        private object menuItemCollection = new List<MenuItem>();

        public List<MenuItem> MenuItemCollection
        {
            get { return (List<MenuItem>)menuItemCollection; }
            set { menuItemCollection = value; }
        }
    }
}
