/*
 * Code-behind for the hotel index item span, whose constructor only loads its XAML markup.
 */
namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.Views
{
    #region

    using System;
    using System.Windows;
    using System.Windows.Documents;

    #endregion

    public partial class HotelIndexItemView : Span
    {
        public HotelIndexItemView()
        {
            this.InitializeComponent();
        }
    }
}
