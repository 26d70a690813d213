// Stand-in for Telerik's visual-tree helpers: descendants and ancestor of a type.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ChildrenOfTypeExtensions
    {
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }
                foreach (T descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }

        public static IEnumerable<DependencyObject> Descendants(this DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                yield return child;
                foreach (DependencyObject descendant in child.Descendants())
                {
                    yield return descendant;
                }
            }
        }

        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return parent == null ? null : parent as T ?? parent.FindAncestor<T>();
        }
    }
}
