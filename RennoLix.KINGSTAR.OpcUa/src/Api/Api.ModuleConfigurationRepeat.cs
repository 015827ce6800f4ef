/*
 * Reads module configurations and command status from the server by calling OPC UA methods on
 * m_session, and turns the output arguments into KINGSTAR result objects. GetModuleConfiguration
 * checks a type code in output argument 3 and unpacks the byte blob in argument 4 at fixed
 * offsets. Before each array is allocated, CheckEntryCount and CheckDataLength confirm that the
 * offsets fit in that blob. Both GetCommandStatus overloads send eleven fields of the status
 * object, parse the reply with ParseCommandStatus and keep an optional twelfth argument as raw
 * data. Each call chain ends in Await, and the awaited value is what gets returned.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using Opc.Ua.Client;

using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api : IApi, IApiInternal
    {
        /// <summary>
        /// Output arguments are used as [0] error code, [1] slave id, [2] a field whose meaning
        /// depends on the type code, [3] type code and [4] packed settings bytes. The error code is
        /// passed through even when a configuration is built.
        /// </summary>
        public KsReturn<ModuleConfiguration> GetModuleConfiguration(int ConfigurationIndex)
        {
            return m_session.Call(m_namespaceIndex, range, methodGetModuleConfiguration, () => new object[1] { ConfigurationIndex })
                .Select(delegate (IList<object> outputArguments)
                {
                    // Type 0 blob: input length at 0, output length at 4, SDO count at 8, then
                    // 16-byte SDO entries from offset 12. For l = 1, index is at 28, subindex at
                    // 30, data length at 32 and data from 36.
                    if ((int)outputArguments[3] == 0)
                    {
                        EcatMdpSetting mdpSetting = new EcatMdpSetting();
                        mdpSetting.SlaveId = (int)outputArguments[1];
                        mdpSetting.Slot = (int)outputArguments[2];
                        mdpSetting.InputLength = BitConverter.ToInt32((byte[])outputArguments[4], 0);
                        mdpSetting.OutputLength = BitConverter.ToInt32((byte[])outputArguments[4], 4);
                        int sdoCount = BitConverter.ToInt32((byte[])outputArguments[4], 8);
                        if (sdoCount > 0)
                        {
                            // An entry size of 8 covers index, subindex and the length field of
                            // the last entry. The data bytes are checked separately below.
                            mdpSetting.SdoCommands = new SdoCommand[CheckEntryCount((byte[])outputArguments[4], sdoCount, 12, 16, 8)];
                            for (int l = 0; l < sdoCount; l++)
                            {
                                mdpSetting.SdoCommands[l] = new SdoCommand();
                                mdpSetting.SdoCommands[l].Index = BitConverter.ToUInt16((byte[])outputArguments[4], 12 + l * 16);
                                mdpSetting.SdoCommands[l].SubIndex = ((byte[])outputArguments[4])[14 + l * 16];
                                // Here a zero data length gives an empty array, while the CANopen
                                // branch leaves Data null in that case.
                                mdpSetting.SdoCommands[l].Data = new byte[CheckDataLength((byte[])outputArguments[4], 20 + l * 16, BitConverter.ToInt32((byte[])outputArguments[4], 16 + l * 16))];
                                Array.Copy((byte[])outputArguments[4], 20 + l * 16, mdpSetting.SdoCommands[l].Data, 0, mdpSetting.SdoCommands[l].Data.Length);
                            }
                        }
                        return new KsReturn<ModuleConfiguration>((KsError)(int)outputArguments[0], mdpSetting);
                    }
                    // Type 1 uses a fixed layout with no count fields. Revision is byte 0, SPDU is
                    // byte 1, control is a UInt16 at 2, and the lengths are at 4 and 8.
                    if ((int)outputArguments[3] == 1)
                    {
                        IoLinkSetting ioLinkSetting = new IoLinkSetting();
                        ioLinkSetting.SlaveId = (int)outputArguments[1];
                        ioLinkSetting.Slot = (int)outputArguments[2];
                        ioLinkSetting.Revision = ((byte[])outputArguments[4])[0];
                        ioLinkSetting.Spdu = ((byte[])outputArguments[4])[1];
                        ioLinkSetting.Control = BitConverter.ToUInt16((byte[])outputArguments[4], 2);
                        ioLinkSetting.InputLength = BitConverter.ToInt32((byte[])outputArguments[4], 4);
                        ioLinkSetting.OutputLength = BitConverter.ToInt32((byte[])outputArguments[4], 8);
                        return new KsReturn<ModuleConfiguration>((KsError)(int)outputArguments[0], ioLinkSetting);
                    }
                    // Type 2 reads argument 2 as the CAN id. The blob has three sections at fixed
                    // offsets: the RxPDO count at 0 with entries from 4, the TxPDO count at 52
                    // with entries from 56, and the SDO count at 104 with entries from 108. (52 -
                    // 4) / 12 gives room for four 12-byte PDO slots in each PDO section.
                    if ((int)outputArguments[3] == 2)
                    {
                        CanOpenSetting canOpenSetting = new CanOpenSetting();
                        canOpenSetting.SlaveId = (int)outputArguments[1];
                        canOpenSetting.CanId = (int)outputArguments[2];
                        int rxPdoCount = BitConverter.ToInt32((byte[])outputArguments[4], 0);
                        int txPdoCount;
                        int sdoCount;
                        if (rxPdoCount > 0)
                        {
                            // Each PDO entry holds an enable byte at +0, a length at +4, an index
                            // at +8 and a trigger byte at +10, so 11 bytes reach the trigger.
                            canOpenSetting.RxPdos = new CanPdo[CheckEntryCount((byte[])outputArguments[4], rxPdoCount, 4, 12, 11)];
                            for (int i = 0; i < rxPdoCount; i++)
                            {
                                canOpenSetting.RxPdos[i] = new CanPdo();
                                canOpenSetting.RxPdos[i].Enable = ((byte[])outputArguments[4])[4 + i * 12] == 1;
                                canOpenSetting.RxPdos[i].Length = BitConverter.ToInt32((byte[])outputArguments[4], 8 + i * 12);
                                canOpenSetting.RxPdos[i].Index = BitConverter.ToUInt16((byte[])outputArguments[4], 12 + i * 12);
                                canOpenSetting.RxPdos[i].Trigger = ((byte[])outputArguments[4])[14 + i * 12];
                            }
                        }
                        txPdoCount = BitConverter.ToInt32((byte[])outputArguments[4], 52);
                        if (txPdoCount > 0)
                        {
                            canOpenSetting.TxPdos = new CanPdo[CheckEntryCount((byte[])outputArguments[4], txPdoCount, 56, 12, 11)];
                            for (int j = 0; j < txPdoCount; j++)
                            {
                                canOpenSetting.TxPdos[j] = new CanPdo();
                                canOpenSetting.TxPdos[j].Enable = ((byte[])outputArguments[4])[56 + j * 12] == 1;
                                canOpenSetting.TxPdos[j].Length = BitConverter.ToInt32((byte[])outputArguments[4], 60 + j * 12);
                                canOpenSetting.TxPdos[j].Index = BitConverter.ToUInt16((byte[])outputArguments[4], 64 + j * 12);
                                canOpenSetting.TxPdos[j].Trigger = ((byte[])outputArguments[4])[66 + j * 12];
                            }
                        }
                        sdoCount = BitConverter.ToInt32((byte[])outputArguments[4], 104);
                        if (sdoCount > 0)
                        {
                            canOpenSetting.SdoCommands = new SdoCommand[CheckEntryCount((byte[])outputArguments[4], sdoCount, 108, 16, 8)];
                            for (int k = 0; k < sdoCount; k++)
                            {
                                canOpenSetting.SdoCommands[k] = new SdoCommand();
                                canOpenSetting.SdoCommands[k].Index = BitConverter.ToUInt16((byte[])outputArguments[4], 108 + k * 16);
                                canOpenSetting.SdoCommands[k].SubIndex = ((byte[])outputArguments[4])[110 + k * 16];
                                int dataLength = BitConverter.ToInt32((byte[])outputArguments[4], 112 + k * 16);
                                // Data is allocated only for a positive length, so entries without
                                // data keep a null Data.
                                if (dataLength > 0)
                                {
                                    canOpenSetting.SdoCommands[k].Data = new byte[CheckDataLength((byte[])outputArguments[4], 116 + k * 16, dataLength)];
                                    Array.Copy((byte[])outputArguments[4], 116 + k * 16, canOpenSetting.SdoCommands[k].Data, 0, dataLength);
                                }
                            }
                        }
                        return new KsReturn<ModuleConfiguration>((KsError)(int)outputArguments[0], canOpenSetting);
                    }
                    // Type 3 reads argument 2 as the PDO. The lengths are at 0 and 4, and byte 8
                    // equal to 1 sets ForceDownload.
                    if ((int)outputArguments[3] == 3)
                    {
                        El6695Setting el6695Setting = new El6695Setting();
                        el6695Setting.SlaveId = (int)outputArguments[1];
                        el6695Setting.Pdo = (int)outputArguments[2];
                        el6695Setting.InputLength = BitConverter.ToInt32((byte[])outputArguments[4], 0);
                        el6695Setting.OutputLength = BitConverter.ToInt32((byte[])outputArguments[4], 4);
                        el6695Setting.ForceDownload = ((byte[])outputArguments[4])[8] == 1;
                        return new KsReturn<ModuleConfiguration>((KsError)(int)outputArguments[0], el6695Setting);
                    }
                    if ((int)outputArguments[3] == 4)
                    {
                        EsiSetting esiSetting = new EsiSetting();
                        esiSetting.SlaveId = (int)outputArguments[1];
                        // Encoding.Unicode decodes the blob as UTF-16 little-endian. Trim removes
                        // NUL characters from both ends, including any zero padding.
                        esiSetting.DeviceName = Encoding.Unicode.GetString((byte[])outputArguments[4]).Trim('\0');
                        return new KsReturn<ModuleConfiguration>((KsError)(int)outputArguments[0], esiSetting);
                    }
                    // Type 5 casts argument 2 to SafetyType. The controller index is at 0, the
                    // safety-data-first flag is byte 4, and the four lengths sit at 8, 12, 16 and
                    // 20.
                    if ((int)outputArguments[3] == 5)
                    {
                        SafetySetting safetySetting = new SafetySetting();
                        safetySetting.SlaveId = (int)outputArguments[1];
                        safetySetting.Type = (SafetyType)(int)outputArguments[2];
                        safetySetting.ControllerIndex = BitConverter.ToInt32((byte[])outputArguments[4], 0);
                        safetySetting.SafetyDataFirst = ((byte[])outputArguments[4])[4] == 1;
                        safetySetting.SafetyInputLength = BitConverter.ToInt32((byte[])outputArguments[4], 8);
                        safetySetting.SafetyOutputLength = BitConverter.ToInt32((byte[])outputArguments[4], 12);
                        safetySetting.StandardInputLength = BitConverter.ToInt32((byte[])outputArguments[4], 16);
                        safetySetting.StandardOutputLength = BitConverter.ToInt32((byte[])outputArguments[4], 20);
                        return new KsReturn<ModuleConfiguration>((KsError)(int)outputArguments[0], safetySetting);
                    }
                    // Any other type code returns only the error code, with no configuration.
                    return new KsReturn<ModuleConfiguration>((KsError)(int)outputArguments[0]);
                }).Catch(delegate (KsError ksErr)
                {
                    // Errors raised by the call become a result that carries just that error.
                    return new KsReturn<ModuleConfiguration>(ksErr);
                })
                .Await<KsReturn<ModuleConfiguration>>();
        }

        /// <summary>
        /// The last entry starts at offset + (count - 1) * stride and needs entrySize bytes. For
        /// example, offset 12, stride 16, entrySize 8 and count 3 need a buffer of at least 12 + 32
        /// + 8 = 52 bytes. The long arithmetic keeps large counts from wrapping around. Count is
        /// returned unchanged so the check can sit inline as the array size.
        /// </summary>
        private static int CheckEntryCount(byte[] buffer, int count, int offset, int stride, int entrySize)
        {
            if (count < 0 || offset + (long)(count - 1) * stride + entrySize > buffer.Length)
                throw new ArgumentOutOfRangeException(nameof(count));
            return count;
        }

        /// <summary>
        /// A length is accepted only if it is non-negative and offset + length stays within the
        /// buffer. For example, offset 116 with length 8 needs at least 124 bytes. The sum is
        /// computed as a long so it cannot overflow.
        /// </summary>
        private static int CheckDataLength(byte[] buffer, int offset, int length)
        {
            if (length < 0 || (long)offset + length > buffer.Length)
                throw new ArgumentOutOfRangeException(nameof(length));
            return length;
        }

        /// <summary>
        /// Sends the status fields of Status in a fixed order of eleven inputs. On failure,
        /// createStatus builds the result from the error. The delay is multiplied by 1000000 and
        /// then divided by 100 before it reaches DelayOn, so a delay of 5 becomes 50000.
        /// </summary>
        public KsCommandStatus GetCommandStatus<T>(KsCommandStatus<T> Status, long delay, CancellationToken cancelToken, Func<KsError, KsCommandStatus<T>> createStatus)
        {
            // The closure sets this only when the reply has at least twelve arguments. On the
            // error path it stays null.
            byte[] rawdata = null;
            KsCommandStatus status = m_session.Call(m_namespaceIndex, range, methodDeviceCommandProcess, () => new object[11] { Status.Handle, Status.ValueLength, Status.InSyncLatch, Status.Done, Status.InSync, Status.InVelocity, Status.Busy, Status.Active, Status.CommandAborted, Status.Error, Status.ErrorId })
                .Select(delegate (IList<object> outputArguments)
                {
                    if (outputArguments.Count >= 12)
                    {
                        rawdata = (byte[])outputArguments[11];
                    }
                    return ParseCommandStatus(outputArguments);
                }).Catch(delegate (KsError ksErr)
                {
                    KsCommandStatus ksCommandStatus = createStatus(ksErr);
                    return ksCommandStatus;
                })
                .DelayOn(delay * 1000000 / 100, cancelToken).Await<KsCommandStatus>();
            // Assigned after Await, so it replaces any RawData on the parsed or created status,
            // possibly with null.
            status.RawData = rawdata;
            return status;
        }

        /// <summary>
        /// Same as the overload above, but without DelayOn, so the chain is awaited directly.
        /// </summary>
        public KsCommandStatus GetCommandStatus<T>(KsCommandStatus<T> Status, Func<KsError, KsCommandStatus<T>> createStatus)
        {
            byte[] rawdata = null;
            KsCommandStatus status = m_session.Call(m_namespaceIndex, range, methodDeviceCommandProcess, () => new object[11] { Status.Handle, Status.ValueLength, Status.InSyncLatch, Status.Done, Status.InSync, Status.InVelocity, Status.Busy, Status.Active, Status.CommandAborted, Status.Error, Status.ErrorId })
                .Select(delegate (IList<object> outputArguments)
                {
                    if (outputArguments.Count >= 12)
                    {
                        rawdata = (byte[])outputArguments[11];
                    }
                    return ParseCommandStatus(outputArguments);
                }).Catch(delegate (KsError ksErr)
                {
                    KsCommandStatus ksCommandStatus = createStatus(ksErr);
                    return ksCommandStatus;
                })
                .Await<KsCommandStatus>();
            // The same rule applies here: RawData is overwritten, with null when the reply had
            // fewer than twelve arguments or the call failed.
            status.RawData = rawdata;
            return status;
        }
    }
}
