// Stands in for the EtherCAT runtime's user variables (AddVariable, GetVariable, GetVariables, RemoveVariable and
// GetDirectories, which 004's Api sends): named variables of a data type and folders (logDirectory) that
// hold more, at the root or in a folder. The root and each folder have a shared memory, KsUserVariables[_N] and
// KsUserVariables[_N]_<the folder's id in 16 hex digits>, that the API opens and reads and writes the values in: a
// 168-byte record for each variable of that level, its id at 0, its name (UTF-16, 128 bytes) at 8, folder size at
// 136, type at 144, value offset at 148, parent id at 152 and its value (8 bytes) at 160, the offset the API is
// answered. A folder's memory has FolderSize bytes when it is given, else the root's 1024 records; a full level
// refuses another variable. A removed variable's record is cleared (an empty name is no variable), and a folder
// is removed with all it holds. The data log records a variable's value in its data type (Log.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.RTX64.RTAPI.IO;

namespace RennoLix.KINGSTAR.Runtime
{
    internal class UserVariable
    {
        public const int RecordSize = 168, ValueAt = 160;

        public ulong Id, Parent;
        public string Name;
        public KsLogDataType Type;
        public long FolderSize;
        public int Record;

        public int Offset => Record + ValueAt;
    }

    /// <summary>The runtime's user variables by id, and the memory of the root (id 0) and of each folder.</summary>
    internal class UserVariables
    {
        private const long RootSize = 1024L * UserVariable.RecordSize;
        private readonly string _suffix;
        private ulong _lastId;
        public readonly Dictionary<ulong, UserVariable> All = new Dictionary<ulong, UserVariable>();
        public readonly Dictionary<ulong, RTSharedMemory> Levels = new Dictionary<ulong, RTSharedMemory>();

        public UserVariables(string suffix)
        {
            _suffix = suffix;
            Open(0, RootSize);
        }

        /// <summary>Makes a level's memory, cleared of what an earlier run left in it.</summary>
        private void Open(ulong id, long size)
        {
            var memory = new RTSharedMemory(size, "KsUserVariables" + _suffix + (id == 0 ? "" : string.Format("_{0:x16}", id)));
            memory.Seek(0, SeekOrigin.Begin);
            memory.Write(new byte[memory.Length], 0, (int)memory.Length);
            Levels[id] = memory;
        }

        public IEnumerable<UserVariable> In(ulong parent) => All.Values.Where(v => v.Parent == parent).OrderBy(v => v.Id);

        public UserVariable Find(string name, ulong parent) => In(parent).FirstOrDefault(v => v.Name == name);

        public KsError Add(string name, KsLogDataType type, ulong parent, long folderSize, out UserVariable variable)
        {
            variable = null;
            if (name.Length == 0 || !Enum.IsDefined(typeof(KsLogDataType), type) || type == KsLogDataType.logUnknown || Find(name, parent) != null)
                return KsError.errWrongParameter;
            if (!Levels.TryGetValue(parent, out RTSharedMemory memory))
                return KsError.errVariableUnavailable;
            var used = new HashSet<int>(In(parent).Select(v => v.Record));
            int record = 0;
            while (used.Contains(record))
                record += UserVariable.RecordSize;
            if (record + UserVariable.RecordSize > memory.Length)
                return KsError.errNoMemory;
            variable = new UserVariable { Id = ++_lastId, Parent = parent, Name = name, Type = type, FolderSize = folderSize, Record = record };
            All[variable.Id] = variable;
            if (type == KsLogDataType.logDirectory)
                Open(variable.Id, folderSize > 0 ? folderSize : RootSize);
            var bytes = new byte[UserVariable.RecordSize];
            BitConverter.GetBytes(variable.Id).CopyTo(bytes, 0);
            Encoding.Unicode.GetBytes(name).CopyTo(bytes, 8);
            BitConverter.GetBytes(folderSize).CopyTo(bytes, 136);
            BitConverter.GetBytes((int)type).CopyTo(bytes, 144);
            BitConverter.GetBytes(variable.Offset).CopyTo(bytes, 148);
            BitConverter.GetBytes(parent).CopyTo(bytes, 152);
            memory.Seek(record, SeekOrigin.Begin);
            memory.Write(bytes, 0, bytes.Length);
            return KsError.errNoError;
        }

        /// <summary>Removes a variable, a folder with everything in it, and clears their records.</summary>
        public void Remove(UserVariable variable)
        {
            foreach (UserVariable inner in In(variable.Id).ToList())
                Remove(inner);
            All.Remove(variable.Id);
            RTSharedMemory memory = Levels[variable.Parent];
            memory.Seek(variable.Record, SeekOrigin.Begin);
            memory.Write(new byte[UserVariable.RecordSize], 0, UserVariable.RecordSize);
            if (Levels.TryGetValue(variable.Id, out RTSharedMemory own))
            {
                Levels.Remove(variable.Id);
                own.Dispose();
            }
        }

