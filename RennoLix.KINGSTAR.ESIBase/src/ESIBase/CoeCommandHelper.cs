using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ESIParser;

namespace ESIBase
{
    /// <summary>
    /// Builds the CoE startup commands (PreOp to SafeOp) that write PDO mappings and sync manager
    /// PDO assignments. An object is written either in one complete-access command (subindex 0 with
    /// the count, a pad byte, then every subindex) or as: count cleared to 0, each subindex, count
    /// set last, so that the object is valid only once every subindex is in place.
    /// </summary>
    public static class CoeCommandHelper
    {
        /// <summary>
        /// The PDO assignment object of sync manager n is 0x1C10 + n.
        /// </summary>
        public const uint PDO_ASSIGNMENT_BASE_INDEX = 0x1C10;
        private const string TRANSITION = "PS";

        private static bool IsIoSm(ISyncMangerType sm)
        {
            return sm.Type == nameof(SmType.Inputs) || sm.Type == nameof(SmType.Outputs);
        }

        /// <summary>
        /// The PDO assignment object indexes of the input and output sync managers, by their place
        /// in the list: Outputs at 2 and Inputs at 3 give 0x1C12 and 0x1C13.
        /// </summary>
        public static IEnumerable<uint> GetIoSmInitCmdIndexes(IList<ISyncMangerType> sms)
        {
            return Enumerable.Range(0, sms.Count)
                             .Where(i => IsIoSm(sms[i]))
                             .Select(i => PDO_ASSIGNMENT_BASE_INDEX + (uint)i)
                             .ToList();
        }

        /// <summary>
        /// The mapping of every non-fixed PDO of the input and output sync managers when PDO
        /// configuration is supported, then each of their assignments when PDO assignment is
        /// supported.
        /// </summary>
        public static IEnumerable<CoEInitCmd> GetPdoInitCommands(bool pdoAssignSupported, bool pdoConfigSupported, bool completeAccess, IList<ISyncManagerWithPdo> sms)
        {
            var cmds = new List<CoEInitCmd>();
            if (pdoConfigSupported)
            {
                foreach (var pdo in sms.Where(IsIoSm).SelectMany(sm => sm.Pdos).Where(pdo => !pdo.Fixed))
                {
                    cmds.AddRange(CreateObjectCmds(pdo.Index, GetMappingData(pdo), completeAccess, $"download pdo 0x{pdo.Index:X4} entries")
                                      .Select(cmd => new CoEInitCmd
                                      {
                                          Index = pdo.Index,
                                          SubIndex = cmd.SubIndex,
                                          Transition = TRANSITION,
                                          Comment = cmd.Comment,
                                          CompleteAccess = cmd.CompleteAccess,
                                          CommandData = cmd.Data
                                      }));
                }
            }

            if (pdoAssignSupported)
            {
                for (int i = 0; i < sms.Count; i++)
                {
                    if (!IsIoSm(sms[i]))
                        continue;
                    uint assignmentIndex = PDO_ASSIGNMENT_BASE_INDEX + (uint)i;
                    var data = sms[i].Pdos.Select(pdo => ToBytes(pdo.Index, 2)).ToList();
                    cmds.AddRange(CreateObjectCmds(assignmentIndex, data, completeAccess, $"download pdo 0x{assignmentIndex:X4}")
                                      .Select(cmd => new CoEInitCmd
                                      {
                                          Index = assignmentIndex,
                                          SubIndex = cmd.SubIndex,
                                          Transition = TRANSITION,
                                          Comment = cmd.Comment,
                                          CompleteAccess = cmd.CompleteAccess,
                                          CommandData = cmd.Data
                                      }));
                }
            }

            return cmds;
        }

        /// <summary>
        /// The mapping commands of one module PDO; the command index follows the module's slot
        /// when the PDO index does.
        /// </summary>
        public static IEnumerable<ModuleMailboxCoEInitCmd> GetPdoEntryConfigCommandsForModule(PdoInfo pdoInfo, bool completeAccess)
        {
            return CreateObjectCmds(pdoInfo.Index, GetMappingData(pdoInfo), completeAccess, $"download pdo 0x{pdoInfo.Index:X4} entries")
                .Select(cmd => new ModuleMailboxCoEInitCmd
                {
                    Index = new ModuleMailboxCoEInitCmdIndex { Index = pdoInfo.Index, DependOnSlot = pdoInfo.IndexDependOnSlot },
                    SubIndex = cmd.SubIndex,
                    Transition = TRANSITION,
                    Comment = cmd.Comment,
                    CompleteAccess = cmd.CompleteAccess,
                    CommandData = cmd.Data
                })
                .ToList();
        }

        /// <summary>
        /// Each entry is mapped as index (16 bits), subindex (8 bits) and bit length (8 bits),
        /// written little-endian: 0x6040:00 with 16 bits gives 10 00 40 60.
        /// </summary>
        private static List<byte[]> GetMappingData(IPdoInfo pdo)
        {
            return pdo.Entries.Select(entry => ToBytes((entry.Index << 16) | ((entry.SubIndex & 0xFF) << 8) | ((uint)entry.BitLen & 0xFF), 4)).ToList();
        }

        private static byte[] ToBytes(uint value, int length)
        {
            var bytes = new byte[length];
            for (int i = 0; i < length; i++)
                bytes[i] = (byte)(value >> (8 * i));
            return bytes;
        }

        private class ObjectCmd
        {
            public uint SubIndex;
            public ObservableCollection<byte> Data;
            public string Comment;
            public bool CompleteAccess;
        }

        private static IEnumerable<ObjectCmd> CreateObjectCmds(uint index, IList<byte[]> subIndexData, bool completeAccess, string comment)
        {
            var cmds = new List<ObjectCmd>();
            if (completeAccess && subIndexData.Count > 0)
            {
                var data = new ObservableCollection<byte> { (byte)subIndexData.Count, 0 };
                foreach (var bytes in subIndexData)
                    foreach (var b in bytes)
                        data.Add(b);
                cmds.Add(new ObjectCmd { SubIndex = 0, Data = data, Comment = comment, CompleteAccess = true });
                return cmds;
            }

            cmds.Add(new ObjectCmd { SubIndex = 0, Data = new ObservableCollection<byte> { 0 }, Comment = comment + " (clear)" });
            for (int i = 0; i < subIndexData.Count; i++)
            {
                cmds.Add(new ObjectCmd { SubIndex = (uint)i + 1, Data = new ObservableCollection<byte>(subIndexData[i]), Comment = comment });
            }
            if (subIndexData.Count > 0)
            {
                cmds.Add(new ObjectCmd { SubIndex = 0, Data = new ObservableCollection<byte> { (byte)subIndexData.Count }, Comment = comment + " (count)" });
            }
            return cmds;
        }
    }
}
