/*
 * Holds the tuning tool's editable configuration for one subsystem as a set of Setting<T> objects,
 * each tracking an actual value read from the subsystem model plus a config value and an input
 * value. The constructor builds every setting with its diff and error policies, then wires three
 * event paths: subsystem model changes refresh actual values, SaveAndRestorePositionOffset config
 * changes recompute IsPositionOffsetEnabled, and every inner setting's ConfigChanged is re-raised
 * through this object's ConfigChanged. SetToDefaultValues writes fixed defaults, while
 * UpdateValuesBySubsystem copies values from the model.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SubsystemConfig : PropertyChangedBase, ISubsystemConfig
    {
        /// <summary>
        /// Step order matters here: each Setting property must be assigned before
        /// IsPositionOffsetEnabled reads SaveAndRestorePositionOffset and before
        /// WatchInnerSettingsConfigChange subscribes to the settings.
        /// </summary>
        public SubsystemConfig(
            ISubsystemConfigValidator validator,
            ISubsystemModel subsystemInfo,
            ISubsystemOnlineInfo subsystemOnlineInfo,
            IConfigToolSettings configToolSettings)
        {
            _subsystemInfo = subsystemInfo;

            // These two policy objects are built once and shared by most settings, so all of those
            // settings consult the same ISubsystemOnlineInfo instance.
            var disableDiffWhenOffline = new DisableDiffWhenOffline(subsystemOnlineInfo);
            var disableDiffWhenOfflineOrAliasNotSupported = new DisableDiffWhenOfflineOrAliasNotSupported(subsystemOnlineInfo, configToolSettings);
            var enableError = new EnableError();

            // Only the three int settings get a KNullableHelper.ToNullableInt converter plus a
            // validator method; the others pass just the two policies and a name.
            ConnectionTimeoutSecond = new Setting<int>(new DisableDiffAlways(), enableError, "ConnectionTimeoutSecond", KNullableHelper.ToNullableInt(), validator.Validate_ConnectionTimeoutSecond);
            Cycle = new Setting<double>(disableDiffWhenOffline, enableError, "Cycle");
            AutoRestart = new Setting<bool>(disableDiffWhenOffline, enableError, "AutoRestart");
            AutoRepair = new Setting<bool>(disableDiffWhenOffline, enableError, "AutoRepair");
            AutoConfig = new Setting<bool>(disableDiffWhenOffline, enableError, "AutoConfig");

            Dc = new Setting<bool>(disableDiffWhenOffline, enableError, "Dc");
            DcMasterShift = new Setting<bool>(disableDiffWhenOffline, enableError, "DcMasterShift");
            DcCheck = new Setting<bool>(disableDiffWhenOffline, enableError, "DcCheck");
            HotConnect = new Setting<bool>(disableDiffWhenOffline, enableError, "HotConnect");
            Redundancy = new Setting<bool>(disableDiffWhenOffline, enableError, "Redundancy");

            Access = new Setting<AccessModeWrapper>(disableDiffWhenOffline, enableError, "Access");
            SynchronizedControlMode = new Setting<bool>(disableDiffWhenOffline, enableError, "SynchronizedControlMode");
            AxisInput = new Setting<bool>(disableDiffWhenOffline, enableError, "AxisInput");
            AxisOutput = new Setting<bool>(disableDiffWhenOffline, enableError, "AxisOutput");
            SecondEncoder = new Setting<bool>(disableDiffWhenOffline, enableError, "SecondEncoder");
            ServerLog = new Setting<bool>(disableDiffWhenOffline, enableError, "ServerLog");
            ProfilePosition = new Setting<bool>(disableDiffWhenOffline, enableError, "ProfilePosition");
            TouchProbe = new Setting<bool>(disableDiffWhenOffline, enableError, "TouchProbe");
            ActualVelocity = new Setting<bool>(disableDiffWhenOffline, enableError, "ActualVelocity");
            ActualTorque = new Setting<bool>(disableDiffWhenOffline, enableError, "ActualTorque");
            ActualCurrent = new Setting<bool>(disableDiffWhenOffline, enableError, "ActualCurrent");
            FollowingError = new Setting<bool>(disableDiffWhenOffline, enableError, "FollowingError");
            TorqueOffset = new Setting<bool>(disableDiffWhenOffline, enableError, "TorqueOffset");

            RequestedAxisCount = new Setting<int>(disableDiffWhenOffline, enableError, "RequestedAxisCount", KNullableHelper.ToNullableInt(), validator.Validate_RequestedAxisCount);
            RequestedIoCount = new Setting<int>(disableDiffWhenOffline, enableError, "RequestedIoCount", KNullableHelper.ToNullableInt(), validator.Validate_RequestedIoCount);
            // Along with ConnectionTimeoutSecond and the two position-offset settings, this one
            // gets its own DisableDiffAlways instance instead of the shared online-dependent
            // policy.
            IsAllowedToCreateSimulatedDevices = new Setting<bool>(new DisableDiffAlways(), enableError, "IsAllowedToCreateSimulatedDevices");
            // Alias is the only setting whose diff policy also takes configToolSettings, not only
            // the online info.
            Alias = new Setting<bool>(disableDiffWhenOfflineOrAliasNotSupported, enableError, "Alias");

            // Both position-offset settings get an error policy built from configToolSettings,
            // unlike the shared EnableError instance used by every other setting.
            SaveAndRestorePositionOffset =
                new Setting<bool>(
                                  new DisableDiffAlways(),
                                  new DisableErrorWhenSaveAndRestorePositionOffsetNotSupported(configToolSettings),
                                  "SaveAndRestorePositionOffset");
            PositionOffsetFilePath =
                new Setting<string>(
                                    new DisableDiffAlways(),
                                    new DisableErrorWhenSaveAndRestorePositionOffsetNotSupported(configToolSettings),
                                    "PositionOffsetFilePath");
            // Starts as the AND of the process-cache flag and the current config value; with the
            // cache flag false it stays false whatever the setting holds.
            IsPositionOffsetEnabled = (configToolSettings.IsSaveAndRestorePositionOffsetEnabledProcessCache)
                                      && SaveAndRestorePositionOffset.ConfigValue;
            // The cache flag is read again each time the config changes. A change to the cache
            // flag alone does not trigger a recompute. Example: cache true, config false gives
            // false; once the config becomes true, ConfigChanged fires and the value becomes true.
            SaveAndRestorePositionOffset.ConfigChanged += 
                (s, e) =>
                {
                    IsPositionOffsetEnabled = (configToolSettings.IsSaveAndRestorePositionOffsetEnabledProcessCache) 
                                              && SaveAndRestorePositionOffset.ConfigValue;
                };
            // Any property change on the model, whatever its name, refreshes all mapped settings
            // but writes only their actual values, so config and input values being edited are
            // left alone.
            _subsystemInfo.PropertyChanged += (s, e) => UpdateValuesBySubsystem(true);

            // Seeds the timeout's actual, config and input values with 30; UpdateValuesBySubsystem
            // never maps this setting, so it keeps this value until something else sets it.
            ConnectionTimeoutSecond.SetActualConfigAndInput(30);

            // Runs last, so the settings are all assigned by this point, and anything raised by
            // the earlier seeding calls reaches no forwarding handler.
            WatchInnerSettingsConfigChange();
        }


        private readonly ISubsystemModel _subsystemInfo;

        /// <summary>
        /// Only stores the flag and raises PropertyChanged when it changes; nothing in this class
        /// reads it.
        /// </summary>
        public bool IsLoadingConfig
        {
            get { return _isLoadingConfig; }
            set
            {
                if (_isLoadingConfig == value)
                    return;
                _isLoadingConfig = value;
                RaisePropertyChanged(nameof(IsLoadingConfig));
            }
        }
        public Setting<int> ConnectionTimeoutSecond { get; }
        
        public Setting<double> Cycle { get; }
        public Setting<bool> AutoRestart { get; }
        public Setting<bool> AutoRepair { get; }
        public Setting<bool> AutoConfig { get; }
        
        public Setting<bool> Dc { get; }
        public Setting<bool> DcMasterShift { get; }
        public Setting<bool> DcCheck { get; }
        public Setting<bool> HotConnect { get; }
        public Setting<bool> Redundancy { get; }

        public Setting<AccessModeWrapper> Access { get; }
        public Setting<bool> SynchronizedControlMode { get; }
        public Setting<bool> AxisInput { get; }
        public Setting<bool> AxisOutput { get; }
        public Setting<bool> SecondEncoder { get; }
        public Setting<bool> ServerLog { get; }
        public Setting<bool> ProfilePosition { get; }
        public Setting<bool> TouchProbe { get; }
        public Setting<bool> ActualVelocity { get; }
        public Setting<bool> ActualTorque { get; }
        public Setting<bool> ActualCurrent { get; }
        public Setting<bool> FollowingError { get; }
        public Setting<bool> TorqueOffset { get; }

        public Setting<int> RequestedAxisCount { get; }
        public Setting<int> RequestedIoCount { get; }
        public Setting<bool> IsAllowedToCreateSimulatedDevices { get; }
        public Setting<bool> Alias { get; }

        public Setting<bool> SaveAndRestorePositionOffset { get; }
        public Setting<string> PositionOffsetFilePath { get; }

        /// <summary>
        /// The setter is private because the value is derived from configToolSettings and
        /// SaveAndRestorePositionOffset in the constructor; PropertyChanged fires only when the
        /// result actually flips.
        /// </summary>
        public bool IsPositionOffsetEnabled
        {
            get { return _isPositionOffsetEnabled; }
            private set
            {
                if (_isPositionOffsetEnabled == value)
                    return;
                _isPositionOffsetEnabled = value;
                RaisePropertyChanged(nameof(IsPositionOffsetEnabled));
            }
        }
        /// <summary>
        /// A plain settable flag with change notification; no logic in this class depends on it.
        /// </summary>
        public bool IsLoadingOffsetsToAxisEnabled
        {
            get { return _isLoadingOffsetsToAxisEnabled; }
            set
            {
                if (_isLoadingOffsetsToAxisEnabled == value)
                    return;
                _isLoadingOffsetsToAxisEnabled = value;
                RaisePropertyChanged(nameof(IsLoadingOffsetsToAxisEnabled));
            }
        }


        /// <summary>
        /// Writes config and input values only, leaving actual values as last read. Timeout 30
        /// matches the constructor seed, Cycle 0.001, counts 0, Access accessPosVel, and the offset
        /// file path an empty string.
        /// </summary>
        public void SetToDefaultValues()
        {
            ConnectionTimeoutSecond.SetConfigAndInput(30);
            
            Cycle.SetConfigAndInput(0.001);
            AutoRestart.SetConfigAndInput(true);
            AutoRepair.SetConfigAndInput(true);
            AutoConfig.SetConfigAndInput(true);
            
            Dc.SetConfigAndInput(true);
            DcMasterShift.SetConfigAndInput(true);
            DcCheck.SetConfigAndInput(false);
            HotConnect.SetConfigAndInput(false);
            Redundancy.SetConfigAndInput(false);
            ServerLog.SetConfigAndInput(true);
            
            RequestedAxisCount.SetConfigAndInput(0);
            RequestedIoCount.SetConfigAndInput(0);
            IsAllowedToCreateSimulatedDevices.SetConfigAndInput(true);
            Alias.SetConfigAndInput(false);
            
            Access.SetConfigAndInput(new AccessModeWrapper(KINGSTAR.Base.KsAccessMode.accessPosVel));
            SynchronizedControlMode.SetConfigAndInput(false);
            AxisInput.SetConfigAndInput(true);
            AxisOutput.SetConfigAndInput(true);
            SecondEncoder.SetConfigAndInput(false);

            ActualVelocity.SetConfigAndInput(false);
            ActualTorque.SetConfigAndInput(false);
            ActualCurrent.SetConfigAndInput(false);
            FollowingError.SetConfigAndInput(false);
            ProfilePosition.SetConfigAndInput(false);
            TorqueOffset.SetConfigAndInput(false);
            ProfilePosition.SetConfigAndInput(false);
            TouchProbe.SetConfigAndInput(false);;

            SaveAndRestorePositionOffset.SetConfigAndInput(false);
            PositionOffsetFilePath.SetConfigAndInput(string.Empty);
        }
        /// <summary>
        /// Pass true to refresh only what the subsystem reports, or false to also reset config and
        /// input to the model's values. ConnectionTimeoutSecond, SaveAndRestorePositionOffset and
        /// PositionOffsetFilePath are not mapped and stay untouched.
        /// </summary>
        public void UpdateValuesBySubsystem(bool updateActualValueOnly)
        {
            updateValues(Cycle, _subsystemInfo.Cycle, updateActualValueOnly);
            updateValues(AutoRestart, _subsystemInfo.AutoRestart, updateActualValueOnly);
            updateValues(AutoRepair, _subsystemInfo.AutoRepair, updateActualValueOnly);
            updateValues(AutoConfig, _subsystemInfo.AutoConfig, updateActualValueOnly);

            updateValues(Dc, _subsystemInfo.Dc, updateActualValueOnly);
            updateValues(DcMasterShift, _subsystemInfo.DcMasterShift, updateActualValueOnly);
            updateValues(DcCheck, _subsystemInfo.DcCheck, updateActualValueOnly);
            updateValues(HotConnect, _subsystemInfo.HotConnect, updateActualValueOnly);
            updateValues(Redundancy, _subsystemInfo.Redundancy, updateActualValueOnly);

            // Access is wrapped in a new AccessModeWrapper, so AccessModeWrapper must satisfy the
            // IEquatable constraint of updateValues.
            updateValues(Access, new AccessModeWrapper(_subsystemInfo.Access), updateActualValueOnly);
            updateValues(SynchronizedControlMode, _subsystemInfo.SynchronizedControlMode, updateActualValueOnly);
            updateValues(AxisInput, _subsystemInfo.AxisInput, updateActualValueOnly);
            updateValues(AxisOutput, _subsystemInfo.AxisOutput, updateActualValueOnly);
            updateValues(SecondEncoder, _subsystemInfo.SecondEncoder, updateActualValueOnly);
            updateValues(ServerLog, _subsystemInfo.ServerLog, updateActualValueOnly);
            updateValues(ProfilePosition, _subsystemInfo.ProfilePosition, updateActualValueOnly);
            updateValues(TouchProbe, _subsystemInfo.TouchProbe, updateActualValueOnly);
            updateValues(ActualVelocity, _subsystemInfo.ActualVelocity, updateActualValueOnly);
            updateValues(ActualTorque, _subsystemInfo.ActualTorque, updateActualValueOnly);
            updateValues(ActualCurrent, _subsystemInfo.ActualCurrent, updateActualValueOnly);
            updateValues(FollowingError, _subsystemInfo.FollowingError, updateActualValueOnly);
            updateValues(TorqueOffset, _subsystemInfo.TorqueOffset, updateActualValueOnly);

            // The requested counts come from the size of the model's configured collections, with
            // null counted as zero; for example four configured axes gives 4, and a null
            // collection gives 0.
            updateValues(RequestedAxisCount, _subsystemInfo.ConfiguredAxes == null ? 0 : _subsystemInfo.ConfiguredAxes.Count, updateActualValueOnly);
            updateValues(RequestedIoCount, _subsystemInfo.ConfiguredIoModules == null ? 0 : _subsystemInfo.ConfiguredIoModules.Count, updateActualValueOnly);
            updateValues(IsAllowedToCreateSimulatedDevices, _subsystemInfo.IsAllowedToCreateSimulatedDevices, updateActualValueOnly);
            updateValues(Alias, _subsystemInfo.Alias, updateActualValueOnly);
        }

        /// <summary>
        /// Picks between the two write modes: true writes only ActualValue, false calls
        /// SetActualConfigAndInput with the same value.
        /// </summary>
        private static void updateValues<T>(Setting<T> setting, T value, bool updateActualValueOnly)
            where T : System.IEquatable<T>
        {
            if (updateActualValueOnly)
                setting.ActualValue = value;
            else
                setting.SetActualConfigAndInput(value);
        }

        /// <summary>
        /// Raised once for each ConfigChanged of any inner setting, with that setting's own event
        /// args passed through.
        /// </summary>
        public event SettingConfigChangedEventHandler ConfigChanged;
        private void RaiseSettingConfigChanged(SettingConfigChangedEventArgs e)
        {
            ConfigChanged?.Invoke(this, e);
        }

        private bool _isLoadingConfig;
        private bool _isPositionOffsetEnabled;
        private bool _isLoadingOffsetsToAxisEnabled;

        /// <summary>
        /// Subscribes to the settings SettingsOwnerHelper.GetInnerSettings returns for this object
        /// at call time; no handler is ever removed.
        /// </summary>
        private void WatchInnerSettingsConfigChange()
        {
            foreach (ISettingState s in SettingsOwnerHelper.GetInnerSettings(this))
            {
                s.ConfigChanged +=
                    (s1, e) =>
                    {
                        // The sender becomes this SubsystemConfig, so listeners can tell which
                        // setting changed only from the event args.
                        RaiseSettingConfigChanged(e);
                    };
            }
        }
    }
}
