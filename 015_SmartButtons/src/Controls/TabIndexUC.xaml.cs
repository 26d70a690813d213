/*
 * User control for editing a tab index. ControlTabIndex and TabIndexLabelWidth are dependency
 * properties so that the host can bind them. DoNotShowHelpText is a one-way switch that changes
 * the label text and hides the help line.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    /// <summary>
    /// Interaction logic for TabIndexUC.xaml
    /// </summary>
    public partial class TabIndexUC : UserControl, INotifyPropertyChanged
    {
        #region Dependency properties
        /// <summary>
        /// Defaults to 0. Its change callback does nothing, so a new value only updates bindings.
        /// </summary>
        public static readonly DependencyProperty ControlTabIndexProperty =
            DependencyProperty.Register("ControlTabIndex", typeof(int), typeof(TabIndexUC), new PropertyMetadata(default(int), OnControlTabIndexChanged));
        /// <summary>
        /// Defaults to NaN, which WPF treats as automatic width for the label.
        /// </summary>
        public static readonly DependencyProperty TabIndexLabelWidthProperty =
            DependencyProperty.Register("TabIndexLabelWidth", typeof(double), typeof(TabIndexUC), new PropertyMetadata(double.NaN));
        #endregion

        #region Events

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(info));
        }

        private static void OnControlTabIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        #endregion

        #region Properties
        public int ControlTabIndex
        {
            get { return (int)this.GetValue(ControlTabIndexProperty); }
            set { this.SetValue(ControlTabIndexProperty, value); }
        }

        public double TabIndexLabelWidth
        {
            get { return (double)this.GetValue(TabIndexLabelWidthProperty); }
            set { this.SetValue(TabIndexLabelWidthProperty, value); }
        }

        /// <summary>
        /// Write-only. Only true has an effect, and setting false later does not bring back the
        /// label text or the help line.
        /// </summary>
        public bool DoNotShowHelpText
        {
            set
            {
                if (value)
                {
                    TextBlockLabelWidth.Text = "Tab Index:**";
                    TextHelpText.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
        public TabIndexUC()
        {
            InitializeComponent();
        }
    }
}
