/*
 * Builds the CoE init commands that download PDO assignment lists to objects 0x1C12 and 0x1C13
 * (7186 and 7187 in decimal) for devices not handled as drives. Any existing commands for those
 * two indices are removed first, or an empty command list is created. New commands are then built
 * from the PDOs whose Sm is zero or above. With CompleteAccess set, SingleAssignmentCmdCreator
 * packs each list into one command. Otherwise MultipleAssignmentCmdCreator writes a zero count,
 * then one command per PDO index, then the final count. All commands are set for the PS
 * transition.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ESI42
{
    public class CoeInitAssignmentCmdProcessor
    {
        public static void UpdateCoeInitCmdsForPdoAssignmentForIO(KSDeviceType device)
        {
            // A null PdoAssign counts as not set, so the device is left untouched unless the CoE
            // flag is true.
            if (device == null || device.Mailbox?.CoE?.PdoAssign != true)
            {
                return;
            }
            // Devices with MotionProtocol above 1, or equal to 1 with slots defined, keep their
            // init commands as they are.
            if (device.MotionProtocol > 1 || (device.MotionProtocol == 1 && device.Slots != null))
            {
                return;
            }
            // Removing the old 0x1C12 and 0x1C13 commands first keeps a repeated run from adding a
            // second set beside the first.
            FilterOrInitCoeCmds(device.Mailbox.CoE);

            AddCoeCmdsForPdos(device.Mailbox.CoE, device.RxPdo.Get<KSPdoType>(), device.TxPdo.Get<KSPdoType>());
        }

        public static void FilterOrInitCoeCmds(CoE coe)
        {
            if (coe.InitCmd != null)
            {
                //Remove existing 1C12 1C13 commands
                Remove1C12_1C13(coe.InitCmd);
            }
            else
            {
                coe.InitCmd = new ObservableCollection<KSCoEInitCommand>();
            }
        }

        public static void AddCoeCmdsForPdos(CoE coe, IEnumerable<KSPdoType> rxPdos, IEnumerable<KSPdoType> txPdos)
        {
            // PDOs with a negative Sm are left out of both assignment lists.
            var activeRxPdos = rxPdos.Where((KSPdoType pdo) => pdo.Sm >= 0).ToList<KSPdoType>();
            var activeTxPdos = txPdos.Where((KSPdoType pdo) => pdo.Sm >= 0).ToList<KSPdoType>();
            if (coe.CompleteAccess)
            {
                // Rx PDOs go to 0x1C12 and Tx PDOs to 0x1C13. A null result means the list was
                // empty, and no command is added for it.
                KSCoEInitCommand txAssignment = SingleAssignmentCmdCreator.CreateSinglePdoAssignmentCmd(7186u, activeRxPdos);
                KSCoEInitCommand tx = SingleAssignmentCmdCreator.CreateSinglePdoAssignmentCmd(7187u, activeTxPdos);
                if (txAssignment != null)
                {
                    coe.InitCmd.Add(txAssignment);
                }
                if (tx != null)
                {
                    coe.InitCmd.Add(tx);
                }
            }
            else
            {
                // The Tx list is passed as activeInputPdo and the Rx list as activeOutputPdo,
                // which keeps Rx PDOs on 0x1C12 as in the branch above.
                foreach (var cmd in MultipleAssignmentCmdCreator.CreateMultiplePdoAssignmentCmd(activeTxPdos, activeRxPdos))
                {
                    coe.InitCmd.Add(cmd);
                }
            }
        }

        private static void Remove1C12_1C13(ObservableCollection<KSCoEInitCommand> initCmds)
        {
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // command into position i.
            for (int i = 0; i < initCmds.Count;)
            {
                if (initCmds[i].Index == 7186U || initCmds[i].Index == 7187U)
                {
                    initCmds.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    public class MultipleAssignmentCmdCreator
    {
        /// <summary>
        /// The result runs in this order: both counts cleared to 0, then the 0x1C12 entries from
        /// sub-index 1, then the 0x1C13 entries, then each non-zero count. Two output PDOs and one
        /// input PDO give: clear 0x1C12, clear 0x1C13, 0x1C12:1, 0x1C12:2, 0x1C13:1, count 2 to
        /// 0x1C12, count 1 to 0x1C13.
        /// </summary>
        public static IEnumerable<KSCoEInitCommand> CreateMultiplePdoAssignmentCmd(IEnumerable<KSPdoType> activeInputPdo, IEnumerable<KSPdoType> activeOutputPdo)
        {
            List<KSCoEInitCommand> list = new List<KSCoEInitCommand>()
            {
                CreateSetCountCmd(0x1C12U, 0, "clear sm pdos(0x1C12)"),

                CreateSetCountCmd(0x1C13U, 0, "clear sm pdos(0x1C13)"),
            };
            byte txPdoAssignmentAppendIndex = 0;
            foreach (KSPdoType pdo in activeOutputPdo)
            {
                list.Add(CreateCmdForPdoIndex(pdo.Index.Index, 0x1C12U, txPdoAssignmentAppendIndex++));
            }
            byte rxPdoAssignmentAppendIndex = 0;
            foreach (KSPdoType pdo in activeInputPdo)
            {
                list.Add(CreateCmdForPdoIndex(pdo.Index.Index, 0x1C13U, rxPdoAssignmentAppendIndex++));
            }
            if (txPdoAssignmentAppendIndex > 0)
            {
                list.Add(CreateSetCountCmd(0x1C12U, txPdoAssignmentAppendIndex, "download pdo 0x1C12 count"));
            }
            if (rxPdoAssignmentAppendIndex > 0)
            {
                list.Add(CreateSetCountCmd(0x1C13U, rxPdoAssignmentAppendIndex, "download pdo 0x1C13 count"));
            }
            return list;
        }

        public static KSCoEInitCommand CreateSetCountCmd(uint assignmentIndex, byte count, string comment)
        {
            return new KSCoEInitCommand
            {
                AccessMode = -1,
                Index = assignmentIndex,
                SubIndex = 0,
                Transition = "PS",
                Comment = comment,
                Data = new CoEInitCmdData()
                {
                    Data = new ObservableCollection<byte>() { count },
                },
            };
        }

        /// <summary>
        /// existingCmdCount is the number of PDOs already appended, so the first PDO gets sub-index
        /// 1. The data is the PDO index in the byte order that Utils.GetReversedBytes returns.
        /// </summary>
        public static KSCoEInitCommand CreateCmdForPdoIndex(uint pdoIndex, uint assignmentIndex, byte existingCmdCount)
        {
            return new KSCoEInitCommand
            {
                AccessMode = -1,
                Index = assignmentIndex,
                SubIndex = existingCmdCount + 1U,
                Transition = "PS",
                Comment = string.Format("download pdo 0x{0:X} index", assignmentIndex),
                Data = new CoEInitCmdData()
                {
                    Data = new ObservableCollection<byte>(Utils.GetReversedBytes(pdoIndex)),
                },
            };
        }
    }

    public class SingleAssignmentCmdCreator
    {
        /// <summary>
        /// Returns null for an empty list so the caller can skip it. The data starts with two zero
        /// bytes. The first byte goes up by one per PDO and ends as the count, and the bytes of
        /// each PDO index follow. For two PDOs the data is 2, 0, then the bytes of each index.
        /// </summary>
        public static KSCoEInitCommand CreateSinglePdoAssignmentCmd(uint assignmentIndex, IEnumerable<KSPdoType> pdos)
        {
            if (Enumerable.Count(pdos) == 0)
            {
                return null;
            }
            var data = new ObservableCollection<byte>() { 0, 0 };
            foreach (KSPdoType pdo in pdos)
            {
                AddPdoIndexToData(pdo.Index.Index, data);
            }
            return new KSCoEInitCommand
            {
                AccessMode = -1,
                Index = assignmentIndex,
                SubIndex = 0,
                Transition = "PS",
                Comment = string.Format("download pdo 0x{0:X}", assignmentIndex),
                Data = new CoEInitCmdData()
                {
                    Data = data
                },
                CompleteAccess = true
            };
        }

        private static void AddPdoIndexToData(uint pdoIndex, ObservableCollection<byte> data)
        {
            foreach (byte b in Utils.GetReversedBytes(pdoIndex))
            {
                data.Add(b);
            }
            data[0]++;
        }
    }
}
