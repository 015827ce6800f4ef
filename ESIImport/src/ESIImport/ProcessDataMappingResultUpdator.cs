/*
 * Refreshes a KS device's derived process data in three steps: it updates the runtime PDO
 * configuration and assignment, then regenerates the init commands from the sync managers, CoE
 * info and that same process data, and finally updates the default sync manager sizes from the
 * PDOs.
 */
using System;
using ESIParser;
using ESIBase;

namespace ESIImport
{
    public static class ProcessDataMappingResultUpdator
    {
        public static void UpdateMappingResult(KSDeviceInfo ksDevice, DeviceType device, CoE coe)
        {
            var processData = ksDevice.ProcessData;
            processData.UpdateRuntimePdoConfigAndAssign(device.IsPdoAssignmentSupported, ksDevice.IsMdpIO);

            ksDevice.ProcessDataInitCmds = ProcessDataInitCmdsGenerator.GetProcessDataInitCmds(device.Sm, new CoEInfo(coe), processData, ksDevice.IsDrive, ksDevice.ModularDeviceProfileType);

            SmDefaultSizeUpdator.UpdateSmDefaultSize(device.Sm, processData.PDOs, processData.Type);
        }
    }
}
