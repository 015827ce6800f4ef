/*
 * Tracks a command running in the runtime and turns its status into properties, change events and
 * an awaitable task. The constructor either registers a busy command with the subsystem or
 * completes the task at once. Each later UpdateProperties call compares the current status with
 * the last published snapshot, raises one event per changed flag, and completes the task once Busy
 * clears. WaitAsync and GetValueAsync await that task, and the generic subclass decodes the reply
 * bytes into T.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// A command the runtime runs asynchronously. While it is busy the subsystem's tick reads
    /// its status (with the raw reply bytes) from the runtime; each changed flag raises
    /// PropertyChanged, and the command leaves the subsystem's list once it is no longer busy.
    /// </summary>
    public class KsCommand : IKsCommand, INotifyPropertyChanged
    {
        internal BaseSubsystem _subsystem;
        internal KsCommandStatus<byte[]> _status;
        /// <summary>
        /// Completes at most once. Because TrySetResult and TrySetException ignore later attempts,
        /// both the constructor and every UpdateProperties call may try to complete it.
        /// </summary>
        internal TaskCompletionSource<object> _run = new TaskCompletionSource<object>();
        /// <summary>
        /// Snapshot of the last published status, which UpdateProperties compares against so that
        /// each change raises one event.
        /// </summary>
        private KsCommandStatus _published;

        internal KsCommand(BaseSubsystem subsystem, KsCommandStatus status)
        {
            _subsystem = subsystem;
            // A plain status is wrapped so that _status always has the byte-payload type. The
            // snapshot is built as its own object from it.
            _status = status as KsCommandStatus<byte[]> ?? new KsCommandStatus<byte[]>(status);
            _published = new KsCommandStatus<byte[]>(_status);
            // A command that has already finished at creation never joins the subsystem list. Its
            // task completes at once, with an exception if it failed or was aborted.
            if (_status.Busy)
                _subsystem.AddCommand(this);
            else
                SetCompletionSource(true, true, _status.Done);
        }

        public bool Done => _status.Done;
        public bool InSync => _status.InSync;
        public bool InVelocity => _status.InVelocity;
        public bool Busy => _status.Busy;
        public bool Active => _status.Active;
        public bool CommandAborted => _status.CommandAborted;
        public bool Error => _status.Error;
        public KsError ErrorId => _status.ErrorId;
        public int InSyncLatch => _status.InSyncLatch;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Publishes what changed since the last call; remove tells the caller that the command is
        /// no longer busy and need not be refreshed any more.
        /// </summary>
        internal void UpdateProperties(ref bool remove)
        {
            KsCommandStatus old = _published;
            _published = new KsCommandStatus<byte[]>(_status);
            // Each flag is compared separately, so one refresh can raise several events; Busy is
            // always reported last, after Done.
            if (old.InSyncLatch != _status.InSyncLatch) OnPropertyChanged(nameof(InSyncLatch));
            if (old.InSync != _status.InSync) OnPropertyChanged(nameof(InSync));
            if (old.InVelocity != _status.InVelocity) OnPropertyChanged(nameof(InVelocity));
            if (old.Active != _status.Active) OnPropertyChanged(nameof(Active));
            if (old.CommandAborted != _status.CommandAborted) OnPropertyChanged(nameof(CommandAborted));
            if (old.Error != _status.Error) OnPropertyChanged(nameof(Error));
            if (old.ErrorId != _status.ErrorId) OnPropertyChanged(nameof(ErrorId));
            if (old.Done != _status.Done) OnPropertyChanged(nameof(Done));
            if (old.Busy != _status.Busy) OnPropertyChanged(nameof(Busy));
            // The base SetCompletionSource decides from the current status alone; the three
            // transition flags are passed for overrides.
            SetCompletionSource(old.Active && !_status.Active, old.Busy && !_status.Busy, !old.Done && _status.Done);
            remove = !_status.Busy;
        }

        /// <summary>
        /// Ends the wait once the command is no longer busy: with a KsException when it failed or was
        /// aborted, otherwise normally.
        /// </summary>
        protected virtual void SetCompletionSource(bool activeChangedToFalse, bool busyChangedToFalse, bool doneChangedToTrue)
        {
            if (_status.Busy)
                return;
            // Error takes precedence over CommandAborted: a status with both set fails with its
            // own ErrorId. An abort alone fails with errUserCancelled, and a clean finish
            // completes normally.
            if (_status.Error)
                _run.TrySetException(new KsException("Command", _status.ErrorId));
            else if (_status.CommandAborted)
                _run.TrySetException(new KsException("Command", KsError.errUserCancelled));
            else
                _run.TrySetResult(false);
        }

        public async Task WaitAsync(int millisecondsTimeout, bool abortOnTimeout)
        {
            Task run = _run.Task;
            // Races the command against a timer. With a timeout of 500 ms and a command that
            // finishes at 800 ms, errTimeout is thrown at 500 ms, and the command is aborted only
            // when abortOnTimeout is set. A timeout of -1 waits without limit, as Task.Delay does.
            if (await Task.WhenAny(run, Task.Delay(millisecondsTimeout)).ConfigureAwait(false) != run)
            {
                if (abortOnTimeout)
                    Abort();
                throw new KsException("WaitAsync", KsError.errTimeout);
            }
            // Awaiting the finished task rethrows the KsException set by SetCompletionSource, so
            // failures and aborts surface here.
            await run.ConfigureAwait(false);
        }

        public Task WaitAsync()
        {
            return _run.Task;
        }

        public void Abort()
        {
            lock (_subsystem.tickLock)
            {
                if (!_status.Busy)
                    return;
                // Abort leaves _status unchanged, so CommandAborted and the task's exception
                // appear only after a later status update is published. A reply that carries an
                // error is still accepted if it also reports the command as aborted.
                KsCommandStatus status = _subsystem.aPI.AbortCommand(_status);
                if (status.ErrorId != KsError.errNoError && !status.CommandAborted)
                    throw new KsException("AbortCommand", status.ErrorId);
            }
        }
    }

    /// <summary>
    /// A command whose reply carries a value; the runtime returns it as raw bytes, read here as T.
    /// </summary>
    public class KsCommand<T> : KsCommand, IKsCommand<T>
    {
        private readonly Encoding _encoding;
        /// <summary>
        /// Taken from a typed status at construction and returned while the reply bytes are null or
        /// empty.
        /// </summary>
        private readonly T _initialValue;

        internal KsCommand(BaseSubsystem subsystem, KsCommandStatus status)
            : this(subsystem, status, Encoding.ASCII)
        {
        }

        internal KsCommand(BaseSubsystem subsystem, KsCommandStatus status, Encoding encoding)
            : base(subsystem, status)
        {
            _encoding = encoding;
            if (status is KsCommandStatus<T> typed)
                _initialValue = typed.Value;
        }

        public T Value
        {
            get
            {
                // Numbers are read from offset 0 in the machine's byte order, so the bytes 01 00
                // read as ushort give 1 on a little-endian machine. A reply shorter than the type
                // makes BitConverter throw.
                byte[] data = _status.Value;
                if (data == null || data.Length == 0)
                    return _initialValue;
                object value;
                Type type = typeof(T);
                if (type == typeof(byte[])) value = data;
                else if (type == typeof(string)) value = _encoding.GetString(data).TrimEnd('\0');
                else if (type == typeof(byte)) value = data[0];
                else if (type == typeof(sbyte)) value = unchecked((sbyte)data[0]);
                else if (type == typeof(ushort)) value = BitConverter.ToUInt16(data, 0);
                else if (type == typeof(short)) value = BitConverter.ToInt16(data, 0);
                else if (type == typeof(uint)) value = BitConverter.ToUInt32(data, 0);
                else if (type == typeof(int)) value = BitConverter.ToInt32(data, 0);
                else if (type == typeof(ulong)) value = BitConverter.ToUInt64(data, 0);
                else if (type == typeof(long)) value = BitConverter.ToInt64(data, 0);
                else if (type == typeof(float)) value = BitConverter.ToSingle(data, 0);
                else if (type == typeof(double)) value = BitConverter.ToDouble(data, 0);
                else if (type == typeof(ushort[]))
                {
                    // An odd trailing byte is dropped: 5 bytes give 2 words.
                    ushort[] words = new ushort[data.Length / 2];
                    Buffer.BlockCopy(data, 0, words, 0, words.Length * 2);
                    value = words;
                }
                else if (type == typeof(SdoObjectDescription)) value = new SdoObjectDescription(data);
                else if (type == typeof(SdoEntryDescription)) value = new SdoEntryDescription(data);
                else throw new NotSupportedException(type.Name);
                return (T)value;
            }
        }

        public async Task<T> GetValueAsync(int millisecondsTimeout, bool abortOnTimeout)
        {
            await WaitAsync(millisecondsTimeout, abortOnTimeout).ConfigureAwait(false);
            // Value is read after the wait, so it reflects the final reply; if the wait throws, no
            // value is read.
            return Value;
        }

        public async Task<T> GetValueAsync()
        {
            await WaitAsync().ConfigureAwait(false);
            return Value;
        }
    }
}
