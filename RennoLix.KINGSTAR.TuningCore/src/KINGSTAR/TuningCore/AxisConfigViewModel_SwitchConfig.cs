/*
 * Holds the configuration of one switch sensor on an axis as six Setting objects, whose names are
 * prefixed with the switch name through ModuleConfig.GetName. All six share one
 * DisableDiffWhenOfflineOrManual and one DisableErrorWhenManual built from the axis, and they are
 * exposed together through InnerSettings. GetSensorInfo copies the values into a SensorInfo,
 * UpdateConfigValues writes all six, RemoveSensorAndDisable resets them to the defaults, and Match
 * compares module type and index.
 */
using System;
using System.Collections.Generic;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// A plain value snapshot of a switch sensor, filled by SwitchConfig.GetSensorInfo.
    /// </summary>
    public struct SensorInfo
    {
        public int Index       { get; set; }
        public ModuleType ModuleType  { get; set; }
        public int BitOffset   { get; set; }
        public bool Invert      { get; set; }
        public bool Enabled    { get; set; }
    }

    public class SwitchConfig : PropertyChangedBase, ISettingsContainer
    {
        /// <summary>
        /// RemoveSensorAndDisable writes this value; a null ModuleType never satisfies Match.
        /// </summary>
        public static readonly ModuleTypeWrapper DEFAULT_MODULE_TYPE_VALUE = null;
        /// <summary>
        /// RemoveSensorAndDisable writes this value together with DEFAULT_BIT_OFFSET.
        /// </summary>
        public static readonly int DEFAULT_MODULE_INDEX = -1;
        public static readonly int DEFAULT_BIT_OFFSET = 0;
        /// <summary>
        /// The prefix for every setting name built in the constructor.
        /// </summary>
        private readonly string _name;
        
        public SwitchConfig(IAxisModel axis, string name)
        {
            _name = name;

            // Each disable object is created once and shared by all six settings.
            var disableDiffWhenOfflineOrManual = new DisableDiffWhenOfflineOrManual(axis);
            var disableErrorWhenManual = new DisableErrorWhenManual(axis);

            IsModuleSettingExist = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "IsModuleSettingExist"), null);
            BitOffset = new Setting<int>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "BitOffset"), null);
            Enabled = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "Enabled"), null);
            Invert = new Setting<bool>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "Invert"), null);
            Index = new Setting<int>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "Index"), null);
            ModuleType = new Setting<ModuleTypeWrapper>(disableDiffWhenOfflineOrManual, disableErrorWhenManual,
                ModuleConfig.GetName(_name, "ModuleType"), null);

            // Lists all six settings; this is the collection that InnerSettings exposes.
            InnerSettings = new List<ISettingState>
            {
                IsModuleSettingExist, 
                BitOffset,
                Enabled,
                Invert,
                Index,
                ModuleType
            };
        }

        public Setting<bool> IsModuleSettingExist { get; }
        public Setting<int> BitOffset { get; }
        public Setting<bool> Enabled { get; }
        public Setting<bool> Invert { get; }
        public Setting<int> Index { get; }
        public Setting<ModuleTypeWrapper> ModuleType { get; }
        public IEnumerable<ISettingState> InnerSettings { get; }

        /// <summary>
        /// Returns null while IsModuleSettingExist is false. This guard also stops
        /// ModuleType.ConfigValue.Value from being read after RemoveSensorAndDisable has set
        /// ModuleType to null.
        /// </summary>
        public SensorInfo? GetSensorInfo()
        {
            if (!IsModuleSettingExist.ConfigValue)
                return null;

            return new SensorInfo
            {
                Index = Index.ConfigValue, ModuleType = ModuleType.ConfigValue.Value, 
                BitOffset = BitOffset.ConfigValue, Invert = Invert.ConfigValue,  Enabled = Enabled.ConfigValue
            };
        }

        public void UpdateConfigValues(
            ModuleType type, 
            int index, 
            bool isModuleSettingExist, 
            int bitOffset, 
            bool enabled, 
            bool invert)
        {
            // Each call wraps the type in a new ModuleTypeWrapper.
            ModuleType.ConfigValue = new ModuleTypeWrapper(type);
            Index.ConfigValue = index;
            IsModuleSettingExist.ConfigValue = isModuleSettingExist;
            BitOffset.ConfigValue = bitOffset;
            Enabled.ConfigValue = enabled;
            Invert.ConfigValue = invert;
        }

        /// <summary>
        /// Resets five settings; Invert keeps its current value.
        /// </summary>
        public void RemoveSensorAndDisable()
        {
            Enabled.ConfigValue = false;
            IsModuleSettingExist.ConfigValue = false;
            ModuleType.ConfigValue = DEFAULT_MODULE_TYPE_VALUE;
            Index.ConfigValue = DEFAULT_MODULE_INDEX;
            BitOffset.ConfigValue = DEFAULT_BIT_OFFSET;
        }

        public bool Match(IModuleConfig module)
        {
            return Match(module.ModuleType, module.IndexConfigVal);
        }

        public bool Match(ModuleType type, int moduleIndex)
        {
            // The null-conditional gives null for a cleared ModuleType, so a removed sensor
            // matches no type; the index must also be equal.
            return type == ModuleType.ConfigValue?.Value && moduleIndex == Index.ConfigValue;
        }

        public override string ToString()
        {
            return string.Format("IsModuleSettingExist: {0} Index: {1} Offset: {2}", IsModuleSettingExist, Index, BitOffset);
        }
    }
}
