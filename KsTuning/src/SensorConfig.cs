/*
 * Models one digital sensor input as six named settings: the existence flag, module type, module
 * index, bit offset, enabled and invert. All six share one offline diff policy. GetSensorInfo
 * turns the configured values into a snapshot or null. UpdateConfigValues writes all six
 * configured values at once. RemoveSensorAndDisable resets them to the defaults declared here.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using KsLanguage;
using RennoLix.KINGSTAR.MC2013;

namespace KsTuning
{
    /// <summary>
    /// Plain snapshot of a sensor's configured values, filled by GetSensorInfo.
    /// </summary>
    public struct SensorInfo
    {
        public int Index { get; set; }
        public ModuleType ModuleType { get; set; }
        public int BitOffset { get; set; }
        public bool Invert { get; set; }
        public bool Enabled { get; set; }
    }
    public class SensorConfig : PropertyChangedBase, ISettingsContainer
    {
        /// <summary>
        /// Reset values written by RemoveSensorAndDisable. A null module type and -1 for the index
        /// and bit offset go together with IsModuleSettingExist set to false.
        /// </summary>
        public static readonly ModuleTypeWrapper DEFAULT_MODULE_TYPE_VALUE = null;
        public static readonly int DEFAULT_MODULE_INDEX = -1;
        public static readonly int DEFAULT_BIT_OFFSET = -1;

        private readonly string _name;

        public SensorConfig(IOnlineInfo onlineInfo, string name)
        {
            this._name = name;
            // One DisableDiffWhenOffline instance is passed to all six settings, so they all
            // follow the same online state.
            var disableDiff = new DisableDiffWhenOffline(onlineInfo);

            // Each setting's name combines the sensor name with the property name through
            // ModuleConfig.GetName. Two sensors with different names therefore get distinct
            // setting names.
            this.IsModuleSettingExist = new Setting<bool>(disableDiff, ModuleConfig.GetName(_name, nameof(IsModuleSettingExist)));
            this.BitOffset = new Setting<int>(disableDiff, ModuleConfig.GetName(_name, nameof(BitOffset)));
            this.Enabled = new Setting<bool>(disableDiff, ModuleConfig.GetName(_name, nameof(Enabled)));
            this.Invert = new Setting<bool>(disableDiff, ModuleConfig.GetName(_name, nameof(Invert)));
            this.Index = new Setting<int>(disableDiff, ModuleConfig.GetName(_name, nameof(Index)));
            this.ModuleType = new Setting<ModuleTypeWrapper>(disableDiff, ModuleConfig.GetName(_name, nameof(ModuleType)));
            // This list is what the homing and safety sections union into their watched children.
            InnerSettings = new List<ISettingState> { IsModuleSettingExist, BitOffset, Enabled, Invert, Index, ModuleType };
        }

        public Setting<bool> IsModuleSettingExist { get; }
        public Setting<int> BitOffset { get; }
        public Setting<bool> Enabled { get; }
        public Setting<bool> Invert { get; }
        public Setting<int> Index { get; }
        public Setting<ModuleTypeWrapper> ModuleType { get; }
        public IEnumerable<ISettingState> InnerSettings { get; }

        /// <summary>
        /// Returns null when the configured existence flag is false. RemoveSensorAndDisable clears
        /// that flag together with setting a null module type, so in that state this guard returns
        /// before ModuleType.ConfigValue.Value is read.
        /// </summary>
        public SensorInfo? GetSensorInfo()
        {
            if(!IsModuleSettingExist.ConfigValue) return null;
            return new SensorInfo
            {
                Index = Index.ConfigValue,
                ModuleType = ModuleType.ConfigValue.Value,
                BitOffset = BitOffset.ConfigValue,
                Invert = Invert.ConfigValue,
                Enabled = Enabled.ConfigValue,
            };
        }

        /// <summary>
        /// Writes only configured values, never actual ones. The module type is wrapped first, and
        /// the existence flag is passed in by the caller.
        /// </summary>
        public void UpdateConfigValues(ModuleType type, int index, bool isModuleSettingExist, int bitOffset, bool enabled, bool invert)
        {
            ModuleType.ConfigValue = new ModuleTypeWrapper(type);
            Index.ConfigValue = index;
            IsModuleSettingExist.ConfigValue = isModuleSettingExist;
            BitOffset.ConfigValue = bitOffset;
            Enabled.ConfigValue = enabled;
            Invert.ConfigValue = invert;
        }

        /// <summary>
        /// Invert is not reset here and keeps its configured value. The other five fields take the
        /// disabled or default values.
        /// </summary>
        public void RemoveSensorAndDisable()
        {
            Enabled.ConfigValue = false;
            IsModuleSettingExist.ConfigValue = false;
            ModuleType.ConfigValue = DEFAULT_MODULE_TYPE_VALUE;
            Index.ConfigValue = DEFAULT_MODULE_INDEX;
            BitOffset.ConfigValue = DEFAULT_BIT_OFFSET;
        }
    }
}
