/*
 * Wraps an asynchronous delegate as a WPF ICommand that disables itself while running.
 * ExecuteAsync sets a busy flag, raises CanExecuteChanged, awaits the delegate and clears the flag
 * in finally, so bound controls re-query CanExecute before and after each run.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SmartButtons.Classes
{
    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Predicate<object> _canExecute;
        private bool _isExecuting;

        public AsyncRelayCommand(Func<object, Task> execute, Predicate<object> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Returns false while a run is in progress; with no predicate it is otherwise true.
        /// </summary>
        public bool CanExecute(object parameter) => !_isExecuting && (_canExecute?.Invoke(parameter) ?? true);

        public async Task ExecuteAsync(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            try
            {
                _isExecuting = true;

                RaiseCanExecuteChanged();

                await _execute(parameter);
            }
            finally
            {
                _isExecuting = false;

                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Being async void, any exception here would escape to the dispatcher, so all exceptions
        /// from the run are swallowed.
        /// </summary>
        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        public event EventHandler CanExecuteChanged;

        private void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
