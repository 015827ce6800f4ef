/*
 * Runs the post-import steps for each parsed EtherCATInfo in a fixed order: mark each device as
 * drive or not, add safety settings to modules, merge modules into parent devices where needed,
 * then post-process modules and finally devices.
 */
using ESIParser;
using System.Collections.Generic;

namespace ESIBase
{
    public static class PostProcessor
    {
        public static void PostProcessImport(IList<EtherCATInfo> importList)
        {
            foreach (var ecatInfo in importList)
            {
                PostProcessImport(ecatInfo);
            }
        }

        public static void PostProcessImport(EtherCATInfo ecatInfo)
        {
            foreach (var device in ecatInfo.Devices)
            {
                var isDrive = DevicePostProcessor.GetIsDrive(device.GroupType, device.Profile.Get());
                device.KS.IsDrive = isDrive;
            }

            foreach (var module in ecatInfo.Modules)
            {
                ModulePostProcessor.AddSafetySettings(module);
            }

            // The merge yields the per-device value passed to device post-processing below, so it
            // must run before that loop, where each device is looked up in it.
            var devicesWithNoDCModes = EcatInfoPostProcessor.MergeModulesToParentDeviceIfNecessary(ecatInfo);

            foreach (var module in ecatInfo.Modules)
            {
                ModulePostProcessor.PostProcessModule(ecatInfo.VendorName, module);
            }

            foreach (var device in ecatInfo.Devices)
            {
                DevicePostProcessor.PostProcessDevice(ecatInfo.VendorName, ecatInfo.VendorId, device, devicesWithNoDCModes[device]);
            }
        }
    }
}
