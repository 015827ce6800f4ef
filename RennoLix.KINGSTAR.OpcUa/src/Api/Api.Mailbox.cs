/*
 * Mailbox-style device commands are forwarded as remote method calls, and the replies are turned
 * into KsCommandStatus results. Each command packs its parameters into an object array in
 * signature order. It passes that array to LockExecute together with its own method name and
 * GetNodeId, plus two callbacks: one builds the result from the output arguments, the other builds
 * a status from an error. ParseCommandStatus fills the common status fields, and any payload is
 * read from output positions 11 and up. The AbortCommand overloads instead delegate to
 * AbortCommandInternal, giving it a failure factory and a converter from raw bytes to the typed
 * value.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api : Base.Api.IApi, Base.Api.IApiInternal
    {
        #region Overrided commands
        /// <summary>
        /// The converter reads the first four bytes of the raw buffer in machine byte order. A
        /// buffer shorter than four bytes makes BitConverter throw.
        /// </summary>
        public KsCommandStatus<uint> AbortCommand(KsCommandStatus<System.UInt32> Status)
        {
            // The failure factory casts Status.Failed(e) with "as", so it yields null if Failed
            // returns an object that is not a KsCommandStatus<uint>. The same pattern is repeated
            // in every overload below.
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<uint>, (e) => BitConverter.ToUInt32(e, 0));
        }

        public KsCommandStatus<int> AbortCommand(KsCommandStatus<System.Int32> Status)
        {
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<int>, (e) => BitConverter.ToInt32(e, 0));
        }

        /// <summary>
        /// Needs at least eight bytes in the buffer, the same as the Int64 and Double overloads.
        /// </summary>
        public KsCommandStatus<ulong> AbortCommand(KsCommandStatus<System.UInt64> Status)
        {
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<ulong>, (e) => BitConverter.ToUInt64(e, 0));
        }

        public KsCommandStatus<long> AbortCommand(KsCommandStatus<System.Int64> Status)
        {
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<long>, (e) => BitConverter.ToInt64(e, 0));
        }

        public KsCommandStatus<double> AbortCommand(KsCommandStatus<System.Double> Status)
        {
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<double>, (e) => BitConverter.ToDouble(e, 0));
        }

        public KsCommandStatus<byte[]> AbortCommand(KsCommandStatus<System.Byte[]> Status)
        {
            // The byte[] overload returns the raw buffer itself as the value, with no copy or
            // length trimming.
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<byte[]>, (e) => e);
        }

        public KsCommandStatus<ushort[]> AbortCommand(KsCommandStatus<System.UInt16[]> Status)
        {
            // The element count comes from Status.ValueLength, not from the buffer length. For
            // example, ValueLength 6 gives three values from bytes 0–1, 2–3 and 4–5, and
            // ValueLength 7 also gives three, dropping the odd last byte. The buffer must hold at
            // least ValueLength rounded down to even bytes, or BitConverter throws.
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<ushort[]>, (e) => { var tmp = new ushort[Status.ValueLength / 2]; for (int i = 0; i < Status.ValueLength / 2; i++) tmp[i] = BitConverter.ToUInt16(e, i * 2); return tmp; });
        }

        #region User defined types
        public KsCommandStatus<RennoLix.KINGSTAR.Base.SdoObjectDescription> AbortCommand(KsCommandStatus<SdoObjectDescription> Status)
        {
            // The whole raw buffer goes to the SdoObjectDescription constructor, so its layout
            // rules apply, not a fixed-size read.
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<RennoLix.KINGSTAR.Base.SdoObjectDescription>, (e) => new RennoLix.KINGSTAR.Base.SdoObjectDescription(e));
        }

        public KsCommandStatus<RennoLix.KINGSTAR.Base.SdoEntryDescription> AbortCommand(KsCommandStatus<SdoEntryDescription> Status)
        {
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<RennoLix.KINGSTAR.Base.SdoEntryDescription>, (e) => new RennoLix.KINGSTAR.Base.SdoEntryDescription(e));
        }
        #endregion
        #endregion

        public KsCommandStatus<byte[]> AoeReadSdoObject(int SlaveId, int Port, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
        {
            // GetCurrentMethod().Name evaluates to "AoeReadSdoObject", and that string is what
            // LockExecute receives as the command name. Renaming the method therefore changes the
            // name sent, and the same holds for every command below.
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, Port, ObIndex, ObSubIndex, CompleteAccess, Length
                }, (outputArguments) => new KsCommandStatus<byte[]>(ParseCommandStatus(outputArguments)) {
                    Value = (byte[])outputArguments[11] 
                }, (ksErr) => new KsCommandStatus<byte[]>(ksErr));
            return retVal;
        }

        public KsCommandStatus AoeWriteSdoObject(int SlaveId, int Port, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, Port, ObIndex, ObSubIndex, CompleteAccess, Value
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }

        public KsCommandStatus<byte[]> AoeReadCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, int Length)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, Port, IndexGroup, IndexOffset, Length
                }, (outputArguments) => new KsCommandStatus<byte[]>(ParseCommandStatus(outputArguments)) {
                    Value = (byte[])outputArguments[11] 
                }, (ksErr) => new KsCommandStatus<byte[]>(ksErr));
            return retVal;

        }

        public KsCommandStatus AoeWriteCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, byte[] Value)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, Port, IndexGroup, IndexOffset, Value
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }

        /// <summary>
        /// AoeState and DeviceState stay boxed as ushort in the array, unlike the int parameters of
        /// the other commands.
        /// </summary>
        public KsCommandStatus AoeWriteControlCommand(int SlaveId, int Port, ushort AoeState, ushort DeviceState, byte[] Value)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, Port, AoeState, DeviceState, Value
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }

        /// <summary>
        /// ReadLength and WriteValue travel in one call, and only the read buffer at position 11
        /// comes back as the value.
        /// </summary>
        public KsCommandStatus<byte[]> AoeReadWriteCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, int ReadLength, byte[] WriteValue)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, Port, IndexGroup, IndexOffset, ReadLength, WriteValue
                }, (outputArguments) => new KsCommandStatus<byte[]>(ParseCommandStatus(outputArguments)) {
                    Value = (byte[])outputArguments[11] 
                }, (ksErr) => new KsCommandStatus<byte[]>(ksErr));
            return retVal;
        }

        public KsCommandStatus<byte[]> CoeReadSdoObject(int SlaveId, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, ObIndex, ObSubIndex, CompleteAccess, Length
                }, (outputArguments) => new KsCommandStatus<byte[]>(ParseCommandStatus(outputArguments)) {
                    Value = (byte[])outputArguments[11] 
                }, (ksErr) => new KsCommandStatus<byte[]>(ksErr));
            return retVal;
        }

        public KsCommandStatus CoeWriteSdoObject(int SlaveId, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, ObIndex, ObSubIndex, CompleteAccess, Value
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }

        /// <summary>
        /// Unlike the ushort[] AbortCommand overload, this expects the output element to already be
        /// a ushort[]. No byte conversion is done, so a byte[] there throws on the cast.
        /// </summary>
        public KsCommandStatus<ushort[]> CoeReadSdoODList(int SlaveId, int ListType)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, ListType
                }, (outputArguments) => new KsCommandStatus<ushort[]>(ParseCommandStatus(outputArguments)) {
                    Value = (ushort[])outputArguments[11] 
                }, (ksErr) => new KsCommandStatus<ushort[]>(ksErr));
            return retVal;
        }

        public KsCommandStatus<RennoLix.KINGSTAR.Base.SdoObjectDescription> CoeReadSdoObjectDescription(int SlaveId, int ObIndex)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, ObIndex
                }, (outputArguments) => {
                    // The status is built first so its common fields come from ParseCommandStatus,
                    // then a fresh description object is attached and filled.
                    var status = new KsCommandStatus<SdoObjectDescription>(ParseCommandStatus(outputArguments));
                    status.Value = new SdoObjectDescription();

                    // These are unboxing casts, so each output element must be boxed as exactly
                    // the named type. For example, a boxed int at position 11 throws
                    // InvalidCastException on the (ushort) cast, even if the value would fit.
                    status.Value.Index = (ushort)outputArguments[11];
                    status.Value.DataType = (ushort)outputArguments[12];
                    status.Value.MaxSubIndex = (byte)outputArguments[13];
                    status.Value.ObjectCode = (byte)outputArguments[14];
                    // A null Name at position 15 is accepted by the string cast and stored as
                    // null.
                    status.Value.Name = (string)outputArguments[15];
                    return status;
                }, (ksErr) => new KsCommandStatus<SdoObjectDescription>(ksErr));
            return retVal;
        }

        public KsCommandStatus<RennoLix.KINGSTAR.Base.SdoEntryDescription> CoeReadSdoEntryDescription(int SlaveId, int ObIndex, int ObSubIndex)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, ObIndex, ObSubIndex
                }, (outputArguments) => {
                    // Same pattern as the object description, but reading seven fields from
                    // positions 11 to 17.
                    var status = new KsCommandStatus<SdoEntryDescription>(ParseCommandStatus(outputArguments));
                    status.Value = new SdoEntryDescription();

                    status.Value.Index = (ushort)outputArguments[11];
                    status.Value.SubIndex = (byte)outputArguments[12];
                    status.Value.ValueInfo = (byte)outputArguments[13];
                    status.Value.DataType = (ushort)outputArguments[14];
                    status.Value.BitLength = (ushort)outputArguments[15];
                    status.Value.ObjectAccess = (ushort)outputArguments[16];
                    // Data is stored as the array reference returned in the outputs, and its
                    // length is not checked against BitLength.
                    status.Value.Data = (byte[])outputArguments[17];
                    return status;
                }, (ksErr) => new KsCommandStatus<SdoEntryDescription>(ksErr));
            return retVal;

        }

        /// <summary>
        /// The address arrays and DnsName are forwarded as given, with no length or null checks in
        /// this method.
        /// </summary>
        public KsCommandStatus EoeSetSlaveEoeIp(int SlaveId, byte[] Mac, byte[] Ip, byte[] Subnet, byte[] Gateway, byte[] Dns, string DnsName)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, Mac, Ip, Subnet, Gateway, Dns, DnsName
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }

        /// <summary>
        /// Name and File are only strings placed in the argument list, and no file is opened or
        /// read on this side.
        /// </summary>
        public KsCommandStatus FoeReadFileToFile(int SlaveId, bool BootState, string Name, uint Password, string File)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, BootState, Name, Password, File
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }

        /// <summary>
        /// Same arguments and order as FoeReadFileToFile. Only the method name sent differs, which
        /// selects the write direction.
        /// </summary>
        public KsCommandStatus FoeWriteFileFromFile(int SlaveId, bool BootState, string Name, uint Password, string File)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, BootState, Name, Password, File
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }

        /// <summary>
        /// DriveNo and ElementFlags stay boxed as byte and Idn as ushort. The read result again
        /// comes from position 11.
        /// </summary>
        public KsCommandStatus<byte[]> SoeReadSsc(int SlaveId, byte DriveNo, byte ElementFlags, ushort Idn, int Length)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, DriveNo, ElementFlags, Idn, Length
                }, (outputArguments) => new KsCommandStatus<byte[]>(ParseCommandStatus(outputArguments)) {
                    Value = (byte[])outputArguments[11] 
                }, (ksErr) => new KsCommandStatus<byte[]>(ksErr));
            return retVal;
        }

        /// <summary>
        /// Mirrors SoeReadSsc, with Value replacing Length and a plain status returned.
        /// </summary>
        public KsCommandStatus SoeWriteSsc(int SlaveId, byte DriveNo, byte ElementFlags, ushort Idn, byte[] Value)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, DriveNo, ElementFlags, Idn, Value
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }

        /// <summary>
        /// VendorId is boxed as uint and VendorType as ushort. Data is forwarded as is, and the
        /// command returns only the common status.
        /// </summary>
        public KsCommandStatus VoeWrite(int SlaveId, uint VendorId, ushort VendorType, byte[] Data)
        {
            var retVal = LockExecute(
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                GetNodeId,
                () => new object[] {
                    SlaveId, VendorId, VendorType, Data
                }, (outputArguments) => ParseCommandStatus(outputArguments),
                (ksErr) => new KsCommandStatus(ksErr));
            return retVal;
        }
    }
}
