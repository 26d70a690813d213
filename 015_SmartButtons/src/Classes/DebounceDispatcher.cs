using System;
using System.Windows.Threading;

namespace SmartButtons.Classes
{
    /// <summary>
    /// Runs an action at most once per interval on the UI dispatcher: calls within the interval
    /// are dropped, and the action runs with the parameter of the first call once the interval ends.
    /// </summary>
    public class DebounceDispatcher
    {
        private DispatcherTimer _timer;
        private DateTime _timerStarted = DateTime.MinValue;

        public void Throttle(int interval, Action<object> action, object param = null,
            DispatcherPriority priority = DispatcherPriority.ApplicationIdle, Dispatcher dispatcher = null)
        {
            DateTime now = DateTime.UtcNow;
            if (_timer != null && now.Subtract(_timerStarted).TotalMilliseconds < interval)
            {
                return;
            }

            _timer?.Stop();
            _timerStarted = now;
            _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(interval), priority, (s, e) =>
            {
                _timer?.Stop();
                _timer = null;
                action(param);
            }, dispatcher ?? Dispatcher.CurrentDispatcher);
            _timer.Start();
        }
    }
}
