/*
 * Sends module, I/O and axis configuration commands to the subsystem through the shared command
 * memory CmdMemory and reads back the replies. Each command clears the memory, writes a function
 * code at offset 0 and its parameters from offset 8, resets CmdAckEvt, sets CmdReqEvt and waits up
 * to 10 seconds for the acknowledgment, then reads a status code from offset 4. Most methods hand
 * this sequence to LockExecute as three delegates: one writes parameters through SetParam, one
 * builds the success result, and one maps a KsError. GetModuleConfiguration and ConfigureIo run
 * the handshake inline because they read or write fields at fixed offsets. Both of those hold the
 * CmdMemory lock and CmdMutex for the whole exchange and release the mutex on every exit path.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
namespace RennoLix.KINGSTAR.API
{
    using RennoLix.RTX64.RTAPI.IO;
    using RennoLix.RTX64.RTAPI.Threading;
    using System;
    using System.IO;
    using System.Text;

    //------------------------------------------------------------------------------------

    public partial class Api : IApi
    {
        #region Module Configuration

        /// <summary>
        /// Rejects a null setting with errNullParameter before any command memory is touched.
        /// Otherwise it writes the safety fields as consecutive 4-byte parameters and returns the
        /// status reported through LockExecute.
        /// </summary>
        public KsError AddModuleConfiguration(SafetySetting Configuration)
        {
            if (Configuration == null)
            {
                return KsError.errNullParameter;
            }

            // A new cursor per call, shared by the successive SetParam calls, so the order of
            // those calls fixes the order of the fields in memory.
            MemoryOffset Offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctAddModuleConfiguration, () =>
            {
                //Input Parameters------------

                SetParam(Offset,BitConverter.GetBytes(Configuration.SlaveId));
                SetParam(Offset, BitConverter.GetBytes((int)Configuration.Type));
                SetParam(Offset, BitConverter.GetBytes(5));
                SetParam(Offset, BitConverter.GetBytes(Configuration.ControllerIndex));
                // The boolean travels as an int, 1 or 0. GetModuleConfiguration turns only the
                // value 1 back into true.
                SetParam(Offset, BitConverter.GetBytes(Configuration.SafetyDataFirst == true ? 1 : 0));
                SetParam(Offset, BitConverter.GetBytes(Configuration.SafetyInputLength));
                SetParam(Offset, BitConverter.GetBytes(Configuration.SafetyOutputLength));
                SetParam(Offset, BitConverter.GetBytes(Configuration.StandardInputLength));
                SetParam(Offset, BitConverter.GetBytes(Configuration.StandardOutputLength));

            }, () =>
            {
                return KsError.errNoError;

            }, (KsError ksErr) =>
            {
                return ksErr;

            });
        }

        /// <summary>
        /// Reads one stored module configuration by index. The object it returns depends on the
        /// type code in the reply: a CanOpenSetting, El6695Setting, EsiSetting, EcatMdpSetting,
        /// IoLinkSetting or SafetySetting.
        /// </summary>
        public KsReturn<ModuleConfiguration> GetModuleConfiguration(int ConfigurationIndex)
        {
            // Fails fast with errSubsystemNotRunning, so no lock or mutex is taken when nothing
            // could answer.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<ModuleConfiguration>(KsError.errSubsystemNotRunning);
            }

            // The lock serializes callers in this process. CmdMutex is a second gate, and if it
            // cannot be obtained within 1000 ms the call returns errLinkBusy without writing
            // anything.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<ModuleConfiguration>(KsError.errLinkBusy);
                }

                try
                {
                    byte[] Temp = BitConverter.GetBytes((int)KsFunctions.fctGetModuleConfiguration);
                    byte[] Buffer = new byte[APISMemSize];

                    // Zeroes the whole shared block first, so no bytes from a previous command
                    // remain in fields this request leaves unwritten.
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Temp, 0, Temp.Length);


                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(ConfigurationIndex);
                    CmdMemory.Write(Temp, 0, Temp.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The ack event is reset before the request is raised, so an acknowledgment
                    // left signaled from an earlier command cannot be taken as the reply to this
                    // one.
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // On a 10 second timeout the mutex is released and errTimeout is returned
                    // without reading any reply fields.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<ModuleConfiguration>(KsError.errTimeout);
                    }

                    // The reply carries the configuration type at offset 20. Temp is still the
                    // 4-byte array produced from ConfigurationIndex, so it is reused as the read
                    // buffer for every 4-byte field below.
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    CmdMemory.Read(Temp, 0, 4);
                    ModuleConfiguration Result = null;
                    int SdoCmdsCount = 0;
                    int MaxPdoCount;
                    int RxPdosCount;
                    int TxPdosCount;
                    int StringLength;
                    byte[] ByteString;

                    KsConfigurationType Type = (KsConfigurationType)BitConverter.ToInt32(Temp, 0);

                    // A type with no matching case leaves Result null. That null is still returned
                    // together with the status code read from offset 4.
                    switch (Type)
                    {
                        case KsConfigurationType.configCANopen:
                            Result = new CanOpenSetting();
                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as CanOpenSetting).SlaveId = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as CanOpenSetting).CanId = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            // The CANopen reply reserves room for four PDO entries in each
                            // direction whatever the actual counts are. Entries are 12 bytes, or
                            // three ints. The Rx count is at offset 24, with Rx entries starting
                            // at 28.
                            MaxPdoCount = 4;
                            RxPdosCount = BitConverter.ToInt32(Temp, 0);
                            (Result as CanOpenSetting).RxPdos = new CanPdo[RxPdosCount];
                            for (int i = 0; i < RxPdosCount; i++)
                            {
                                // Rx entry i begins at (7 + 3i) * 4 bytes. For example, i = 0
                                // gives 28 and i = 1 gives 40.
                                CmdMemory.Seek((7 + i * 3) * 4, SeekOrigin.Begin);
                                byte[] TempBuf = new byte[12];
                                CanPdo pdo = new CanPdo();
                                CmdMemory.Read(TempBuf, 0, 12);
                                // PDO entry layout: enable flag in byte 0 (only 1 counts as true),
                                // length as an int at byte 4, index as a ushort at byte 8, and
                                // trigger in byte 10.
                                pdo.Enable = (TempBuf[0] == 1);
                                pdo.Length = BitConverter.ToInt32(TempBuf, 4);
                                pdo.Index = BitConverter.ToUInt16(TempBuf, 8);
                                pdo.Trigger = TempBuf[10];
                                (Result as CanOpenSetting).RxPdos[i] = pdo;
                            }


                            // Skips the four reserved Rx slots: (7 + 12) * 4 = 76 holds the Tx
                            // count, whatever RxPdosCount was.
                            CmdMemory.Seek((7 + 3 * MaxPdoCount) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            TxPdosCount = BitConverter.ToInt32(Temp, 0);
                            (Result as CanOpenSetting).TxPdos = new CanPdo[TxPdosCount];
                            for (int i = 0; i < TxPdosCount; i++)
                            {
                                // Tx entry i begins at (20 + 3i) * 4. For example, i = 0 gives 80
                                // and i = 3, the last reserved slot, gives 116.
                                CmdMemory.Seek((8 + 3 * MaxPdoCount + i * 3) * 4, SeekOrigin.Begin);
                                byte[] TempBuf = new byte[12];
                                CanPdo pdo = new CanPdo();
                                CmdMemory.Read(TempBuf, 0, 12);
                                pdo.Enable = (TempBuf[0] == 1);
                                pdo.Length = BitConverter.ToInt32(TempBuf, 4);
                                pdo.Index = BitConverter.ToUInt16(TempBuf, 8);
                                pdo.Trigger = TempBuf[10];
                                (Result as CanOpenSetting).TxPdos[i] = pdo;
                            }

                            // After both PDO areas, (8 + 24) * 4 = 128 holds the SDO command
                            // count.
                            CmdMemory.Seek((8 + 3 * (MaxPdoCount + MaxPdoCount)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            SdoCmdsCount = BitConverter.ToInt32(Temp, 0);
                            (Result as CanOpenSetting).SdoCommands = new SdoCommand[SdoCmdsCount];
                            for (int i = 0; i < SdoCmdsCount; i++)
                            {
                                // SDO entries are 16 bytes, or four ints, starting at (33 + 4i) *
                                // 4. For example, i = 0 gives 132 and i = 1 gives 148.
                                CmdMemory.Seek((9 + 3 * (MaxPdoCount + MaxPdoCount) + i * 4) * 4, SeekOrigin.Begin);
                                byte[] TempBuf = new byte[16];
                                CmdMemory.Read(TempBuf, 0, 16);
                                SdoCommand sdo = new SdoCommand();
                                sdo.Index = BitConverter.ToUInt16(TempBuf, 0);
                                sdo.SubIndex = TempBuf[2];
                                // SDO entry layout: index as a ushort at byte 0, subindex in byte
                                // 2, data length as an int at byte 4, and up to eight data bytes
                                // from byte 8.
                                int length = BitConverter.ToInt32(TempBuf, 4);
                                sdo.Data = new byte[length];

                                // Data is sized to the reported length, but at most the eight
                                // inline bytes are copied. With a length of 10, Data[8] and
                                // Data[9] stay zero. A negative length throws, and the catch below
                                // turns that into errFailed.
                                for (int j = 0; j < 8 && j < length; j++)
                                {
                                    sdo.Data[j] = TempBuf[8 + j];
                                }
                                (Result as CanOpenSetting).SdoCommands[i] = sdo;
                            }
                            break;

                        // The El6695 reply holds the slave id at 12, Pdo at 16, input length at 24
                        // and output length at 28.
                        case KsConfigurationType.configEl6695:
                            Result = new El6695Setting();

                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as El6695Setting).SlaveId = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as El6695Setting).Pdo = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as El6695Setting).InputLength = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(28, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as El6695Setting).OutputLength = BitConverter.ToInt32(Temp, 0);
                            break;

                        case KsConfigurationType.configEsi:
                            Result = new EsiSetting();

                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as EsiSetting).SlaveId = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            // The ESI reply holds the device name length at offset 16 and the
                            // name's ASCII bytes from offset 24.
                            StringLength = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            ByteString = new byte[StringLength];
                            CmdMemory.Read(ByteString, 0, StringLength);
                            (Result as EsiSetting).DeviceName = new string(Encoding.ASCII.GetChars(ByteString)).Trim('\0');
                            break;

                        // The EtherCAT reply holds the slave id at 12, Slot at 16, input and
                        // output lengths at 24 and 28, and the SDO count at 32.
                        case KsConfigurationType.configEtherCAT:
                            Result = new EcatMdpSetting();

                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as EcatMdpSetting).SlaveId = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as EcatMdpSetting).Slot = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as EcatMdpSetting).InputLength = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(28, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as EcatMdpSetting).OutputLength = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(32, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            SdoCmdsCount = BitConverter.ToInt32(Temp, 0);
                            (Result as EcatMdpSetting).SdoCommands = new SdoCommand[SdoCmdsCount];
                            for (int i = 0; i < SdoCmdsCount; i++)
                            {
                                // In this reply the SDO entries follow the count directly: (9 +
                                // 4i) * 4 gives 36 for i = 0 and 52 for i = 1. They use the same
                                // 16-byte entry layout as in the CANopen case.
                                CmdMemory.Seek((9 + i * 4) * 4, SeekOrigin.Begin);
                                byte[] TempBuf = new byte[16];
                                CmdMemory.Read(TempBuf, 0, 16);
                                SdoCommand sdo = new SdoCommand();
                                sdo.Index = BitConverter.ToUInt16(TempBuf, 0);
                                sdo.SubIndex = TempBuf[2];
                                int length = BitConverter.ToInt32(TempBuf, 4);
                                sdo.Data = new byte[length];

                                for (int j = 0; j < 8 && j < length; j++)
                                {
                                    sdo.Data[j] = TempBuf[8 + j];
                                }
                                (Result as EcatMdpSetting).SdoCommands[i] = sdo;
                            }
                            break;

                        case KsConfigurationType.configIoLink:
                            Result = new IoLinkSetting();

                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as IoLinkSetting).SlaveId = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as IoLinkSetting).Slot = BitConverter.ToInt32(Temp, 0);

                            // Offset 24 packs three values into one int: Revision in byte 0, Spdu
                            // in byte 1 and Control as a ushort in bytes 2 to 3.
                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as IoLinkSetting).Revision = Temp[0];
                            (Result as IoLinkSetting).Spdu = Temp[1];
                            (Result as IoLinkSetting).Control = BitConverter.ToUInt16(Temp, 2);

                            CmdMemory.Seek(28, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as IoLinkSetting).InputLength = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(32, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as IoLinkSetting).OutputLength = BitConverter.ToInt32(Temp, 0);

                            break;

                        // The Safety reply holds the slave id at 12 and the type at 16, then
                        // ControllerIndex, SafetyDataFirst and the four length fields in
                        // consecutive ints from 24 to 44.
                        case KsConfigurationType.configSafety:
                            Result = new SafetySetting();

                            CmdMemory.Seek(12, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as SafetySetting).SlaveId = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(16, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as SafetySetting).Type = (SafetyType)BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(24, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as SafetySetting).ControllerIndex = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(28, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as SafetySetting).SafetyDataFirst = (BitConverter.ToInt32(Temp, 0) == 1);

                            CmdMemory.Seek(32, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as SafetySetting).SafetyInputLength = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(36, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as SafetySetting).SafetyOutputLength = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(40, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as SafetySetting).StandardInputLength = BitConverter.ToInt32(Temp, 0);

                            CmdMemory.Seek(44, SeekOrigin.Begin);
                            CmdMemory.Read(Temp, 0, 4);
                            (Result as SafetySetting).StandardOutputLength = BitConverter.ToInt32(Temp, 0);

                            break;
                    }

                    // The status code at offset 4 is read after the payload has been parsed. A
                    // non-zero status is returned together with whatever Result was built.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(Temp, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The mutex is released before returning, so the next command can take the
                    // memory.
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<ModuleConfiguration>((KsError)BitConverter.ToInt32(Temp, 0), Result);
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch
                {
                    // Any exception in the exchange, including a bad count or length from the
                    // reply, releases the mutex and reports errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<ModuleConfiguration>(KsError.errFailed);
                }
#pragma warning restore CA1031 // Do not catch general exception types
            }
        }

        /// <summary>
        /// Writes the configuration index as the only parameter. Success yields errNoError, and a
        /// failure from LockExecute passes its KsError through.
        /// </summary>
        public KsError RemoveModuleConfiguration(int ConfigurationIndex)
        {
            MemoryOffset Offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctRemoveModuleConfiguration, () =>
            {
                SetParam(Offset, BitConverter.GetBytes(ConfigurationIndex));

            }, () =>
            {
                return KsError.errNoError;

            }, (KsError ksErr) =>
            {
                return ksErr;

            });
        }

        #endregion

        #region Hardware Configuration

        /// <summary>
        /// Sends the command with no parameters. On success it reads the first 4-byte reply field
        /// through a fresh cursor and returns it as the I/O count.
        /// </summary>
        public KsReturn<int> GetConfiguredIoCount()
        {
            MemoryOffset Offset = new MemoryOffset();

            return LockExecute<KsReturn<int>>(KsFunctions.fctGetConfiguredIoCount, () =>
            {

            }, () =>
            {
                // GetParam reads 4 bytes at the cursor, and BitConverter decodes them in machine
                // byte order.
                return new KsReturn<int>(KsError.errNoError, BitConverter.ToInt32(GetParam(Offset, 4), 0));
            }, (KsError ksErr) =>
            {
                // On error, no count is returned, only the KsError.
                return new KsReturn<int>(ksErr);
            });
        }

        /// <summary>
        /// Count is sent unchanged. No range is checked here, so the subsystem's status decides
        /// whether the value is accepted.
        /// </summary>
        public KsError SetConfiguredIoCount(int Count)
        {
            MemoryOffset Offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctSetConfiguredIoCount, () =>
            {
                SetParam(Offset, BitConverter.GetBytes(Count));

            }, () =>
            {
                return KsError.errNoError;
            }, (KsError ksErr) =>
            {
                return (ksErr);
            });
        }

        /// <summary>
        /// Writes one I/O slave description into the command memory at fixed offsets rather than
        /// through SetParam. The reply is only a status code.
        /// </summary>
        public KsError ConfigureIo(int Index, SlaveStatus Details)
        {
            // Checks that the subsystem is running before locking, as GetModuleConfiguration does.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    byte[] Temp = BitConverter.GetBytes((int)KsFunctions.fctConfigureIo);
                    byte[] Buffer = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Temp, 0, Temp.Length);


                    // Offset 8 holds the I/O index, and the slave fields follow from offset 12.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Temp, 0, Temp.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Temp = new byte[64];

                    // A null name is replaced with an empty string on Details, so encoding below
                    // never sees null. The 64-byte name field is then left all zero by the earlier
                    // clear.
                    if (Details.Name == null)
                    {
                        Details.Name = "";
                    }

                    // ASCII encoding turns characters outside ASCII into '?'. Longer names are cut
                    // to 64 bytes, filling offsets 12 to 75. A name of 64 or more bytes leaves no
                    // NUL byte inside the field.
                    Temp = Encoding.ASCII.GetBytes(Details.Name);
                    CmdMemory.Write(Temp, 0, Math.Min(Temp.Length, 64));

                    CmdMemory.Seek(76, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.VendorId);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(80, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.ProductCode);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.RevisionNumber);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(88, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.SerialNumber);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(92, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.SlaveId);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(96, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.SlotId);
                    CmdMemory.Write(Temp, 0, 4);

                    // Only the first two bytes of the converted PhysAddress are written into the
                    // 2-byte slot at 100. The same applies to AliasAddress at 102 and ExplicitId
                    // at 104. Offsets 106 to 107 stay zero from the clear.
                    CmdMemory.Seek(100, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.PhysAddress);
                    CmdMemory.Write(Temp, 0, 2);

                    CmdMemory.Seek(102, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.AliasAddress);
                    CmdMemory.Write(Temp, 0, 2);

                    CmdMemory.Seek(104, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.ExplicitId);
                    CmdMemory.Write(Temp, 0, 2);

                    // The enum states are sent as 4-byte ints at 108 and 112.
                    CmdMemory.Seek(108, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes((int)Details.State);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(112, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes((int)Details.RequestedState);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(116, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.InputLength);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(120, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.OutputLength);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(124, SeekOrigin.Begin);
                    Temp = BitConverter.GetBytes(Details.CycleTime);
                    CmdMemory.Write(Temp, 0, 4);

                    CmdMemory.Seek(128, SeekOrigin.Begin);
                    // Like the address fields, only two bytes are written here, at offset 128.
                    Temp = BitConverter.GetBytes(Details.VariableIndexOffset); //Signal list
                    CmdMemory.Write(Temp, 0, 2);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    //send command
                    CmdAckEvt.Reset();
                    // Raising the request hands the filled block to the subsystem. Until CmdAckEvt
                    // fires, the memory must not be touched.
                    CmdReqEvt.Set();

                    //wait for response
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        // The timeout path releases the mutex, so later commands are not blocked.
                        return KsError.errTimeout;
                    }

                    // A new 4-byte buffer is needed because Temp last held the two-byte-limited
                    // conversion of VariableIndexOffset. The status code is then read from offset
                    // 4.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    Temp = new byte[4];
                    CmdMemory.Read(Temp, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(Temp, 0);
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch
                {
                    CmdMutex.ReleaseMutex();
                    // Any exception, for example from reading Details, releases the mutex and
                    // reports errFailed.
                    return KsError.errFailed;
                }
#pragma warning restore CA1031 // Do not catch general exception types
            }
        }

        #endregion

        #region Axis Configuration

        /// <summary>
        /// Mirrors GetConfiguredIoCount with the axes function code. The reply's first 4-byte field
        /// is the axis count.
        /// </summary>
        public KsReturn<int> GetConfiguredAxesCount()
        {
            MemoryOffset Offset = new MemoryOffset();

            return LockExecute<KsReturn<int>>(KsFunctions.fctGetConfiguredAxesCount, () =>
            {

            }, () =>
            {
                // Decodes the count in machine byte order from the first 4 bytes at the fresh
                // cursor.
                return new KsReturn<int>(KsError.errNoError, BitConverter.ToInt32(GetParam(Offset, 4), 0));
            }, (KsError ksErr) =>
            {
                return new KsReturn<int>(ksErr);
            });
        }

        /// <summary>
        /// Mirrors SetConfiguredIoCount. Count is written as the single 4-byte parameter, and the
        /// subsystem's status is the result.
        /// </summary>
        public KsError SetConfiguredAxesCount(int Count)
        {
            MemoryOffset Offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctSetConfiguredAxesCount, () =>
            {
                SetParam(Offset, BitConverter.GetBytes(Count));

            }, () =>
            {
                return KsError.errNoError;
            }, (KsError ksErr) =>
            {
                return (ksErr);
            });
        }

        #endregion
    }
}
