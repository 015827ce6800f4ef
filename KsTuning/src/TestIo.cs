/*
 * Implements an I/O module that answers reads with fixed values and throws NotSupportedException
 * for forcing, most writes, configuration updates and every SDO call. Offsets are ignored
 * throughout, so each typed read returns the same value at any position. The only mutable I/O
 * state is the pair of 16-bit fields: WriteOutput with a ushort or short overwrites one of them,
 * and both the input and the output read of that type return it. This makes a 16-bit output write
 * visible on the matching input read too. The remaining properties are change-notifying
 * configuration values that hold whatever is assigned and are not used by any I/O method.
 */
using System;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Every property setter follows one pattern: return early when the new value equals the stored
    /// one, otherwise store it and call the base RaisePropertyChanged. Only real changes notify, so
    /// setting InputLength to 8 twice raises a single notification.
    /// </summary>
    public class TestIo : ValidatableViewModel, IIoModule
    {
        #region IImportExport

        /// <summary>
        /// Starts at 16 and is shared by ReadInputUInt16, ReadOutputUInt16 and WriteOutput(int,
        /// ushort); it is not readonly because that write replaces it.
        /// </summary>
        private ushort UINT16_VALUE = 16;
        /// <summary>
        /// Starts at -16 and is shared by ReadInputInt16, ReadOutputInt16 and WriteOutput(int,
        /// short), the same way the ushort field is.
        /// </summary>
        private short INT16_VALUE = -16;

        #endregion

        #region IModuleConfig

        private uint mInputLength;

        /// <summary>
        /// Holds the assigned length only; no read or write method checks offsets against it, so an
        /// offset past InputLength still returns the fixed value.
        /// </summary>
        public uint InputLength
        {
            get { return mInputLength; }
            set
            {
                // The equality guard stops notification when nothing changed, which also prevents
                // update loops when a bound view writes the value back.
                if (mInputLength == value)
                {
                    return;
                }
                mInputLength = value;
                RaisePropertyChanged(() => InputLength);
            }
        }

        private uint mOutputLength;

        /// <summary>
        /// Like InputLength, this is stored and reported but never bounds any output read or write.
        /// </summary>
        public uint OutputLength
        {
            get { return mOutputLength; }
            set
            {
                if (mOutputLength == value)
                {
                    return;
                }
                mOutputLength = value;
                RaisePropertyChanged(() => OutputLength);
            }
        }

        #endregion

        #region ISlaveModule

        /// <summary>
        /// Has no field of its own and returns InternalSlave as ISlave, so the two always refer to
        /// the same object; the InternalSlave setter therefore raises a change for both names.
        /// </summary>
        public ISlave Slave { get { return InternalSlave; } }

        /// <summary>
        /// Created with the instance, so Slave returns a TestSlave from construction until
        /// InternalSlave is explicitly assigned something else, including null.
        /// </summary>
        private TestSlave mSlave = new TestSlave();

        public TestSlave InternalSlave
        {
            get { return mSlave; }
            set
            {
                // The static object.Equals returns true when both sides are null and never calls a
                // method on a null reference, so assigning null twice is a no-op rather than an
                // exception.
                if (Equals(mSlave, value))
                {
                    return;
                }
                mSlave = value;
                // Slave is derived from InternalSlave, so listeners bound to Slave must be told
                // too; without this line they would keep showing the old slave.
                RaisePropertyChanged(() => Slave);
                RaisePropertyChanged(() => InternalSlave);
            }
        }

        private bool mSimulation;

        /// <summary>
        /// Stored and notified only; none of the read or write methods consult it, so values are
        /// the same whether it is true or false.
        /// </summary>
        public bool Simulation
        {
            get { return mSimulation; }
            set
            {
                if (mSimulation == value)
                {
                    return;
                }
                mSimulation = value;
                RaisePropertyChanged(() => Simulation);
            }
        }

        private string mName;

        public string Name
        {
            get { return mName; }
            set
            {
                // Ordinal comparison treats names differing only in case as different, so changing
                // "a" to "A" notifies; two nulls compare equal and do not notify.
                if (string.Equals(mName, value, StringComparison.Ordinal))
                {
                    return;
                }
                mName = value;
                RaisePropertyChanged(() => Name);
            }
        }

        private int mAlias;

        public int Alias
        {
            get { return mAlias; }
            set
            {
                if (mAlias == value)
                {
                    return;
                }
                mAlias = value;
                RaisePropertyChanged(() => Alias);
            }
        }

        private uint mVendorId;

        public uint VendorId
        {
            get { return mVendorId; }
            set
            {
                if (mVendorId == value)
                {
                    return;
                }
                mVendorId = value;
                RaisePropertyChanged(() => VendorId);
            }
        }

        private uint mProductCode;

        public uint ProductCode
        {
            get { return mProductCode; }
            set
            {
                if (mProductCode == value)
                {
                    return;
                }
                mProductCode = value;
                RaisePropertyChanged(() => ProductCode);
            }
        }

        private uint mRevisionNumber;

        public uint RevisionNumber
        {
            get { return mRevisionNumber; }
            set
            {
                if (mRevisionNumber == value)
                {
                    return;
                }
                mRevisionNumber = value;
                RaisePropertyChanged(() => RevisionNumber);
            }
        }

        private uint mSerialNumber;

        public uint SerialNumber
        {
            get { return mSerialNumber; }
            set
            {
                if (mSerialNumber == value)
                {
                    return;
                }
                mSerialNumber = value;
                RaisePropertyChanged(() => SerialNumber);
            }
        }

        private int mSlotId;

        public int SlotId
        {
            get { return mSlotId; }
            set
            {
                if (mSlotId == value)
                {
                    return;
                }
                mSlotId = value;
                RaisePropertyChanged(() => SlotId);
            }
        }

        private ushort mPhysAddress;

        public ushort PhysAddress
        {
            get { return mPhysAddress; }
            set
            {
                if (mPhysAddress == value)
                {
                    return;
                }
                mPhysAddress = value;
                RaisePropertyChanged(() => PhysAddress);
            }
        }

        private ushort mAliasAddress;

        public ushort AliasAddress
        {
            get { return mAliasAddress; }
            set
            {
                if (mAliasAddress == value)
                {
                    return;
                }
                mAliasAddress = value;
                RaisePropertyChanged(() => AliasAddress);
            }
        }

        private ushort mExplicitId;

        public ushort ExplicitId
        {
            get { return mExplicitId; }
            set
            {
                if (mExplicitId == value)
                {
                    return;
                }
                mExplicitId = value;
                RaisePropertyChanged(() => ExplicitId);
            }
        }

        private int mIndex;

        public int Index
        {
            get { return mIndex; }
            set
            {
                if (mIndex == value)
                {
                    return;
                }
                mIndex = value;
                RaisePropertyChanged(() => Index);
            }
        }

        private int mIndexAlias;

        public int IndexAlias
        {
            get { return mIndexAlias; }
            set
            {
                if (mIndexAlias == value)
                {
                    return;
                }
                mIndexAlias = value;
                RaisePropertyChanged(() => IndexAlias);
            }
        }

        private ModuleType mType;

        /// <summary>
        /// ModuleType is compared with ==, so notification follows that type's equality.
        /// </summary>
        public ModuleType Type
        {
            get { return mType; }
            set
            {
                if (mType == value)
                {
                    return;
                }
                mType = value;
                RaisePropertyChanged(() => Type);
            }
        }

        /// <summary>
        /// Throws instead of applying the properties above, so callers must not rely on it to push
        /// configuration anywhere.
        /// </summary>
        public void UpdateConfiguration()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IIoModule

        /// <summary>
        /// Each ForceInput overload throws; none of them affects what the ReadInput methods return.
        /// </summary>
        public void ForceInput(int bitOffset, bool value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, ushort value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, byte value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, sbyte value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, short value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, uint value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, int value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, float value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, ulong value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, long value)
        {
            throw new NotSupportedException();
        }

        public void ForceInput(int byteOffset, double value)
        {
            throw new NotSupportedException();
        }

        /// <summary>Ritorna lo stato dell'input bit.</summary>
        /// <param name="bitOffset">Offset.</param>
        /// <returns><code>true</code> : on() - <code>false</code> : off().</returns>    
        public bool ReadInputBool(int bitOffset)
        {
            // Returns true for any bitOffset; no method here can change it, because
            // WriteOutput(int, bool) throws.
            return true;
        }

        /// <summary>Legge un valore di input di tipo byte.</summary>
        /// <param name="byteOffset">Offset.</param>
        public byte ReadInputByte(int byteOffset)
        {
            // The byte and sbyte reads throw while the wider types return values, so a caller
            // scanning every type must expect an exception at the 8-bit sizes.
            throw new NotSupportedException();
        }

        /// <summary>Legge un valore di input di tipo double.</summary>
        /// <param name="byteOffset">Offset.</param>
        public double ReadInputDouble(int byteOffset)
        {
            // Fixed at 55.55 for any offset; WriteOutput(int, double) throws, so this value cannot
            // change.
            return 55.55;
        }

        /// <summary>Legge un valore di input di tipo short.</summary>
        /// <param name="byteOffset">Offset.</param>
        public short ReadInputInt16(int byteOffset)
        {
            // Reads the shared field, so after WriteOutput(0, (short)5) this returns 5 at any
            // byteOffset, and it returns -16 before any such write.
            return INT16_VALUE;
        }

        /// <summary>Legge un valore di input di tipo int.</summary>
        /// <param name="byteOffset">Offset.</param>
        public int ReadInputInt32(int byteOffset)
        {
            // Fixed at -32; WriteOutput(int, int) throws, so unlike the 16-bit reads this never
            // reflects a write.
            return -32;
        }

        /// <summary>Legge un valore di input di tipo long.</summary>
        /// <param name="byteOffset">Offset.</param>
        public long ReadInputInt64(int byteOffset)
        {
            // Fixed at -64 for any offset; the long write throws.
            return -64;
        }

        /// <summary>Legge un valore di input di tipo sbyte.</summary>
        /// <param name="byteOffset">Offset.</param>
        public sbyte ReadInputSByte(int byteOffset)
        {
            // Throws like ReadInputByte, leaving the 8-bit input reads unusable.
            throw new NotSupportedException();
        }

        /// <summary>Legge un valore di input di tipo float.</summary>
        /// <param name="byteOffset">Offset.</param>
        public float ReadInputSingle(int byteOffset)
        {
            // Fixed at 55.5f; the float write throws, so it cannot change.
            return 55.5f;
        }

        /// <summary>Legge un valore di input di tipo ushort.</summary>
        /// <param name="byteOffset">Offset.</param>
        public ushort ReadInputUInt16(int byteOffset)
        {
            // Reads the shared ushort field, so a prior WriteOutput(7, (ushort)300) makes this
            // return 300 at offset 0 as well.
            return UINT16_VALUE;
        }

        /// <summary>Legge un valore di input di tipo uint.</summary>
        /// <param name="byteOffset">Offset.</param>
        public uint ReadInputUInt32(int byteOffset)
        {
            // Fixed at 32 no matter what is written, because the uint write throws.
            return 32;
        }

        /// <summary>Legge un valore di input di tipo ulong.</summary>
        /// <param name="byteOffset">Offset.</param>
        public ulong ReadInputUInt64(int byteOffset)
        {
            // Fixed at 64 for any offset.
            return 64;
        }

        /// <summary>Ritorna lo stato dell'output bit.</summary>
        /// <param name="bitOffset">Offset.</param>
        /// <returns><code>true</code> : on() - <code>false</code> : off().</returns>    
        public bool ReadOutputBool(int bitOffset)
        {
            // Returns true for any bit, the same as ReadInputBool; the bool write throws, so the
            // state never changes.
            return true;
        }

        /// <summary>Legge un valore di output di tipo byte.</summary>
        /// <param name="byteOffset">Offset.</param>
        public byte ReadOutputByte(int byteOffset)
        {
            // Throws, matching the 8-bit input reads.
            throw new NotSupportedException();
        }

        /// <summary>Legge un valore di output di tipo double.</summary>
        /// <param name="byteOffset">Offset.</param>
        public double ReadOutputDouble(int byteOffset)
        {
            // Returns the same 55.55 as the input read; input and output of one type are not kept
            // apart.
            return 55.55;
        }

        /// <summary>Legge un valore di output di tipo short.</summary>
        /// <param name="byteOffset">Offset.</param>
        public short ReadOutputInt16(int byteOffset)
        {
            // Shares INT16_VALUE with ReadInputInt16, so both reads return the same value after a
            // short write.
            return INT16_VALUE;
        }

        /// <summary>Legge un valore di output di tipo int.</summary>
        /// <param name="byteOffset">Offset.</param>
        public int ReadOutputInt32(int byteOffset)
        {
            // Fixed at -32, identical to the input side.
            return -32;
        }

        /// <summary>Legge un valore di output di tipo long.</summary>
        /// <param name="byteOffset">Offset.</param>
        public long ReadOutputInt64(int byteOffset)
        {
            // Fixed at -64, identical to the input side.
            return -64;
        }

        /// <summary>Legge un valore di output di tipo sbyte.</summary>
        /// <param name="byteOffset">Offset.</param>
        public sbyte ReadOutputSByte(int byteOffset)
        {
            // Throws like ReadOutputByte.
            throw new NotSupportedException();
        }

        /// <summary>Legge un valore di output di tipo float.</summary>
        /// <param name="byteOffset">Offset.</param>
        public float ReadOutputSingle(int byteOffset)
        {
            // Returns 55.5f, the same as ReadInputSingle.
            return 55.5f;
        }

        /// <summary>Legge un valore di output di tipo ushort.</summary>
        /// <param name="byteOffset">Offset.</param>
        public ushort ReadOutputUInt16(int byteOffset)
        {
            // Shares UINT16_VALUE with ReadInputUInt16; a ushort write is read back here and on
            // the input side.
            return UINT16_VALUE;
        }

        /// <summary>Legge un valore di output di tipo uint.</summary>
        /// <param name="byteOffset">Offset.</param>
        public uint ReadOutputUInt32(int byteOffset)
        {
            // Fixed at 32, identical to ReadInputUInt32.
            return 32;
        }

        /// <summary>Legge un valore di output di tipo ulong.</summary>
        /// <param name="byteOffset">Offset.</param>
        public ulong ReadOutputUInt64(int byteOffset)
        {
            // Fixed at 64, identical to ReadInputUInt64.
            return 64;
        }

        /// <summary>Imposta lo stato di output bit a on() o off()
        /// </summary>
        /// <param name="bitOffset">Offset.</param>
        /// <param name="value"><code>true</code> : on() - <code>false</code> : off().</param>
        public void WriteOutput(int bitOffset, bool value)
        {
            // Throws, so the bit reads above stay at true.
            throw new NotSupportedException();
        }

        /// <summary>Scrive un valore nell'output di tipo byte.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, byte value)
        {
            // Throws; together with the byte reads, this gives 8-bit values no path at all.
            throw new NotSupportedException();
        }

        /// <summary>Scrive un valore nell'output di tipo sbyte.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, sbyte value)
        {
            throw new NotSupportedException();
        }

        /// <summary>Scrive un valore nell'output di tipo ushort.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, ushort value)
        {
            // Ignores byteOffset and replaces the field that both ushort reads return. Overload
            // choice matters: WriteOutput(0, 5) with an int literal picks the int overload, which
            // throws, so callers must pass a ushort value or cast.
            UINT16_VALUE = value;
        }

        /// <summary>Scrive un valore nell'output di tipo short.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, short value)
        {
            // Ignores byteOffset and replaces the field behind both Int16 reads; a literal
            // argument needs a (short) cast, or the int overload is chosen and throws.
            INT16_VALUE = value;
        }

        /// <summary>Scrive un valore nell'output di tipo uint.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, uint value)
        {
            // Throws, which is why ReadOutputUInt32 keeps returning 32.
            throw new NotSupportedException();
        }

        /// <summary>Scrive un valore nell'output di tipo int.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, int value)
        {
            // Throws, and an uncast integer literal passed to WriteOutput also lands here, so it
            // is the usual cause of an exception when writing 16-bit values.
            throw new NotSupportedException();
        }

        /// <summary>Scrive un valore nell'output di tipo float.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, float value)
        {
            throw new NotSupportedException();
        }

        /// <summary>Scrive un valore nell'output di tipo ulong.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, ulong value)
        {
            throw new NotSupportedException();
        }

        /// <summary>Scrive un valore nell'output di tipo long.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>Scrive un valore nell'output di tipo double.</summary>
        /// <param name="byteOffset">Offset.</param>
        /// <param name="value">Value.</param>
        public void WriteOutput(int byteOffset, double value)
        {
            // Throws, matching the other non-16-bit writes.
            throw new NotSupportedException();
        }

        #endregion

        #region ISdoModule

        public IKsCommand<byte[]> ReadSdoBuffer(ushort index, byte subIndex, bool completeAccess, int length)
        {
            // Every SDO method throws before creating any IKsCommand, so none returns a command to
            // await or inspect, and index, subIndex and completeAccess are never examined.
            throw new NotSupportedException();
        }

        public IKsCommand<byte> ReadSdoByte(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<double> ReadSdoDouble(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<short> ReadSdoInt16(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<int> ReadSdoInt32(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<long> ReadSdoInt64(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<sbyte> ReadSdoSByte(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<float> ReadSdoSingle(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<string> ReadSdoString(ushort index, byte subIndex, bool completeAccess, Encoding encoding, int length)
        {
            // encoding and length go unused because the call throws before doing anything.
            throw new NotSupportedException();
        }

        public IKsCommand<ushort> ReadSdoUInt16(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<uint> ReadSdoUInt32(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<ulong> ReadSdoUInt64(ushort index, byte subIndex, bool completeAccess)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each WriteSdoObject overload throws whatever the value type, unlike WriteOutput, where
        /// the 16-bit overloads store their value.
        /// </summary>
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, sbyte value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, ushort value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, short value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, uint value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, int value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, float value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, ulong value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, long value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, double value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte[] value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws before the string or encoding is used, so a null string or encoding raises
        /// NotSupportedException rather than a null-argument error.
        /// </summary>
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, string value, Encoding encoding)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
