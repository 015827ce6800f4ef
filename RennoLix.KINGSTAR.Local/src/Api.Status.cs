/*
 * Reads the subsystem's status and diagnostics and sends it restart and state-change commands, all
 * through a shared command memory block. GetStatus runs the exchange by hand: it takes the
 * in-process lock on CmdMemory, then the CmdMutex, clears the block, and writes the function code
 * at offset 0. It then raises CmdReqEvt, waits for CmdAckEvt, and decodes fixed offsets into the
 * caller's objects. The return code comes from offset 4. Restart and RequestState pass their
 * function code, a parameter writer, a result reader and an error mapper to LockExecute, which
 * carries out the exchange for them.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using System.IO;
using System;

namespace RennoLix.KINGSTAR.Local.Api
{
    /// <summary>
    /// KingStar API
    /// </summary>
    public partial class Api :
        IApi,
        IApiInternal,
        IAction,
        IDisposable
    {
        #region Configuration
        // ***************************************** STATUS *********************************************

        /// <summary>
        /// Get status and statistics of the subsystem
        /// </summary>
        /// <param name="Status">Buffer that receives the status of the subsystem</param>
        /// <param name="Diagnostics">Buffer that receives the diagnostics of the subsystem</param>
        /// <returns><para>On success returns <see cref="KsError.errNoError">KSUCCESS</see>, otherwise return a code that indicate an error.</para></returns>
        public KsError GetStatus(SubsystemStatus Status, SubsystemDiagnostics Diagnostics)
        {
            // Checked before any parameter, so a stopped subsystem reports errSubsystemNotRunning
            // even when both buffers are null.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            // One buffer may be null; each one is filled only when it is not null.
            if (Status == null && Diagnostics == null)
            {
                return KsError.errNullParameter;
            }

            // The monitor on CmdMemory serialises callers in this process; CmdMutex is then taken
            // on top of it, so the lock is always held while the mutex is waited on.
            lock (CmdMemory)

            {
                try
                {

                    // Waits at most 1000 ms for the mutex; on timeout the mutex is not held, so it
                    // is not released.
                    if (CmdMutex.WaitOne(1000) == false)
                    {
                        return KsError.errLinkBusy;
                    }
                }
                catch (System.Exception)
                {

                    // Any exception while waiting for the mutex is reported as the subsystem not
                    // running; the mutex is not held on this path either.
                    return KsError.errSubsystemNotRunning;
                }
                try
                {
                    byte[] Data = BitConverter.GetBytes((int)KsFunctions.fctGetStatus);
                    // Data is the 4-byte function code and is reused below as the scratch buffer
                    // for every 4-byte read; Zero has the size of the whole block.
                    byte[] Zero = new byte[APISMemSize];

                    // clear memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Clearing the whole block first means any field the subsystem leaves
                    // unwritten reads back as zero instead of keeping data from an earlier
                    // command.
                    CmdMemory.Write(Zero, 0, APISMemSize);

                    // Set function
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The function code occupies bytes 0 to 3; the return code is read back from
                    // bytes 4 to 7 at the end.
                    CmdMemory.Write(Data, 0, Data.Length);

                    // ******************** TRIGGER EVENT WITH RESPONSE
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The zero-timeout wait on the acknowledge event happens before the request is
                    // raised, so a signal it consumes cannot be taken for the reply to this
                    // request.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // The subsystem gets 10 seconds to answer; on timeout the mutex is released
                    // and no field of either buffer is written.
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    if (Status != null)
                    {
                        // status
                        CmdMemory.Seek(8, SeekOrigin.Begin);
                        // Header layout: State at 8, RequestedState at 12, SlaveCount at 16,
                        // IOCount at 20, AxesCount at 24, each a 4-byte integer.
                        CmdMemory.Read(Data, 0, 4); Status.State = (EthercatState)BitConverter.ToInt32(Data, 0);
                        CmdMemory.Seek(12, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Status.RequestedState = (EthercatState)BitConverter.ToInt32(Data, 0);
                        // Caches the requested state on this instance as well as in the caller's
                        // Status.
                        RequestedState = Status.RequestedState; // save requested state locally
                        CmdMemory.Seek(16, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Status.SlaveCount = BitConverter.ToInt32(Data, 0);
                        CmdMemory.Seek(20, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Status.IOCount = BitConverter.ToInt32(Data, 0);
                        CmdMemory.Seek(24, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Status.AxesCount = BitConverter.ToInt32(Data, 0);
                        // When a count is zero or less, the matching array on Status is not
                        // assigned and keeps whatever it held before.
                        if (Status.SlaveCount > 0)
                        {
                            Status.SlaveStates = new EthercatState[Status.SlaveCount];
                            for (int i = 0; i < Status.SlaveCount; i++)
                            {
                                // Slave states are 4-byte slots from offset 28; for example, i = 0
                                // reads 28 and i = 3 reads 40. The region ends at 1051, which
                                // leaves room for 256 entries.
                                CmdMemory.Seek((7 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(Data, 0, 4);
                                Status.SlaveStates[i] = (EthercatState)BitConverter.ToInt32(Data, 0);
                            }
                        }
                        if (Status.IOCount > 0)
                        {
                            // The IO and axis tables are always read as 256 entries, whatever the
                            // count; the count only decides whether they are read at all.
                            Status.IOStates = new EthercatState[256];
                            for (int i = 0; i < 256; i++)
                            {
                                // IO states start at (263 + 0) * 4 = 1052 and end at 2075.
                                CmdMemory.Seek((263 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(Data, 0, 4);
                                Status.IOStates[i] = (EthercatState)BitConverter.ToInt32(Data, 0);
                            }
                        }
                        if (Status.AxesCount > 0)
                        {
                            Status.AxesStates = new AxisState[256];
                            for (int i = 0; i < 256; i++)
                            {
                                // Axis states start at 519 * 4 = 2076 and run up to 3099, right
                                // before the diagnostics block.
                                CmdMemory.Seek((519 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(Data, 0, 4);
                                Status.AxesStates[i] = (AxisState)BitConverter.ToInt32(Data, 0);
                            }
                        }
                    }
                    if (Diagnostics != null)
                    {
                        // The diagnostics block starts at 3100, with six 4-byte unsigned header
                        // fields at 3100 to 3120.
                        CmdMemory.Seek(3100, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Diagnostics.VendorId = BitConverter.ToUInt32(Data, 0);
                        CmdMemory.Seek(3104, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Diagnostics.ProductCode = BitConverter.ToUInt32(Data, 0);
                        CmdMemory.Seek(3108, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Diagnostics.RevisionNo = BitConverter.ToUInt32(Data, 0);
                        CmdMemory.Seek(3112, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Diagnostics.SerialNo = BitConverter.ToUInt32(Data, 0);
                        CmdMemory.Seek(3116, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Diagnostics.CyclicPacketLost = BitConverter.ToUInt32(Data, 0);
                        CmdMemory.Seek(3120, SeekOrigin.Begin);
                        CmdMemory.Read(Data, 0, 4); Diagnostics.AcyclicPacketLost = BitConverter.ToUInt32(Data, 0);
                        CmdMemory.Seek(3124, SeekOrigin.Begin);
                        // The diagnostic slave count at 3124 is read separately from
                        // Status.SlaveCount and sizes Diagnostics.Slaves.
                        CmdMemory.Read(Data, 0, 4); Int32 SlaveCount = BitConverter.ToInt32(Data, 0);
                        // Diagnostics.Slaves is always replaced here; a count of zero gives an
                        // empty array, and a negative count makes the allocation throw, which the
                        // catch turns into errFailed.
                        Diagnostics.Slaves = new SlaveDiagnostics[SlaveCount];
                        for (int j = 0; j < SlaveCount; j++)
                        {
                            Diagnostics.Slaves[j] = new SlaveDiagnostics();
                            // Each slave record is 51 four-byte slots (204 bytes) starting at
                            // 3128; for example, j = 0 starts at 3128 and j = 1 at 3332.
                            // FixedAddress is its first 2 bytes.
                            CmdMemory.Seek((782 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 2); Diagnostics.Slaves[j].FixedAddress = BitConverter.ToUInt16(Data, 0);
                            Byte[] bText = new Byte[64];
                            // Type is 64 ASCII bytes at record offset 2; Trim removes NUL padding
                            // from both ends.
                            CmdMemory.Seek((782 + 51 * j) * 4 + 2, SeekOrigin.Begin);
                            CmdMemory.Read(bText, 0, 64); Diagnostics.Slaves[j].Type = new string(System.Text.Encoding.ASCII.GetChars(bText)).Trim('\0');
                            // Name is at (798 + 51j) * 4 + 2, which is record offset 66, right
                            // after Type; for j = 0 that is 3194.
                            CmdMemory.Seek((798 + 51 * j) * 4 + 2, SeekOrigin.Begin);
                            CmdMemory.Read(bText, 0, 64); Diagnostics.Slaves[j].Name = new string(System.Text.Encoding.ASCII.GetChars(bText)).Trim('\0');
                            // DeviceType is at record offset 132, after the 2-byte address and two
                            // 64-byte strings (130 bytes), plus 2 bytes of padding.
                            CmdMemory.Seek((815 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4); Diagnostics.Slaves[j].DeviceType = BitConverter.ToUInt32(Data, 0);
                            CmdMemory.Seek((816 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4); Diagnostics.Slaves[j].VendorId = BitConverter.ToUInt32(Data, 0);
                            CmdMemory.Seek((817 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4); Diagnostics.Slaves[j].ProductCode = BitConverter.ToUInt32(Data, 0);
                            CmdMemory.Seek((818 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4); Diagnostics.Slaves[j].RevisionNo = BitConverter.ToUInt32(Data, 0);
                            CmdMemory.Seek((819 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4); Diagnostics.Slaves[j].SerialNo = BitConverter.ToUInt32(Data, 0);
                            CmdMemory.Seek((820 + 51 * j) * 4, SeekOrigin.Begin);
                            // A single 4-byte read holds two 16-bit fields, the low half at byte 0
                            // and the high half at byte 2.
                            CmdMemory.Read(Data, 0, 4);
                            Diagnostics.Slaves[j].MailboxIn = BitConverter.ToUInt16(Data, 0);
                            Diagnostics.Slaves[j].MailboxOut = BitConverter.ToUInt16(Data, 2);
                            CmdMemory.Seek((821 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            // Byte 3 of this slot is not read.
                            Diagnostics.Slaves[j].LinkStatus = Data[0];
                            Diagnostics.Slaves[j].LinkPreset = Data[1];
                            Diagnostics.Slaves[j].Flags = Data[2];
                            CmdMemory.Seek((822 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            Diagnostics.Slaves[j].StationAddress = BitConverter.ToUInt16(Data, 0);
                            Diagnostics.Slaves[j].DlStatus = BitConverter.ToUInt16(Data, 2);
                            CmdMemory.Seek((823 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            Diagnostics.Slaves[j].AlStatus = BitConverter.ToUInt16(Data, 0);
                            Diagnostics.Slaves[j].AlControl = BitConverter.ToUInt16(Data, 2);
                            CmdMemory.Seek((824 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            Diagnostics.Slaves[j].AlStatusCode = BitConverter.ToUInt16(Data, 0);
                            Diagnostics.Slaves[j].LinkConnStatus = Data[2];
                            Diagnostics.Slaves[j].LinkConnControl = Data[3];
                            CmdMemory.Seek((825 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            // The four port addresses span two slots, two 16-bit values per slot.
                            Diagnostics.Slaves[j].PortAddress = new UInt16[4];
                            Diagnostics.Slaves[j].PortAddress[0] = BitConverter.ToUInt16(Data, 0);
                            Diagnostics.Slaves[j].PortAddress[1] = BitConverter.ToUInt16(Data, 2);
                            CmdMemory.Seek((826 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            Diagnostics.Slaves[j].PortAddress[2] = BitConverter.ToUInt16(Data, 0);
                            Diagnostics.Slaves[j].PortAddress[3] = BitConverter.ToUInt16(Data, 2);
                            CmdMemory.Seek((827 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            // FrameCrc, PhyCrc and LostLink each hold the four bytes of one slot,
                            // one byte per entry.
                            Diagnostics.Slaves[j].FrameCrc = new Byte[4];
                            Diagnostics.Slaves[j].FrameCrc[0] = Data[0];
                            Diagnostics.Slaves[j].FrameCrc[1] = Data[1];
                            Diagnostics.Slaves[j].FrameCrc[2] = Data[2];
                            Diagnostics.Slaves[j].FrameCrc[3] = Data[3];
                            CmdMemory.Seek((828 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            Diagnostics.Slaves[j].PhyCrc = new Byte[4];
                            Diagnostics.Slaves[j].PhyCrc[0] = Data[0];
                            Diagnostics.Slaves[j].PhyCrc[1] = Data[1];
                            Diagnostics.Slaves[j].PhyCrc[2] = Data[2];
                            Diagnostics.Slaves[j].PhyCrc[3] = Data[3];
                            CmdMemory.Seek((829 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4);
                            Diagnostics.Slaves[j].LostLink = new Byte[4];
                            Diagnostics.Slaves[j].LostLink[0] = Data[0];
                            Diagnostics.Slaves[j].LostLink[1] = Data[1];
                            Diagnostics.Slaves[j].LostLink[2] = Data[2];
                            Diagnostics.Slaves[j].LostLink[3] = Data[3];
                            // CyclicWc is the upper 16 bits of slot 830, read from 2 bytes into
                            // the slot; the other two bytes read into Data are ignored.
                            CmdMemory.Seek((830 + 51 * j) * 4 + 2, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4); Diagnostics.Slaves[j].CyclicWc = BitConverter.ToUInt16(Data, 0);
                            CmdMemory.Seek((831 + 51 * j) * 4, SeekOrigin.Begin);
                            // NotPresent and AbnormalState each take the low 16 bits of their
                            // slot; slot 832 is the last one, index 50 of the 51-slot record.
                            CmdMemory.Read(Data, 0, 4); Diagnostics.Slaves[j].NotPresent = BitConverter.ToUInt16(Data, 0);
                            CmdMemory.Seek((832 + 51 * j) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(Data, 0, 4); Diagnostics.Slaves[j].AbnormalState = BitConverter.ToUInt16(Data, 0);
                        }
                    }
                    // The subsystem's own result code at offset 4 becomes the return value even
                    // when status fields were filled.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(Data, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The position is reset to 0 and the mutex is released before returning, so
                    // the next caller finds the block as it expects.
                    return (KsError)BitConverter.ToInt32(Data, 0);
                }
                catch (Exception)
                {
                    // This catch also covers exceptions from decoding after the acknowledge, such
                    // as a negative slave count; the mutex is released and the partly filled
                    // buffers are left as they are.
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Send the subsystem to restart
        /// </summary>
        /// <returns><para>On success returns <see cref="KsCommandStatus"/> with the Command was successful and no error code, otherwise return a code that indicate an error.</para></returns>
        public KsCommandStatus Restart()
        {
            // The same Offset object is handed to the parameter writer and the result reader, so
            // both work from one offset state.
            MemoryOffset Offset = new MemoryOffset();

            // Restart sends no parameters, so the writer lambda is empty; the result is built from
            // PARAM_RETCODE, or from the error code that LockExecute passes to the last lambda.
            return LockExecute<KsCommandStatus>(
                    KsFunctions.fctRestart,
                    () =>
                    {
                    },
                    () => new KsCommandStatus(GetParam(Offset, (int)KsParamID.PARAM_RETCODE)),
                    (ksErr) => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Send the subsystem to a specific state
        /// </summary>
        /// <param name="State">State to change</param>
        /// <returns><para>On success returns <see cref="KsCommandStatus"/> with the Command was successful and no error code, otherwise return a code that indicate an error.</para></returns>
        public KsCommandStatus RequestState(EthercatState State)
        {
            MemoryOffset Offset = new MemoryOffset();

            return LockExecute<KsCommandStatus>(
                    KsFunctions.fctRequestState,
                    () =>
                    {
                        // The requested state is written as a 4-byte integer through the shared
                        // Offset; the result is read as in Restart.
                        SetParam(Offset, BitConverter.GetBytes((int)State));
                    },
                    () => new KsCommandStatus(GetParam(Offset, (int)KsParamID.PARAM_RETCODE)),
                    (ksErr) => new KsCommandStatus(ksErr));
        }
        #endregion

        #region Terminal

        #endregion

    }
}
