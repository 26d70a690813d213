/*
 * Once loaded, finds its hosting window, hides that window's close button and swallows Alt+F4, so
 * neither can close it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Fenvato.SmartpointPro.Business;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck.Views
{
    /// <summary>
    /// Interaction logic for PnrQualityCheckView.xaml
    /// </summary>
    public partial class PnrQualityCheckView : UserControl
    {
        public PnrQualityCheckView()
        {
            this.InitializeComponent();

            this.Loaded += (sender, args) =>
            {
                // Done on Loaded because the window is reachable only once the view is in the
                // visual tree.
                var window = this.FindAncestor<Window>();

                // Single requires exactly one button named uiCloseButton; none or several throw.
                var button = window.ChildrenOfType<Button>().Single(b => b.Name.Equals("uiCloseButton"));
                button.Visibility = Visibility.Collapsed;

                window.KeyDown += (o, e) =>
                {
                    if (e.Key == Key.System && e.SystemKey == Key.F4)
                    {
                        e.Handled = true;
                    }
                };
            };
        }
    }
}
