// Stands in for the EtherCAT runtime's message logs, the RT shared memories that 008's analysis console reads:
// KsStatusBuffer[_N] (the runtime's own events: bus, slave and axis state changes, commands answered with an error),
// KsTraceBuffer[_N] (each API command it serves), KsUserBuffer[_N] (DebugMessage) and KsCategoryBuffer (the user
// categories' names, SetCategoryName/GetCategoryName: 64 names of 128 bytes, UTF-16). A log memory is a 64-byte
// header (the reader's selection: a message type or category bit map at 0, a source or severity bit map at 4, the
// slave, module, axis, group and cam index filters from 8, four 16-bit indexes each (-1 first: every index); the
// write index at 52, the read index at 56) and a ring of 10,000 slots of 416 bytes from 64: a used flag, then the
// message type, a format id, the time (100 ns ticks since 1601), the source (severity) and its index (category), the
// text (256 bytes, UTF-16) and 128 bytes of data. An entry is written only when the reader's selection takes it,
// into the slot at the write index while the reader has freed it; the last free slot of a ring takes instead the
// buffer-full entry (message type 7, no text), after which entries are lost until the reader frees slots.
using System;
using System.IO;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.RTX64.RTAPI.IO;

namespace RennoLix.KINGSTAR.Runtime
{
    /// <summary>The message types of the log entries the runtime writes.</summary>
    internal enum MessageType
    {
        Error = 0x00,
        Status = 0x01,
        BufferFull = 0x07,
        TraceApi = 0x16,
        User = 0x1E,
    }

    internal class Messages
    {
        private const int HeaderSize = 64, SlotSize = 416, Slots = 10000, TextSize = 256, DataSize = 128, CategorySize = 128;
        private const long TicksTo1601 = 504911232000000000;
        private readonly Stream _status, _trace, _user, _categories;

        public Messages(string suffix)
        {
            long size = HeaderSize + (long)Slots * SlotSize;
            _status = new RTSharedMemory(size, "KsStatusBuffer" + suffix);
            _user = new RTSharedMemory(size, "KsUserBuffer" + suffix);
            _trace = new RTSharedMemory(size, "KsTraceBuffer" + suffix);
            _categories = new RTSharedMemory(64 * CategorySize, "KsCategoryBuffer");
        }

