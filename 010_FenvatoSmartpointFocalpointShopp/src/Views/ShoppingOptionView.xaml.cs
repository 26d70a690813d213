/*
 * Code-behind for the shopping option view, which is an inline Span whose content is loaded from
 * its XAML by InitializeComponent.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Views
{
    /// <summary>
    /// Interaction logic for ShoppingOptionView.xaml
    /// </summary>
    public partial class ShoppingOptionView : Span
    {
        public ShoppingOptionView()
        {
            InitializeComponent();
        }
    }
}
