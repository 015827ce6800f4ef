/*
 * Assigns the PDOs of a device to its sync managers for each access mode, so that each needed
 * drive entry is covered while staying within each sync manager's bit budget and exclusion rules.
 * Both public methods first place PDOs that have a mandatory sync manager, then ask for entries
 * one by one in priority order, then cancel assignments whose entries are all covered elsewhere.
 * An AssignmentParameters object carries the shared state of one run: the PDOs still to place, the
 * sync managers with their remaining bits and exclusions, and the set of entries already covered.
 * Results are written through each PDO's AccessModeSm.SetSm.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser43;

namespace ESIBase43
{
    public static class AccessModeAssignmentUpdator
    {
        /// <summary>
        /// Places device input PDOs under the All access mode. The passed sync manager objects are
        /// used as they are, so their remaining bit lengths and exclusion sets are changed by this
        /// call.
        /// </summary>
        public static void UpdateInputAssignment(IEnumerable<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> inputSms)
        {
            var assignedEntries = new HashSet<KSSupportedEntry>();
            var assignParams = new AssignmentParameters(pdos.ToList(), inputSms, assignedEntries);

            // Mandatory PDOs are placed before any entry is requested, so their bits and entries
            // count against later choices; a PDO whose mandatory index matches no given sync
            // manager is skipped, and two sync managers with the same index would make
            // SingleOrDefault throw.
            foreach (var pdo in pdos.Where(pdo => pdo.MandatorySm.HasValue))
            {
                var sm = assignParams.Sms.SingleOrDefault(b => b.Index == pdo.MandatorySm);
                if (sm != null)
                {
                    AssignToSm(AccessAssignType.All, pdo, sm, assignParams);
                }
            }

            // Entries are requested in this order, so earlier ones get first pick of sync manager
            // space; a PDO chosen for the status word that also carries the actual position makes
            // the next request return at once.
            TryIncludeEntry(AccessAssignType.All, KSSupportedEntry.I_StatusWord, assignParams);
            TryIncludeEntry(AccessAssignType.All, KSSupportedEntry.I_ActualPosition, assignParams);
            TryIncludeEntry(AccessAssignType.All, KSSupportedEntry.I_MopDisplay, assignParams);
            TryIncludeEntry(AccessAssignType.All, KSSupportedEntry.I_DriveDigitalInputs, assignParams);
            TryIncludeEntry(AccessAssignType.All, KSSupportedEntry.I_ActualTorque, assignParams);
            
            UnassignDuplication(AccessAssignType.All, pdos);
        }

        /// <summary>
        /// Runs one separate assignment for each access mode, each with its own copied sync
        /// managers and its own covered-entry set, so one mode's choices never use up space for
        /// another.
        /// </summary>
        public static void UpdateOutputAssignment(IEnumerable<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> outputSms)
        {
            Assign(AccessAssignType.P, pdos, outputSms, parameters =>
            {
                TryIncludeEntry(AccessAssignType.P, KSSupportedEntry.O_TargetPosition, parameters);
            });

            Assign(AccessAssignType.V, pdos, outputSms, parameters =>
            {
                TryIncludeEntry(AccessAssignType.V, KSSupportedEntry.O_TargetVelocity, parameters);
            });

            Assign(AccessAssignType.T, pdos, outputSms, parameters =>
            {
                TryIncludeEntry(AccessAssignType.T, KSSupportedEntry.O_TargetTorque, parameters);
            });

            // PV and VP ask for the same two entries in opposite order, so the first one listed
            // gets priority when space is short.
            Assign(AccessAssignType.PV, pdos, outputSms, parameters =>
            {
                TryIncludeEntry(AccessAssignType.PV, KSSupportedEntry.O_TargetPosition, parameters);
                TryIncludeEntry(AccessAssignType.PV, KSSupportedEntry.O_TargetVelocity, parameters);
            });

            Assign(AccessAssignType.VP, pdos, outputSms, parameters =>
            {
                TryIncludeEntry(AccessAssignType.VP, KSSupportedEntry.O_TargetVelocity, parameters);
                TryIncludeEntry(AccessAssignType.VP, KSSupportedEntry.O_TargetPosition, parameters);
            });

            Assign(AccessAssignType.PVT, pdos, outputSms, (parameters) =>
            {
                TryIncludeEntry(AccessAssignType.PVT, KSSupportedEntry.O_TargetPosition, parameters);
                TryIncludeEntry(AccessAssignType.PVT, KSSupportedEntry.O_TargetVelocity, parameters);
                TryIncludeEntry(AccessAssignType.PVT, KSSupportedEntry.O_TargetTorque, parameters);
            });

            Assign(AccessAssignType.VPT, pdos, outputSms, (parameters) =>
            {
                TryIncludeEntry(AccessAssignType.VPT, KSSupportedEntry.O_TargetVelocity, parameters);
                TryIncludeEntry(AccessAssignType.VPT, KSSupportedEntry.O_TargetPosition, parameters);
                TryIncludeEntry(AccessAssignType.VPT, KSSupportedEntry.O_TargetTorque, parameters);
            });
        }

        private static void Assign(AccessAssignType type, IEnumerable<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> sms, Action<AssignmentParameters> assignTargetValues)
        {
            var assignedEntries = new HashSet<KSSupportedEntry>();
            // Copy keeps only the index and remaining bits, so every mode starts with the caller's
            // sizes and empty exclusion sets, and the caller's objects are left unchanged.
            var clonedSms = sms.Select(sm => sm.Copy()).ToList();
            var assignParams = new AssignmentParameters(pdos.ToList(), clonedSms, assignedEntries);

            foreach (var pdo in pdos.Where(pdo => pdo.MandatorySm.HasValue))
            {
                var sm = assignParams.Sms.SingleOrDefault(b => b.Index == pdo.MandatorySm);
                if (sm != null)
                {
                    AssignToSm(AccessAssignType.All, pdo, sm, assignParams);
                }
            }

            // The control word is requested first, then the mode's target values from the
            // callback, then the optional outputs; this order decides who wins when sync manager
            // space runs out.
            TryIncludeEntry(type, KSSupportedEntry.O_ControlWord, assignParams);
            assignTargetValues(assignParams);
            TryIncludeEntry(type, KSSupportedEntry.O_Mop, assignParams);
            TryIncludeEntry(type, KSSupportedEntry.O_DriveDigitalOutputs, assignParams);
            
            UnassignDuplication(type, pdos);
        }

        private static void TryIncludeEntry(AccessAssignType type, KSSupportedEntry targetEntry, AssignmentParameters parameters)
        {
            // Any assigned PDO adds all of its entries to AssignedEntries, so an entry that comes
            // along with an earlier PDO is never assigned a second time.
            if (parameters.AssignedEntries.Contains(targetEntry))
            {
                return;
            }

            // Only PDOs not yet placed are candidates; with none, the entry simply stays uncovered
            // and nothing is reported.
            var candidatePdos = parameters.PdosToAssign.Where(pdo => pdo.SupportedEntries.Contains(targetEntry));
            if (!candidatePdos.Any())
            {
                return;
            }

            TryAssignOneOfThePdoToSm(type, candidatePdos, parameters);
        }

        private static void TryAssignOneOfThePdoToSm(AccessAssignType type, IEnumerable<PdoAssignInfo> candidatePdos, AssignmentParameters parameters)
        {
            // A candidate qualifies if at least one sync manager passes CanAssign for it, which
            // checks free bits, the PDO's excluded sync manager and both directions of PDO
            // exclusion.
            var assignableSmCandidates = candidatePdos.Where(pdo => parameters.Sms.Any(sm => sm.CanAssign(pdo)));
            if (!assignableSmCandidates.Any())
            {
                return;
            }

            // The smallest qualifying PDO is chosen to save space; for candidates of 64 and 32
            // bits that both fit, the 32-bit one is taken and placed in the first sync manager, in
            // list order, that accepts it.
            var targetPdo = assignableSmCandidates.MinBy(pdo => pdo.BitLength);
            var targetSm = parameters.Sms.First(sm => sm.CanAssign(targetPdo));
            AssignToSm(type, targetPdo, targetSm, parameters);
        }

        private static void AssignToSm(AccessAssignType type, PdoAssignInfo targetPdo, SmSizeLeft targetSm, AssignmentParameters parameters)
        {
            // Records the sync manager index for this access mode on the PDO; UnassignDuplication
            // later reads it back through GetSm.
            targetPdo.AccessModeSm.SetSm(type, targetSm.Index);

            foreach (var entry in targetPdo.SupportedEntries)
            {
                parameters.AssignedEntries.Add(entry);
            }

            // Callers reaching this through TryAssignOneOfThePdoToSm have already checked through
            // CanAssign that the PDO fits, so the subtraction stays in range there.
            targetSm.BitLengthLeft -= (uint)targetPdo.BitLength;

            targetSm.AssignedPdos.Add(targetPdo.Index);
            // The PDOs this one excludes are added to the sync manager's Excludes, so CanAssign
            // rejects them for this sync manager.
            foreach (var exclude in targetPdo.Exclude)
            {
                targetSm.Excludes.Add(exclude);
            }

            parameters.PdosToAssign.Remove(targetPdo);

            //Find all the remaining PDOs that would exclude an already assigned PDO.
            foreach (var pdo in parameters.PdosToAssign.Where(pdo => pdo.Exclude.Any(exclude => targetSm.AssignedPdos.Contains(exclude))))
            {
                // Marks the reverse case: remaining PDOs whose own exclude lists name a PDO
                // already on this sync manager, so CanAssign rejects them too.
                targetSm.PdoWillExcludeAlreadyAssingedPdos.Add(pdo.Index);
            }
        }

        /// <summary>
        /// The remaining PDOs included only by (Fixed) Mandatory PDOs are meaningless and could only occupy the resources.
        /// </summary>
        private static void UnassignDuplication(AccessAssignType type, IEnumerable<PdoAssignInfo> pdos)
        {
            // A sync manager of -1 means not assigned for this mode, so only PDOs placed under
            // this type are counted.
            var assigned = pdos.Where(pdo => pdo.AccessModeSm.GetSm(type) != -1);
            var entryToCount = new Dictionary<KSSupportedEntry, int>();
            foreach (var pdo in assigned)
            {
                foreach (var entry in pdo.SupportedEntries)
                {
                    if (!entryToCount.ContainsKey(entry))
                    {
                        entryToCount.Add(entry, 1);
                        continue;
                    }

                    entryToCount[entry]++;
                }
            }

            var toCancel = new List<PdoAssignInfo>();
            foreach (var pdo in assigned.Where(pdo => pdo.SupportedEntries.Any()))
            {
                // Counts are lowered as PDOs are picked, so of two PDOs holding the same single
                // entry only the first is picked. Example: A holds StatusWord and B holds
                // StatusWord and ActualPosition; counts are 2 and 1, A is picked and StatusWord
                // drops to 1, and B stays because ActualPosition has a count of 1. PDOs with no
                // entries are never picked.
                if (pdo.SupportedEntries.All(entry => entryToCount[entry] > 1))
                {
                    foreach (var entry in pdo.SupportedEntries)
                    {
                        entryToCount[entry]--;
                    }

                    toCancel.Add(pdo);
                }
            }
            
            // Picked PDOs that have a mandatory sync manager keep their assignment; only the
            // others are reset to -1.
            foreach (var pdo in toCancel.Where(pdo => !pdo.MandatorySm.HasValue))
            {
                pdo.AccessModeSm.SetSm(type, -1);
            }
        }

        /// <summary>
        /// Holds the mutable state of one assignment run; the list and sets are changed in place by
        /// AssignToSm and read by TryIncludeEntry and TryAssignOneOfThePdoToSm.
        /// </summary>
        private class AssignmentParameters
        {
            public AssignmentParameters(List<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> sms, HashSet<KSSupportedEntry> assignedEntries)
            {
                PdosToAssign = pdos;
                Sms = sms;
                AssignedEntries = assignedEntries;
            }

            public List<PdoAssignInfo> PdosToAssign { get; }
            public IEnumerable<SmSizeLeft> Sms { get; }
            public HashSet<KSSupportedEntry> AssignedEntries { get; }
        }

        private enum InclusionResult
        {
            Success,
            NotEnoughSmSize,
            Excluded,
        }
    }
}
