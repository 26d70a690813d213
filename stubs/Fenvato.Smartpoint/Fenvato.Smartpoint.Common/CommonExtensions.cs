// Stand-in for the host's common helpers: visual-tree search, null strings and waiting for a task on the UI thread.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Fenvato.Smartpoint.Common
{
    public static class CommonExtensions
    {
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; element != null && i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }
                foreach (T descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        public static IEnumerable<T> Descendants<T>(this DependencyObject element) where T : DependencyObject => FindVisualChildren<T>(element);

        public static IEnumerable<T> Ancestors<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T match)
                {
                    yield return match;
                }
            }
        }

        public static string EmptyIfNull(this string text) => text ?? string.Empty;

        /// <summary>
        /// Waits for the task while the dispatcher keeps processing messages. Off a running WPF dispatcher (no UI, as
        /// here, where Mono's dispatcher cannot run frames) there is nothing to pump: it just waits.
        /// </summary>
        public static void WaitWithPumping(this Task task)
        {
            if (!(SynchronizationContext.Current is DispatcherSynchronizationContext))
            {
                task.ContinueWith(t => { }).Wait();
                return;
            }
            var frame = new DispatcherFrame();
            task.ContinueWith(t => frame.Continue = false);
            Dispatcher.PushFrame(frame);
        }
    }
}
