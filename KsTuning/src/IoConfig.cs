/*
 * Module configuration for an IO module: it fills the shared module settings and the input and
 * output lengths from the IO model, then starts forwarding setting changes as module config
 * changes.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using KsLanguage;
using KsTuning;

namespace KsTuning
{
    public class IoConfig : ModuleConfig, IIoConfig
    {
        private readonly IIoModel _io;

        public IoConfig(
            string customName,
            IOnlineInfo onlineInfo, 
            IIoModel io,
            ModuleConfigValidatorFactory moduleConfigValidatorFactory) : base(onlineInfo, customName, moduleConfigValidatorFactory)
        {
            _io = io;
            UpdateSettingValuesByIO();
            // Subscribing after the initial copy keeps the values loaded here from reaching
            // ModuleConfigChanged handlers through setting change events.
            WatchInnerSettingsConfigChange();
        }

        public void UpdateSettingValuesByIO()
        {
            UpdateValuesByModule(_io, false);
            UpdateValues(InputLength, _io.InputLength, false);
            UpdateValues(OutputLength, _io.OutputLength, false);
        }

        public override ModuleType ModuleType
        {
            get { return ModuleType.IO; }
        }
    }
}
