/*
 * Exposes one axis model and its configuration as a bindable module view-model with status, device
 * state and three commands. The constructor links view-model properties to axis and config
 * properties through SyncFromSource calls. The protected setters store a value and raise
 * PropertyChanged only when it differs. Button-enabled flags and DeviceState have no backing
 * field; they are recomputed from the axis on each read. Registrations in the constructor re-raise
 * their notifications when the axis properties they read change. Commands are created lazily on
 * first access and log any exception they catch instead of rethrowing it.
 */
using RennoLix.KINGSTAR.Base;
using System;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System.Reflection;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisVM : ModuleVM, IAxisVM
    {
        /// <summary>
        /// One logger shared by all instances, named after the declaring type found through
        /// reflection.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        private readonly IAxisConfig _axisConfig;
        private readonly IAxisModel _axis;

        private bool _isOnline;
        private bool _isOffline;
        private int _index;
        private int _aliasActual;
        private int _aliasConfig;
        private string _customName;
        private bool _isDevicePanelVisible;


        /// <summary>
        /// The base constructor receives the axis slave and the configured index and alias before
        /// the fields here are set. Module and ModuleConfig are then pointed at the same axis and
        /// config objects this class reads.
        /// </summary>
        public AxisVM(IAxisModel axis, IAxisConfig axisConfig, IRenameModuleDialogueService renameModuleDialogueService, IFoeUploadDialogueService foeUploadDialogueService, IFoeDonwloadDialogueService foeDonwloadDialogueService, IWindowService windowService, IConfiguration configuration)
            : base(axis.Slave, axisConfig.Index, axisConfig.Alias, renameModuleDialogueService, foeUploadDialogueService, foeDonwloadDialogueService, windowService)
        {
            _axis = axis;
            // The device panel is visible only when the configuration does not report the axis as
            // offline. It is set once and is never recomputed.
            IsDevicePanelVisible = !configuration.IsAxelOffline;
            _axisConfig = axisConfig;
            ModuleConfig = axisConfig;
            Module = axis;


            // Links are keyed by property-name strings, so renaming a property on either side
            // breaks the link without a compile error.
            this.SyncFromSource("IsOnline", _axis, "IsOnline");
            this.SyncFromSource("IsOffline", _axis, "IsOffline");
            this.SyncFromSource("Index", axisConfig, "IndexConfigVal");

            this.SyncFromSource("AliasActual", axisConfig, "AliasActualVal");
            this.SyncFromSource("AliasConfig", axisConfig, "AliasConfigVal");
            this.SyncFromSource("CustomName", axisConfig, "CustomNameConfigVal");

            // Both button flags read State or IsAlarming, so a change to either re-raises both
            // names for the view to re-query.
            this.RaiseNotificationWhenValueChanged(_axis, new[] { "State", "IsAlarming" }, new[] { "IsResetAlarmButtonEnabled", "IsResetPositionButtonEnabled" });
            this.RaiseNotificationWhenValueChanged(_axis, "IsAlarming", "IsEnableAxisButtonEnabled");
            this.RaiseNotificationWhenValueChanged(_axis, new[] { "IsOffline","IsAlarming","IsRunning","PowerOn" }, "DeviceState");
        }

        public override bool IsAxis
        {
            get { return true; }
        }

        /// <summary>
        /// This and the following overrides skip the notification when the value is unchanged, so
        /// repeated syncs of the same value cause no extra UI updates.
        /// </summary>
        public override bool IsOnline
        {
            get { return _isOnline; }
            protected set
            {
                if (_isOnline == value)
                    return;
                _isOnline = value;
                RaisePropertyChanged(nameof(IsOnline));
            }
        }

        public override bool IsOffline
        {
            get { return _isOffline; }
            protected set
            {
                if (_isOffline == value)
                    return;
                _isOffline = value;
                RaisePropertyChanged(nameof(IsOffline));
            }
        }

        public override int Index
        {
            get { return _index; }
            protected set
            {
                if (_index == value)
                    return;
                _index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }

        public override int AliasActual
        {
            get { return _aliasActual; }
            protected set
            {
                if (_aliasActual == value)
                    return;
                _aliasActual = value;
                RaisePropertyChanged(nameof(AliasActual));
            }
        }

        public override int AliasConfig
        {
            get { return _aliasConfig; }
            protected set
            {
                if (_aliasConfig == value)
                    return;
                _aliasConfig = value;
                RaisePropertyChanged(nameof(AliasConfig));
            }
        }

        public override string CustomName
        {
            get { return _customName; }
            protected set
            {
                // The static string.Equals accepts null on either side, so null to null is treated
                // as no change.
                if (string.Equals(_customName, value))
                    return;
                _customName = value;
                RaisePropertyChanged(nameof(CustomName));
            }
        }

        public bool IsDevicePanelVisible
        {
            get { return _isDevicePanelVisible; }
            private set
            {
                if (_isDevicePanelVisible == value)
                    return;
                _isDevicePanelVisible = value;
                RaisePropertyChanged(nameof(IsDevicePanelVisible));
            }
        }

        /// <summary>
        /// The checks run in a fixed priority order. In manual or not-set mode only IsOp matters,
        /// so an alarming axis in manual mode with IsOp true still reports Connected. Otherwise
        /// Offline wins over Alarming, which wins over Running, then power decides. For example, an
        /// axis that is alarming and running reports Alarming.
        /// </summary>
        public override DeviceState DeviceState
        {
            get
            {
                if (_axis.IsInManualOrNotSetMode) 
                {
                    return _axis.IsOp ? DeviceState.Connected : DeviceState.Offline;
                }
                else
                {
                    if (_axis.IsOffline) return DeviceState.Offline;
                    if (_axis.IsAlarming) return DeviceState.Alarming;
                    if (_axis.IsRunning) return DeviceState.Running;

                    return _axis.PowerOn ? DeviceState.PoweredOn : DeviceState.PoweredOff;
                }              
            }
        }

        #region ResetAlarm

        public bool IsResetAlarmButtonEnabled
        {
            get { return _axis.IsAlarming; }
        }

        private RelayCommand _resetAlarmCommand;
        public RelayCommand ResetAlarmCommand
        {
            get
            {
                // The command is built on first access and the same instance is returned
                // afterwards, so bindings keep one command object.
                return _resetAlarmCommand ??
                       (_resetAlarmCommand = new RelayCommand(() =>
                       {
                           try
                           {
                               // The returned task is discarded, so the handler does not wait for
                               // the reset. The catch sees only exceptions thrown synchronously by
                               // Reset or WaitAsync, not failures of the task itself.
                               _ = _axis.Reset().WaitAsync(6000,true);
                           }
                           catch (Exception ex)
                           {
                               _logger.Error(ex.ToString());
                           }
                       }));
            }
        }

        #endregion

        public bool IsEnableAxisButtonEnabled
        {
            get
            {
                return !_axis.IsAlarming;
            }
        }

        private RelayCommand _enableMotorCommand;
        public RelayCommand EnableAxisCommand
        {
            get
            {
                return _enableMotorCommand ??
                       (_enableMotorCommand = new RelayCommand(async () =>
                       {
                           try
                           {
                               // Power toggles the current state: with PowerOn false it is called
                               // with true, and with PowerOn true it is called with false. The
                               // timeout comes from AppConfig.
                               await _axis.Power(!_axis.PowerOn, true, true).WaitAsync(AppConfig.PowerAxisTimeoutInMillisecond,true);
                           }
                           catch (Exception ex)
                           {
                               _logger.Error(ex.ToString());
                           }
                       }));
            }
        }

        public bool IsResetPositionButtonEnabled
        {
            get
            {
                // Enabled only when not alarming and State is axisMotionError or axisStandStill.
                // For example, a standstill axis without an alarm enables it, while any other
                // state disables it.
                return !_axis.IsAlarming && (_axis.State == AxisState.axisMotionError || _axis.State == AxisState.axisStandStill);
            }
        }

        private RelayCommand _resetPositionCommand;
        public RelayCommand ResetPositionCommand
        {
            get
            {
                return _resetPositionCommand ??
                       (_resetPositionCommand = new RelayCommand(() =>
                       {
                           try
                           {
                               // Applies a position offset of 0 with the second argument false.
                               // The call is synchronous, so the catch covers its failures.
                               _axis.SetPositionOffset(0, false);
                           }
                           catch (Exception ex)
                           {
                               _logger.Error(ex.ToString());
                           }
                       }));
            }
        }
    }
}
