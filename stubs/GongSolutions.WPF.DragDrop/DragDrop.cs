// Stand-in for GongSolutions.WPF.DragDrop: the drop-target contract, its default handler and the adorner settings.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragInfo
    {
        object VisualSource { get; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        IDragInfo DragInfo { get; }
        UIElement VisualTarget { get; }
        Point DropPosition { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
        bool NotHandled { get; set; }
        IEnumerable TargetCollection { get; }
        int InsertIndex { get; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public class DropTargetHighlightAdorner { }

    public class DropTargetInsertionAdorner { }

    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    /// <summary>Moves or copies the dragged data into the target collection at the insert index.</summary>
    public class DefaultDropHandler : IDropTarget
    {
        /// <summary>
        /// Always a move, with no adorner. The library first checks that the target can take the
        /// data, and it may copy.
        /// </summary>
        public virtual void DragOver(IDropInfo dropInfo)
        {
            dropInfo.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Data is treated as one item. An item from another list is added here but left in its
        /// source, unlike the library's move.
        /// </summary>
        public virtual void Drop(IDropInfo dropInfo)
        {
            if (dropInfo?.TargetCollection is IList list && dropInfo.Data != null)
            {
                int index = Math.Min(Math.Max(dropInfo.InsertIndex, 0), list.Count);
                int old = list.IndexOf(dropInfo.Data);
                if (old >= 0)
                {
                    list.RemoveAt(old);
                    if (old < index) index--;
                }
                list.Insert(index, dropInfo.Data);
            }
        }
    }

    public static class DragDrop
    {
        public static readonly DependencyProperty DropTargetAdornerBrushProperty =
            DependencyProperty.RegisterAttached("DropTargetAdornerBrush", typeof(Brush), typeof(DragDrop));

        public static void SetDropTargetAdornerBrush(DependencyObject element, Brush value) => element.SetValue(DropTargetAdornerBrushProperty, value);

        public static Brush GetDropTargetAdornerBrush(DependencyObject element) => (Brush)element.GetValue(DropTargetAdornerBrushProperty);
    }
}
