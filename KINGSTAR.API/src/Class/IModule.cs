/*
 * Describes one module on an EtherCAT slave as application code sees it: fixed identity values, a
 * settable Alias and a configuration refresh. SDO reads and writes do not return data directly;
 * each returns an IKsCommand, generic over the value type for reads. Cyclic process data is
 * reached by offset: outputs can be written and read back, and inputs can be forced and read. Each
 * of these is overloaded or name-suffixed per value type, and property changes are published
 * through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public interface IModule : INotifyPropertyChanged
    {
        #region Properties

        int Index { get; }
        int IndexAlias { get; }
        ModuleType Type { get; }
        /// <summary>
        /// Links the module back to the ISlave that carries it, where the device-level register,
        /// EEPROM and mailbox calls live.
        /// </summary>
        ISlave Slave { get; }
        string Name { get; }
        /// <summary>
        /// Alias is the only property on this interface with a setter; all the others are read-only
        /// through it.
        /// </summary>
        int Alias { get; set; }
        uint VendorId { get; }
        uint ProductCode { get; }
        uint RevisionNumber { get; }
        uint SerialNumber { get; }
        int SlotId { get; }
        ushort AliasAddress { get; }
        ushort ExplicitId { get; }
        bool Simulation { get; }

        #endregion

        #region Miscellaneous functions

        void UpdateConfiguration();

        #endregion

        #region SDO function

        #region WriteSdoObject

        /// <summary>
        /// The index is 16 bits and the sub-index 8 bits. The overload, and so the written width,
        /// comes from the static type of value: WriteSdoObject(0x6040, 0, false, 15) binds to the
        /// Int32 overload because an int literal matches int by identity. Cast, for example
        /// (UInt16)15, to pick a narrower one.
        /// </summary>
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, byte value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, sbyte value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, UInt16 value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Int16 value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, UInt32 value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Int32 value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, float value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, UInt64 value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Int64 value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, double value);
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, byte[] value);
        /// <summary>
        /// The string overload takes the Encoding explicitly, so the caller decides how characters
        /// become bytes.
        /// </summary>
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, string value, Encoding encoding);

        #endregion

        #region ReadSdoObject

        /// <summary>
        /// Reads put the result type in the method name instead of overloading, since C# cannot
        /// overload on return type alone.
        /// </summary>
        IKsCommand<byte> ReadSdoByte(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<sbyte> ReadSdoSByte(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<UInt16> ReadSdoUInt16(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<Int16> ReadSdoInt16(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<UInt32> ReadSdoUInt32(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<Int32> ReadSdoInt32(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<float> ReadSdoSingle(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<UInt64> ReadSdoUInt64(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<Int64> ReadSdoInt64(UInt16 index, byte subIndex, bool completeAccess);
        IKsCommand<double> ReadSdoDouble(UInt16 index, byte subIndex, bool completeAccess);
        /// <summary>
        /// When length is omitted, 64 is passed for it; the same default applies to ReadSdoString.
        /// </summary>
        IKsCommand<byte[]> ReadSdoBuffer(UInt16 index, byte subIndex, bool completeAccess, int length = 64);
        IKsCommand<string> ReadSdoString(UInt16 index, byte subIndex, bool completeAccess, Encoding encoding, int length = 64);

        #endregion

        #endregion

        #region PDO functions

        #region Write output

        /// <summary>
        /// The bool overload takes a bit offset, while every other overload takes a byte offset, so
        /// the same number means different units. As with SDO writes, WriteOutput(0, 1) binds to
        /// the Int32 overload.
        /// </summary>
        void WriteOutput(int bitOffset, bool value);
        void WriteOutput(int byteOffset, byte value);
        void WriteOutput(int byteOffset, sbyte value);
        void WriteOutput(int byteOffset, UInt16 value);
        void WriteOutput(int byteOffset, Int16 value);
        void WriteOutput(int byteOffset, UInt32 value);
        void WriteOutput(int byteOffset, Int32 value);
        void WriteOutput(int byteOffset, float value);
        void WriteOutput(int byteOffset, UInt64 value);
        void WriteOutput(int byteOffset, Int64 value);
        void WriteOutput(int byteOffset, double value);

        #endregion

        #region Read output

        /// <summary>
        /// Output reads mirror the write overloads one for one, with the type in the name and the
        /// same bit-versus-byte offset rule.
        /// </summary>
        bool ReadOutputBool(int bitOffset);
        byte ReadOutputByte(int byteOffset);
        sbyte ReadOutputSByte(int byteOffset);
        UInt16 ReadOutputUInt16(int byteOffset);
        Int16 ReadOutputInt16(int byteOffset);
        UInt32 ReadOutputUInt32(int byteOffset);
        Int32 ReadOutputInt32(int byteOffset);
        float ReadOutputSingle(int byteOffset);
        UInt64 ReadOutputUInt64(int byteOffset);
        Int64 ReadOutputInt64(int byteOffset);
        double ReadOutputDouble(int byteOffset);

        #endregion

        #region Force input

        /// <summary>
        /// ForceInput uses the same offset units as WriteOutput: a bit offset for bool and byte
        /// offsets otherwise. The int-literal rule also applies here, so an unsuffixed number picks
        /// Int32.
        /// </summary>
        void ForceInput(int bitOffset, bool value);
        void ForceInput(int byteOffset, UInt16 value);
        void ForceInput(int byteOffset, byte value);
        void ForceInput(int byteOffset, sbyte value);
        void ForceInput(int byteOffset, Int16 value);
        void ForceInput(int byteOffset, UInt32 value);
        void ForceInput(int byteOffset, Int32 value);
        void ForceInput(int byteOffset, float value);
        void ForceInput(int byteOffset, UInt64 value);
        void ForceInput(int byteOffset, Int64 value);
        void ForceInput(int byteOffset, double value);

        #endregion

        #region Read input

        /// <summary>
        /// Input reads follow the same per-type naming and offset units as the output reads.
        /// </summary>
        bool ReadInputBool(int bitOffset);
        byte ReadInputByte(int byteOffset);
        sbyte ReadInputSByte(int byteOffset);
        UInt16 ReadInputUInt16(int byteOffset);
        Int16 ReadInputInt16(int byteOffset);
        UInt32 ReadInputUInt32(int byteOffset);
        Int32 ReadInputInt32(int byteOffset);
        float ReadInputSingle(int byteOffset);
        UInt64 ReadInputUInt64(int byteOffset);
        Int64 ReadInputInt64(int byteOffset);
        double ReadInputDouble(int byteOffset);

        #endregion

        #endregion
    }
}
