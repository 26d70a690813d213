/*
 * Backs a WPF user control that adds no behavior of its own; all of its content is declared in its
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.CustomControls;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views.Control
{
    /// <summary>
    /// Interaction logic for EmptyControlView.xaml
    /// </summary>
    public partial class EmptyControlView : UserControl
    {
        public EmptyControlView()
        {
            InitializeComponent();
        }
    }
}
