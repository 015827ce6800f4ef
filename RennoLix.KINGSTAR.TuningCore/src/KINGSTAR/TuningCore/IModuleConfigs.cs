using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModuleConfigs
    {
        /// <summary>
        /// Enumerates configs by kind: axes, IoModules, or all modules.
        /// </summary>
        IEnumerable<IAxisConfig> GetAxisConfigs();
        IEnumerable<IIoConfig> GetIoConfigs();
        IEnumerable<IModuleConfig> GetModuleConfigs();
    }
}