        private static uint ReadUInt(Stream memory, int at)
        {
            byte[] bytes = new byte[8];
            memory.Seek(at, SeekOrigin.Begin);
            memory.Read(bytes, 0, 8);
            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        /// True when the reader selects the entry: its message type (a user entry's category) and its source (a user
        /// entry's severity) in the bit maps, and its index in the source's index filter.
        /// </summary>
        private static bool Selected(Stream memory, int type, int source, int index, bool user)
        {
            int kind = user ? index : type;
            if (kind < 0 || kind >= 32 || (ReadUInt(memory, 0) & 1u << kind) == 0 || source < 0 || source >= 32 || (ReadUInt(memory, 4) & 1u << source) == 0)
                return false;
            if (user)
                return true;
            int filter = source == (int)KsLogSource.logSlave ? 8 : source == (int)KsLogSource.logModule ? 16 : source == (int)KsLogSource.logAxis ? 24
                : source == (int)KsLogSource.logGroup ? 32 : source == (int)KsLogSource.logCam ? 40 : 0;
            if (filter == 0)
                return true;
            // Four index slots of 16 bits: -1 in the first takes every index, else the index must stand in one.
            byte[] bytes = new byte[8];
            memory.Seek(filter, SeekOrigin.Begin);
            memory.Read(bytes, 0, 8);
            if (BitConverter.ToInt16(bytes, 0) == -1)
                return true;
            for (int i = 0; i < 8; i += 2)
                if (BitConverter.ToInt16(bytes, i) >= 0 && BitConverter.ToInt16(bytes, i) == index)
                    return true;
            return false;
        }

        /// <summary>Writes an entry into the slot at the write index, when the reader selects it and has freed the slot.</summary>
        private static void Write(Stream memory, int type, int format, int source, int index, string text, byte[] data, bool user = false)
        {
            if (!Selected(memory, type, source, index, user))
                return;
            int slot = (int)ReadUInt(memory, 52);
            if (slot < 0 || slot >= Slots)
                slot = 0;
            long at = HeaderSize + (long)slot * SlotSize;
            memory.Seek(at, SeekOrigin.Begin);
            if (memory.ReadByte() != 0)
                return;
            memory.Seek(HeaderSize + (long)(slot + 1) % Slots * SlotSize, SeekOrigin.Begin);
            if (memory.ReadByte() != 0)
            {
                type = (int)MessageType.BufferFull;
                format = source = index = 0;
                text = "";
                data = null;
            }
            byte[] entry = new byte[SlotSize - 8];
            Array.Copy(BitConverter.GetBytes(type), 0, entry, 0, 4);
            Array.Copy(BitConverter.GetBytes(format), 0, entry, 4, 4);
            Array.Copy(BitConverter.GetBytes(DateTime.UtcNow.Ticks - TicksTo1601), 0, entry, 8, 8);
            Array.Copy(BitConverter.GetBytes(source), 0, entry, 16, 4);
            Array.Copy(BitConverter.GetBytes(index), 0, entry, 20, 4);
            byte[] chars = Encoding.Unicode.GetBytes(text);
            Array.Copy(chars, 0, entry, 24, Math.Min(chars.Length, TextSize - 2));
            if (data != null)
                Array.Copy(data, 0, entry, 24 + TextSize, Math.Min(data.Length, DataSize));
            memory.Seek(at + 8, SeekOrigin.Begin);
            memory.Write(entry, 0, entry.Length);
            memory.Seek(at, SeekOrigin.Begin);
            memory.Write(BitConverter.GetBytes(1), 0, 4);
            memory.Seek(52, SeekOrigin.Begin);
            memory.Write(BitConverter.GetBytes((slot + 1) % Slots), 0, 4);
        }

        /// <summary>A state change: of the bus or a slave (format 2), or of an axis (format 3), the state in the data.</summary>
        public void State(KsLogSource source, int index, string text, int state) =>
            Write(_status, (int)MessageType.Status, source == KsLogSource.logAxis ? 3 : 2, (int)source, index, text, BitConverter.GetBytes(state));

        /// <summary>A command answered with an error (format 0, the error in the data).</summary>
        public void Error(KsLogSource source, int index, string command, KsError error) =>
            Write(_status, (int)MessageType.Error, 0, (int)source, index, command, BitConverter.GetBytes((int)error));

        /// <summary>A command served (format 0, no data).</summary>
        public void Trace(KsLogSource source, int index, string command) =>
            Write(_trace, (int)MessageType.TraceApi, 0, (int)source, index, command, null);

        /// <summary>
        /// DebugMessage: the category at 8, the severity at 12, the append flag at 16, two integers and two doubles
        /// from 20, the text (UTF-16) from 52; an entry of the user log, with the values as its data.
        /// </summary>
        public KsError User(Frame f)
        {
            int category = f.Int(), severity = f.Int();
            byte[] data = new byte[DataSize];
            Array.Copy(f.Data, 20, data, 0, 32);
            data[32] = (byte)(f.Int() != 0 ? 1 : 0);
            string text = Encoding.Unicode.GetString(f.Data, 52, 128).TrimEnd('\0');
            if (category < 0 || severity < (int)KsLogSeverity.logDebug || severity > (int)KsLogSeverity.logFatal)
                return KsError.errWrongParameter;
            Write(_user, (int)MessageType.User, 0, severity, category, text, data, true);
            return KsError.errNoError;
        }

        /// <summary>SetCategoryName: the category at 8, its name (UTF-16, 64 bytes) from 12.</summary>
        public KsError SetCategoryName(Frame f)
        {
            int category = f.Int();
            if (category < 0 || category >= 64)
                return KsError.errWrongParameter;
            byte[] name = new byte[CategorySize];
            Array.Copy(f.Data, 12, name, 0, 64);
            _categories.Seek(category * CategorySize, SeekOrigin.Begin);
            _categories.Write(name, 0, CategorySize);
            return KsError.errNoError;
        }

        /// <summary>GetCategoryName: the category at 8, its name answered from 12.</summary>
        public KsError GetCategoryName(Frame f)
        {
            int category = f.Int();
            if (category < 0 || category >= 64)
                return KsError.errWrongParameter;
            byte[] name = new byte[64];
            _categories.Seek(category * CategorySize, SeekOrigin.Begin);
            _categories.Read(name, 0, 64);
            f.Put(name);
            return KsError.errNoError;
        }
    }
}
