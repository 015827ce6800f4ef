/*
 * Keeps lists of error rows in step with a snapshot of device details. UpdateRows marks every
 * known row unvisited and asks the derived HasError for each device's errors. It then creates or
 * refreshes one row per key, drops rows left unvisited and posts the added and removed rows to the
 * dispatcher. ItemsDictionary changes at once on the calling thread, while the bound Rows
 * collection changes later in UpdateUI. Each derived manager keys rows by device address and
 * reports at least one null error for a failing device: devices that are offline, devices whose
 * state differs from the master, and devices with an AL status error.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using Base = RennoLix.KINGSTAR.Base;

namespace DiagnosticTool
{
    /// <summary>
    /// TKey identifies a row and TErrorType is one error of a device. TUpdateArg is passed
    /// unchanged to HasError for each update.
    /// </summary>
    public abstract class ErrorRowManagerBase<TRow, TKey, TErrorType, TUpdateArg> : IErrorRowManager<TRow, TUpdateArg>
        where TRow : IErrorRow<TErrorType>
    {
        /// <summary>
        /// Bound collection; changed only through UpdateUI on the dispatcher.
        /// </summary>
        public SmartCollection<TRow> Rows { get; } = new SmartCollection<TRow>();
        /// <summary>
        /// Rows currently known, by key; the source of truth for which rows exist.
        /// </summary>
        protected Dictionary<TKey, TRow> ItemsDictionary { get; } = new Dictionary<TKey, TRow>();
        protected readonly IDispatcherInvoker _dispatcherInvoker;

        public ErrorRowManagerBase(IDispatcherInvoker dispatcherInvoker)
        {
            _dispatcherInvoker = dispatcherInvoker;
        }

        /// <summary>
        /// Updates the error list.
        /// </summary>
        /// <param name="devices">: list of devices.</param>
        /// <param name="arg">: arg the derived class uses to decide whether a device has any error.</param>
        public void UpdateRows(IEnumerable<DeviceDetails> devices, TUpdateArg arg)
        {
            // Every row starts unvisited so that rows not seen in this pass can be detected as
            // stale afterwards.
            foreach (TRow row in ItemsDictionary.Values)
                row.IsVisited = false;

            List<TRow> addedRows = new List<TRow>();

            foreach (DeviceDetails device in devices)
            {
                // When HasError returns false, errors may be null and is not read.
                if (!HasError(device, arg, out List<TErrorType> errors))
                    continue;

                // there might be more than one errors for a device
                foreach (TErrorType error in errors)
                {
                    // Two errors mapping to one key share a row. The second error just updates the
                    // row made for the first.
                    TKey key = GetKeyForRow(device, error);
                    if (!ItemsDictionary.TryGetValue(key, out TRow row))
                    {
                        row = CreateRow(device, error);
                        ItemsDictionary[key] = row;
                        addedRows.Add(row);
                    }
                    else
                    {
                        row.UpdateFromDevice(device, error);
                    }

                    row.IsVisited = true;
                }
            }

            // Materialized with ToList because the dictionary cannot be changed while it is being
            // enumerated.
            var toRemove = ItemsDictionary.Where(pair => !pair.Value.IsVisited).ToList();

            foreach (var pair in toRemove)
                ItemsDictionary.Remove(pair.Key);

            // The lambda captures the lists built in this pass. ItemsDictionary is read again only
            // when the dispatcher runs UpdateUI.
            _dispatcherInvoker.InvokeAsync(() => UpdateUI(addedRows, toRemove.Select(pair => pair.Value).ToList()));
        }

        /// <summary>
        /// If no rows remain, the list is cleared. If the list is empty, the new rows are appended
        /// in order. Otherwise each new row goes in front of the first row with the same address,
        /// or at index 0 when there is none (a negative index clamps to 0). Example: list [1001,
        /// 1002]; a new 1002 row goes to index 1, and a new 1005 row goes to index 0.
        /// </summary>
        protected virtual void UpdateUI(List<TRow> added, List<TRow> removed)
        {
            if (ItemsDictionary.IsEmpty())
            {
                Rows.Clear();
            }
            else if (Rows.IsEmpty())
            {
                Rows.AddRange(added);
            }
            else
            {
                foreach (var row in added)
                {
                    int index = Rows.FirstIndexMatch(a => a.DeviceAddress == row.DeviceAddress);
                    Rows.Insert(Math.Max(index, 0), row);
                }
            }

            foreach (var row in removed)
                Rows.Remove(row);
        }

        /// <summary>
        /// Must set errors to a non-empty list whenever it returns true; each entry yields one row
        /// key.
        /// </summary>
        protected abstract bool HasError(DeviceDetails device, TUpdateArg arg, out List<TErrorType> errors);

        protected abstract TRow CreateRow(DeviceDetails device, TErrorType errorType);

        protected abstract TKey GetKeyForRow(DeviceDetails device, TErrorType errorType);
    }

    public class OfflineRowManager : ErrorRowManagerBase<OfflineRow, ushort, object, object>
    {
        public OfflineRowManager(IDispatcherInvoker dispatcherInvoker) : base(dispatcherInvoker) { }

        protected override OfflineRow CreateRow(DeviceDetails device, object errorType) => new OfflineRow(device);
        protected override ushort GetKeyForRow(DeviceDetails device, object errorType) => device.Address;
        protected override bool HasError(DeviceDetails device, object arg, out List<object> errors)
        {
            // A single null entry makes UpdateRows run once for the device; the key ignores the
            // error value.
            bool offline = device.State == Base.EthercatState.ecatOffline;
            errors = offline ? new List<object>() { null } : null;

            return offline;
        }
    }

    /// <summary>
    /// Each setter raises PropertyChanged only when the value actually changes.
    /// </summary>
    public class OfflineRow : PropertyChangedBase, IErrorRow<object>
    {
        public OfflineRow(DeviceDetails device) { UpdateFromDevice(device, null); }
        public void UpdateFromDevice(DeviceDetails device, object errorType)
        {
            DeviceAddress = device.Address;
            DeviceName = device.Name;
        }

        private ushort _deviceAddress;
        public ushort DeviceAddress
        {
            get => _deviceAddress;
            private set
            {
                if (_deviceAddress == value) return;
                _deviceAddress = value;
                RaisePropertyChanged(nameof(DeviceAddress));
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            private set
            {
                if (string.Equals(_deviceName, value)) return;
                _deviceName = value;
                RaisePropertyChanged(nameof(DeviceName));
            }
        }

        /// <summary>
        /// Always the fixed localized offline text, so it never raises a change.
        /// </summary>
        public string StateDescription => KsLanguage.LAN.OFFLINE;

        private bool _isVisited;
        /// <summary>
        /// Set and cleared by the manager on every update pass.
        /// </summary>
        public bool IsVisited
        {
            get => _isVisited;
            set
            {
                if (_isVisited == value) return;
                _isVisited = value;
                RaisePropertyChanged(nameof(IsVisited));
            }
        }
    }

    public class StateMismatchManager : ErrorRowManagerBase<StateMismatchRow, ushort, object, Base.EthercatState>
    {
        public StateMismatchManager(IDispatcherInvoker dispatcherInvoker) : base(dispatcherInvoker) { }

        protected override StateMismatchRow CreateRow(DeviceDetails device, object errorType) => new StateMismatchRow(device);
        protected override ushort GetKeyForRow(DeviceDetails device, object errorType) => device.Address;
        protected override bool HasError(DeviceDetails device, Base.EthercatState masterState, out List<object> errors)
        {
            // Offline devices are excluded so that they appear only in the offline list. Example:
            // master Op with a device in SafeOp gives a row; an offline device gives none.
            bool mismatchError = device.State != masterState && device.State != Base.EthercatState.ecatOffline;
            errors = mismatchError ? new List<object> { null } : null;

            return mismatchError;
        }
    }

    public class StateMismatchRow : PropertyChangedBase, IErrorRow<object>
    {
        public StateMismatchRow(DeviceDetails device) { UpdateFromDevice(device, null); }
        public void UpdateFromDevice(DeviceDetails device, object errorType)
        {
            DeviceAddress = device.Address;
            DeviceName = device.Name;
            State = device.State;
            // Derived from State on every update, so both change together.
            StateDescription = State.ToTranslation();
        }

        private ushort _deviceAddress;
        public ushort DeviceAddress
        {
            get => _deviceAddress;
            private set
            {
                if (_deviceAddress == value) return;
                _deviceAddress = value;
                RaisePropertyChanged(nameof(DeviceAddress));
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            private set
            {
                if (string.Equals(_deviceName, value)) return;
                _deviceName = value;
                RaisePropertyChanged(nameof(DeviceName));
            }
        }

        private Base.EthercatState _state;
        public Base.EthercatState State
        {
            get => _state;
            private set
            {
                if (_state == value) return;
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        private string _stateDescription;
        public string StateDescription
        {
            get => _stateDescription;
            private set
            {
                if (string.Equals(_stateDescription, value)) return;
                _stateDescription = value;
                RaisePropertyChanged(nameof(StateDescription));
            }
        }

        private bool _isVisited;
        public bool IsVisited
        {
            get => _isVisited;
            set
            {
                if (_isVisited == value) return;
                _isVisited = value;
                RaisePropertyChanged(nameof(IsVisited));
            }
        }
    }

    public class ErrorCodeManager : ErrorRowManagerBase<ErrorCodeRow, ushort, object, object>
    {
        public ErrorCodeManager(IDispatcherInvoker dispatcherInvoker) : base(dispatcherInvoker) { }

        protected override ErrorCodeRow CreateRow(DeviceDetails device, object errorType) => new ErrorCodeRow(device);
        protected override ushort GetKeyForRow(DeviceDetails device, object errorType) => device.Address;
        protected override bool HasError(DeviceDetails device, object arg, out List<object> errors)
        {
            // The error list is the same single-null list used by the other managers.
            bool error = device.AlStatusError;
            errors = error ? new List<object>() { null } : null;

            return error;
        }
    }

    public class ErrorCodeRow : PropertyChangedBase, IErrorRow<object>
    {
        public ErrorCodeRow(DeviceDetails device) { UpdateFromDevice(device, null); }
        public void UpdateFromDevice(DeviceDetails device, object errorType)
        {
            DeviceAddress = device.Address;
            DeviceName = device.Name;
            // Code and description are copied from the device's AL status on each refresh.
            ErrorCode = device.AlStatusCode;
            ErrorDescription = device.AlStatusErrorDescription;
        }

        private ushort _deviceAddress;
        public ushort DeviceAddress
        {
            get => _deviceAddress;
            private set
            {
                if (_deviceAddress == value) return;
                _deviceAddress = value;
                RaisePropertyChanged(nameof(DeviceAddress));
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            private set
            {
                if (string.Equals(_deviceName, value)) return;
                _deviceName = value;
                RaisePropertyChanged(nameof(DeviceName));
            }
        }

        private ushort _errorCode;
        public ushort ErrorCode
        {
            get => _errorCode;
            private set
            {
                if (_errorCode == value) return;
                _errorCode = value;
                RaisePropertyChanged(nameof(ErrorCode));
            }
        }

        private string _errorDescription;
        public string ErrorDescription
        {
            get => _errorDescription;
            private set
            {
                if (string.Equals(_errorDescription, value)) return;
                _errorDescription = value;
                RaisePropertyChanged(nameof(ErrorDescription));
            }
        }

        private bool _isVisited;
        public bool IsVisited
        {
            get => _isVisited;
            set
            {
                if (_isVisited == value) return;
                _isVisited = value;
                RaisePropertyChanged(nameof(IsVisited));
            }
        }
    }
}
