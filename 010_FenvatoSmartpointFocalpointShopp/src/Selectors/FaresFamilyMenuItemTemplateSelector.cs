/*
 * Chooses the menu item template for a fare quote. It shows the rail template when the quote's
 * first fare is flagged as rail, and the air template otherwise.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Fenvato.TravelData;
using Fenvato.TravelData.ContentBroker.Models;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Selectors
{
    public class FaresFamilyMenuItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RailItemMenuTemplate { get; set; }
        public DataTemplate AirItemMenuTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = null;

            // Expects the item to be an AirfareQuote or null.
            AirfareQuote fareQuote = (AirfareQuote)item;
            // Only the first fare decides the template. It returns null, leaving the default
            // template, when the quote, its fares or the first fare's extra data are missing.
            if (fareQuote != null && fareQuote.Fares != null && fareQuote.Fares.Any()
                && fareQuote.Fares.First().ExtraDataContainer != null)
                template = ((ExtraDataContainer)fareQuote.Fares.First().ExtraDataContainer).IsRail
                    ? this.RailItemMenuTemplate : this.AirItemMenuTemplate;

            return template;
        }
    }
}
