/*
 * A group view that adds nothing to GroupViewBase; its constructor only loads the XAML layout.
 */
using System.Windows;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.CustomControls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Group
{
    public partial class EmptyGroupView : GroupViewBase
    {
        public EmptyGroupView()
        {
            this.InitializeComponent();
        }
    }
}
