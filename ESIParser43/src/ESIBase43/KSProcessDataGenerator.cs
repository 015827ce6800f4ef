/*
 * Turns an ESI device description into the process data model used by the application. It builds
 * the available entries, the Rx and Tx PDO lists and the default configuration type, applies the
 * runtime configuration, and then runs the access mode assignment: Tx PDOs against input sync
 * managers and Rx PDOs against output sync managers.
 */
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using Ookii.Dialogs.Wpf;
using ESIParser43;

namespace ESIBase43
{
    public static class KSProcessDataGenerator
    {
        public static KSProcessData GenerateFromEsiDevice(bool isDrive, DeviceType dev, DictionaryObjectMappings objectMappings, bool isMdpIO)
        {
            // The available entry mappings are computed once and shared by the available-entry
            // list and by both PDO lists.
            var availableMappings = AvailableEntriesGeneratorBase.GetAvailableEntryMappings(dev.PDOs, objectMappings);

            var type = GetDefaultConfigType(isDrive, dev.IsPdoConfigSupported, dev.IsPdoAssignmentSupported);
            var processData = new KSProcessData
            {
                AvailableKSEntries = availableMappings.AvailableEntries.ToSmartCollection(),
                RxPdo = KSPdoGenerator.GetPdos(PdoDir.Rx, Utils.Get<PdoType>(dev.RxPdo), dev.IsPdoConfigSupported, type, objectMappings, availableMappings).ToSmartCollection(),
                TxPdo = KSPdoGenerator.GetPdos(PdoDir.Tx, Utils.Get<PdoType>(dev.TxPdo), dev.IsPdoConfigSupported, type, objectMappings, availableMappings).ToSmartCollection(),
                Type = type,
                RxPdoForApiType = GetPdoForApiType(Utils.Get<PdoType>(dev.RxPdo)),
                TxPdoForApiType = GetPdoForApiType(Utils.Get<PdoType>(dev.TxPdo)),
            };

            // Runs before the access mode assignment, which wraps each PDO in a PdoAssignInfo that
            // reads its applied entries and bit length at that moment.
            processData.UpdateRuntimePdoConfigAndAssign(dev.IsPdoAssignmentSupported, isMdpIO);

            GetIoSms(dev, out var inputSms, out var outputSms);
            // Each PDO is wrapped in a PdoAssignInfo whose AccessModeSm comes from the KSPdo, and
            // the assignment writes its results through that AccessModeSm.
            AccessModeAssignmentUpdator.UpdateInputAssignment(processData.TxPdo.Select(b => new PdoAssignInfo(b)), inputSms);
            AccessModeAssignmentUpdator.UpdateOutputAssignment(processData.RxPdo.Select(b => new PdoAssignInfo(b)), outputSms);
            
            return processData;
        }

        private static PdoConfigType GetDefaultConfigType(bool isDrive, bool isPdoConfigSupported, bool isPdoAssignmentSupported)
        {
            // Non-drive devices always get Default. A drive with PDO configuration support gets
            // API whatever its assignment support. A drive with only assignment support gets
            // AccessMode, and a drive with neither gets Default.
            if (!isDrive)
            {
                return PdoConfigType.Default;
            }

            if (!isPdoConfigSupported)
            {
                if (!isPdoAssignmentSupported)
                {
                    return PdoConfigType.Default;
                }

                return PdoConfigType.AccessMode;
            }

            return PdoConfigType.API;
        }

        private static void GetIoSms(DeviceType dev, out List<SmSizeLeft> inputSms, out List<SmSizeLeft> outputSms)
        {
            inputSms = new List<SmSizeLeft>();
            outputSms = new List<SmSizeLeft>();

            // The SmSizeLeft index is the sync manager's position in dev.Sm, so it matches the
            // PDOs' sync manager numbers; sync managers that are neither Inputs nor Outputs are
            // left out of both lists.
            for (int i = 0; i < dev.Sm.Count(); i++)
            {
                var size = new SmSizeLeft(dev.Sm[i], i);
                if (dev.Sm[i].Type == SmType.Inputs)
                {
                    inputSms.Add(size);
                }
                else if (dev.Sm[i].Type == SmType.Outputs)
                {
                    outputSms.Add(size);
                }
            }
        }

        private static uint GetPdoForApiType(IEnumerable<PdoType> pdos)
        {
            // A mandatory non-fixed PDO is preferred, then the first non-fixed PDO; fixed PDOs are
            // never chosen.
            var mandatoryPdo = pdos.FirstOrDefault(pdo => pdo.Mandatory && !pdo.Fixed);
            if (mandatoryPdo != null)
            {
                return mandatoryPdo.Index.Index;
            }

            var nonFixedPdo = pdos.FirstOrDefault(pdo => !pdo.Fixed);
            if (nonFixedPdo != null)
            {
                return nonFixedPdo.Index.Index;
            }

            // Hasn't a valid pdo
            return 0;
        }
    }
}
