/*
 * Runs device and then module post-processing on every imported EtherCATInfo, in place.
 */
using System.Collections.Generic;
using ESIParser43;

namespace ESIBase43
{
    public static class PostProcessor
    {
        public static void PostProcessImport(IList<EtherCATInfo> importList)
        {
            foreach (EtherCATInfo ecatInfo in importList)
            {
                PostProcessImport(ecatInfo);
            }
        }

        /// <summary>
        /// All devices of an import are processed before any of its modules.
        /// </summary>
        public static void PostProcessImport(EtherCATInfo eactImport)
        {
            foreach (DeviceType device in Utils.Get(eactImport.Descriptions?.Devices?.Device))
            {
                DevicePostProcessor.PostProcessDevice(eactImport, device);
            }
            foreach (ModuleType module in Utils.Get(eactImport.Descriptions?.Modules?.Module))
            {
                ModulePostProcessor.PostProcessModule(eactImport, module);
            }
        }
    }
}
