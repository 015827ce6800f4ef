/*
 * Keeps the sync managers' assigned-PDO lists and each PDO's stored sync manager index consistent.
 * On construction it replays the stored indexes into the lists, then reacts to three events:
 * assign requests forwarded by the PDO owner, assignment changes reported for sync managers, and
 * sync manager renumbering. For each request it removes the PDO from every matching sync manager
 * before adding it to the requested one, then raises PdoAssigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class PdoAssigner : IPdoAssignNotifier
    {
        private readonly ISmOwner _smOwner;
        private readonly IPdoOwner _pdoOwner;
        private readonly ISmExcluded _smAssignable;
        public event Action<PdoDir, PdoAssignmentType> PdoAssigned;

        public PdoAssigner(ISmOwner smOwner, IPdoOwner pdoOwner, ISmExcluded smAssignable, ISmAssignChangeNotifier smAssignChangeNotifier)
        {
            _smOwner = smOwner;
            _pdoOwner = pdoOwner;
            _smAssignable = smAssignable;

            // Replays the indexes already stored on each PDO before any of the event handlers
            // below is attached.
            InitialAssign();

            pdoOwner.PdoAssignRequested += (s, e) => UpdateAssignment(e);
            smAssignChangeNotifier.SmAssignmentChanged += (dir, type) => UnassignWhenNecessary(dir, type);
            smAssignChangeNotifier.SmIndexChanged += () =>
            {
                // After sync managers are renumbered, every selection recomputes its assignable
                // and excluded-by data, then every existing assignment is reapplied under the new
                // indexes.
                _pdoOwner.GetPdos().ForEach(pdo => pdo.GetSmSelections().ForEach(selection => selection.UpdateAssignableAndExcludedBy()));
                ReassignAllExistingAssignments();
            };
        }

        /// <summary>
        /// Walks every sync manager, direction and assignment type, and reassigns each listed PDO
        /// through its selection to that sync manager's current index. The list is copied with
        /// ToList so the loop does not enumerate a collection that reassignment may change.
        /// </summary>
        private void ReassignAllExistingAssignments()
        {
            foreach (var sm in _smOwner.Sms)
            foreach (var dir in Enum.GetValues(typeof(PdoDir)).Cast<PdoDir>())
            foreach (var type in Enum.GetValues(typeof(PdoAssignmentType)).Cast<PdoAssignmentType>())
                foreach (var pdo in sm.GetAssignment(dir, type).AssignedPdos.ToList())
                    pdo.GetSmSelection(type).Assign(sm.Index);
        }

        private void InitialAssign()
        {
            foreach (var pdo in _pdoOwner.GetPdos())
            foreach (var smSelection in pdo.GetSmSelections())
            {
                // A stored index of -1 means the selection has no sync manager, so there is
                // nothing to replay.
                if (smSelection.CurrentSmIndex != -1)
                    Assign(pdo, smSelection.CurrentSmIndex, smSelection.AssignmentType);
            }
        }

        /// <summary>
        /// First clears stored indexes that point at sync managers that are no longer assignable.
        /// It then strips from every sync manager's list each PDO that sync manager excludes, and
        /// each PDO whose direction differs from the sync manager's type. A mailbox sync manager
        /// maps to a null direction, so its list is emptied.
        /// </summary>
        private void UnassignWhenNecessary(PdoDir dir, PdoAssignmentType type)
        {
            foreach (var pdo in _pdoOwner.GetPdos(dir))
                UnassignWhenSmIsNotAssignable(pdo, dir, type);

            foreach (var sm in _smOwner.Sms)
            {
                RemoveExcluded(sm.GetAssignment(dir, type));
                RemoveOtherSmType(sm.GetAssignment(dir, type), sm.Type.GetPdoDir());
            }
        }

        private void UpdateAssignment(PdoAssignRequestEventArgs e)
        {
            // Collects the indexes of mandatory PDOs of the same direction already on the
            // requested sync manager. The query is lazy and is evaluated inside the check below.
            var mandatoryPdos = _pdoOwner.GetPdos(e.Pdo.PdoDir)
                .Where(pdo => pdo.Mandatory)
                .Where(pdo => pdo.GetSmSelection(e.AssignmentType).CurrentSmIndex == e.RequestedSm)
                .Select(a => a.Index);

            // Refuses the request with a message and changes nothing if the PDO would exclude one
            // of those PDOs. For example, if PDO 0x1A01 is mandatory on sync manager 3 and the
            // requested PDO lists 0x1A01 in Excludes, nothing moves.
            if(e.Pdo.Excludes.Any(exclude => mandatoryPdos.Contains(exclude)))
            {
                MessageBox.Show(KsLanguage.LAN.EXCLUDE_MANDATORY);
                return;
            }

            var somethingChanged = false;
            // Unassigning first means a move from one sync manager to another leaves the PDO only
            // in the requested list. A request with both indexes at -1 changes nothing and raises
            // no event.
            if (e.CurrentSm != -1)
            {
                Unassign(e.Pdo, e.AssignmentType);
                somethingChanged = true;
            }

            if (e.RequestedSm != -1)
            {
                Assign(e.Pdo, e.RequestedSm, e.AssignmentType);
                somethingChanged = true;
            }

            if (somethingChanged)
                RaisePdoAssigned(e.Pdo.PdoDir, e.AssignmentType);
        }

        /// <summary>
        /// Looks up the sync manager by index. A missing index shows a message and leaves the PDO's
        /// stored index untouched. SingleOrDefault throws if two sync managers share the index.
        /// </summary>
        private void Assign(IPdoModel pdo, int smToAssign, PdoAssignmentType type)
        {
            var pdoAssignment = _smOwner.Sms
                .SingleOrDefault(sm => sm.Index == smToAssign)
                ?.GetAssignment(pdo.PdoDir, type);

            if (pdoAssignment == null)
            {
                MessageBox.Show($"Cannot find sync manager {smToAssign} for PDO {pdo.Index.ToUiHexText()}");
                return;
            }
            pdoAssignment.AssignedPdos.Add(pdo);
            pdo.KSPdoSm.SetSm(type, smToAssign);
        }

        /// <summary>
        /// Removes the PDO from every sync manager of the matching type, not only the one it was
        /// recorded on, then stores -1.
        /// </summary>
        private void Unassign(IPdoModel pdo, PdoAssignmentType type)
        {
            var pdoAssignments = _smOwner.Sms
                .Where(sm => sm.Type == pdo.PdoDir.GetSmType())
                .Select(sm => sm.GetAssignment(pdo.PdoDir, type));

            foreach (var pdoAssignment in pdoAssignments)
                pdoAssignment.AssignedPdos.Remove(pdo);

            pdo.KSPdoSm.SetSm(type, -1);
        }

        private void RaisePdoAssigned(PdoDir dir, PdoAssignmentType type)
        {
            PdoAssigned?.Invoke(dir, type);
        }

        /// <summary>
        /// Only clears the stored index. The PDO stays in the sync manager's list here, and
        /// RemoveExcluded, called afterwards, drops it wherever that sync manager excludes it.
        /// </summary>
        private void UnassignWhenSmIsNotAssignable(IPdoModel pdo, PdoDir dir, PdoAssignmentType type)
        {
            if (pdo.KSPdoSm.GetSm(type) == -1)
                return;

            if (!_smAssignable
                .GetAssignableSMs(pdo.Index, dir, type)
                .Contains(pdo.KSPdoSm.GetSm(type)))
            {
                pdo.KSPdoSm.SetSm(type, -1);
            }
        }

        /// <summary>
        /// Matches by PDO index. The matches are collected first so the assigned collection is not
        /// modified while it is being enumerated.
        /// </summary>
        internal static void RemoveExcluded(PdoAssignment pdoAssignment)
        {
            var list = new List<IPdoModel>();
            foreach (var item in pdoAssignment.AssignedPdos)
            {
                if (pdoAssignment.ExcludedPdos.Contains(item.Index))
                    list.Add(item);
            }

            foreach (var item in list)
                pdoAssignment.AssignedPdos.Remove(item);
        }

        /// <summary>
        /// ToList takes a snapshot of the matches before removal, for the same reason.
        /// </summary>
        internal static void RemoveOtherSmType(PdoAssignment pdoAssignment, PdoDir? pdoDir)
        {
            foreach (var item in pdoAssignment.AssignedPdos.Where(pdo => pdo.PdoDir != pdoDir).ToList())
                pdoAssignment.AssignedPdos.Remove(item);
        }
    }
}