        /// <summary>A variable's value: the 8 bytes at its offset.</summary>
        public byte[] Value(UserVariable variable)
        {
            var bytes = new byte[8];
            RTSharedMemory memory = Levels[variable.Parent];
            memory.Seek(variable.Offset, SeekOrigin.Begin);
            memory.Read(bytes, 0, 8);
            return bytes;
        }
    }

    internal partial class Bus
    {
        public UserVariables Variables;

        /// <summary>The variable (not a folder) that a log channel's handle names: its id's low word as the index, its high word as the variable.</summary>
        private UserVariable VariableOf(LogChannel channel)
        {
            ulong id = (uint)channel.Index | (ulong)(uint)channel.Variable << 32;
            return Variables != null && Variables.All.TryGetValue(id, out UserVariable variable) && variable.Type != KsLogDataType.logDirectory ? variable : null;
        }

        /// <summary>A user variable's value in the channel's data type; 0 once it is removed.</summary>
        private byte[] UserValue(LogChannel channel)
        {
            UserVariable variable = VariableOf(channel);
            var bytes = new byte[8];
            if (variable != null)
                Array.Copy(Variables.Value(variable), bytes, Size(channel.DataType));
            return bytes;
        }
    }

    internal partial class K4Link
    {
        /// <summary>
        /// The variable commands: the id at 8 (answered, or RemoveVariable's argument), the name at 16 (128 bytes), the
        /// folder size at 144, the type at 152 and the value offset at 156 (answered), the parent id at 160.
        /// GetVariables: the room (entries) at 8 and the parent id at 16; the count at 12 and from 24 an entry of
        /// 152 bytes for each variable (id, name, folder size, type, offset). GetDirectories: the count at 8 and the
        /// ids of the root (0) and of each folder from 12.
        /// </summary>
        private KsError ExecuteVariable(KsFunctions function, Frame f)
        {
            UserVariables variables = _bus.Variables ?? (_bus.Variables = new UserVariables(_suffix));
            UserVariable variable;
            switch (function)
            {
                case KsFunctions.fctAddVariable:
                case KsFunctions.fctGetVariable:
                    string name = Encoding.Unicode.GetString(f.Data, 16, 128).TrimEnd('\0');
                    ulong parent = BitConverter.ToUInt64(f.Data, 160);
                    if (parent != 0 && !variables.Levels.ContainsKey(parent))
                        return KsError.errVariableUnavailable;
                    if (function == KsFunctions.fctAddVariable)
                    {
                        KsError error = variables.Add(name, (KsLogDataType)BitConverter.ToInt32(f.Data, 152), parent, BitConverter.ToInt64(f.Data, 144), out variable);
                        if (error != KsError.errNoError)
                            return error;
                    }
                    else if ((variable = variables.Find(name, parent)) == null)
                        return KsError.errVariableUnavailable;
                    f.Put(BitConverter.GetBytes(variable.Id));
                    f.At = 152;
                    f.Put((int)variable.Type);
                    f.Put(variable.Offset);
                    return KsError.errNoError;
                case KsFunctions.fctGetVariables:
                    int room = f.Int();
                    parent = BitConverter.ToUInt64(f.Data, 16);
                    if (!variables.Levels.ContainsKey(parent))
                        return KsError.errVariableUnavailable;
                    List<UserVariable> listed = variables.In(parent).Take(Math.Max(0, room)).ToList();
                    f.Put(listed.Count);
                    f.At = 24;
                    foreach (UserVariable entry in listed)
                    {
                        f.Put(BitConverter.GetBytes(entry.Id));
                        f.Put(Encoding.Unicode.GetBytes(entry.Name), 128);
                        f.Put(BitConverter.GetBytes(entry.FolderSize));
                        f.Put((int)entry.Type);
                        f.Put(entry.Offset);
                    }
                    return KsError.errNoError;
                case KsFunctions.fctRemoveVariable:
                    if (!variables.All.TryGetValue(f.ULong(), out variable))
                        return KsError.errVariableUnavailable;
                    variables.Remove(variable);
                    return KsError.errNoError;
                default:
                    f.Put(variables.Levels.Count);
                    foreach (ulong id in variables.Levels.Keys.OrderBy(id => id))
                        f.Put(BitConverter.GetBytes(id));
                    return KsError.errNoError;
            }
        }
    }
}
