// Stand-in for Telerik's ParentOfType extension method (the nearest ancestor of a type).
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ParentOfTypeExtensions
    {
        /// <summary>The nearest ancestor of the type, through the visual tree and, where it ends, the logical tree.</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = element == null ? null : (element is Visual ? VisualTreeHelper.GetParent(element) : null) ?? LogicalTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = (parent is Visual ? VisualTreeHelper.GetParent(parent) : null) ?? LogicalTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
