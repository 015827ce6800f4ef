/*
 * Turns the old device's input or output PDO list into KSPdo objects, one per old PDO. Each PDO
 * gets corrected entries, whose offsets and bit lengths are then patched from named assignment
 * entries through a lookup table. It also gets selected entries, applied entries taken from the
 * device's CoE PDO configuration, and sync-manager values for each motion access mode.
 */
using ESI42;
using ESIBase43;
using ESIBase;
using DeviceTypeSm = ESI42.DeviceTypeSm;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESIConvert
{
    public static class PdoConverter
    {
        public static IEnumerable<KSPdo> GetPdos(
            bool isInput,
            KSDeviceType oldDevice,
            DictionaryObjectMappings objectMappings,
            DefaultAvailableEntryMappings availableMappings,
            PdoConfigType pdoConfigType)
        {
            // Inputs come from the TxPdo list and outputs from RxPdo.
            var pdos = isInput ? oldDevice.TxPdo : oldDevice.RxPdo;
            // Results are yielded lazily, so nothing runs until the caller enumerates, and each
            // enumeration builds new objects.
            foreach (var oldPdo in pdos)
            {
                // Default and manual sync manager both start from the old value, and the corrected
                // bit length starts from the old PDO's length.
                var pdo = new KSPdo(isInput ? PdoDir.Tx : PdoDir.Rx)
                {
                    Index = oldPdo.Index.Index,
                    Fixed = oldPdo.Fixed,
                    Name = oldPdo.Name,
                    DefaultSm = oldPdo.Sm,
                    ManualSm = oldPdo.Sm,
                    MaxEntryCount = KSPdoGenerator.GetMaxEntryCount(oldPdo.Index.Index, objectMappings.IndexToDictionaryObjects, objectMappings.TypeNameToDataType),
                    CorrectedBitLen = oldPdo.BitLen
                };
                pdo.EntriesCorrection = PdoEntriesProcessor<CorrectedEntry>.CreateEntries(oldPdo.Entry, isInput ? PdoDir.Tx : PdoDir.Rx,
                    (info) => {
                        return new CorrectedEntry
                        {
                            Entry = info.Entry,
                            Index = info.EsiEntryIndex,
                            SubIndex = info.EsiEntrySubIndex,
                            BitLen = info.EsiEntryBitLen,
                            Offset = info.EsiEntryOffset
                        };
                    }).ToSmartCollection();
                // Must follow creation of the corrected entries, since it overwrites their ESI
                // offsets and lengths in place.
                UpdateOffsetAndBitLenByAssignmentEntries(pdo.EntriesCorrection, oldPdo.AssignmentEntry);
                pdo.EntriesSelection = PdoEntriesProcessor<SelectedEntry>.CreateEntries(oldPdo.Entry, isInput ? PdoDir.Tx : PdoDir.Rx,
                    (info) => {
                        return new SelectedEntry
                        {
                            Entry = info.Entry,
                            Index = info.EsiEntryIndex,
                            SubIndex = info.EsiEntrySubIndex
                        };
                    }).ToSmartCollection();
                pdo.UpdateAppliedEntriesAndBitLen(oldDevice.Mailbox.CoE.PdoConfig, pdoConfigType, availableMappings.EntryToAvailableEntry, oldPdo.Entry);

                pdo.AccessModeSm = GetAccessModeSm(oldPdo.AccessMode, oldDevice.Sm.Get().ToList(), isInput);

                yield return pdo;
            }
        }

        /// <summary>
        /// Only entries whose index is in the lookup table and whose sub-index equals the table's
        /// are changed; the first assignment entry with the table's name and a non-negative offset
        /// supplies the new offset and bit length.
        /// </summary>
        private static void UpdateOffsetAndBitLenByAssignmentEntries(SmartCollection<CorrectedEntry> correctedEntries, IEnumerable<KSPdoAssignmentEntry> assignmentEntries)
        {
            var mappings = PdoLookUps.LookupMappings;

            foreach (var entry in correctedEntries)
            {
                if (mappings.ContainsKey(entry.Index))
                {
                    PDOLookUp lookup = mappings[entry.Index];
                    if (lookup.SubIndex == entry.SubIndex)
                    {
                        var target = assignmentEntries.FirstOrDefault(e => e.Name == lookup.Name && e.Offset >= 0);
                        if (target == null)
                        {
                            // A missing assignment entry leaves only this entry uncorrected.
                            continue;
                        }
                        entry.Offset = target.Offset;
                        entry.BitLen = target.BitLen;
                    }
                }
            }
        }

        /// <summary>
        /// Every mode enabled in the access mode gets the value FirstIndexMatch returns for the
        /// sync manager named Inputs or Outputs, matching the direction, and disabled modes get -1.
        /// For example, with position and velocity enabled and that value 2, P and V are 2 and the
        /// rest are -1.
        /// </summary>
        private static KSAccessModeSm GetAccessModeSm(int accessMode, IList<DeviceTypeSm> sms, bool isInput)
        {
            var smID = sms.FirstIndexMatch(sm => sm.Sm == (isInput ? "Inputs" : "Outputs"));
            var type = new AccessModeType(accessMode);
            return new KSAccessModeSm
            {
                P = type.Position ? smID : -1,
                V = type.Velocity ? smID : -1,
                T = type.Torque ? smID : -1,
                PV = type.PosVel ? smID : -1,
                VP = type.VelPos ? smID : -1,
                PVT = type.PosVelTor ? smID : -1,
                VPT = type.VelPosTor ? smID : -1
            };
        }
    }
}
