using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Finding elements in the visual tree, converting sizes between logical units and device pixels, and small
    /// collection and XML helpers the views use.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>The first visual descendant of the type with the name.</summary>
        public static T FindChild<T>(this DependencyObject parent, string name) where T : FrameworkElement =>
            Fenvato.Smartpoint.Common.CommonExtensions.FindVisualChildren<T>(parent).FirstOrDefault(e => e.Name == name);

        /// <summary>The window the element is in.</summary>
        public static Window GetParentWindow(this DependencyObject element) => Window.GetWindow(element);

        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items ?? Enumerable.Empty<T>())
            {
                collection.Add(item);
            }
        }

        /// <summary>The child elements of the name, ignoring case.</summary>
        public static IEnumerable<XElement> ElementsIc(this XElement element, XName name) =>
            element.Elements().Where(e => string.Equals(e.Name.LocalName, name.LocalName, StringComparison.OrdinalIgnoreCase));
    }

    internal static class DpiHelper
    {
        internal static Rect LogicalRectToDevice(Rect rect, double scaleX, double scaleY) =>
            new Rect(rect.X * scaleX, rect.Y * scaleY, rect.Width * scaleX, rect.Height * scaleY);
    }
}
