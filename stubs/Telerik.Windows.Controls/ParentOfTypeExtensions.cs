// Stand-in for Telerik's visual-tree extension methods (ParentOfType, ChildrenOfType, FindChildByType).
using System.Collections.Generic;
using System.Linq;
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

    public static class ChildrenOfTypeExtensions
    {
        /// <summary>Every descendant of the type, depth first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var children = element is Visual ? Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element)).Select(i => VisualTreeHelper.GetChild(element, i)).ToList()
                : new List<DependencyObject>();
            if (children.Count == 0 && element != null)
            {
                children = LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().ToList();
            }
            foreach (DependencyObject child in children)
            {
                if (child is T found) yield return found;
                foreach (T inner in child.ChildrenOfType<T>()) yield return inner;
            }
        }

        public static T FindChildByType<T>(this DependencyObject element) where T : DependencyObject => element.ChildrenOfType<T>().FirstOrDefault();
    }
}
