/*
 * Describes one slave through ISlave: identity numbers, index, name, process data lengths, alias
 * and state. Each value is kept in a field and reported through RaisePropertyChanged only when a
 * setter receives a different value. Every operation throws NotSupportedException as soon as it is
 * called, including the Aoe, Coe, Eoe, Foe, Soe and Voe calls and the EEPROM, register, alias,
 * state and restart requests. Code that only reads and writes the properties works, while any
 * request aimed at the device fails with an exception.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using System;

namespace KsTuning
{
    public class TestSlave : PropertyChangedBase, ISlave
    {
        /// <summary>
        /// Fields start at their type defaults: 0 for the numbers, null for name, and the enum's
        /// zero value for state.
        /// </summary>
        private int index;
        private string name;
        private uint vendorId;
        private uint productCode;
        private uint revisionNumber;
        private uint serialNumber;
        private uint inputLength;
        private uint outputLength;
        private ushort alias;
        private ushort explicitId;
        private EthercatState state;

        public int Index
        {
            get { return index; }
            set
            {
                if (index == value) return;
                index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                // Ordinal comparison: changing "Drive" to "drive" counts as a change and notifies,
                // null to null does not, and null to an empty string does, because the two are not
                // equal.
                if (string.Equals(name, value, StringComparison.Ordinal)) return;
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }
        public uint VendorId
        {
            get { return vendorId; }
            set
            {
                // Plain integer comparison; the uint properties below follow the same rule, so
                // assigning the value already held raises nothing.
                if (vendorId == value) return;
                vendorId = value;
                RaisePropertyChanged(nameof(VendorId));
            }
        }
        public uint ProductCode
        {
            get { return productCode; }
            set
            {
                if (productCode == value) return;
                productCode = value;
                RaisePropertyChanged(nameof(ProductCode));
            }
        }
        public uint RevisionNumber
        {
            get { return revisionNumber; }
            set
            {
                if (revisionNumber == value) return;
                revisionNumber = value;
                RaisePropertyChanged(nameof(RevisionNumber));
            }
        }
        public uint SerialNumber
        {
            get { return serialNumber; }
            set
            {
                if (serialNumber == value) return;
                serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));
            }
        }

        public uint InputLength
        {
            get { return inputLength; }
            set
            {
                if (inputLength == value) return;
                inputLength = value;
                RaisePropertyChanged(nameof(InputLength));
            }
        }
        public uint OutputLength
        {
            get { return outputLength; }
            set
            {
                if (outputLength == value) return;
                outputLength = value;
                RaisePropertyChanged(nameof(OutputLength));
            }
        }
        public ushort Alias
        {
            get { return alias; }
            set
            {
                if (alias == value) return;
                alias = value;
                RaisePropertyChanged(nameof(Alias));
            }
        }
        public ushort ExplicitId
        {
            get { return explicitId; }
            set
            {
                if (explicitId == value) return;
                explicitId = value;
                RaisePropertyChanged(nameof(ExplicitId));
            }
        }

        public EthercatState State
        {
            get { return state; }
            set
            {
                // Only the stored value changes; setting State sends no request, unlike
                // RequestState, which throws.
                if (state == value) return;
                state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

#pragma warning disable CS0067

        public event MailboxMessageEventHandler MailboxMessage;
#pragma warning restore CS0067

        /// <summary>
        /// Throws before any command object exists, so the caller never receives a command to
        /// inspect and learns of the failure only through the exception; the same holds for every
        /// method below.
        /// </summary>
        public IKsCommand<byte[]> AoeReadCommand(int port, int indexGroup, int indexOffset, int length)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> AoeReadSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, int length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The writeValue array is neither read nor copied; the call fails before it touches any
        /// argument.
        /// </summary>
        public IKsCommand<byte[]> AoeReadWriteCommand(int port, int indexGroup, int indexOffset, int readLength, byte[] writeValue)
        {
            throw new NotSupportedException();
        }

        public IKsCommand AoeWriteCommand(int port, int indexGroup, int indexOffset, byte[] value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand AoeWriteControlCommand(int port, ushort aoeState, ushort deviceState, byte[] value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand AoeWriteSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, byte[] value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The Coe calls that return descriptions throw in the same way, so no SdoEntryDescription
        /// or SdoObjectDescription is ever produced here.
        /// </summary>
        public IKsCommand<SdoEntryDescription> CoeReadSdoEntryDescription(int obIndex, int obSubIndex)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> CoeReadSdoObject(int obIndex, int obSubIndex, bool completeAccess, int length)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<SdoObjectDescription> CoeReadSdoObjectDescription(int obIndex)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<ushort[]> CoeReadSdoODList(int listType)
        {
            throw new NotSupportedException();
        }

        public IKsCommand CoeWriteSdoObject(int obIndex, int obSubIndex, bool completeAccess, byte[] value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// None of the address arrays or dnsName is checked; null and wrong-length arrays reach the
        /// same NotSupportedException.
        /// </summary>
        public IKsCommand EoeSetSlaveEoeIp(byte[] mac, byte[] ip, byte[] subnet, byte[] gateway, byte[] dns, string dnsName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No file is opened or created; the path in file is not touched before the exception.
        /// </summary>
        public IKsCommand FoeReadFile(bool bootState, string name, uint password, string file)
        {
            throw new NotSupportedException();
        }

        public IKsCommand FoeWriteFile(bool bootState, string name, uint password, string file)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> SoeReadSsc(byte driveNo, byte elementFlags, ushort idn, int length)
        {
            throw new NotSupportedException();
        }

        public IKsCommand SoeWriteSsc(byte driveNo, byte elementFlags, ushort idn, byte[] value)
        {
            throw new NotSupportedException();
        }

        public IKsCommand VoeWrite(uint vendorId, ushort vendorType, byte[] data)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reading the alias through this call fails even though the Alias property holds a value;
        /// the property still gives the stored number.
        /// </summary>
        public IKsCommand<ushort> ReadAlias()
        {
            throw new NotSupportedException();
        }

        public IKsCommand<uint> ReadEEprom(int offset)
        {
            throw new NotSupportedException();
        }

        public IKsCommand<byte[]> ReadRegister(int offset, int length)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The state parameter hides the state field inside this method; the method throws without
        /// touching either, so State keeps its value.
        /// </summary>
        public IKsCommand RequestState(EthercatState state)
        {
            throw new NotSupportedException();
        }

        public IKsCommand Restart()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns void, so the failure can only surface as this exception; there is no command
        /// result to check.
        /// </summary>
        public void UpdateConfiguration()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The alias parameter hides the alias field here; Alias is not changed because the
        /// exception comes first.
        /// </summary>
        public IKsCommand WriteAlias(ushort alias)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteEEprom(int offset, uint data)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteRegister(int offset, byte[] data)
        {
            throw new NotSupportedException();
        }

        public IKsCommand ResetEsc()
        {
            throw new NotSupportedException();
        }

        public IKsCommand ReloadEEprom()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No file is read or written, and file is not examined.
        /// </summary>
        public IKsCommand ReadAllEEprom(string file)
        {
            throw new NotSupportedException();
        }

        public IKsCommand WriteAllEEprom(string file)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The parameters InputLength and OutputLength hide the properties of the same name inside
        /// this body, and because the method throws first, neither property is updated.
        /// </summary>
        public void OverridePdoConfiguration(int InputLength, int OutputLength)
        {
            throw new NotSupportedException();
        }
    }
}
