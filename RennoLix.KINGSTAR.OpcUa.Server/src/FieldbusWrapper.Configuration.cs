/*
 * Serves OPC UA method calls for module, I/O and axis configuration by unpacking the boxed input
 * arguments, calling the matching method on the calling session's Api client, and packing the
 * returned KsError, plus any value, into the output arguments. Every handler first checks the
 * caller's identity with KingstarSessionManager.HasApiAccess and then looks up the client for the
 * session. All handlers but Create answer BadInvalidState when no client exists, so Create must
 * run first in a session. Module settings travel as one byte array whose layout depends on the
 * configuration type. AddModuleConfiguration parses that layout and GetModuleConfiguration writes
 * it back, so the two must change together. Client errors come back in output 0 while the
 * ServiceResult stays Good; only access, session state and malformed extension data produce a
 * non-Good result.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Api;
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    internal partial class FieldbusWrapper
    {
        /// <summary>
        /// Builds one settings object from four inputs and hands it to
        /// client.AddModuleConfiguration, putting the returned KsError, as an int, in output 0.
        /// Input 0 is the SlaveId. Input 1 is the slot, CAN id, PDO or safety type, depending on
        /// the case. Input 2 is the configuration type as an int, and input 3 holds the extension
        /// bytes. Multi-byte fields are read with BitConverter, so they use the host's byte order.
        /// A type value that matches no case sends nothing, leaves output 0 untouched and still
        /// returns Good.
        /// </summary>
        public ServiceResult AddModuleConfiguration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            // The access check comes before the client lookup, so a caller without API rights is
            // refused even when a client exists for the session.
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            // A null client is reported as Create not called; only Create passes true here.
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            // Input 2 must arrive boxed as an Int32, since the cast unboxes it before it is
            // compared with the enum values.
            switch ((int)inputArguments[2])
            {
                case (int)KsConfigurationType.configEtherCAT:
                    // EtherCAT layout: InputLength at 0, OutputLength at 4 and the SDO count at 8.
                    // SDO entries start at 12 with a 16-byte stride, each holding Index (2 bytes),
                    // SubIndex (1 byte at +2), a data length (4 bytes at +4) and the data from +8.
                    // With that stride, up to 8 data bytes fit before the next entry's Index.
                    EcatMdpSetting ecatSetting = new EcatMdpSetting();
                    ecatSetting.SlaveId = (int)inputArguments[0];
                    ecatSetting.Slot = (int)inputArguments[1];
                    // Extension.
                    ecatSetting.InputLength = BitConverter.ToInt32((byte[])inputArguments[3], 0);
                    ecatSetting.OutputLength = BitConverter.ToInt32((byte[])inputArguments[3], 4);
                    int sdoListLength = BitConverter.ToInt32((byte[])inputArguments[3], 8);
                    // HasEntries checks only the 8-byte header of the last entry: a count of 2
                    // needs 12 + 1 × 16 + 8 = 36 bytes. Each entry's variable data is checked
                    // separately inside the loop.
                    if (!HasEntries((byte[])inputArguments[3], 12, sdoListLength, 16, 8)) return new ServiceResult(StatusCodes.BadInvalidArgument);
                    // A count of zero or less passes HasEntries and leaves SdoCommands unassigned.
                    if (sdoListLength > 0)
                    {
                        ecatSetting.SdoCommands = new SdoCommand[sdoListLength];
                        for (int i = 0; i < sdoListLength; i++)
                        {
                            ecatSetting.SdoCommands[i] = new SdoCommand();
                            ecatSetting.SdoCommands[i].Index = BitConverter.ToUInt16((byte[])inputArguments[3], 12 + i * 16);
                            // SubIndex is the single byte after the 2-byte Index; byte +3 of the
                            // entry is not read.
                            ecatSetting.SdoCommands[i].SubIndex = ((byte[])inputArguments[3])[14 + i * 16];
                            int ecatDataBytes = BitConverter.ToInt32((byte[])inputArguments[3], 16 + i * 16);
                            // Rejects a negative length and any data running past the buffer end.
                            // The sum is computed as long, so a length near int.MaxValue cannot
                            // wrap. Example: entry 1 with 4 data bytes needs 20 + 16 + 4 = 40
                            // bytes in the buffer.
                            if (ecatDataBytes < 0 || 20L + i * 16 + ecatDataBytes > ((byte[])inputArguments[3]).Length) return new ServiceResult(StatusCodes.BadInvalidArgument);
                            ecatSetting.SdoCommands[i].Data = new byte[ecatDataBytes];
                            Array.Copy((byte[])inputArguments[3], 20 + i * 16, ecatSetting.SdoCommands[i].Data, 0, ecatSetting.SdoCommands[i].Data.Length);
                        }
                    }
                    // The KsError from the client goes to output 0 as an int, and the OPC UA call
                    // itself still succeeds.
                    outputArguments[0] = (int)client.AddModuleConfiguration(ecatSetting);
                    break;
                case (int)KsConfigurationType.configIoLink:
                    // IoLink layout, 12 bytes: Revision at byte 0, Spdu at 1, Control as a 2-byte
                    // value at 2, InputLength at 4 and OutputLength at 8. The length is not
                    // checked first, so a shorter array makes the reads throw instead of producing
                    // a ServiceResult.
                    IoLinkSetting sscSetting = new IoLinkSetting();
                    sscSetting.SlaveId = (int)inputArguments[0];
                    sscSetting.Slot = (int)inputArguments[1];
                    // Extension.
                    sscSetting.Revision = ((byte[])inputArguments[3])[0];
                    sscSetting.Spdu = ((byte[])inputArguments[3])[1];
                    sscSetting.Control = BitConverter.ToUInt16((byte[])inputArguments[3], 2);
                    sscSetting.InputLength = BitConverter.ToInt32((byte[])inputArguments[3], 4);
                    sscSetting.OutputLength = BitConverter.ToInt32((byte[])inputArguments[3], 8);
                    outputArguments[0] = (int)client.AddModuleConfiguration(sscSetting);
                    break;
                case (int)KsConfigurationType.configCANopen:
                    // Input 1 carries the CAN id instead of a slot. CANopen layout: Rx PDO count
                    // at 0 with entries from 4, Tx PDO count at 52 with entries from 56, and SDO
                    // count at 104 with entries from 108. The fixed offsets leave room for four
                    // 12-byte entries in each PDO block, and the Tx and SDO counts are read at
                    // their fixed positions whatever the Rx count is.
                    CanOpenSetting canSetting = new CanOpenSetting();
                    canSetting.SlaveId = (int)inputArguments[0];
                    canSetting.CanId = (int)inputArguments[1];
                    // Extension.
                    int canRxCount = BitConverter.ToInt32((byte[])inputArguments[3], 0);
                    // PDO entries lie 12 bytes apart, but only their first 11 bytes are read:
                    // Enable at +0, Length at +4, Index at +8 and Trigger at +10. For 4 Rx entries
                    // the check needs 4 + 3 × 12 + 11 = 51 bytes.
                    if (!HasEntries((byte[])inputArguments[3], 4, canRxCount, 12, 11)) return new ServiceResult(StatusCodes.BadInvalidArgument);
                    if (canRxCount > 0)
                    {
                        canSetting.RxPdos = new CanPdo[canRxCount];
                        for (int i = 0; i < canRxCount; i++)
                        {
                            canSetting.RxPdos[i] = new CanPdo();
                            // Enable is true only for the byte value 1; any other value, 255
                            // included, reads as false.
                            canSetting.RxPdos[i].Enable = ((byte[])inputArguments[3])[4 + i * 12] == 1;
                            canSetting.RxPdos[i].Length = BitConverter.ToInt32((byte[])inputArguments[3], 8 + i * 12);
                            canSetting.RxPdos[i].Index = BitConverter.ToUInt16((byte[])inputArguments[3], 12 + i * 12);
                            canSetting.RxPdos[i].Trigger = ((byte[])inputArguments[3])[14 + i * 12];
                        }
                    }
                    int canTxCount = BitConverter.ToInt32((byte[])inputArguments[3], 52);
                    // Same check for the Tx block: 4 entries need 56 + 3 × 12 + 11 = 103 bytes.
                    if (!HasEntries((byte[])inputArguments[3], 56, canTxCount, 12, 11)) return new ServiceResult(StatusCodes.BadInvalidArgument);
                    if (canTxCount > 0)
                    {
                        canSetting.TxPdos = new CanPdo[canTxCount];
                        for (int i = 0; i < canTxCount; i++)
                        {
                            canSetting.TxPdos[i] = new CanPdo();
                            canSetting.TxPdos[i].Enable = ((byte[])inputArguments[3])[56 + i * 12] == 1;
                            canSetting.TxPdos[i].Length = BitConverter.ToInt32((byte[])inputArguments[3], 60 + i * 12);
                            canSetting.TxPdos[i].Index = BitConverter.ToUInt16((byte[])inputArguments[3], 64 + i * 12);
                            canSetting.TxPdos[i].Trigger = ((byte[])inputArguments[3])[66 + i * 12];
                        }
                    }
                    // SDO List.
                    int canSdoCount = BitConverter.ToInt32((byte[])inputArguments[3], 104);
                    // Same 16-byte SDO entry shape as the EtherCAT branch, shifted to start at
                    // 108: Index at +0, SubIndex at +2, data length at +4 and data from +8.
                    if (!HasEntries((byte[])inputArguments[3], 108, canSdoCount, 16, 8)) return new ServiceResult(StatusCodes.BadInvalidArgument);
                    if (canSdoCount > 0)
                    {
                        canSetting.SdoCommands = new SdoCommand[canSdoCount];
                        for (int i = 0; i < canSdoCount; i++)
                        {
                            canSetting.SdoCommands[i] = new SdoCommand();
                            canSetting.SdoCommands[i].Index = BitConverter.ToUInt16((byte[])inputArguments[3], 108 + i * 16);
                            canSetting.SdoCommands[i].SubIndex = ((byte[])inputArguments[3])[110 + i * 16];
                            int sdoDataBytes = BitConverter.ToInt32((byte[])inputArguments[3], 112 + i * 16);
                            // A zero or negative data length leaves Data unassigned here. The
                            // EtherCAT branch instead rejects a negative length and stores an
                            // empty array for zero.
                            if (sdoDataBytes > 0)
                            {
                                // Example: SDO entry 0 with 4 data bytes needs 116 + 0 + 4 = 120
                                // bytes. The sum is computed as long so a huge length cannot wrap.
                                if (116L + i * 16 + sdoDataBytes > ((byte[])inputArguments[3]).Length) return new ServiceResult(StatusCodes.BadInvalidArgument);
                                canSetting.SdoCommands[i].Data = new byte[sdoDataBytes];
                                Array.Copy((byte[])inputArguments[3], 116 + i * 16, canSetting.SdoCommands[i].Data, 0, sdoDataBytes);
                            }
                        }
                    }
                    outputArguments[0] = (int)client.AddModuleConfiguration(canSetting);
                    break;
                case (int)KsConfigurationType.configEl6695:
                    // Input 1 carries the PDO value. Layout: InputLength at 0, OutputLength at 4
                    // and ForceDownload as the single byte at 8, true only when it equals 1.
                    El6695Setting el6695Setting = new El6695Setting();
                    el6695Setting.SlaveId = (int)inputArguments[0];
                    el6695Setting.Pdo = (int)inputArguments[1];
                    // Extension
                    el6695Setting.InputLength = BitConverter.ToInt32((byte[])inputArguments[3], 0);
                    el6695Setting.OutputLength = BitConverter.ToInt32((byte[])inputArguments[3], 4);
                    el6695Setting.ForceDownload = ((byte[])inputArguments[3])[8] == 1;
                    outputArguments[0] = (int)client.AddModuleConfiguration(el6695Setting);
                    break;
                case (int)KsConfigurationType.configEsi:
                    // Input 1 is not used for ESI. The whole extension is decoded as UTF-16
                    // (Encoding.Unicode), and NUL characters are trimmed from both ends, so a name
                    // zero-padded to a fixed size arrives without the padding.
                    EsiSetting esiSetting = new EsiSetting();
                    esiSetting.SlaveId = (int)inputArguments[0];
                    // Extension
                    esiSetting.DeviceName = Encoding.Unicode.GetString((byte[])inputArguments[3]).Trim('\0');
                    outputArguments[0] = (int)client.AddModuleConfiguration(esiSetting);
                    break;
                case (int)KsConfigurationType.configSafety:
                    // Input 1 is the safety type; any int converts to SafetyType, including values
                    // the enum does not name. Layout, 24 bytes: ControllerIndex at 0, then
                    // SafetyDataFirst as byte 4, true only when 1, with bytes 5 to 7 unread.
                    // SafetyInputLength, SafetyOutputLength, StandardInputLength and
                    // StandardOutputLength follow as ints at 8, 12, 16 and 20.
                    SafetySetting safetySetting = new SafetySetting();
                    safetySetting.SlaveId = (int)inputArguments[0];
                    safetySetting.Type = (SafetyType)(int)inputArguments[1];
                    // Extension
                    safetySetting.ControllerIndex = BitConverter.ToInt32((byte[])inputArguments[3], 0);
                    safetySetting.SafetyDataFirst = ((byte[])inputArguments[3])[4] == 1;
                    safetySetting.SafetyInputLength = BitConverter.ToInt32((byte[])inputArguments[3], 8);
                    safetySetting.SafetyOutputLength = BitConverter.ToInt32((byte[])inputArguments[3], 12);
                    safetySetting.StandardInputLength = BitConverter.ToInt32((byte[])inputArguments[3], 16);
                    safetySetting.StandardOutputLength = BitConverter.ToInt32((byte[])inputArguments[3], 20);
                    outputArguments[0] = (int)client.AddModuleConfiguration(safetySetting);
                    break;
            }
            // Reached for every handled type and for an unmatched one, so client failures show
            // only in output 0.
            return ServiceResult.Good;
        }

        /// <summary>
        /// Checks that count entries, starting at offset and spaced stride bytes apart, fit in the
        /// buffer when only entrySize bytes of the last one are needed. A count of zero or less
        /// always passes. The product runs in long, so a count such as int.MaxValue gives a large
        /// total that fails the test instead of wrapping. Variable-length data inside entries is
        /// left for the caller to check per entry.
        /// </summary>
        private static bool HasEntries(byte[] buffer, int offset, int count, int stride, int entrySize)
        {
            return count <= 0 || (long)offset + (long)(count - 1) * stride + entrySize <= buffer.Length;
        }

        /// <summary>
        /// Reverses AddModuleConfiguration for the module identified by the int in input 0. Output
        /// 0 is the KsError as an int and output 1 the SlaveId. Output 2 is the per-type value that
        /// Add takes as input 1, or the name length for ESI. Output 3 is the configuration type,
        /// and output 4 holds the extension bytes in the layout Add reads. The branches compare
        /// exact runtime types, so a subclass of these settings matches none and leaves outputs 2
        /// to 4 unset.
        /// </summary>
        public ServiceResult GetModuleConfiguration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            KsReturn<ModuleConfiguration> ret = client.GetModuleConfiguration((int)inputArguments[0]);
            outputArguments[0] = (int)ret.ErrorId;
            outputArguments[1] = ret.Value.SlaveId;
            if (ret.Value.GetType() == typeof(CanOpenSetting))
            {
                outputArguments[2] = ((CanOpenSetting)ret.Value).CanId;
                outputArguments[3] = KsConfigurationType.configCANopen;
                // 364 bytes = 108 + 16 × 16, the SDO block start plus sixteen 16-byte SDO entries.
                // The array starts zeroed, so a null PDO or SDO list reads back in Add as a count
                // of 0. More entries or longer data than the buffer holds make CopyTo throw.
                outputArguments[4] = new byte[364]; // Extension.
                if (((CanOpenSetting)ret.Value).RxPdos != null)
                {
                    BitConverter.GetBytes(((CanOpenSetting)ret.Value).RxPdos.Length).CopyTo((byte[])outputArguments[4], 0);
                    for (int i = 0; i < ((CanOpenSetting)ret.Value).RxPdos.Length; i++)
                    {
                        // GetBytes(bool) yields one byte, 1 or 0, which matches Add's test for 1;
                        // bytes +1 to +3 stay zero.
                        BitConverter.GetBytes(((CanOpenSetting)ret.Value).RxPdos[i].Enable).CopyTo((byte[])outputArguments[4], 4 + i * 12);
                        BitConverter.GetBytes(((CanOpenSetting)ret.Value).RxPdos[i].Length).CopyTo((byte[])outputArguments[4], 8 + i * 12);
                        // Index is written as 2 bytes at +8 and Trigger as one byte at +10, so
                        // byte +11 of each 12-byte entry stays zero.
                        BitConverter.GetBytes(((CanOpenSetting)ret.Value).RxPdos[i].Index).CopyTo((byte[])outputArguments[4], 12 + i * 12);
                        ((byte[])outputArguments[4])[14 + i * 12] = ((CanOpenSetting)ret.Value).RxPdos[i].Trigger;
                    }
                }
                if (((CanOpenSetting)ret.Value).TxPdos != null)
                {
                    BitConverter.GetBytes(((CanOpenSetting)ret.Value).TxPdos.Length).CopyTo((byte[])outputArguments[4], 52);
                    for (int i = 0; i < ((CanOpenSetting)ret.Value).TxPdos.Length; i++)
                    {
                        BitConverter.GetBytes(((CanOpenSetting)ret.Value).TxPdos[i].Enable).CopyTo((byte[])outputArguments[4], 56 + i * 12);
                        BitConverter.GetBytes(((CanOpenSetting)ret.Value).TxPdos[i].Length).CopyTo((byte[])outputArguments[4], 60 + i * 12);
                        BitConverter.GetBytes(((CanOpenSetting)ret.Value).TxPdos[i].Index).CopyTo((byte[])outputArguments[4], 64 + i * 12);
                        ((byte[])outputArguments[4])[66 + i * 12] = ((CanOpenSetting)ret.Value).TxPdos[i].Trigger;
                    }
                }
                if (((CanOpenSetting)ret.Value).SdoCommands != null)
                {
                    BitConverter.GetBytes(((CanOpenSetting)ret.Value).SdoCommands.Length).CopyTo((byte[])outputArguments[4], 104);
                    for (int i = 0; i < ((CanOpenSetting)ret.Value).SdoCommands.Length; i++)
                    {
                        BitConverter.GetBytes(((CanOpenSetting)ret.Value).SdoCommands[i].Index).CopyTo((byte[])outputArguments[4], 108 + i * 16);
                        ((byte[])outputArguments[4])[110 + i * 16] = ((CanOpenSetting)ret.Value).SdoCommands[i].SubIndex;
                        // Data.Length becomes the length field at +4 and the data follows from +8,
                        // the shape Add expects for CANopen SDO entries.
                        BitConverter.GetBytes(((CanOpenSetting)ret.Value).SdoCommands[i].Data.Length).CopyTo((byte[])outputArguments[4], 112 + i * 16);
                        ((CanOpenSetting)ret.Value).SdoCommands[i].Data.CopyTo((byte[])outputArguments[4], 116 + i * 16);
                    }
                }
            }
            if (ret.Value.GetType() == typeof(EcatMdpSetting))
            {
                outputArguments[2] = ((EcatMdpSetting)ret.Value).Slot;
                outputArguments[3] = KsConfigurationType.configEtherCAT;
                // 268 bytes = 12 + 16 × 16, room for the 12-byte header and sixteen SDO entries in
                // the EtherCAT layout.
                outputArguments[4] = new byte[268]; // Extension.
                BitConverter.GetBytes(((EcatMdpSetting)ret.Value).InputLength).CopyTo((byte[])outputArguments[4], 0);
                BitConverter.GetBytes(((EcatMdpSetting)ret.Value).OutputLength).CopyTo((byte[])outputArguments[4], 4);
                if (((EcatMdpSetting)ret.Value).SdoCommands != null)
                {
                    BitConverter.GetBytes(((EcatMdpSetting)ret.Value).SdoCommands.Length).CopyTo((byte[])outputArguments[4], 8);
                    for (int i = 0; i < ((EcatMdpSetting)ret.Value).SdoCommands.Length; i++)
                    {
                        BitConverter.GetBytes(((EcatMdpSetting)ret.Value).SdoCommands[i].Index).CopyTo((byte[])outputArguments[4], 12 + i * 16);
                        ((byte[])outputArguments[4])[14 + i * 16] = ((EcatMdpSetting)ret.Value).SdoCommands[i].SubIndex;
                        BitConverter.GetBytes(((EcatMdpSetting)ret.Value).SdoCommands[i].Data.Length).CopyTo((byte[])outputArguments[4], 16 + i * 16);
                        ((EcatMdpSetting)ret.Value).SdoCommands[i].Data.CopyTo((byte[])outputArguments[4], 20 + i * 16);
                    }
                }
            }
            if (ret.Value.GetType() == typeof(IoLinkSetting))
            {
                outputArguments[2] = ((IoLinkSetting)ret.Value).Slot;
                outputArguments[3] = KsConfigurationType.configIoLink;
                // 12 bytes, exactly the IoLink layout Add reads.
                outputArguments[4] = new byte[12]; // Extension.
                ((byte[])outputArguments[4])[0] = ((IoLinkSetting)ret.Value).Revision;
                ((byte[])outputArguments[4])[1] = ((IoLinkSetting)ret.Value).Spdu;
                BitConverter.GetBytes(((IoLinkSetting)ret.Value).Control).CopyTo((byte[])outputArguments[4], 2);
                BitConverter.GetBytes(((IoLinkSetting)ret.Value).InputLength).CopyTo((byte[])outputArguments[4], 4);
                BitConverter.GetBytes(((IoLinkSetting)ret.Value).OutputLength).CopyTo((byte[])outputArguments[4], 8);
            }
            if (ret.Value.GetType() == typeof(El6695Setting))
            {
                outputArguments[2] = ((El6695Setting)ret.Value).Pdo;
                outputArguments[3] = KsConfigurationType.configEl6695;
                // Same 268-byte size as the EtherCAT buffer, though only the first 12 bytes are
                // filled.
                outputArguments[4] = new byte[268]; // Extension.
                BitConverter.GetBytes(((El6695Setting)ret.Value).InputLength).CopyTo((byte[])outputArguments[4], 0);
                BitConverter.GetBytes(((El6695Setting)ret.Value).OutputLength).CopyTo((byte[])outputArguments[4], 4);
                // ForceDownload is written as a 4-byte int, but Add reads only byte 8, which holds
                // the 1 or 0 on a little-endian host.
                BitConverter.GetBytes(((El6695Setting)ret.Value).ForceDownload ? 1 : 0).CopyTo((byte[])outputArguments[4], 8);
            }
            if (ret.Value.GetType() == typeof(EsiSetting))
            {
                // Output 2 is the character count, while the UTF-16 bytes in output 4 are twice
                // that many and carry no NUL padding.
                outputArguments[2] = ((EsiSetting)ret.Value).DeviceName.Length;
                outputArguments[3] = KsConfigurationType.configEsi;
                outputArguments[4] = Encoding.Unicode.GetBytes(((EsiSetting)ret.Value).DeviceName);
            }
            if (ret.Value.GetType() == typeof(SafetySetting))
            {
                outputArguments[2] = (int)((SafetySetting)ret.Value).Type;
                outputArguments[3] = KsConfigurationType.configSafety;
                // 24 bytes in the Safety layout Add reads. Byte 4 holds SafetyDataFirst as 1 or 0,
                // and bytes 5 to 7 stay zero.
                outputArguments[4] = new byte[24]; // Extension.
                BitConverter.GetBytes(((SafetySetting)ret.Value).ControllerIndex).CopyTo((byte[])outputArguments[4], 0);
                ((byte[])outputArguments[4])[4] = (byte)(((SafetySetting)ret.Value).SafetyDataFirst ? 1 : 0);
                BitConverter.GetBytes(((SafetySetting)ret.Value).SafetyInputLength).CopyTo((byte[])outputArguments[4], 8);
                BitConverter.GetBytes(((SafetySetting)ret.Value).SafetyOutputLength).CopyTo((byte[])outputArguments[4], 12);
                BitConverter.GetBytes(((SafetySetting)ret.Value).StandardInputLength).CopyTo((byte[])outputArguments[4], 16);
                BitConverter.GetBytes(((SafetySetting)ret.Value).StandardOutputLength).CopyTo((byte[])outputArguments[4], 20);
            }
            return ServiceResult.Good;
        }

        /// <summary>
        /// Removes the module configuration identified by the int in input 0 and returns the
        /// client's KsError as an int in output 0.
        /// </summary>
        public ServiceResult RemoveModuleConfiguration(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            KsError ret = client.RemoveModuleConfiguration((int)inputArguments[0]);
            outputArguments[0] = (int)ret;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Output 0 holds the KsError and output 1 the count from the client; the count is written
        /// whatever the error.
        /// </summary>
        public ServiceResult GetConfiguredIoCount(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            KsReturn<int> ret = client.GetConfiguredIoCount();
            outputArguments[0] = (int)ret.ErrorId;
            outputArguments[1] = ret.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Passes the count in input 0 to the client; the only result is the KsError in output 0.
        /// </summary>
        public ServiceResult SetConfiguredIoCount(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            KsError ret = client.SetConfiguredIoCount((int)inputArguments[0]);
            outputArguments[0] = (int)ret;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Input 0 is passed through as the first argument to client.ConfigureIo, and inputs 1 to
        /// 16 fill a SlaveStatus in that fixed order. Each cast unboxes, so every argument must
        /// arrive as exactly the listed type. An Int32 where uint or ushort is expected throws
        /// InvalidCastException instead of returning a ServiceResult.
        /// </summary>
        public ServiceResult ConfigureIo(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            SlaveStatus status = new SlaveStatus();
            status.Name = (string)inputArguments[1];
            status.VendorId = (uint)inputArguments[2];
            status.ProductCode = (uint)inputArguments[3];
            status.RevisionNumber = (uint)inputArguments[4];
            status.SerialNumber = (uint)inputArguments[5];
            status.SlaveId = (int)inputArguments[6];
            status.SlotId = (int)inputArguments[7];
            status.PhysAddress = (ushort)inputArguments[8];
            status.AliasAddress = (ushort)inputArguments[9];
            status.ExplicitId = (ushort)inputArguments[10];
            status.State = (EthercatState)(int)inputArguments[11];
            status.RequestedState = (EthercatState)(int)inputArguments[12];
            status.InputLength = (uint)inputArguments[13];
            status.OutputLength = (uint)inputArguments[14];
            status.CycleTime = (uint)inputArguments[15];
            status.VariableIndexOffset = (ushort)inputArguments[16];
            outputArguments[0] = (int)client.ConfigureIo((int)inputArguments[0], status);
            return ServiceResult.Good;
        }

        /// <summary>
        /// Same shape as GetConfiguredIoCount: the KsError goes in output 0 and the axis count in
        /// output 1.
        /// </summary>
        public ServiceResult GetConfiguredAxesCount(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            KsReturn<int> ret = client.GetConfiguredAxesCount();
            outputArguments[0] = (int)ret.ErrorId;
            outputArguments[1] = ret.Value;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Axis-count counterpart of SetConfiguredIoCount; the count comes from input 0 and the
        /// KsError goes to output 0.
        /// </summary>
        public ServiceResult SetConfiguredAxesCount(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            KsError ret = client.SetConfiguredAxesCount((int)inputArguments[0]);
            outputArguments[0] = (int)ret;
            return ServiceResult.Good;
        }

        /// <summary>
        /// Takes the same 17 leading inputs as ConfigureIo, writing them into details.Status, plus
        /// the Resolution in input 17. Output 0 is the KsError from client.ConfigureAxis.
        /// </summary>
        public ServiceResult ConfigureAxis(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            Api client = GetClientBySession(context.SessionId, false);
            if (client == null) return new ServiceResult(StatusCodes.BadInvalidState, new LocalizedText("Create not called"));
            AxisDetails details = new AxisDetails();
            details.Status.Name = (string)inputArguments[1];
            details.Status.VendorId = (uint)inputArguments[2];
            details.Status.ProductCode = (uint)inputArguments[3];
            details.Status.RevisionNumber = (uint)inputArguments[4];
            details.Status.SerialNumber = (uint)inputArguments[5];
            details.Status.SlaveId = (int)inputArguments[6];
            details.Status.SlotId = (int)inputArguments[7];
            details.Status.PhysAddress = (ushort)inputArguments[8];
            details.Status.AliasAddress = (ushort)inputArguments[9];
            details.Status.ExplicitId = (ushort)inputArguments[10];
            details.Status.State = (EthercatState)(int)inputArguments[11];
            details.Status.RequestedState = (EthercatState)(int)inputArguments[12];
            details.Status.InputLength = (uint)inputArguments[13];
            details.Status.OutputLength = (uint)inputArguments[14];
            details.Status.CycleTime = (uint)inputArguments[15];
            details.Status.VariableIndexOffset = (ushort)inputArguments[16];
            details.Resolution = (int)inputArguments[17];
            outputArguments[0] = (int)client.ConfigureAxis((int)inputArguments[0], details);
            return ServiceResult.Good;
        }

        /// <summary>
        /// The only handler that passes true to GetClientBySession; every other handler gets null
        /// without a prior Create and answers BadInvalidState. Registering the session and starting
        /// the client happen inside the server's CreationLock, so Create calls from different
        /// sessions run one at a time.
        /// </summary>
        public ServiceResult Create(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            if (!KingstarSessionManager.HasApiAccess(context.UserIdentity)) return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

            Api client = GetClientBySession(context.SessionId, true);

            lock (_server.CreationLock)
            {
                _server.ClientManager.AddApiSession(context.SessionId);
                _server.LinkedToRtx = true;

                // Inputs 0 and 1 go to client.Create as given.
                KsError ret = client.Create((int)inputArguments[0], (int)inputArguments[1]);

                // if no error, wait for RTX to start.
                if (ret == KsError.errNoError) while (!_server.StatusManager.RtxStarted) Thread.Sleep(100);

                // On success the loop above has already polled StatusManager.RtxStarted every 100
                // ms, with no time limit, while holding CreationLock, so other Create calls wait
                // as well. On an error there is no wait.
                outputArguments[0] = (int)ret;
            }

            // Like the other handlers, returns Good even when client.Create failed; the error is
            // visible only in output 0.
            return ServiceResult.Good;
        }
    }
}
