namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Views;

using System.Windows;
using System.Windows.Documents;

/// <summary>
/// Interaction logic for ShoppingOption.xaml
/// </summary>
public partial class ShoppingOption : Span
{
    /// <summary>
    /// Builds the span's named child runs and links from the XAML markup.
    /// </summary>
    public ShoppingOption() => InitializeComponent();
}
