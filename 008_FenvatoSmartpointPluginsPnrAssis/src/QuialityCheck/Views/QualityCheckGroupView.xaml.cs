/*
 * Code-behind for a user control whose constructor only loads the content defined in its XAML
 * file.
 */
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck.Views
{
    /// <summary>
    /// Interaction logic for QualityCheckGroupView.xaml
    /// </summary>
    public partial class QualityCheckGroupView : UserControl
    {
        public QualityCheckGroupView()
        {
            InitializeComponent();
        }
    }
}
