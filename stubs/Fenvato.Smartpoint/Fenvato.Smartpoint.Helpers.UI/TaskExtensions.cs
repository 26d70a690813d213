// Stand-in for the host's WPF task helper: waits for a task while the UI dispatcher keeps running.
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Fenvato.Smartpoint.Helpers.UI
{
    public static class TaskExtensions
    {
        public static void WaitWithPumping(this Task task)
        {
            var frame = new DispatcherFrame();
            task.ContinueWith(t => frame.Continue = false);
            Dispatcher.PushFrame(frame);
            task.Wait();
        }
    }
}
