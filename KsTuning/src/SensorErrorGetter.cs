using System.Linq;
using KsLanguage;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// The error of a switch input (a limit switch): its bit lies outside the inputs of the device
    /// it names. Empty when there is none.
    /// </summary>
    public class SensorErrorGetter : ISensorErrorGetter
    {
        private readonly IModules _modules;

        public SensorErrorGetter(IModules modules)
        {
            _modules = modules;
        }

        public string GetError(SwitchConfig switchConfig)
        {
            var module = _modules.AxesAndIoModules.Select(m => m.ModuleConfig).FirstOrDefault(switchConfig.Match);
            if (module == null)
                return string.Empty;

            var bitOffset = switchConfig.BitOffset.ConfigValue;
            return bitOffset < 0 || bitOffset >= module.InputLength.ConfigValue
                ? string.Format(LAN.LIMIT_SWITCH_INVALID, bitOffset)
                : string.Empty;
        }
    }
}
