/*
 * Picks the bookable view template for an AdditionalFieldsViewModel from its BookVendorType (Air,
 * Hotel or Car), resolving it by resource key through the container element.
 */
namespace Fenvato.Smartpoint.Advertisement.Helper
{
    using System.Windows;
    using System.Windows.Controls;
    using Fenvato.Smartpoint.Advertisement.Search;
    using Fenvato.Smartpoint.Advertisement.ViewModels;

    /// <summary>
    /// ContentDataTemplateSelector Class for Advertisement Module
    /// </summary>
    public class ContentDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Selects the template.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="container">The container.</param>
        /// <returns>Returns the data template.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Resource lookup needs a FrameworkElement, because FindResource searches upward from
            // that element through its resource scopes.
            FrameworkElement frameworkElement = container as FrameworkElement;
            if (frameworkElement != null && item != null && item is AdditionalFieldsViewModel)
            {
                if (((AdditionalFieldsViewModel)item).BookVendorType == BookVendorType.Air)
                {
                    // FindResource throws if the key is missing, and "as" turns a non-DataTemplate
                    // resource into null.
                    return frameworkElement.FindResource("AirBookableViewTemplate") as DataTemplate;
                }

                if (((AdditionalFieldsViewModel)item).BookVendorType == BookVendorType.Hotel)
                {
                    return frameworkElement.FindResource("HotelBookableViewTemplate") as DataTemplate;
                }

                if (((AdditionalFieldsViewModel)item).BookVendorType == BookVendorType.Car)
                {
                    return frameworkElement.FindResource("CarBookableViewTemplate") as DataTemplate;
                }
            }

            // Returned for a null item, any other item type, a container that is not a
            // FrameworkElement, or a vendor type other than these three.
            return null;
        }
    }
}
