/*
 * Code-behind that only loads the control's XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartButtons.Controls
{
    public partial class MaxMinButton
    {
        public MaxMinButton()
        {
            InitializeComponent();
        }
    }
}
