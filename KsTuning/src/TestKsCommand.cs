/*
 * Keeps the status of one command as a set of flags, an error code and an optional
 * TaskCompletionSource, and each setter raises a change notification only on a real change.
 * Waiting goes through the completion source: whoever holds it must complete it to release a
 * WaitAsync call, and Done is set to true after that. If no source is assigned, waiting finishes
 * at once and marks the command done, so the source has to be assigned before the first wait.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using System.Threading.Tasks;

namespace KsTuning
{
    public class TestKsCommand : PropertyChangedBase, IKsCommand
    {
        private TaskCompletionSource<object> taskCompletionSource;
        private bool done;
        private bool inSync;
        private bool inVelocity;
        private bool busy;
        private bool active;
        private bool commandAborted;
        private bool error;
        private KsError errorId;

        public TaskCompletionSource<object> TaskCompletionSource
        {
            get { return taskCompletionSource; }
            set
            {
                // object.Equals tolerates null on either side, so clearing a source that is
                // already null, or assigning the same instance again, raises nothing.
                if (object.Equals(taskCompletionSource, value)) return;
                taskCompletionSource = value;
                RaisePropertyChanged(nameof(TaskCompletionSource));
            }
        }
        public bool Done
        {
            get { return done; }
            set
            {
                if (done == value) return;
                done = value;
                RaisePropertyChanged(nameof(Done));
            }
        }
        public bool InSync
        {
            get { return inSync; }
            set
            {
                if (inSync == value) return;
                inSync = value;
                RaisePropertyChanged(nameof(InSync));
            }
        }
        public bool InVelocity
        {
            get { return inVelocity; }
            set
            {
                if (inVelocity == value) return;
                inVelocity = value;
                RaisePropertyChanged(nameof(InVelocity));
            }
        }
        public bool Busy
        {
            get { return busy; }
            set
            {
                if (busy == value) return;
                busy = value;
                RaisePropertyChanged(nameof(Busy));
            }
        }
        public bool Active
        {
            get { return active; }
            set
            {
                if (active == value) return;
                active = value;
                RaisePropertyChanged(nameof(Active));
            }
        }
        public bool CommandAborted
        {
            get { return commandAborted; }
            set
            {
                if (commandAborted == value) return;
                commandAborted = value;
                RaisePropertyChanged(nameof(CommandAborted));
            }
        }
        public bool Error
        {
            get { return error; }
            set
            {
                if (error == value) return;
                error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }
        public KsError ErrorId
        {
            get { return errorId; }
            set
            {
                if (errorId == value) return;
                errorId = value;
                RaisePropertyChanged(nameof(ErrorId));
            }
        }

        public void Abort()
        {
        }

        /// <summary>
        /// Runs the same steps as the parameterless overload below: it waits for the source's task,
        /// if there is one, and then sets Done.
        /// </summary>
        public async Task WaitAsync(int timeout, bool abortOnTimeout)
        {
            // If the source ends faulted or canceled, the await rethrows and Done keeps its old
            // value; a source that is never completed leaves this call pending for good.
            if (TaskCompletionSource != null)
                await TaskCompletionSource.Task;
            // Done becomes true after any successful wait, so a second wait on the same command
            // raises no further notification.
            Done = true;
        }

        public async Task WaitAsync()
        {
            if (TaskCompletionSource != null)
                await TaskCompletionSource.Task;
            Done = true;
        }
    }
}
