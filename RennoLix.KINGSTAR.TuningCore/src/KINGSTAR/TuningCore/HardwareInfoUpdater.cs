/*
 * Copies identity and hardware values read from each online axis and IO module into the matching
 * fields of its module configuration, so the configuration mirrors the connected hardware.
 */
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class HardwareInfoUpdater : IHardwareInfoUpdater
    {
        private readonly IModules _modules;

        public HardwareInfoUpdater(IModules modules)
        {
            _modules = modules;
        }

        public void UpdateHardwareInfo()
        {
            // Offline modules are skipped and keep whatever configuration values they already
            // hold; for online ones every listed field is overwritten, even when it already
            // matches.
            IEnumerable<IModuleCamp> modules = _modules.AxesAndIoModules.Where(a => a.Module.IsOnline);
            foreach (IModuleCamp item in modules)
            {
                item.ModuleConfig.SlaveId.ConfigValue = item.Module.SlaveId;
                item.ModuleConfig.SlotId.ConfigValue = item.Module.SlotId;
                item.ModuleConfig.AliasAddress.ConfigValue = item.Module.AliasAddress;
                item.ModuleConfig.ExplicitId.ConfigValue = item.Module.ExplicitId;
                item.ModuleConfig.PhysAddress.ConfigValue = item.Module.PhysAddress;
                item.ModuleConfig.VendorId.ConfigValue = item.Module.VendorId;
                item.ModuleConfig.ProductCode.ConfigValue = item.Module.ProductCode;
                item.ModuleConfig.RevisionNumber.ConfigValue = item.Module.RevisionNumber;
                item.ModuleConfig.SerialNumber.ConfigValue = item.Module.SerialNumber;
                item.ModuleConfig.Simulation.ConfigValue = item.Module.Simulation;
                item.ModuleConfig.Name.ConfigValue = item.Module.Name;
            }
        }
    }
}
