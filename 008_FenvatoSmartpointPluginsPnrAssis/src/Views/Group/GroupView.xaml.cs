/*
 * Backs the XAML view for a group and adds nothing beyond loading its markup, so its behavior
 * comes from GroupViewBase and the XAML.
 */
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.CustomControls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels.Group;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Group
{
    /// <summary>
    /// Interaction logic for GroupView.xaml
    /// </summary>
    public partial class GroupView : GroupViewBase
    {
        public GroupView()
        {
            InitializeComponent();
        }
    }
}
