/*
 * Keeps the subsystem's settings as Setting<T> objects that track actual, configured and input
 * values, each filled from ISubsystemInfoEx. The first load sets all three values. After that,
 * each PropertyChanged on the subsystem info refreshes only the actual values, so configured and
 * input edits survive. Each inner setting's ConfigChanged event is re-raised as this object's own
 * ConfigChanged. SetToDefaultValues resets every setting while holding the configuration lock that
 * the axis download also uses.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using System;

namespace KsTuning
{
    public class SubsystemConfig : ISubsystemConfig
    {
        private ISubsystemInfoEx _subsystemInfo;

        public SubsystemConfig(ISubsystemConfigValidator validator, ISubsystemInfoEx subsystemInfo, ISubsystemOnlineInfo subsystemOnlineInfo)
        {
            _subsystemInfo = subsystemInfo;
            // One disable condition is shared by every setting except
            // IsAllowedToCreateSimulatedDevices, which uses DisableDiffAlways instead.
            var disableCondition = new DisableDiffWhenOffline(subsystemOnlineInfo);

            Cycle = new Setting<CycleTimeWrapper>(disableCondition, "Cycle");
            AutoRestart = new Setting<bool>(disableCondition, "AutoRestart");
            AutoRepair = new Setting<bool>(disableCondition, "AutoRepair");
            AutoConfig = new Setting<bool>(disableCondition, "AutoConfig");
            DcMasterShift = new Setting<bool>(disableCondition, "DcMasterShift");
            DcCheck = new Setting<bool>(disableCondition, "DcCheck");
            Access = new Setting<AccessModeWrapper>(disableCondition, "Access");
            Torque = new Setting<bool>(disableCondition, "Torque");
            SynchronizedControlMode = new Setting<bool>(disableCondition, "SynchronizedControlMode");
            ServoInput = new Setting<bool>(disableCondition, "ServoInput");
            ServoOutput = new Setting<bool>(disableCondition, "ServoOutput");
            InternalPosition = new Setting<bool>(disableCondition, "InternalPosition");
            Verbosity = new Setting<bool>(disableCondition, "Verbosity");
            // Only the two count settings take a text converter and a validator method. The
            // validator limits them to 0 up to the axis and GalvoDor maximums.
            RequestedAxisCount = new Setting<int>(disableCondition, "RequestedAxisCount", KNullableHelper.ToNullableInt(), validator.Validate_RequestedAxisCount);
            RequestedIoCount = new Setting<int>(disableCondition, "RequestedIoCount", KNullableHelper.ToNullableInt(), validator.Validate_RequestedIoCount);
            IsAllowedToCreateSimulatedDevices = new Setting<bool>(new DisableDiffAlways(), "IsAllowedToCreateSimulatedDevices"); // 不能改动

            // Any property change, whichever property it is, refreshes the actual value of all
            // sixteen settings.
            _subsystemInfo.PropertyChanged += (s, e) => { UpdateValuesBySubsystem(true); };
            UpdateValuesBySubsystem(false);

            // This is subscribed after the initial load, so the load itself is not forwarded
            // through ConfigChanged.
            WatchInnerSettingsConfigChange();
        }

        public Setting<CycleTimeWrapper> Cycle { get; }
        public Setting<bool> AutoRestart { get; }
        public Setting<bool> AutoRepair { get; }
        public Setting<bool> AutoConfig { get; }
        public Setting<bool> DcMasterShift { get; }
        public Setting<bool> DcCheck { get; }
        public Setting<AccessModeWrapper> Access { get; }
        public Setting<bool> Torque { get; }

        public Setting<bool> SynchronizedControlMode { get; }
        public Setting<bool> ServoInput { get; }
        public Setting<bool> ServoOutput { get; }
        public Setting<bool> InternalPosition { get; }
        public Setting<bool> Verbosity { get; }
        public Setting<int> RequestedAxisCount { get; }
        public Setting<int> RequestedIoCount { get; }
        public Setting<bool> IsAllowedToCreateSimulatedDevices { get; }

        #region implemenet interface

        public void SetToDefaultValues()
        {
            lock (SubsystemModel.ConfigurationLock)
            {
                // The defaults are a cycle of KPublicConstants.DefaultCycle, Shared access, zero
                // requested axes and IO, DcCheck, Torque, SynchronizedControlMode and
                // InternalPosition off, and every other flag on.
                Cycle.SetConfigAndInput(new CycleTimeWrapper(KPublicConstants.DefaultCycle));
                AutoRestart.SetConfigAndInput(true);
                AutoRepair.SetConfigAndInput(true);
                AutoConfig.SetConfigAndInput(true);
                DcMasterShift.SetConfigAndInput(true);
                DcCheck.SetConfigAndInput(false);
                Access.SetConfigAndInput(new AccessModeWrapper(AccessMode.Shared));
                Torque.SetConfigAndInput(false);
                SynchronizedControlMode.SetConfigAndInput(false);
                ServoInput.SetConfigAndInput(true);
                ServoOutput.SetConfigAndInput(true);
                InternalPosition.SetConfigAndInput(false);
                Verbosity.SetConfigAndInput(true);
                RequestedAxisCount.SetConfigAndInput(0);
                RequestedIoCount.SetConfigAndInput(0);
                IsAllowedToCreateSimulatedDevices.SetConfigAndInput(true);
            }
        }

        /// <summary>
        /// Passing true writes only ActualValue. Passing false also overwrites the configured and
        /// input values, which the constructor does once at startup.
        /// </summary>
        public void UpdateValuesBySubsystem(bool updateActualValueOnly)
        {
            updateValues(Cycle, new CycleTimeWrapper(_subsystemInfo.Cycle), updateActualValueOnly);
            updateValues(AutoRestart, _subsystemInfo.AutoRestart, updateActualValueOnly);
            updateValues(AutoRepair, _subsystemInfo.AutoRepair, updateActualValueOnly);
            updateValues(AutoConfig, _subsystemInfo.AutoConfig, updateActualValueOnly);
            updateValues(DcMasterShift, _subsystemInfo.DcMasterShift, updateActualValueOnly);
            updateValues(DcCheck, _subsystemInfo.DcCheck, updateActualValueOnly);
            updateValues(Access, new AccessModeWrapper(_subsystemInfo.Access), updateActualValueOnly);
            updateValues(Torque, _subsystemInfo.Torque, updateActualValueOnly);
            updateValues(SynchronizedControlMode, _subsystemInfo.SynchronizedControlMode, updateActualValueOnly);
            updateValues(ServoInput, _subsystemInfo.ServoInput, updateActualValueOnly);
            updateValues(ServoOutput, _subsystemInfo.ServoOutput, updateActualValueOnly);
            updateValues(InternalPosition, _subsystemInfo.InternalPosition, updateActualValueOnly);
            updateValues(Verbosity, _subsystemInfo.Verbosity, updateActualValueOnly);
            updateValues(RequestedAxisCount, _subsystemInfo.RequestedAxisCount, updateActualValueOnly);
            updateValues(RequestedIoCount, _subsystemInfo.RequestedIoCount, updateActualValueOnly);
            updateValues(IsAllowedToCreateSimulatedDevices, _subsystemInfo.IsAllowedToCreateSimulatedDevices, updateActualValueOnly);
        }

        public event SettingConfigChangedEventHandler ConfigChanged;

        #endregion

        #region private

        private void RaiseSettingConfigChanged(SettingConfigChangedEventArgs e)
        {
            ConfigChanged?.Invoke(this, e);
        }

        private void WatchInnerSettingsConfigChange()
        {
            // Each setting the helper returns gets a handler that passes its event args on
            // unchanged, with this object as the sender.
            foreach (var setting in SettingsOwnerHelper.GetInnerSettings(this)) {
                setting.ConfigChanged += (s, e) => { RaiseSettingConfigChanged(e); };
            }
        }

        /// <summary>
        /// Both paths apply the same value; the flag decides only whether configured and input
        /// values are replaced too.
        /// </summary>
        private static void updateValues<T>(Setting<T> setting, T value, bool updateActualValueOnly) where T : IEquatable<T>
        {
            if (updateActualValueOnly) {
                setting.ActualValue = value;
            } else {
                setting.SetActualConfigAndInput(value);
            }
        }

        #endregion
    }
}
