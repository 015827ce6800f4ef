/*
 * Keeps descriptive values for a module and raises a property-change notification each time a
 * stored value actually changes. Every device operation (SDO reads and writes, configuration
 * refresh, input forcing, and process-image reads and writes) throws NotSupportedException.
 * Callers can use it anywhere an IModule is expected for display and binding. They must not rely
 * on it for communication. The properties share no state with one another and can be set in any
 * order. The backing fields are declared together at the end of the class, and only the slave
 * field has an initializer.
 */
using System;
using System.Text;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 离线模块
    /// </summary>
    public class OfflineModule : PropertyChangedBase, IModule
    {
        /// <summary>
        /// This stands in for a module that is not connected. It only holds descriptive values, and
        /// every setter raises a change notification only when the value actually differs.
        /// </summary>
        public EthercatState SlaveState
        {
            // The getter only returns the backing field. No device is queried, so the value is
            // whatever a caller last assigned.
            get { return _slaveState; }
            set
            {
                // EthercatState is compared with ==, so assigning the state the module already
                // holds returns here and bindings are not notified.
                if (_slaveState == value)
                {
                    return;
                }
                // The field is written before the notification is raised, so a handler that reads
                // SlaveState during the event sees the new value.
                _slaveState = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The setter accepts null. Equals(_slave, null) is false while an OfflineSlave is held, so
        /// null is stored and announced, and later reads return null.
        /// </summary>
        public ISlave Slave
        {
            get { return _slave; }
            set
            {
                // Reference or Equals comparison is used here, so assigning the same slave
                // instance again raises nothing.
                if (Equals(_slave, value))
                {
                    return;
                }
                // A different instance that Equals reports as equal is not stored, so the original
                // reference is kept.
                _slave = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Name is never derived from the slave, the index or the type. It holds only what was last
        /// assigned and starts as null.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Names are compared ordinally and case-sensitively. Null and null are equal and
                // raise nothing.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }
                // Like the other setters, this one writes the field first and raises the
                // notification afterwards.
                _name = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The numeric identity properties from here on are plain stores. None of them is validated
        /// or range-checked, and they never reach a device.
        /// </summary>
        public int Index
        {
            // Index, Alias and IndexAlias are independent stores. Setting one never changes the
            // others.
            get { return _index; }
            set
            {
                if (_index == value)
                {
                    return;
                }
                _index = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Alias is a signed int, so negative values and values above 65535 are accepted as they
        /// are.
        /// </summary>
        public int Alias
        {
            get { return _alias; }
            set
            {
                if (_alias == value)
                {
                    return;
                }
                _alias = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// VendorId, ProductCode, RevisionNumber and SerialNumber are unsigned, so negative values
        /// cannot be assigned. Each starts at 0.
        /// </summary>
        public uint VendorId
        {
            get { return _vendorId; }
            set
            {
                if (_vendorId == value)
                {
                    return;
                }
                _vendorId = value;
                RaisePropertyChanged();
            }
        }

        public uint ProductCode
        {
            get { return _productCode; }
            set
            {
                if (_productCode == value)
                {
                    return;
                }
                _productCode = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// No relation is enforced between ProductCode and RevisionNumber. Either can change on its
        /// own and raises only its own notification.
        /// </summary>
        public uint RevisionNumber
        {
            get { return _revisionNumber; }
            set
            {
                if (_revisionNumber == value)
                {
                    return;
                }
                _revisionNumber = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// SerialNumber is stored as given. Two modules with the same serial number are not
        /// detected here.
        /// </summary>
        public uint SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber == value)
                {
                    return;
                }
                _serialNumber = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// SlotId is a signed int, so unlike the identity numbers above it can hold negative
        /// values. Nothing rejects them.
        /// </summary>
        public int SlotId
        {
            get { return _slotId; }
            set
            {
                if (_slotId == value)
                {
                    return;
                }
                _slotId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Addresses and the explicit ID are ushort, so they are limited to 0 through 65535 by the
        /// type alone.
        /// </summary>
        public ushort PhysAddress
        {
            get { return _physAddress; }
            set
            {
                if (_physAddress == value)
                {
                    return;
                }
                _physAddress = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// AliasAddress is separate from the int Alias property, and the class does not keep the
        /// two in step. For example, Alias can be 70000 while AliasAddress stays at 0.
        /// </summary>
        public ushort AliasAddress
        {
            get { return _aliasAddress; }
            set
            {
                if (_aliasAddress == value)
                {
                    return;
                }
                _aliasAddress = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// ExplicitId is stored independently of both addresses. Setting it changes neither
        /// PhysAddress nor AliasAddress.
        /// </summary>
        public ushort ExplicitId
        {
            get { return _explicitId; }
            set
            {
                if (_explicitId == value)
                {
                    return;
                }
                _explicitId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// IndexAlias is never computed. After setting Index to 3 and Alias to 5, IndexAlias still
        /// reads whatever was last assigned, initially 0.
        /// </summary>
        public int IndexAlias
        {
            get { return _indexAlias; }
            set
            {
                if (_indexAlias == value)
                {
                    return;
                }
                _indexAlias = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Type defaults to the zero member of ModuleType until it is assigned.
        /// </summary>
        public ModuleType Type
        {
            get { return _type; }
            set
            {
                // ModuleType is compared with ==, so re-assigning the current type raises nothing.
                if (_type == value)
                {
                    return;
                }
                _type = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Simulation is only a stored flag. Nothing in this class reads it or changes behaviour
        /// because of it.
        /// </summary>
        public bool Simulation
        {
            get { return _simulation; }
            set
            {
                if (_simulation == value)
                {
                    return;
                }
                _simulation = value;
                // The notification is the only effect of a change. No other property is re-raised
                // when Simulation flips.
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Every SDO read throws NotSupportedException, because no device exists behind this
        /// module. Callers must decide whether a module is real before issuing a read, rather than
        /// relying on a failed command.
        /// </summary>
        public IKsCommand<byte[]> ReadSdoBuffer(ushort index, byte subIndex, bool completeAccess, int length)
        {
            // The exception is thrown before any argument is used, so even a negative length
            // produces NotSupportedException rather than an argument error.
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
            // The encoding and length arguments are never touched, so a null encoding still
            // produces NotSupportedException rather than ArgumentNullException.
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
            // No IKsCommand object is created. The failure arises at the call itself, not when a
            // command would later run.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Configuration cannot be refreshed from a device that is absent, so this call also
        /// throws.
        /// </summary>
        public void UpdateConfiguration()
        {
            // No field is changed before the throw, so values such as VendorId and Name keep what
            // was assigned after a failed call.
            throw new NotSupportedException();
        }

        /// <summary>
        /// SDO writes of every value type throw in the same way. No write command object is ever
        /// returned.
        /// </summary>
        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte value)
        {
            // The overloads differ only in value type. Overload resolution picks one by the
            // argument's static type, and every one of them throws.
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
            // A null array is not checked first. The call throws NotSupportedException either way.
            throw new NotSupportedException();
        }

        public IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, string value, Encoding encoding)
        {
            // Neither the string nor the encoding is inspected, so null for either still ends in
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Forcing inputs of any width, whether bit or byte offset, is unsupported and throws
        /// immediately. The offset is not checked first.
        /// </summary>
        public void ForceInput(int bitOffset, bool value)
        {
            // The bool overload takes a bit offset and the others take byte offsets, but none of
            // them reads its offset before throwing.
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
            // The double overload ends the input-forcing group. No overload stores the forced
            // value locally.
            throw new NotSupportedException();
        }

        /// <summary>
        /// All process-image input reads throw, whatever their offset. No default value is ever
        /// returned in their place.
        /// </summary>
        public bool ReadInputBool(int bitOffset)
        {
            // These reads return plain values rather than command objects. The exception therefore
            // reaches the caller synchronously, at the point of the read.
            throw new NotSupportedException();
        }

        public byte ReadInputByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public double ReadInputDouble(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public short ReadInputInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public int ReadInputInt32(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public long ReadInputInt64(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public sbyte ReadInputSByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public float ReadInputSingle(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public ushort ReadInputUInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public uint ReadInputUInt32(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public ulong ReadInputUInt64(int byteOffset)
        {
            // No offset is rejected as too large, because no process-image size exists to check
            // against.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Output reads throw just as input reads do. Nothing here holds a process image.
        /// </summary>
        public bool ReadOutputBool(int bitOffset)
        {
            // Output reads follow the same pattern as input reads, with a bit offset for bool and
            // byte offsets for the rest.
            throw new NotSupportedException();
        }

        public byte ReadOutputByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public double ReadOutputDouble(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public short ReadOutputInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public int ReadOutputInt32(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public long ReadOutputInt64(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public sbyte ReadOutputSByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public float ReadOutputSingle(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public ushort ReadOutputUInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public uint ReadOutputUInt32(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public ulong ReadOutputUInt64(int byteOffset)
        {
            // A caller that reads outputs in a loop must catch this exception or avoid calling it.
            // No value is returned.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Output writes throw NotSupportedException. The value is discarded and nothing is stored
        /// locally.
        /// </summary>
        public void WriteOutput(int bitOffset, bool value)
        {
            // The value is dropped by the throw, so a later ReadOutputBool for the same offset
            // also throws instead of returning it.
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, byte value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, sbyte value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, ushort value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, short value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, uint value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, int value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, float value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, ulong value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, long value)
        {
            throw new NotSupportedException();
        }

        public void WriteOutput(int byteOffset, double value)
        {
            // No overload records the attempted write, so nothing about outputs can be observed
            // afterwards.
            throw new NotSupportedException();
        }

        /// <summary>
        /// With no initializer, the state starts at the zero member of EthercatState.
        /// </summary>
        private EthercatState _slaveState;
        /// <summary>
        /// The slave starts as an OfflineSlave, so Slave is not null until a caller assigns
        /// something else.
        /// </summary>
        private ISlave _slave = new OfflineSlave();
        /// <summary>
        /// _name starts as null, so Name reads null until assigned. The ordinal comparison in the
        /// setter handles this without error.
        /// </summary>
        private string _name;
        /// <summary>
        /// The numeric fields start at 0, which their getters also return before any assignment.
        /// Setting 0 as the first value therefore raises no notification, because of the equality
        /// checks.
        /// </summary>
        private int _index;
        private int _alias;
        private uint _vendorId;
        private uint _productCode;
        private uint _revisionNumber;
        private uint _serialNumber;
        private int _slotId;
        /// <summary>
        /// The three ushort fields start at 0, which lies inside the 0 to 65535 range their type
        /// allows.
        /// </summary>
        private ushort _physAddress;
        private ushort _aliasAddress;
        private ushort _explicitId;
        private int _indexAlias;
        /// <summary>
        /// _type holds the default enum value until the Type setter assigns another.
        /// </summary>
        private ModuleType _type;
        /// <summary>
        /// _simulation starts as false, so Simulation reads false until a caller sets it.
        /// </summary>
        private bool _simulation;
    }
}
