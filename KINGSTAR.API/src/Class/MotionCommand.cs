using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// A motion function block run from the host: RunCommandAsync calls the block's CommandSpecificAction every
    /// poll with the same queue index, as a PLC calls a function block every cycle, and publishes its outputs,
    /// until the action returns false (done, aborted or in error). The command is Busy from RunCommandAsync
    /// until then; Abort and ResetCommand end it early through CommandSpecificAbort.
    /// </summary>
    public abstract class MotionCommand : INotifyPropertyChanged
    {
        /// <summary>Milliseconds between two calls of the block.</summary>
        private const int PollInterval = 10;

        internal readonly BaseSubsystem container;
        private readonly object _lock = new object();
        private CancellationTokenSource _run = new CancellationTokenSource();
        private int _queueIndex;
        private bool _busy;
        private bool _active;
        private bool _commandAborted;
        private bool _error;
        private ushort _errorId;

        protected MotionCommand(BaseSubsystem container)
        {
            this.container = container;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        public bool Busy { get => _busy; private set => Set(ref _busy, value, "Busy"); }

        public bool Active { get => _active; private set => Set(ref _active, value, "Active"); }

        public bool CommandAborted { get => _commandAborted; private set => Set(ref _commandAborted, value, "CommandAborted"); }

        public bool Error { get => _error; private set => Set(ref _error, value, "Error"); }

        public ushort ErrorId { get => _errorId; private set => Set(ref _errorId, value, "ErrorId"); }

        /// <summary>
        /// Starts the block with a new queue index; the task ends when the block stops being called.
        /// </summary>
        public Task RunCommandAsync()
        {
            CancellationToken token;
            lock (_lock)
            {
                if (Busy)
                    throw new InvalidOperationException("The command is already running");
                _run = new CancellationTokenSource();
                token = _run.Token;
                _queueIndex = 0;
                Active = false;
                CommandAborted = false;
                Error = false;
                ErrorId = 0;
                Busy = true;
            }
            return Task.Run(async () =>
            {
                bool again = true;
                while (again)
                {
                    lock (_lock)
                    {
                        if (token.IsCancellationRequested)
                            return;
                        bool busy = false, active = false, commandAborted = false, error = false;
                        ushort errorId = 0;
                        try
                        {
                            again = CommandSpecificAction(ref _queueIndex, ref busy, ref active, ref commandAborted, ref error, ref errorId);
                        }
                        finally
                        {
                            Active = active;
                            CommandAborted = commandAborted;
                            Error = error;
                            ErrorId = errorId;
                            Busy = again;
                        }
                    }
                    if (again)
                        await Task.Delay(PollInterval).ConfigureAwait(false);
                }
            });
        }

        /// <summary>Stops calling the block and aborts what it started.</summary>
        public void Abort()
        {
            lock (_lock)
            {
                if (!Busy)
                    return;
                _run.Cancel();
                bool done = false, error = false;
                ushort errorId = 0;
                CommandSpecificAbort(_queueIndex, ref done, ref error, ref errorId);
                Busy = false;
                Active = false;
                CommandAborted = done;
                Error = error;
                ErrorId = errorId;
            }
        }

        /// <summary>Aborts the block if it runs and clears its outputs, so that the command can run again.</summary>
        public virtual void ResetCommand()
        {
            Abort();
            lock (_lock)
            {
                _queueIndex = 0;
                CommandAborted = false;
                Error = false;
                ErrorId = 0;
            }
        }

        internal abstract void CommandSpecificAbort(int queueIndex, ref bool done, ref bool error, ref ushort errorId);

        /// <summary>One call of the block; false once it need not be called again.</summary>
        internal abstract bool CommandSpecificAction(ref int queueIndex, ref bool busy, ref bool active, ref bool commandAborted, ref bool error, ref ushort errorId);
    }
}
