/*
 * Builds localized, human-readable text for a digital input switch. The text gives the device
 * type, index, optional custom name and bit offset, and, when the input can be read, its live
 * value. Both GetDesc overloads pull the type, index and offset either from a switch config or
 * from a runtime switch, then pass them to GetDescCore. GetDescCore looks up the module, logs any
 * exception, and returns an empty string in that case. The static helpers format text without
 * looking up a module.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using log4net;
using System;
using System.Reflection;
using Switch = RennoLix.KINGSTAR.Base.Class.Switch;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SensorDescriptionGetter : ISensorDescriptionGetter
    {
        private readonly IModules _modules;
        private readonly ISubsystemModel _subsystemInfo;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SensorDescriptionGetter(IModules modules, ISubsystemModel subsystemInfo)
        {
            _modules = modules;
            _subsystemInfo = subsystemInfo;
        }

        public string GetDesc(SwitchConfig switchConfig)
        {
            var type = switchConfig.ModuleType.ConfigValue.Value;
            var index = switchConfig.Index.ConfigValue;
            var bitOffset = switchConfig.BitOffset.ConfigValue;
            return GetDescCore(type, index, bitOffset);
        }

        public string GetDesc(Switch switchObject)
        {
            var type = switchObject.Module.Type;
            var index = switchObject.Module.Index;
            var bitOffset = switchObject.Offset;
            return GetDescCore(type, index, bitOffset);
        }

        private string GetDescCore(ModuleType type, int index, int bitOffset)
        {
            try
            {
                // The type chooses the lookup: axis modules come from GetAxis and every other type
                // from GetIO. A null result is allowed and leads to no custom name and no value.
                var module = type == ModuleType.Axis ? (IModuleCamp)_modules.GetAxis(index) : _modules.GetIO(index);
                var customName = module == null ? "" : module.ModuleConfig.CustomName.ConfigValue;
                return GetDeviceAndOffset(type, index, bitOffset, customName) + GetCurrentValue(module, bitOffset);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                return string.Empty;
            }
        }

        private string GetCurrentValue(IModuleCamp sensorModule, int bitOffset)
        {
            string value;
            // Because && binds tighter than ||, the value is left out in three cases: the module
            // is null, the module is an axis while axis inputs are disabled, or the slave is not
            // in the EtherCAT OP state.
            if (sensorModule == null || !_subsystemInfo.AxisInput && sensorModule.ModuleType == ModuleType.Axis || sensorModule.Module.SlaveState != EthercatState.ecatOP)
                value = "";
            else
                value = " (" + LAN.CURRENT_VALUE + " " + sensorModule.Module.ReadDigitalInput(bitOffset) + ")";
            return value;
        }

        public static string GetDeviceAndOffset(ModuleType type, int index, int bitOffset, string customName)
        {
            // The plural word is used only for offsets above 1, so offsets 0 and 1 both take the
            // singular. With index 2, custom name "X" and offset 3, the result is the translated
            // type, then the index word, "2 X,", then the offset word, "3" and the plural word.
            var bit = bitOffset > 1 ? LAN.BITS : LAN.BIT;
            var name = string.IsNullOrEmpty(customName) ? "" : " " + customName;
            return string.Format("{0} {1} {2}{3}, {4} {5} {6}", type.ToTranslation(), LAN.INDEX_LOWER_CASE, index, name, LAN.OFFSET_LOWER_CASE, bitOffset, bit);
        }

        /// <summary>
        /// Same layout as GetDeviceAndOffset, but without a custom name.
        /// </summary>
        public static string GetStaticDesc(ModuleType type, int index, int bitOffset)
        {
            var bit = bitOffset > 1 ? LAN.BITS : LAN.BIT;
            return string.Format("{0} {1} {2}, {3} {4} {5}", type.ToTranslation(), LAN.INDEX_LOWER_CASE, index, LAN.OFFSET_LOWER_CASE, bitOffset, bit);
        }
    }
}
