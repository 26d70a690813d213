/*
 * Code-behind for the profile creation form that only loads its XAML layout through
 * InitializeComponent, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces;
using Fenvato.SmartpointPro.Container;
using Autofac;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Views
{
    /// <summary>
    /// Interaction logic for ProfileCreationForm.xaml
    /// </summary>
    public partial class ProfileCreationForm : UserControl
    {
        public ProfileCreationForm()
        {
            InitializeComponent();
        }
    }
}
