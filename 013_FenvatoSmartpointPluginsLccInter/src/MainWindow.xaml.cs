/*
 * Hosts a LowCostWizard for the segment index taken from App.SegmentNumber and sizes the window to
 * fit it, or closes the window when that index is negative.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public int SegmentNumber { get; set; }
        public MainWindow()
        {
            // This is one less than App.SegmentNumber, so 1 gives index 0 for the wizard, while 0
            // gives -1 and sends the constructor to Close.
            SegmentNumber = App.SegmentNumber - 1;
            InitializeComponent();

            if (SegmentNumber >= 0)
            {
                LowCostWizard wizard = new LowCostWizard(SegmentNumber);
                this.Content = wizard;
                this.ResizeMode = System.Windows.ResizeMode.NoResize;
                this.Title = Properties.Resources.LCC_SELLING_WINDOW_TITLE;
                this.SizeToContent = SizeToContent.WidthAndHeight;
            }
            else
            {
                this.Close();
            }
        }
    }
}
