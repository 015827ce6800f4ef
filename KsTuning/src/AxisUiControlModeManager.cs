/*
 * Works out which of the simplified position, velocity and torque modes the axis supports, and
 * tracks the one the UI has selected, raising change notifications for the bindings. The supported
 * list is computed once, in the constructor. An offline axis takes it from the subsystem's Torque
 * flag and Access mode. An online axis maps each of its own control modes through
 * SimpleControlModeHelper. The first supported mode becomes the initial selection. The selection
 * can later be set to any enum value, so the Is…Supported properties let the UI flag modes the
 * axis cannot use.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public sealed class AxisUiControlModeManager : PropertyChangedBase, IAxisUiControlModeManager
    {
        private IAxisModel _axis;
        private ISubsystemInfo _subsystemInfo;

        public AxisUiControlModeManager(IAxisModel axis, ISubsystemInfo subsystemInfo)
        {
            _axis = axis;
            _subsystemInfo = subsystemInfo;

            updateAvailableControlModes();
            // If no mode is available, First throws and construction fails.
            SelectedSimpleControlMode = AvailableSimpleControlModes.First();
        }

        public IEnumerable<BindingItem> SimpleControlModeValues
        {
            get
            {
                // Lists every SimpleControlMode value, not just the supported ones.
                return Enum.GetValues(typeof(SimpleControlMode)).Cast<SimpleControlMode>().Select(d => EnumBindingHelper.ToBindingItem(d));
            }
        }

        public BindingItem SelectedSimpleControlMode
        {
            get { return _SelectedSimpleControlMode; }
            set
            {
                // Setting the current item again raises nothing. Otherwise all derived flags are
                // raised before the property itself.
                if (EqualityComparer<BindingItem>.Default.Equals(_SelectedSimpleControlMode, value)) {
                    return;
                }
                _SelectedSimpleControlMode = value;
                RaisePropertyChanged(nameof(SelectedSimpleControlModeVal));
                RaisePropertyChanged(nameof(IsPositionModeSelected));
                RaisePropertyChanged(nameof(IsVelocityModeSelected));
                RaisePropertyChanged(nameof(IsTorqueModeSelected));
                RaisePropertyChanged(nameof(IsSelectedModeSupported));
                RaisePropertyChanged(nameof(SelectedSimpleControlMode));
            }
        }

        public SimpleControlMode SelectedSimpleControlModeVal
        {
            get
            {
                return (SimpleControlMode)SelectedSimpleControlMode.Value;
            }
        }

        public IEnumerable<BindingItem> AvailableSimpleControlModes
        {
            get
            {
                return _availableSimpleControlModeVals.Select(d => EnumBindingHelper.ToBindingItem(d));
            }
        }

        public void SetSelectedSimpleControlMode(SimpleControlMode mode)
        {
            // Searches all enum values rather than the supported ones, so an unsupported mode can
            // be selected. Single throws if the value is not a defined member.
            SelectedSimpleControlMode = SimpleControlModeValues.Single(d => (SimpleControlMode)d.Value == mode);
        }

        public bool IsPositionModeSelected
        {
            get
            {
                return SelectedSimpleControlModeVal == SimpleControlMode.Position;
            }
        }

        public bool IsVelocityModeSelected
        {
            get
            {
                return SelectedSimpleControlModeVal == SimpleControlMode.Velocity;
            }
        }

        public bool IsTorqueModeSelected
        {
            get
            {
                return SelectedSimpleControlModeVal == SimpleControlMode.Torque;
            }
        }

        public bool IsPositionModeSupported
        {
            get
            {
                return _availableSimpleControlModeVals.Contains(SimpleControlMode.Position);
            }
        }

        public bool IsVelocityModeSupported
        {
            get
            {
                return _availableSimpleControlModeVals.Contains(SimpleControlMode.Velocity);
            }
        }

        public bool IsTorqueModeSupported
        {
            get
            {
                return _availableSimpleControlModeVals.Contains(SimpleControlMode.Torque);
            }
        }

        public bool IsSelectedModeSupported
        {
            get
            {
                return _availableSimpleControlModeVals.Contains(SelectedSimpleControlModeVal);
            }
        }

        #region private

        private void updateAvailableControlModes()
        {
            var vals = new List<SimpleControlMode>();
            // Offline example: Torque on and Access Shared give [Torque, Velocity], and Torque
            // becomes the first selection. Private or PrivatePositionControl access adds Position
            // instead of Velocity.
            if (_axis.IsOffline) {
                // 扭矩／力模式
                if (_subsystemInfo.Torque) {
                    vals.Add(SimpleControlMode.Torque);
                }

                // share or shared posC
                if (_subsystemInfo.Access == AccessMode.Private || _subsystemInfo.Access == AccessMode.PrivatePositionControl) {
                    vals.Add(SimpleControlMode.Position);
                }

                // share or shared velC
                if (_subsystemInfo.Access == AccessMode.PrivateVelocityControl || _subsystemInfo.Access == AccessMode.Shared) {
                    vals.Add(SimpleControlMode.Velocity);
                }
            } else {
                // Several online modes can map to the same simple mode. Only the first occurrence
                // is kept, in the axis's original order.
                foreach (var mode in _axis.AvailableControlModes) {
                    SimpleControlMode simple = SimpleControlModeHelper.ToSimpleControlMode(mode);
                    if (!vals.Contains(simple)) {
                        vals.Add(simple);
                    }
                }
            }
            _availableSimpleControlModeVals = vals;
        }


        BindingItem _SelectedSimpleControlMode;

        /// <summary>
        /// Assigned only by updateAvailableControlModes.
        /// </summary>
        IEnumerable<SimpleControlMode> _availableSimpleControlModeVals;

        #endregion
    }
}
