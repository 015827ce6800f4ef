using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The device part of the channel editor: the axis or IO device, the variable logged from it
    /// and, for an IO device, the data type and byte offset in its process image. It offers the
    /// devices of the log type selected and hands its choice to ChannelModifier.
    /// </summary>
    public class DeviceSourceEditorVM : PropertyChangedBase, IDeviceLogSelection, IDeviceSourceEditorVM
    {
        private static readonly KsLogVariable[] AXIS_VARIABLES = Enum.GetValues(typeof(KsLogVariable)).Cast<KsLogVariable>()
            .Where(d => d >= KsLogVariable.logActualPosition && d <= KsLogVariable.logInterpolationJerk).ToArray();

        private static readonly KsLogVariable[] IO_VARIABLES = { KsLogVariable.logDigitalInputs, KsLogVariable.logDigitalOutputs };

        private static readonly KsLogDataType[] IO_DATA_TYPES = Enum.GetValues(typeof(KsLogDataType)).Cast<KsLogDataType>()
            .Where(d => d >= KsLogDataType.logBool && d <= KsLogDataType.logDouble).ToArray();

        private readonly IKsSlaves _slaves;
        private readonly IAxisIoEnableStatus _axisIoEnableStatus;
        private readonly ILogTypeSelection _typeSelection;

        private BindingItem? _selectedSlave;
        private BindingItem? _selectedVariable;
        private BindingItem? _selectedDataType;
        private string _offsetInput;

        /// <summary>
        /// An edited channel starts from its device, variable, data type and offset.
        /// </summary>
        public DeviceSourceEditorVM(bool isAdding, Channel channel, IKsSlaves slaves,
            IAxisIoEnableStatus axisIoEnableStatus, ILogTypeSelection typeSelection)
        {
            _slaves = slaves;
            _axisIoEnableStatus = axisIoEnableStatus;
            _typeSelection = typeSelection;

            _offsetInput = (isAdding ? 0 : channel.IoOffset).ToString();
            _selectedDataType = (isAdding ? KsLogDataType.logByte : channel.LogDataType).ToBindingItem();
            if (!isAdding && channel.SlaveInfo.HasValue)
            {
                _selectedSlave = Slaves.FirstOrDefault(d => ((SlaveInfo)d.Value).IsTheSameSlaveWith(channel.SlaveInfo));
                _selectedVariable = Variables.FirstOrDefault(d => (KsLogVariable)d.Value == channel.Variable);
            }
            resetSelectionsNotOffered();

            _typeSelection.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(ILogTypeSelection.LogTypeSelected)) return;
                resetSelectionsNotOffered();
                RaisePropertyChanged(nameof(Slaves));
                RaisePropertyChanged(nameof(Variables));
                RaisePropertyChanged(nameof(IsIoSelected));
                RaisePropertyChanged(nameof(IsValid));
            };
        }

        public bool IsIoSelected => _typeSelection.LogTypeSelected == LogType.IO;

        /// <summary>
        /// The axes for an axis channel, the IO devices for an IO channel.
        /// </summary>
        public IEnumerable<BindingItem> Slaves =>
            (_typeSelection.LogTypeSelected == LogType.Axis ? _slaves.Axes : _slaves.IoModules)
            .Select(d => new BindingItem { Text = d.DisplayText, Value = d }).ToList();

        /// <summary>
        /// An axis offers its positions, velocities, torque and following error, and its digital
        /// inputs and outputs where they are enabled; an IO device its inputs and outputs.
        /// </summary>
        public IEnumerable<BindingItem> Variables
        {
            get
            {
                if (_typeSelection.LogTypeSelected != LogType.Axis)
                {
                    return IO_VARIABLES.Select(d => d.ToBindingItem()).ToList();
                }
                var variables = AXIS_VARIABLES.ToList();
                if (_axisIoEnableStatus.IsAxisInputEnabled) variables.Add(KsLogVariable.logDigitalInputs);
                if (_axisIoEnableStatus.IsAxisOutputEnabled) variables.Add(KsLogVariable.logDigitalOutputs);
                return variables.Select(d => d.ToBindingItem()).ToList();
            }
        }

        public IEnumerable<BindingItem> DataTypes => IO_DATA_TYPES.Select(d => d.ToBindingItem()).ToList();

        public BindingItem? SelectedSlave
        {
            get { return _selectedSlave; }
            set
            {
                if (Nullable.Equals(_selectedSlave, value)) return;
                _selectedSlave = value;
                RaisePropertyChanged(nameof(Slave));
                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged();
            }
        }

        public BindingItem? SelectedVariable
        {
            get { return _selectedVariable; }
            set
            {
                if (Nullable.Equals(_selectedVariable, value)) return;
                _selectedVariable = value;
                RaisePropertyChanged(nameof(LogVariableSelected));
                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged();
            }
        }

        public BindingItem? SelectedDataType
        {
            get { return _selectedDataType; }
            set
            {
                if (Nullable.Equals(_selectedDataType, value)) return;
                _selectedDataType = value;
                RaisePropertyChanged(nameof(DataTypeSelected));
                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged();
            }
        }

        public string OffsetInput
        {
            get { return _offsetInput; }
            set
            {
                if (_offsetInput == value) return;
                _offsetInput = value;
                RaisePropertyChanged(nameof(Offset));
                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged();
            }
        }

        #region IDeviceLogSelection

        public SlaveInfo? Slave => (SlaveInfo?)_selectedSlave?.Value;

        public KsLogVariable LogVariableSelected =>
            _selectedVariable.HasValue ? (KsLogVariable)_selectedVariable.Value.Value : KsLogVariable.logNone;

        public KsLogDataType DataTypeSelected =>
            _selectedDataType.HasValue ? (KsLogDataType)_selectedDataType.Value.Value : KsLogDataType.logUnknown;

        /// <summary>
        /// Null unless the text is a whole number of at least 0.
        /// </summary>
        public int? Offset => _offsetInput.ToInt() >= 0 ? _offsetInput.ToInt() : null;

        /// <summary>
        /// A device and a variable; for an IO device also a data type and an offset.
        /// </summary>
        public bool IsValid =>
            Slave.HasValue && LogVariableSelected != KsLogVariable.logNone
            && (!IsIoSelected || (DataTypeSelected != KsLogDataType.logUnknown && Offset.HasValue));

        #endregion

        /// <summary>
        /// After the log type changes, a device or variable that is no longer offered is dropped.
        /// </summary>
        private void resetSelectionsNotOffered()
        {
            if (_selectedSlave.HasValue && !Slaves.Any(d => Equals(d.Value, _selectedSlave.Value.Value)))
                SelectedSlave = null;
            if (_selectedVariable.HasValue && !Variables.Any(d => Equals(d.Value, _selectedVariable.Value.Value)))
                SelectedVariable = null;
        }
    }
}
