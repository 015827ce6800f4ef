/*
 * Runs post-processing for every parsed import. Each device goes through DevicePostProcessor, then
 * each module through ModulePostProcessor, and both receive the import for its vendor name.
 */
using System.Collections.Generic;

namespace ESI42
{
	public static class PostProcessor
	{
        public static void PostProcessImport(List<EtherCATInfo> importList)
        {
            foreach (EtherCATInfo eatInfo in importList)
            {
                foreach (KSDeviceType device in (eatInfo.Descriptions?.Devices?.Device).Get<KSDeviceType>())
                {
                    DevicePostProcessor.PostProcessDevice(eatInfo, device);
                }
                foreach (KSModuleType module in (eatInfo.Descriptions?.Modules?.Module).Get<KSModuleType>())
                {
                    ModulePostProcessor.PostProcessModule(eatInfo, module);
                }
            }
        }
    }
}
