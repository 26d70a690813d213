/*
 * Code-behind that only loads the control's XAML through InitializeComponent, adding no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.ViewModels;
using Fenvato.SmartpointPro.Container;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views
{
    /// <summary>
    /// Interaction logic for DynamicFormView.xaml
    /// </summary>
    public partial class DynamicFormView : UserControl
    {
        public DynamicFormView()
        {
            InitializeComponent();
        }
    }
}
