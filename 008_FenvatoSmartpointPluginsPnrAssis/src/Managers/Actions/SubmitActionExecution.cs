/*
 * Holds an ordered list of submit actions and runs them one at a time, pausing and resuming with
 * the PnrAssistStatusManager's active state. Start and Resume call RunActions, which repeatedly
 * executes the first Paused or Pending action while the run is Started or Resumed. A false Result
 * aborts the run, and a deactivation during the run pauses it and keeps the list for a later
 * Resume. A run not left paused clears the list, becomes Finished and raises ExecutionFinished.
 * Finishing or aborting detaches the status-manager handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Host;
using Fenvato.SmartpointPro.Business.Managers;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Managers.Actions
{
    public sealed class SubmitActionExecution : List<SubmitAction>
    {
        private readonly IHostEntrySession hostEntrySession;
        private readonly PnrAssistStatusManager statusManager;

        public SubmitActionExecution(PnrAssistStatusManager statusManager, IHostEntrySession hostEntrySession)
        {
            this.statusManager = statusManager;
            this.hostEntrySession = hostEntrySession;
            Status = ExecutionState.Pending;
            // This is the only place the handler is attached. After a finish or abort detaches it,
            // a later Start still runs but no longer pauses or resumes.
            statusManager.ActiveChanged += OnPnrAssistManagerActiveChanged;
        }

        public event EventHandler ExecutionAborted;

        public event EventHandler ExecutionFinished;

        public event EventHandler ExecutionPaused;

        public event EventHandler ExecutionResumed;

        public event EventHandler ExecutionStarted;

        public ExecutionState Status { get; private set; }

        public void Abort()
        {
            Status = ExecutionState.Aborted;
            OnExecutionAborted();
        }

        public void Pause()
        {
            this.Status = ExecutionState.Paused;
            OnExecutionPaused();
        }

        public void Resume(bool hasMoreThanOneMinimizedWindow)
        {
            // With more than one minimized window the status becomes Resume, not Resumed.
            // RunActions then stops at its first check without executing anything, and the method
            // goes on to clear the remaining actions and finish.
            Status = hasMoreThanOneMinimizedWindow ? ExecutionState.Resume : ExecutionState.Resumed;
            OnExecutionResumed();
            RunActions();

            // A pause raised while the actions ran keeps the remaining actions for the next
            // Resume.
            if (Status.Equals(ExecutionState.Paused))
            {
                return;
            }

            hostEntrySession.Start();
            Clear();
            Status = ExecutionState.Finished;
            OnExecutionFinished();
        }

        public void Start()
        {
            // In any other state, such as Started, Paused, Resume or Aborted, the call does
            // nothing.
            if (Status.Equals(ExecutionState.Pending) || Status.Equals(ExecutionState.Finished) || Status.Equals(ExecutionState.Resumed))
            {
                Status = ExecutionState.Started;
                OnExecutionStarted();
                RunActions();

                if (Status.Equals(ExecutionState.Paused))
                {
                    return;
                }

                // This is reached after an abort inside RunActions too, so listeners get
                // ExecutionAborted followed by ExecutionFinished.
                Clear();
                Status = ExecutionState.Finished;
                OnExecutionFinished();
            }
        }

        private void OnExecutionAborted()
        {
            // Copying the delegate before the null check avoids a null call if the last handler
            // unsubscribes in between.
            var handler = ExecutionAborted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            statusManager.ActiveChanged -= OnPnrAssistManagerActiveChanged;
        }

        private void OnExecutionFinished()
        {
            var handler = ExecutionFinished;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            statusManager.ActiveChanged -= OnPnrAssistManagerActiveChanged;
        }

        private void OnExecutionPaused()
        {
            var handler = ExecutionPaused;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnExecutionResumed()
        {
            var handler = ExecutionResumed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnExecutionStarted()
        {
            var handler = ExecutionStarted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnPnrAssistManagerActiveChanged(object sender, EventArgs args)
        {
            PnrAssistStatusManager statusManager = sender as PnrAssistStatusManager;
            if (statusManager != null)
            {
                if (statusManager.Active)
                {
                    // Reactivation resumes and reruns the queue. Deactivation only pauses, and
                    // RunActions notices the pause before its next action.
                    Resume(statusManager.MinimizedWindowsCount > 1);
                }
                else
                {
                    Pause();
                }
            }
        }

        private void RunActions()
        {
            while (this.Any(action => action.Status == ExecutionState.Paused || action.Status == ExecutionState.Pending))
            {
                // This is checked before each action, so a Pause or Abort raised inside the
                // previous action stops the loop.
                if (!Status.Equals(ExecutionState.Started) && !Status.Equals(ExecutionState.Resumed))
                {
                    break;
                }

                SubmitAction action = this.FirstOrDefault(a => a.Status == ExecutionState.Paused || a.Status == ExecutionState.Pending);
                if (action == null)
                {
                    break;
                }

                // Every action except AddHostEntrySubmitAction gets a fresh host entry session
                // start before it executes.
                if (!(action is AddHostEntrySubmitAction))
                {
                    hostEntrySession.Start();
                }

                var result = action.Execute();
                if (!result.Result)
                {
                    // Abort only changes Status, and the loop ends at its next status check.
                    Abort();
                }
            }
        }
    }
}
