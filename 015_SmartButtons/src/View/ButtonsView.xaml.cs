using System.Windows;
using System.Windows.Controls;
using SmartButtons.ViewModels;

namespace SmartButtons.View
{
    /// <summary>
    /// The popup of the "SB" toolbar button: the office and personal buttons, their filter and the commands.
    /// </summary>
    public partial class ButtonsView : UserControl
    {
        private const string SortText = "Sort";

        public ButtonsView()
        {
            InitializeComponent();
        }

        /// <summary>Puts the sort button back to its unsorted look.</summary>
        public void ResetSortButtonIcon()
        {
            SortButton.Content = SortText;
        }

        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            SortButton.Content = SortText + " (A-Z / Z-A)";
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as ButtonsVm)?.FilterTextChangedCommand?.Execute(ButtonsPanel);
        }
    }
}
