/*
 * Moves module and I/O configuration between this API and the subsystem by writing command words
 * into the shared command memory and reading back the subsystem's reply. GetModuleConfiguration
 * and ConfigureIo run the request/acknowledge handshake inline. The in-process lock on CmdMemory
 * and the CmdMutex keep each exchange exclusive. The memory is zeroed, then the function code,
 * arguments and status are placed at fixed byte offsets, and CmdReqEvt is raised. A reply is valid
 * only once CmdAckEvt is signalled. The remaining methods hand a function code and three delegates
 * to LockExecute, which performs that exchange for them.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal, IAction, IDisposable
    {
        /// <summary>
        /// Reads one stored module configuration and rebuilds the matching ModuleConfiguration
        /// subclass from fixed offsets in the reply. Word 5 (byte 20) holds the configuration type,
        /// and word 1 (byte 4) holds the subsystem's status code.
        /// </summary>
        public KsReturn<ModuleConfiguration> GetModuleConfiguration(int ConfigurationIndex)
        {
            // No handshake is attempted while the subsystem is down, so neither the lock nor the
            // mutex is taken.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<ModuleConfiguration>(KsError.errSubsystemNotRunning);
            }

            // The monitor serialises threads in this process around the shared buffer. CmdMutex
            // also has to be held before any byte of the buffer is touched.
            lock (CmdMemory)
            {
                // Waits up to one second for CmdMutex and gives up with errLinkBusy. On that path
                // the mutex was never acquired, so nothing is released.
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<ModuleConfiguration>(KsError.errLinkBusy);
                }

                try
                {
                    byte[] Cmd = BitConverter.GetBytes((int)KsFunctions.fctGetModuleConfiguration);
                    // Zeroing the whole buffer first means any field this request does not write
                    // reads as zero on the other side.
                    byte[] Reset = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    // Request layout: function code at byte 0, status at byte 4 (left zero),
                    // configuration index at byte 8.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(ConfigurationIndex);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // A zero-timeout wait clears any acknowledgement left signalled before the new
                    // request is raised. Without it, a stale acknowledgement could be read as this
                    // request's reply.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    // Allows the subsystem ten seconds to answer. On timeout the mutex is released
                    // and no reply bytes are read.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<ModuleConfiguration>(KsError.errTimeout);
                    }

                    // Cmd is the 4-byte array from the function-code conversion and is reused from
                    // here on as the read buffer for each 32-bit field.
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);

                    ModuleConfiguration config = null;
                    int SdoCommandCount = 0;
                    // If the type matches none of the cases, config stays null and is returned
                    // together with whatever status code the subsystem wrote.
                    switch ((KsConfigurationType)BitConverter.ToInt32(Cmd, 0))
                    {
                        case KsConfigurationType.configCANopen:
                            config = new CanOpenSetting();
                            // CANopen layout: SlaveId at byte 12, CanId at 16, and the receive PDO
                            // count at 24.
                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as CanOpenSetting).SlaveId = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as CanOpenSetting).CanId = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            // The PDO area reserves room for four receive PDOs, so the later
                            // fields sit at fixed offsets whatever RxCount actually is.
                            int MaxPdoCount = 4;
                            int RxCount = BitConverter.ToInt32(Cmd, 0);
                            (config as CanOpenSetting).RxPdos = new CanPdo[RxCount];
                            for (int i = 0; i < RxCount; i++)
                            {
                                // Each PDO takes three words starting at word 7. Receive PDO i
                                // therefore starts at byte 28 + 12*i, so the fourth begins at byte
                                // 64.
                                CmdMemory.Seek((7 + i * 3) * 4, SeekOrigin.Begin);
                                byte[] Buffer = new byte[12];
                                CanPdo pdo = new CanPdo();
                                CmdMemory.Read(Buffer, 0, 12);
                                // Per-PDO layout: enable flag in byte 0 (only 1 means enabled),
                                // length as an int at byte 4, index as a ushort at byte 8, trigger
                                // in byte 10.
                                pdo.Enable = Buffer[0] == 1;
                                pdo.Length = BitConverter.ToInt32(Buffer, 4);
                                pdo.Index = BitConverter.ToUInt16(Buffer, 8);
                                pdo.Trigger = Buffer[10];

                                (config as CanOpenSetting).RxPdos[i] = pdo;
                            }

                            // The transmit count follows the four reserved receive slots, at word
                            // 7 + 12 = 19, which is byte 76.
                            CmdMemory.Seek((7 + 3 * MaxPdoCount) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            int TxCount = BitConverter.ToInt32(Cmd, 0);
                            (config as CanOpenSetting).TxPdos = new CanPdo[TxCount];
                            for (int i = 0; i < TxCount; i++)
                            {
                                // Transmit PDO i starts at word 20 + 3*i, so the first one is at
                                // byte 80 and the fourth at byte 116.
                                CmdMemory.Seek((8 + 3 * MaxPdoCount + i * 3) * 4, SeekOrigin.Begin);
                                byte[] Buffer = new byte[12];
                                CanPdo pdo = new CanPdo();
                                CmdMemory.Read(Buffer, 0, 12);
                                pdo.Enable = Buffer[0] == 1;
                                pdo.Length = BitConverter.ToInt32(Buffer, 4);
                                pdo.Index = BitConverter.ToUInt16(Buffer, 8);
                                pdo.Trigger = Buffer[10];

                                (config as CanOpenSetting).TxPdos[i] = pdo;
                            }

                            // The SDO command count sits after both reserved PDO areas, at word 8
                            // + 24 = 32, which is byte 128.
                            CmdMemory.Seek((8 + 3 * (MaxPdoCount + MaxPdoCount)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            SdoCommandCount = BitConverter.ToInt32(Cmd, 0);
                            (config as CanOpenSetting).SdoCommands = new SdoCommand[SdoCommandCount];
                            for (int i = 0; i < SdoCommandCount; i++)
                            {
                                // Each SDO command takes four words starting at word 33. Command i
                                // therefore begins at byte 132 + 16*i.
                                CmdMemory.Seek((9 + 3 * (MaxPdoCount + MaxPdoCount) + i * 4) * 4, SeekOrigin.Begin);
                                byte[] Buffer = new byte[16];
                                CmdMemory.Read(Buffer, 0, 16);
                                SdoCommand command = new SdoCommand();
                                command.Index = BitConverter.ToUInt16(Buffer, 0);
                                command.SubIndex = Buffer[2];
                                // SDO layout: index ushort at byte 0, subindex at byte 2, data
                                // size at byte 4, and at most eight data bytes from byte 8.
                                int dataSize = BitConverter.ToInt32(Buffer, 4);
                                command.Data = new byte[dataSize];
                                // Data is sized to dataSize but filled from at most the eight
                                // bytes carried in the slot. For dataSize 10, bytes 8 and 9 stay
                                // zero. A negative size makes the allocation throw, and the catch
                                // block turns that into errFailed.
                                for (int j = 0; j < 8 && j < dataSize; j++)
                                {
                                    command.Data[j] = Buffer[8 + j];
                                }

                                (config as CanOpenSetting).SdoCommands[i] = command;
                            }
                            break;
                        // EL6695 layout: SlaveId at 12, Pdo at 16, InputLength at 24, OutputLength
                        // at 28.
                        case KsConfigurationType.configEl6695:
                            config = new El6695Setting();
                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as El6695Setting).SlaveId = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as El6695Setting).Pdo = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as El6695Setting).InputLength = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(28, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as El6695Setting).OutputLength = BitConverter.ToInt32(Cmd, 0);
                            break;
                        case KsConfigurationType.configEsi:
                            config = new EsiSetting();
                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as EsiSetting).SlaveId = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            // The ESI device name length comes from byte 16, and the name bytes
                            // start at byte 24.
                            int Size = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            byte[] Name = new byte[Size];
                            CmdMemory.Read(Name, 0, Size);
                            (config as EsiSetting).DeviceName = new string(System.Text.Encoding.ASCII.GetChars(Name)).Trim('\0');
                            break;
                        // EtherCAT layout: SlaveId at 12, Slot at 16, InputLength at 24,
                        // OutputLength at 28, SDO count at 32.
                        case KsConfigurationType.configEtherCAT:
                            config = new EcatMdpSetting();
                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as EcatMdpSetting).SlaveId = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as EcatMdpSetting).Slot = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as EcatMdpSetting).InputLength = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(28, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as EcatMdpSetting).OutputLength = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(32, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            SdoCommandCount = BitConverter.ToInt32(Cmd, 0);
                            (config as EcatMdpSetting).SdoCommands = new SdoCommand[SdoCommandCount];
                            for (int i = 0; i < SdoCommandCount; i++)
                            {
                                // This SDO list starts directly after the count at word 9. Command
                                // i is at byte 36 + 16*i and is decoded the same way as the
                                // CANopen SDO commands.
                                CmdMemory.Seek((9 + i * 4) * 4, SeekOrigin.Begin);
                                byte[] Buffer = new byte[16];
                                CmdMemory.Read(Buffer, 0, 16);
                                SdoCommand command = new SdoCommand();
                                command.Index = BitConverter.ToUInt16(Buffer, 0);
                                command.SubIndex = Buffer[2];
                                int dataSize = BitConverter.ToInt32(Buffer, 4);
                                command.Data = new byte[dataSize];
                                for (int j = 0; j < 8 && j < dataSize; j++)
                                {
                                    command.Data[j] = Buffer[8 + j];
                                }

                                (config as EcatMdpSetting).SdoCommands[i] = command;
                            }
                            break;
                        case KsConfigurationType.configIoLink:
                            config = new IoLinkSetting();
                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as IoLinkSetting).SlaveId = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as IoLinkSetting).Slot = BitConverter.ToInt32(Cmd, 0);

                            // The word at byte 24 packs three fields: Revision in byte 0, Spdu in
                            // byte 1, and Control as a ushort in bytes 2–3.
                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as IoLinkSetting).Revision = Cmd[0];
                            (config as IoLinkSetting).Spdu = Cmd[1];
                            (config as IoLinkSetting).Control = BitConverter.ToUInt16(Cmd, 2);

                            CmdMemory.Seek(28, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as IoLinkSetting).InputLength = BitConverter.ToInt32(Cmd, 0);

                            CmdMemory.Seek(32, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as IoLinkSetting).OutputLength = BitConverter.ToInt32(Cmd, 0);
                            break;
                        // Safety layout: SlaveId 12, Type 16, ControllerIndex 24, data-order flag
                        // 28, then safety input/output lengths at 32/36 and standard input/output
                        // lengths at 40/44.
                        case KsConfigurationType.configSafety:
                            config = new SafetySetting();
                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as SafetySetting).SlaveId = BitConverter.ToInt32(Cmd, 0);
                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as SafetySetting).Type = (SafetyType)BitConverter.ToInt32(Cmd, 0);
                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as SafetySetting).ControllerIndex = BitConverter.ToInt32(Cmd, 0);
                            CmdMemory.Seek(28, SeekOrigin.Begin);
                            // The flag is true only when the stored word equals exactly 1.
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as SafetySetting).SafetyDataFirst = BitConverter.ToInt32(Cmd, 0) == 1;
                            CmdMemory.Seek(32, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as SafetySetting).SafetyInputLength = BitConverter.ToInt32(Cmd, 0);
                            CmdMemory.Seek(36, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as SafetySetting).SafetyOutputLength = BitConverter.ToInt32(Cmd, 0);
                            CmdMemory.Seek(40, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as SafetySetting).StandardInputLength = BitConverter.ToInt32(Cmd, 0);
                            CmdMemory.Seek(44, SeekOrigin.Begin);
                            CmdMemory.Read(Cmd, 0, 4);
                            (config as SafetySetting).StandardOutputLength = BitConverter.ToInt32(Cmd, 0);
                            break;
                    }

                    // The status word at byte 4 is read after the payload. The stream is then
                    // rewound before the mutex is released.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<ModuleConfiguration>((KsError)BitConverter.ToInt32(Cmd, 0), config);
                }
                catch
                {
                    // Any exception during the exchange or the decoding still releases the mutex
                    // and is reported as errFailed, so the next caller is not left waiting on the
                    // mutex.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<ModuleConfiguration>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Sends the configuration index as the single parameter through LockExecute. The second
        /// delegate returns errNoError and the third passes the given error code through unchanged.
        /// </summary>
        public KsError RemoveModuleConfiguration(int ConfigurationIndex)
        {
            // The same MemoryOffset instance is passed to SetParam or GetParam inside the
            // delegates.
            MemoryOffset offset = new MemoryOffset();
            return LockExecute((KsFunctions.fctRemoveModuleConfiguration),
                () =>
                {
                    SetParam(offset, BitConverter.GetBytes(ConfigurationIndex));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                ksErr =>
                {
                    return ksErr;
                });
        }
        /// <summary>
        /// No parameters are sent. The reply delegate reads four bytes through GetParam and
        /// converts them to an int count, and the error delegate wraps the code without a value.
        /// </summary>
        public KsReturn<int> GetConfiguredIoCount()
        {
            MemoryOffset offset = new MemoryOffset();
            return LockExecute(KsFunctions.fctGetConfiguredIoCount,
                () => { },
                () => { return new KsReturn<int>(KsError.errNoError, BitConverter.ToInt32(GetParam(offset, 4), 0)); },
                ksErr => { return new KsReturn<int>(ksErr); });
        }
        /// <summary>
        /// Writes Count as the only parameter. The delegates produce errNoError or pass through the
        /// code given to the third delegate.
        /// </summary>
        public KsError SetConfiguredIoCount(int Count)
        {
            MemoryOffset offset = new MemoryOffset();
            return LockExecute(KsFunctions.fctSetConfiguredIoCount,
                () =>
                {
                    SetParam(offset, BitConverter.GetBytes(Count));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                ksErr =>
                {
                    return ksErr;
                });
        }
        /// <summary>
        /// Sends one slave's identity and I/O settings for slot Index using the same inline
        /// handshake as GetModuleConfiguration. The subsystem's status word at byte 4 is the return
        /// value.
        /// </summary>
        public KsError ConfigureIo(int Index, SlaveStatus Details)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            // The lock and mutex are taken in the same order as in GetModuleConfiguration, and
            // busy, timeout and exception paths map to the same errors.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    byte[] Cmd = BitConverter.GetBytes((int)KsFunctions.fctConfigureIo);
                    byte[] Reset = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    // The name field spans bytes 12 to 75. Shorter names are followed by zeros
                    // left from the reset buffer.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Cmd = new byte[64];
                    // A null Name is replaced on Details itself with an empty string, so the
                    // encoding below always has a string to work on.
                    if (Details.Name == null)
                    {
                        Details.Name = "";
                    }
                    // ASCII encoding replaces characters outside that range with '?'.
                    Cmd = System.Text.Encoding.ASCII.GetBytes(Details.Name);
                    // Names longer than 64 bytes are cut at 64, and no terminating zero is written
                    // in that case.
                    CmdMemory.Write(Cmd, 0, Math.Min(Cmd.Length, 64));

                    // From byte 76 each numeric field takes a fixed slot, and only the first four
                    // bytes of each value's BitConverter form are written.
                    CmdMemory.Seek(76, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.VendorId);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(80, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.ProductCode);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.RevisionNumber);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(88, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.SerialNumber);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(92, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.SlaveId);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(96, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.SlotId);
                    CmdMemory.Write(Cmd, 0, 4);
                    // PhysAddress, AliasAddress and ExplicitId each get a two-byte slot at 100,
                    // 102 and 104. Bytes 106–107 stay zero.
                    CmdMemory.Seek(100, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.PhysAddress);
                    CmdMemory.Write(Cmd, 0, 2);
                    CmdMemory.Seek(102, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.AliasAddress);
                    CmdMemory.Write(Cmd, 0, 2);
                    CmdMemory.Seek(104, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.ExplicitId);
                    CmdMemory.Write(Cmd, 0, 2);
                    CmdMemory.Seek(108, SeekOrigin.Begin);
                    // State and RequestedState are sent as their integer enum values.
                    Cmd = BitConverter.GetBytes((int)Details.State);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(112, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes((int)Details.RequestedState);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(116, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.InputLength);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(120, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.OutputLength);
                    CmdMemory.Write(Cmd, 0, 4);
                    CmdMemory.Seek(124, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.CycleTime);
                    CmdMemory.Write(Cmd, 0, 4);
                    // VariableIndexOffset gets two bytes at 128, and the buffer beyond that stays
                    // zeroed.
                    CmdMemory.Seek(128, SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Details.VariableIndexOffset);
                    CmdMemory.Write(Cmd, 0, 2);

                    // The stream is rewound before the request is raised, so the position starts
                    // at zero when the reply is read.
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Clears a stale acknowledgement before signalling, so the wait below only
                    // sees the reply to this request.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    // If there is no acknowledgement within ten seconds, the call returns
                    // errTimeout and the status word is never read.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // A fresh 4-byte buffer is needed here because Cmd still holds the last value
                    // written.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    Cmd = new byte[4];
                    CmdMemory.Read(Cmd, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(Cmd, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as GetConfiguredIoCount with the axes function code. The count
        /// is the first four bytes returned by GetParam.
        /// </summary>
        public KsReturn<int> GetConfiguredAxesCount()
        {
            MemoryOffset offset = new MemoryOffset();
            return LockExecute(KsFunctions.fctGetConfiguredAxesCount,
                () => { },
                () => { return new KsReturn<int>(KsError.errNoError, BitConverter.ToInt32(GetParam(offset, 4), 0)); },
                ksErr => { return new KsReturn<int>(ksErr); });
        }
        /// <summary>
        /// Follows the same pattern as SetConfiguredIoCount. Count is the only parameter, and a
        /// failure code passes through unchanged.
        /// </summary>
        public KsError SetConfiguredAxesCount(int Count)
        {
            MemoryOffset offset = new MemoryOffset();
            return LockExecute(KsFunctions.fctSetConfiguredAxesCount,
                () =>
                {
                    SetParam(offset, BitConverter.GetBytes(Count));
                },
                () =>
                {
                    return KsError.errNoError;
                },
                ksErr =>
                {
                    return ksErr;
                });
        }
    }
}
