/*
 * Keeps two UI selections for one axis: an axis mode and a simple control mode (Position, Velocity
 * or Torque). The simple modes offered are worked out once in the constructor. When the axis is
 * offline they come from the subsystem access mode, and when it is online they come from the
 * axis's own control modes. A new axis mode choice is pushed to the axis, then stored in the axis
 * config; if that fails, the selection is flipped back. Config changes flow back into the
 * selection under _isUpdateFromConfig so they are not pushed again, while a simple mode change
 * only broadcasts SelectedUiControlModeChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// This class manages selected control mode for the Control UI element.
    /// It also listens on property "SelectedSimpleControlMode", and will send a message to the control area
    /// when that changes.
    /// </summary>
    public sealed class AxisUiControlModeManager : PropertyChangedBase, IAxisUiControlModeManager
    {
        private readonly IAxisModel _axis;
        private readonly IAxisConfig _axisConfig;
        private readonly IControlModeSwitcher _controlModeSwitcher;
        private readonly ISubsystemModel _subsystemInfo;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly ILicenseStore _licenseStore;
        private BindingItem _selectedAxisMode;
        /// <summary>
        /// True only while sync copies a config value into the selection;
        /// UpdateByRuntimeSelectedAxisMode returns early while it is set, so a config change is not
        /// written back to the axis or the config.
        /// </summary>
        private bool _isUpdateFromConfig;
        private BindingItem _selectedSimpleControlMode;
        /// <summary>
        /// Filled by updateAvailableControlModes and null before that, so every member reading it
        /// depends on the constructor having called that method first.
        /// </summary>
        private IEnumerable<SimpleControlMode> _availableSimpleControlModeVals;
        public AxisUiControlModeManager(IAxisModel axis, IAxisConfig axisConfig, IControlModeSwitcher controlModeSwitcher, ISubsystemModel subsystemInfo, IKMessageBoxService kMessageBoxService, ILicenseStore licenseStore)
        {
            _axis = axis;
            _axisConfig = axisConfig;
            _controlModeSwitcher = controlModeSwitcher;
            _subsystemInfo = subsystemInfo;
            _kMessageBoxService = kMessageBoxService;
            _licenseStore = licenseStore;

            // Must run before the next statement, which reads AvailableSimpleControlModes built
            // from this list.
            updateAvailableControlModes();

            // With an empty list the fallback is Position even though it is not supported, so
            // IsSelectedModeSupported starts out false.
            SelectedSimpleControlMode = AvailableSimpleControlModes.Count() > 0 ? AvailableSimpleControlModes.First() : SimpleControlMode.Position.ToBindingItem();
            SyncConfigToAxisModeUiSelection();

            // Both initial selections above are made before this handler is attached, so
            // construction sends no message and never tries to switch the axis mode.
            PropertyChanged += async (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(SelectedSimpleControlMode):
                        Messenger.Default.Send(new SelectedUiControlModeChanged());
                        break;
                    case nameof(SelectedAxisModeVal):
                        await UpdateByRuntimeSelectedAxisMode();
                        break;
                }
            };
        }

        #region Axis Mode

        /// <summary>
        /// Gets the list of Axis Mode values that can be selected (basically all of them).
        /// </summary>
        public IEnumerable<BindingItem> AxisModeValues => Enum.GetValues(typeof(AxisMode)).OfType<AxisMode>().Select(a => a.ToBindingItem());

        /// <summary>
        /// Gets or sets the value of the selected Axis Mode.
        /// </summary>
        public BindingItem SelectedAxisMode
        {
            get => _selectedAxisMode;
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedAxisMode, value))
                    return;
                _selectedAxisMode = value;
                // SelectedAxisModeVal is raised first, so the handler that may switch the axis
                // starts before bindings on SelectedAxisMode are notified.
                RaisePropertyChanged(nameof(SelectedAxisModeVal));
                RaisePropertyChanged(nameof(SelectedAxisMode));
            }
        }

        private void SelectAxisMode(AxisMode mode)
        {
            // AxisModeValues builds an item for every AxisMode value, so First finds a match for
            // any defined mode.
            SelectedAxisMode = AxisModeValues.First(m => (AxisMode)m.Value == mode);
        }
        private AxisMode SelectedAxisModeVal => (AxisMode)SelectedAxisMode.Value;

        private async Task UpdateByRuntimeSelectedAxisMode()
        {
            // This check runs before the first await, so it still sees the flag set when the
            // change came from sync.
            if (_isUpdateFromConfig)
                return;

            // If the axis already runs a control mode matching the selection, no switch is
            // attempted and only the config is written.
            if (!SelectedAxisModeVal.IsMatch(_axis.ControlMode))
            {
                var selectedControlMode = SelectedAxisModeVal.GetControlModeForAxisMode(_axis.AvailableControlModes);
                var result = await SetControlModeBySelectedAxisMode(selectedControlMode);
                if (result == false)
                {
                    // The revert goes through the SelectedAxisMode setter again, so this method
                    // runs once more for the reverted mode.
                    await RevertUiSelection();
                    return;
                }
            }

            // Reached only when the axis already matched or the switch succeeded, so the config
            // never records a mode whose switch returned false.
            _axisConfig.SetAxisModeConfigValue(SelectedAxisModeVal);
        }

        private async Task<bool> SetControlModeBySelectedAxisMode(McControlMode? targetControlMode)
        {
            // A null target means the selected axis mode has no matching mode among the axis's
            // available control modes; the dialog distinguishes a missing motion license from a
            // licensed axis that simply lacks a suitable mode.
            if (targetControlMode == null)
            {
                if (!_licenseStore.CurrentLicenses.IsMotionLevelLargerThanZero)
                {
                    _kMessageBoxService.ShowDialogue(LAN.NO_MOTION_LICENSE);
                }
                else
                {
                    _kMessageBoxService.ShowDialogue(LAN.NO_MOTION_MODE_AVAILABLE);
                }
                return false;
            }
            // Online, the switcher decides and may ask the user; a false result keeps the current
            // mode and leads to a revert. Offline, the mode is set directly and awaited.
            if (_axis.IsOnline)
            {
                if(await _controlModeSwitcher.AskToSwitchControlModeIfNecessary(_axis, targetControlMode.Value) == false)
                {
                    return false;
                }
            }
            else
            {
                await _axis.SetControlMode(targetControlMode.Value).WaitAsync();
            }
            
            return true;
        }

        private async Task RevertUiSelection()
        {
            // Runs on the application dispatcher because it changes a bound property; from Motion
            // it selects Manual, from any other mode it selects Motion.
            await Application.Current.Dispatcher.InvokeAsync(() => SelectAxisMode(SelectedAxisModeVal == AxisMode.Motion ? AxisMode.Manual : AxisMode.Motion));
        }

        private void SyncConfigToAxisModeUiSelection()
        {
            SelectAxisMode(_axisConfig.AxisMode_ConfigValue);
            // This handler stays attached to _axisConfig for as long as that object lives.
            _axisConfig.PropertyChanged += (s, e) => sync(e);

            void sync(PropertyChangedEventArgs e)
            {
                // Skipped when the selection already equals the config value, as it does right
                // after UpdateByRuntimeSelectedAxisMode writes the config, so that write does not
                // loop back.
                if (e.PropertyName == nameof(_axisConfig.AxisMode_ConfigValue)
                    && SelectedAxisModeVal != _axisConfig.AxisMode_ConfigValue)
                {
                    _isUpdateFromConfig = true;
                    SelectAxisMode(_axisConfig.AxisMode_ConfigValue);
                    _isUpdateFromConfig = false;
                }
            }
        }
        #endregion

        #region Simple Control Mode
        /// <summary>
        /// Gets the available simple modes.
        /// </summary>
        public IEnumerable<BindingItem> SimpleControlModeValues => Enum.GetValues(typeof(SimpleControlMode)).OfType<SimpleControlMode>().Select(a => a.ToBindingItem());

        public BindingItem SelectedSimpleControlMode
        {
            get => _selectedSimpleControlMode;
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedSimpleControlMode, value))
                    return;
                _selectedSimpleControlMode = value;
                // All dependent flags are raised before SelectedSimpleControlMode itself, whose
                // notification is the one that sends the message.
                RaisePropertyChanged(nameof(SelectedSimpleControlModeVal));
                RaisePropertyChanged(nameof(IsPositionModeSelected));
                RaisePropertyChanged(nameof(IsVelocityModeSelected));
                RaisePropertyChanged(nameof(IsTorqueModeSelected));
                RaisePropertyChanged(nameof(IsSelectedModeSupported));
                RaisePropertyChanged(nameof(SelectedSimpleControlMode));
            }
        }       

        /// <summary>
        /// Gets the current selected simple control mode.
        /// </summary>
        public SimpleControlMode SelectedSimpleControlModeVal => (SimpleControlMode)SelectedSimpleControlMode.Value;

        public IEnumerable<BindingItem> AvailableSimpleControlModes => _availableSimpleControlModeVals.Select(a => a.ToBindingItem());
        
        public void SetSelectedSimpleControlMode(SimpleControlMode mode)
        {
            // Single throws for a value that is not a defined SimpleControlMode; a defined but
            // unsupported mode is still accepted.
            SelectedSimpleControlMode = SimpleControlModeValues.Single(a => (SimpleControlMode)a.Value == mode);
        }

        /// <summary>
        /// Gets whether the simple mode is positioning.
        /// </summary>
        public bool IsPositionModeSelected => SelectedSimpleControlModeVal == SimpleControlMode.Position;

        /// <summary>
        /// Gets whether the simple mode is velociity.
        /// </summary>
        public bool IsVelocityModeSelected => SelectedSimpleControlModeVal == SimpleControlMode.Velocity;

        /// <summary>
        /// Gets whether the simple mode is torque.
        /// </summary>
        public bool IsTorqueModeSelected => SelectedSimpleControlModeVal == SimpleControlMode.Torque;

        /// <summary>
        /// These flags read the list fixed at construction and raise no change notification of
        /// their own.
        /// </summary>
        public bool IsPositionModeSupported => _availableSimpleControlModeVals.Contains(SimpleControlMode.Position);

        public bool IsVelocityModeSupported => _availableSimpleControlModeVals.Contains(SimpleControlMode.Velocity);

        public bool IsTorqueModeSupported => _availableSimpleControlModeVals.Contains(SimpleControlMode.Torque);

        public bool IsSelectedModeSupported => _availableSimpleControlModeVals.Contains(SelectedSimpleControlModeVal);

        private void updateAvailableControlModes()
        {
            var list = new List<SimpleControlMode>();
            // An offline axis derives its modes from the subsystem access mode: each mode that the
            // access mode maps, e.g. accessPosVelTor gives Torque, Position and Velocity.
            if(_axis.IsOffline)
            {
                if (_subsystemInfo.Access.IsTorqueEnabled())
                {
                    list.Add(SimpleControlMode.Torque);
                }

                // Position is added for every access mode except accessVel and accessTor; for
                // example, accessPos adds Position but not Velocity.
                if (_subsystemInfo.Access != KsAccessMode.accessVel && _subsystemInfo.Access != KsAccessMode.accessTor)
                {
                    list.Add(SimpleControlMode.Position);
                }

                if (_subsystemInfo.Access != KsAccessMode.accessPos && _subsystemInfo.Access != KsAccessMode.accessTor)
                {
                    list.Add(SimpleControlMode.Velocity);
                }
            }
            else
            {
                // Online, the list follows the order of _axis.AvailableControlModes, skips modes
                // with no simple equivalent and drops duplicates, so modeDirectVel and modePidVel
                // together give one Velocity.
                foreach (var mode in _axis.AvailableControlModes)
                {
                    var simpleMode = mode.ToSimpleControlMode();
                    if(simpleMode != null && list.Contains(simpleMode.Value) == false) 
                    list.Add(simpleMode.Value);
                }
            }
            
            _availableSimpleControlModeVals = list;
        }

        #endregion
    }
}
