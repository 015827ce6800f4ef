/*
 * Wraps one I/O module of the subsystem. The constructor and UpdateConfiguration cache the
 * module's alias, identity and process-image lengths from the runtime, and every later access goes
 * through container.aPI addressed by IndexAlias. Typed process-image writes, reads and input
 * forces become byte arrays through BitConverter and pass through Put and Get, which choose byte,
 * word or dword calls by length; bit accesses go straight to the bit calls. CoE objects are read
 * and written through WriteSdo and ReadSdo, which start a transfer and hand its status to a
 * KsCommand the caller can wait on. Runtime errors throw KsException: through Check and Value for
 * the process image and alias, and through the status's Error flag for SDO transfers. The
 * exception is UpdateConfiguration, which ignores failed reads.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// One I/O module of the subsystem (an entry of IoModules), addressed like an axis by IndexAlias.
    /// Identity and image lengths come from GetIOByIndex; the process image is read and written
    /// through the runtime's I/O calls (bit offsets for bool, byte offsets otherwise; 64-bit values
    /// as two dwords, low half first), CoE objects through the I/O SDO calls.
    /// </summary>
    internal class IoModule : IIoModule
    {
        /// <summary>
        /// The owning subsystem. Its aPI carries every runtime call, its Alias flag picks the
        /// address IndexAlias returns, and its Slaves list decides Simulation and Slave.
        /// </summary>
        internal readonly BaseSubsystem container;
        /// <summary>
        /// Cached alias. It changes only in the Alias setter after a successful WriteIOAlias, or in
        /// UpdateConfiguration after a successful ReadIOAlias, so it holds the runtime's last known
        /// value.
        /// </summary>
        private int _alias;

        /// <summary>
        /// Index must be set before UpdateConfiguration runs, because both the alias read and
        /// IndexAlias depend on it. The configuration is loaded here and reloaded whenever
        /// UpdateConfiguration is called again.
        /// </summary>
        internal IoModule(BaseSubsystem kingstar, int ioIndex)
        {
            container = kingstar;
            Index = ioIndex;
            UpdateConfiguration();
        }

        /// <summary>
        /// Raised only for Alias. The identity and length properties set by UpdateConfiguration
        /// change without an event, so anything bound to them must read them again.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ModuleType Type => ModuleType.IO;
        public int Index { get; private set; }
        /// <summary>
        /// The address used for all process-image, identity and SDO calls. Example: with Index 2
        /// and Alias 7, calls go to 7 when container.Alias is true and to 2 otherwise. The alias
        /// calls themselves always use Index.
        /// </summary>
        public int IndexAlias => container.Alias ? Alias : Index;
        public ISlave Slave { get; private set; }
        public string Name { get; private set; }
        public uint VendorId { get; private set; }
        public uint ProductCode { get; private set; }
        public uint RevisionNumber { get; private set; }
        public uint SerialNumber { get; private set; }
        public int SlotId { get; private set; }
        public ushort PhysAddress { get; private set; }
        public ushort AliasAddress { get; private set; }
        public ushort ExplicitId { get; private set; }
        public bool Simulation { get; private set; }
        public uint InputLength { get; private set; }
        public uint OutputLength { get; private set; }

        public int Alias
        {
            get { return _alias; }
            set
            {
                // Setting the current value makes no runtime call and raises no event.
                if (value == _alias)
                    return;
                // WriteIOAlias is addressed by Index, not IndexAlias. If it fails, the exception
                // is thrown before _alias changes, so the cache keeps the old alias and no event
                // is raised.
                Check("WriteIOAlias", container.aPI.WriteIOAlias(Index, value));
                _alias = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Reads the alias, then the module's identity and image lengths; a failed read keeps the old values.</summary>
        public void UpdateConfiguration()
        {
            // The alias is read first because IndexAlias, used by GetIOByIndex below, depends on
            // it when the subsystem works with aliases. A failed read keeps the cached alias and
            // throws nothing.
            KsReturn<int> alias = container.aPI.ReadIOAlias(Index);
            if (alias.ErrorId == KsError.errNoError && alias.Value != _alias)
            {
                _alias = alias.Value;
                OnPropertyChanged(nameof(Alias));
            }
            // On failure the method returns early, so the identity, lengths, Simulation and Slave
            // all keep their previous values, which are the defaults on the first call from the
            // constructor.
            KsReturn<SlaveStatus> io = container.aPI.GetIOByIndex(IndexAlias);
            if (io.ErrorId != KsError.errNoError)
                return;
            Name = io.Value.Name;
            VendorId = io.Value.VendorId;
            ProductCode = io.Value.ProductCode;
            RevisionNumber = io.Value.RevisionNumber;
            SerialNumber = io.Value.SerialNumber;
            SlotId = io.Value.SlotId;
            PhysAddress = io.Value.PhysAddress;
            AliasAddress = io.Value.AliasAddress;
            ExplicitId = io.Value.ExplicitId;
            InputLength = io.Value.InputLength;
            OutputLength = io.Value.OutputLength;
            // A slave id outside the subsystem's slaves marks the module as simulated.
            Simulation = io.Value.SlaveId < 0 || io.Value.SlaveId >= container.Slaves.Count;
            // Slave is null exactly when Simulation is true; otherwise the slave id indexes
            // container.Slaves directly. Example: with 3 slaves, a SlaveId of 3 or -1 gives a
            // simulated module, and a SlaveId of 2 gives the third slave.
            Slave = Simulation ? null : container.Slaves[io.Value.SlaveId];
        }

        /// <summary>
        /// Turns any runtime result other than errNoError into a KsException that names the runtime
        /// call, so callers see failures as exceptions rather than codes.
        /// </summary>
        private static void Check(string command, KsError error)
        {
            if (error != KsError.errNoError)
                throw new KsException(command, error);
        }

        /// <summary>
        /// Returns the read value only after Check passes; on an error the value in ret is never
        /// used.
        /// </summary>
        private static T Value<T>(string command, KsReturn<T> ret)
        {
            Check(command, ret.ErrorId);
            return ret.Value;
        }

        /// <summary>Writes the outputs (or forces the inputs) with one byte, word or dword access per 4 bytes.</summary>
        private void Put(bool force, int byteOffset, byte[] value)
        {
            IApi api = container.aPI;
            // Steps 4 bytes at a time, so 1- and 2-byte values leave the loop after one pass.
            // Example: a ulong at byteOffset 10 becomes a DWord call at 10 with bytes 0-3, then
            // one at 14 with bytes 4-7. If the second call fails, the first half has already been
            // written.
            for (int i = 0; i < value.Length; i += 4)
            {
                int at = byteOffset + i;
                if (value.Length == 1)
                    Check(force ? "ForceInputByte" : "WriteOutputByte", force ? api.ForceInputByte(IndexAlias, at, value[0]) : api.WriteOutputByte(IndexAlias, at, value[0]));
                else if (value.Length == 2)
                    Check(force ? "ForceInputWord" : "WriteOutputWord", force ? api.ForceInputWord(IndexAlias, at, BitConverter.ToUInt16(value, 0)) : api.WriteOutputWord(IndexAlias, at, BitConverter.ToUInt16(value, 0)));
                else
                    Check(force ? "ForceInputDWord" : "WriteOutputDWord", force ? api.ForceInputDWord(IndexAlias, at, BitConverter.ToUInt32(value, i)) : api.WriteOutputDWord(IndexAlias, at, BitConverter.ToUInt32(value, i)));
            }
        }

        /// <summary>Reads length bytes of the inputs or the outputs, as Put writes them.</summary>
        private byte[] Get(bool input, int byteOffset, int length)
        {
            IApi api = container.aPI;
            byte[] bytes = new byte[length];
            // Mirrors Put. An 8-byte read issues two dword reads, at byteOffset and at byteOffset
            // + 4, and copies them into bytes 0-3 and 4-7, so the value is not taken in one
            // access. Any failed read throws, and no partial array is returned.
            for (int i = 0; i < length; i += 4)
            {
                int at = byteOffset + i;
                if (length == 1)
                    bytes[0] = input ? Value("ReadInputByte", api.ReadInputByte(IndexAlias, at)) : Value("ReadOutputByte", api.ReadOutputByte(IndexAlias, at));
                else if (length == 2)
                    BitConverter.GetBytes(input ? Value("ReadInputWord", api.ReadInputWord(IndexAlias, at)) : Value("ReadOutputWord", api.ReadOutputWord(IndexAlias, at))).CopyTo(bytes, 0);
                else
                    BitConverter.GetBytes(input ? Value("ReadInputDWord", api.ReadInputDWord(IndexAlias, at)) : Value("ReadOutputDWord", api.ReadOutputDWord(IndexAlias, at))).CopyTo(bytes, i);
            }
            return bytes;
        }

        #region Process image

        /// <summary>
        /// Bool accesses take a bit offset, not a byte offset, and call the bit functions directly
        /// instead of going through Put.
        /// </summary>
        public void WriteOutput(int bitOffset, bool value) => Check("WriteOutputBit", container.aPI.WriteOutputBit(IndexAlias, bitOffset, value));
        public void WriteOutput(int byteOffset, byte value) => Put(false, byteOffset, new[] { value });
        /// <summary>
        /// The cast keeps the bit pattern, so -1 is written as 0xFF and ReadOutputSByte casts it
        /// back to -1.
        /// </summary>
        public void WriteOutput(int byteOffset, sbyte value) => Put(false, byteOffset, new[] { (byte)value });
        public void WriteOutput(int byteOffset, ushort value) => Put(false, byteOffset, BitConverter.GetBytes(value));
        public void WriteOutput(int byteOffset, short value) => Put(false, byteOffset, BitConverter.GetBytes(value));
        public void WriteOutput(int byteOffset, uint value) => Put(false, byteOffset, BitConverter.GetBytes(value));
        public void WriteOutput(int byteOffset, int value) => Put(false, byteOffset, BitConverter.GetBytes(value));
        public void WriteOutput(int byteOffset, float value) => Put(false, byteOffset, BitConverter.GetBytes(value));
        /// <summary>
        /// 8-byte types are written as two dword calls through Put, in the byte order BitConverter
        /// produces on this machine.
        /// </summary>
        public void WriteOutput(int byteOffset, ulong value) => Put(false, byteOffset, BitConverter.GetBytes(value));
        public void WriteOutput(int byteOffset, long value) => Put(false, byteOffset, BitConverter.GetBytes(value));
        public void WriteOutput(int byteOffset, double value) => Put(false, byteOffset, BitConverter.GetBytes(value));

        /// <summary>
        /// Each read asks the runtime again; nothing read here is cached.
        /// </summary>
        public bool ReadOutputBool(int bitOffset) => Value("ReadOutputBit", container.aPI.ReadOutputBit(IndexAlias, bitOffset));
        public byte ReadOutputByte(int byteOffset) => Get(false, byteOffset, 1)[0];
        public sbyte ReadOutputSByte(int byteOffset) => (sbyte)Get(false, byteOffset, 1)[0];
        public ushort ReadOutputUInt16(int byteOffset) => BitConverter.ToUInt16(Get(false, byteOffset, 2), 0);
        public short ReadOutputInt16(int byteOffset) => BitConverter.ToInt16(Get(false, byteOffset, 2), 0);
        public uint ReadOutputUInt32(int byteOffset) => BitConverter.ToUInt32(Get(false, byteOffset, 4), 0);
        public int ReadOutputInt32(int byteOffset) => BitConverter.ToInt32(Get(false, byteOffset, 4), 0);
        public float ReadOutputSingle(int byteOffset) => BitConverter.ToSingle(Get(false, byteOffset, 4), 0);
        public ulong ReadOutputUInt64(int byteOffset) => BitConverter.ToUInt64(Get(false, byteOffset, 8), 0);
        public long ReadOutputInt64(int byteOffset) => BitConverter.ToInt64(Get(false, byteOffset, 8), 0);
        public double ReadOutputDouble(int byteOffset) => BitConverter.ToDouble(Get(false, byteOffset, 8), 0);

        /// <summary>
        /// The ForceInput overloads use the same offsets and splitting as WriteOutput, but call the
        /// runtime's ForceInput functions on the input image.
        /// </summary>
        public void ForceInput(int bitOffset, bool value) => Check("ForceInputBit", container.aPI.ForceInputBit(IndexAlias, bitOffset, value));
        public void ForceInput(int byteOffset, ushort value) => Put(true, byteOffset, BitConverter.GetBytes(value));
        public void ForceInput(int byteOffset, byte value) => Put(true, byteOffset, new[] { value });
        public void ForceInput(int byteOffset, sbyte value) => Put(true, byteOffset, new[] { (byte)value });
        public void ForceInput(int byteOffset, short value) => Put(true, byteOffset, BitConverter.GetBytes(value));
        public void ForceInput(int byteOffset, uint value) => Put(true, byteOffset, BitConverter.GetBytes(value));
        public void ForceInput(int byteOffset, int value) => Put(true, byteOffset, BitConverter.GetBytes(value));
        public void ForceInput(int byteOffset, float value) => Put(true, byteOffset, BitConverter.GetBytes(value));
        public void ForceInput(int byteOffset, ulong value) => Put(true, byteOffset, BitConverter.GetBytes(value));
        public void ForceInput(int byteOffset, long value) => Put(true, byteOffset, BitConverter.GetBytes(value));
        public void ForceInput(int byteOffset, double value) => Put(true, byteOffset, BitConverter.GetBytes(value));

        public bool ReadInputBool(int bitOffset) => Value("ReadInputBit", container.aPI.ReadInputBit(IndexAlias, bitOffset));
        public byte ReadInputByte(int byteOffset) => Get(true, byteOffset, 1)[0];
        public sbyte ReadInputSByte(int byteOffset) => (sbyte)Get(true, byteOffset, 1)[0];
        public ushort ReadInputUInt16(int byteOffset) => BitConverter.ToUInt16(Get(true, byteOffset, 2), 0);
        public short ReadInputInt16(int byteOffset) => BitConverter.ToInt16(Get(true, byteOffset, 2), 0);
        public uint ReadInputUInt32(int byteOffset) => BitConverter.ToUInt32(Get(true, byteOffset, 4), 0);
        public int ReadInputInt32(int byteOffset) => BitConverter.ToInt32(Get(true, byteOffset, 4), 0);
        public float ReadInputSingle(int byteOffset) => BitConverter.ToSingle(Get(true, byteOffset, 4), 0);
        public ulong ReadInputUInt64(int byteOffset) => BitConverter.ToUInt64(Get(true, byteOffset, 8), 0);
        public long ReadInputInt64(int byteOffset) => BitConverter.ToInt64(Get(true, byteOffset, 8), 0);
        public double ReadInputDouble(int byteOffset) => BitConverter.ToDouble(Get(true, byteOffset, 8), 0);

        #endregion

        #region CoE objects

        /// <summary>
        /// Only the start of the transfer is checked here: a refused request throws at once, while
        /// later completion or failure is tracked by the returned KsCommand through container.
        /// </summary>
        private IKsCommand WriteSdo(ushort index, byte subIndex, bool completeAccess, byte[] value)
        {
            KsCommandStatus command = container.aPI.WriteIOSdoObject(IndexAlias, index, subIndex, completeAccess, value);
            if (command.Error)
                throw new KsException("WriteSdoObject", command.ErrorId);
            return new KsCommand(container, command);
        }

        /// <summary>
        /// length is the number of bytes requested from the object; each public reader passes the
        /// byte size of its type.
        /// </summary>
        private KsCommandStatus<byte[]> ReadSdo(ushort index, byte subIndex, bool completeAccess, int length)
        {
            KsCommandStatus<byte[]> command = container.aPI.ReadIOSdoObject(IndexAlias, index, subIndex, completeAccess, length);
            if (command.Error)
                throw new KsException("ReadSdoObject", command.ErrorId);
            return command;
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte value) => WriteSdo(index, subIndex, completeAccess, new[] { value });
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, sbyte value) => WriteSdo(index, subIndex, completeAccess, new[] { (byte)value });
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, ushort value) => WriteSdo(index, subIndex, completeAccess, BitConverter.GetBytes(value));
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, short value) => WriteSdo(index, subIndex, completeAccess, BitConverter.GetBytes(value));
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, uint value) => WriteSdo(index, subIndex, completeAccess, BitConverter.GetBytes(value));
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, int value) => WriteSdo(index, subIndex, completeAccess, BitConverter.GetBytes(value));
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, float value) => WriteSdo(index, subIndex, completeAccess, BitConverter.GetBytes(value));
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, ulong value) => WriteSdo(index, subIndex, completeAccess, BitConverter.GetBytes(value));
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, long value) => WriteSdo(index, subIndex, completeAccess, BitConverter.GetBytes(value));
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, double value) => WriteSdo(index, subIndex, completeAccess, BitConverter.GetBytes(value));
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte[] value) => WriteSdo(index, subIndex, completeAccess, value);
        /// <summary>
        /// Encoding.GetBytes adds no terminator, so the object receives exactly the encoded bytes
        /// of value.
        /// </summary>
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, string value, Encoding encoding) => WriteSdo(index, subIndex, completeAccess, encoding.GetBytes(value));

        /// <summary>
        /// Each typed reader requests the size of its type, such as 1 byte here, 2 for ushort and 8
        /// for double. It returns a command whose Value and GetValueAsync give the result once the
        /// transfer is done.
        /// </summary>
        public IKsCommand<byte> ReadSdoByte(ushort index, byte subIndex, bool completeAccess) => new KsCommand<byte>(container, ReadSdo(index, subIndex, completeAccess, 1));
        public IKsCommand<sbyte> ReadSdoSByte(ushort index, byte subIndex, bool completeAccess) => new KsCommand<sbyte>(container, ReadSdo(index, subIndex, completeAccess, 1));
        public IKsCommand<ushort> ReadSdoUInt16(ushort index, byte subIndex, bool completeAccess) => new KsCommand<ushort>(container, ReadSdo(index, subIndex, completeAccess, 2));
        public IKsCommand<short> ReadSdoInt16(ushort index, byte subIndex, bool completeAccess) => new KsCommand<short>(container, ReadSdo(index, subIndex, completeAccess, 2));
        public IKsCommand<uint> ReadSdoUInt32(ushort index, byte subIndex, bool completeAccess) => new KsCommand<uint>(container, ReadSdo(index, subIndex, completeAccess, 4));
        public IKsCommand<int> ReadSdoInt32(ushort index, byte subIndex, bool completeAccess) => new KsCommand<int>(container, ReadSdo(index, subIndex, completeAccess, 4));
        public IKsCommand<float> ReadSdoSingle(ushort index, byte subIndex, bool completeAccess) => new KsCommand<float>(container, ReadSdo(index, subIndex, completeAccess, 4));
        public IKsCommand<ulong> ReadSdoUInt64(ushort index, byte subIndex, bool completeAccess) => new KsCommand<ulong>(container, ReadSdo(index, subIndex, completeAccess, 8));
        public IKsCommand<long> ReadSdoInt64(ushort index, byte subIndex, bool completeAccess) => new KsCommand<long>(container, ReadSdo(index, subIndex, completeAccess, 8));
        public IKsCommand<double> ReadSdoDouble(ushort index, byte subIndex, bool completeAccess) => new KsCommand<double>(container, ReadSdo(index, subIndex, completeAccess, 8));
        /// <summary>
        /// Without a length, buffers and strings request 64 bytes; pass a length to request a
        /// different size.
        /// </summary>
        public IKsCommand<byte[]> ReadSdoBuffer(ushort index, byte subIndex, bool completeAccess, int length = 64) => new KsCommand<byte[]>(container, ReadSdo(index, subIndex, completeAccess, length));
        /// <summary>
        /// The encoding is passed to the command so that the received bytes can be given as a
        /// string.
        /// </summary>
        public IKsCommand<string> ReadSdoString(ushort index, byte subIndex, bool completeAccess, Encoding encoding, int length = 64) => new KsCommand<string>(container, ReadSdo(index, subIndex, completeAccess, length), encoding);

        #endregion
    }
}
