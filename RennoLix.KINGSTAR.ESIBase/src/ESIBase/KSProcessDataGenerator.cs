/*
 * Builds the KINGSTAR process data for one ESI device: the available entries, the Rx and Tx PDO
 * lists from KSPdoGenerator, a default configuration type, and the PDO index used in API mode.
 * After construction it updates the runtime PDO configuration. It then splits the device's sync
 * managers into input and output groups and assigns Tx PDOs to inputs and Rx PDOs to outputs
 * through AccessModeAssignmentUpdater.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    public static class KSProcessDataGenerator
    {
        public static KSProcessData GenerateFromEsiDevice(bool isDrive, DeviceType dev, DictionaryObjectMappings objectMappings, bool isMdpIO, DefaultAvailableEntryMappings availableEntryMappings)
        {
            var defaultConfigType = GetDefaultConfigType(isDrive, dev.IsPdoConfigSupported, dev.IsPdoAssignmentSupported);

            var processData = new KSProcessData
            {
                AvailableKSEntries = availableEntryMappings.AvailableEntries.ToSmartCollection(),
                AvailableKSEntriesForAllAxes = availableEntryMappings.KeyToAllAxesAvailableEntries.Values.ToSmartCollection(),

                RxPdo = KSPdoGenerator.GetPdos(PdoDir.Rx, dev.RxPdo.Get(), objectMappings, availableEntryMappings).ToSmartCollection(),

                TxPdo = KSPdoGenerator.GetPdos(PdoDir.Tx, dev.TxPdo.Get(), objectMappings, availableEntryMappings).ToSmartCollection(),

                Type = defaultConfigType,
                RxPdoForApiType = GetPdoForApiType(dev.RxPdo.Get()),
                TxPdoForApiType = GetPdoForApiType(dev.TxPdo.Get()),
            };

            processData.UpdateRuntimePdoConfigAndAssign(dev.IsPdoAssignmentSupported, dev.IsPdoConfigSupported, isMdpIO, dev.IsPdoAssignmentSupported);

            GetIoSms(dev, out var inputSms, out var outputSms);

            // Tx PDOs carry device inputs and Rx PDOs carry outputs, so each list is matched with
            // the sync managers of the same direction.
            AccessModeAssignmentUpdater.UpdateInputAssignment(processData.TxPdo.Select(b => new PdoAssignInfo(b)), inputSms);

            AccessModeAssignmentUpdater.UpdateOutputAssignment(processData.RxPdo.Select(b => new PdoAssignInfo(b)), outputSms);

            return processData;
        }

        /// <summary>
        /// Non-drives always use Default. A drive that supports PDO configuration gets API, one
        /// that supports only assignment gets AccessMode, and one that supports neither falls back
        /// to Default.
        /// </summary>
        private static PdoConfigType GetDefaultConfigType(bool isDrive, bool isPdoConfigSupported, bool isPdoAssignmentSupported)
 {
            if (!isDrive)
            {
                return PdoConfigType.Default;
            }

            if (isPdoConfigSupported == true)
            {
                return PdoConfigType.API;
            }

            if (!isPdoAssignmentSupported)
            {
                return PdoConfigType.Default;
            }

            return PdoConfigType.AccessMode;
        }

        private static void GetIoSms(DeviceType dev, out List<SmSizeLeft> inputSms, out List<SmSizeLeft> outputSms)
        {
            inputSms = new List<SmSizeLeft>();
            outputSms = new List<SmSizeLeft>();
            // SmSizeLeft keeps each sync manager's position i, so indexes stay those of the
            // device's full list even after filtering; types other than Inputs and Outputs are
            // dropped.
            for (int i = 0; i < dev.Sm.Count(); i++)
            {
                var sm = new SmSizeLeft(dev.Sm[i], i);
                if (dev.Sm[i].Type == SmType.Inputs)
                {
                    inputSms.Add(sm);
                }
                else if (dev.Sm[i].Type == SmType.Outputs)
                {
                    outputSms.Add(sm);
                }
            }
        }

        // Current version: return the first available index in PDO mapping
        private static uint GetPdoForApiType(IEnumerable<PdoType> pdos)
        {
            // A mandatory, non-fixed PDO wins, then the first non-fixed one; if every PDO is fixed
            // or the list is empty, the result is 0.
            var mandatory = pdos.FirstOrDefault(pdo => pdo.Mandatory && !pdo.Fixed);
            if (mandatory != null)
            {
                return mandatory.Index.Index;
            }

            var firstNonFixed = pdos.FirstOrDefault(pdo => !pdo.Fixed);
            if (firstNonFixed != null)
            {
                return firstNonFixed.Index.Index;
            }

            return 0;
        }
    }
}
