/*
 * Presents one motion axis to the UI. It wraps an IAxisModel and its IAxisConfig, mirrors their
 * online state, index and name into its own notifying properties, and derives a single DeviceState
 * and several button-enable flags from the axis. The constructor's BindProperty and
 * LinkChanedNotification calls matter: the mirrored properties have protected setters that nothing
 * else in this class assigns, and the computed flags have no setters at all. The commands call the
 * model's async operations directly.
 */
using System;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public class AxisVM : ModuleVM, IAxisVM
    {
        private readonly IAxisModel _axis;

        public AxisVM(IAxisModel axis, IAxisConfig axisConfig)
            : base(axisConfig.Index)
        {
            _axis = axis;
            // Set only here, from AppConfig.IsAxelOffline. The private setter is used nowhere
            // else, so this value does not track later changes to that flag.
            IsDevicePanelVisible = !AppConfig.IsAxelOffline;
            ModuleConfig = axisConfig;
            Module = axis;


            this.BindProperty(_axis, "IsOnline", "IsOnline");
            this.BindProperty(_axis, "IsOffline", "IsOffline");
            this.BindProperty(axisConfig, "IndexConfigVal", "Index");
            this.BindProperty(axisConfig, "CustomNameConfigVal", "CustomName");

            // The three button flags below are getters over _axis.State with no setter, so they
            // cannot raise notices themselves. They are listed here against the State property of
            // _axis.
            this.LinkChanedNotification(_axis, "State", "IsResetAlarmButtonEnabled", "IsEnableAxisButtonEnabled",
                "IsResetPositionButtonEnabled");
            // DeviceState reads all four listed axis properties, so each is named here as a source
            // for it.
            this.LinkChanedNotification(_axis, new[] {"IsOffline", "IsAlarming", "IsRunning", "PowerOn"},
                "DeviceState");

        }

        public override bool IsAxis => true;

        private bool _isOnline__;

        public override bool IsOnline
        {
            get { return _isOnline__; }
            protected set
            {
                if (_isOnline__ == value) return;
                _isOnline__ = value;
                RaisePropertyChanged();
            }
        }

        private bool _isOffline__;

        public override bool IsOffline
        {
            get { return _isOffline__; }
            protected set
            {
                if (_isOffline__ == value) return;
                _isOffline__ = value;
                RaisePropertyChanged();
            }
        }

        private int _index__;

        public override int Index
        {
            get { return _index__; }
            protected set
            {
                if (_index__ == value) return;
                _index__ = value;
                RaisePropertyChanged();
            }
        }

        private string _customName__;

        public override string CustomName
        {
            get { return _customName__; }
            protected set
            {
                // Because the comparison is ordinal, a change of letter case counts as a change.
                // Null to null counts as equal, so it raises no notice.
                if (String.Equals(_customName__, value, StringComparison.Ordinal)) return;
                _customName__ = value;
                RaisePropertyChanged();
            }
        }

        private bool _isDevicePanelVisible;

        public bool IsDevicePanelVisible
        {
            get { return _isDevicePanelVisible; }
            private set
            {
                if (_isDevicePanelVisible == value) return;
                _isDevicePanelVisible = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The checks run in priority order and the first match wins. An axis that is both offline
        /// and alarming reports Offline, and one that is alarming while running reports Alarming.
        /// Only an axis that is neither offline, alarming nor running falls through to PoweredOn or
        /// PoweredOff, chosen by PowerOn.
        /// </summary>
        public override DeviceState DeviceState
        {
            get
            {
                if (_axis.IsOffline) return KsTuning.DeviceState.Offline;

                if (_axis.IsAlarming) return KsTuning.DeviceState.Alarming;

                if (_axis.IsRunning) return KsTuning.DeviceState.Running;

                return _axis.PowerOn ? KsTuning.DeviceState.PoweredOn : KsTuning.DeviceState.PoweredOff;
            }
        }


        /// <summary>
        /// True only in the Initializiation state. IsEnableAxisButtonEnabled is its exact negation,
        /// so for any State exactly one of those two buttons is enabled.
        /// </summary>
        public bool IsResetAlarmButtonEnabled => _axis.State == MC_AxisStatus.Initializiation;

        private RelayCommand _resetAlarmCommand;
        /// <summary>
        /// Built on first read and reused after that. With no CanExecute predicate the command is
        /// always executable, so enabling rests on IsResetAlarmButtonEnabled alone.
        /// </summary>
        public RelayCommand ResetAlarmCommand => _resetAlarmCommand ??
                                                (_resetAlarmCommand = new RelayCommand(
                                                    () => _axis.ResetAsync()));

        public bool IsEnableAxisButtonEnabled => _axis.State != MC_AxisStatus.Initializiation;

        private RelayCommand _enableMotorCommand;
        /// <summary>
        /// Toggles power by requesting the opposite of the current PowerOn; for example, PowerOn
        /// true sends false.
        /// </summary>
        public RelayCommand EnableAxisCommand => _enableMotorCommand ??
                                                 (_enableMotorCommand = new RelayCommand(
                                                     () =>
                                                         _axis.PowerAsync(!_axis.PowerOn, true, true)));

        /// <summary>
        /// Allowed in three states only: Standstill, Discrete and Initializiation. Any other State
        /// disables position reset.
        /// </summary>
        public bool IsResetPositionButtonEnabled
            => _axis.State == MC_AxisStatus.Standstill || _axis.State == MC_AxisStatus.Discrete ||
               _axis.State == MC_AxisStatus.Initializiation;

        private RelayCommand _resetPositionCommand;

        /// <summary>
        /// Requests position 0 from the axis through SetPositionAsync.
        /// </summary>
        public RelayCommand ResetPositionCommand => _resetPositionCommand ??
                                                    (_resetPositionCommand = new RelayCommand(
                                                        () => _axis.SetPositionAsync(0, false)));
    }
}
