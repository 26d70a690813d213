/*
 * Code-behind for the availability line span; its constructor only loads the span's XAML markup
 * through `InitializeComponent`.
 */
namespace Fenvato.Smartpoint.Plugins.HotelAvailability.Module.Highlighting.Views
{
    #region

    using System;
    using System.Windows;
    using System.Windows.Documents;
    using Fenvato.Smartpoint.Controls;

    #endregion

    public partial class HotelAvailabilityLineView : Span
    {
        public HotelAvailabilityLineView()
        {
            this.InitializeComponent();
        }
    }
}
