/*
 * Sends status, alias, clock-time and data-log commands to the running subsystem through a shared
 * command block, CmdMemory, and decodes the replies. GetStatusEx and Log run the exchange inline.
 * They hold the CmdMemory lock and CmdMutex, zero the block, and write a function code at offset 0
 * with parameters after it. They then clear and set the request/acknowledge event pair, wait up to
 * ten seconds, and read an error word at offset 4 followed by results at fixed byte offsets. Once
 * the mutex is taken, every return path in those two methods releases it. EnableAliases,
 * GetAliasesStatus and GetDCSystemTime pass LockExecute a function code and lambdas that write
 * parameters and build results, while StopLog hands a prepared status to AbortCommand.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Text;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal, IAction, IDisposable
    {
        /// <summary>
        /// Fills Status, Diagnostics or both from one fctGetStatusEx reply; either may be null, but
        /// not both. Returns errSubsystemNotRunning, errNullParameter, errLinkBusy, errTimeout, the
        /// subsystem's own non-zero code, or errFailed on any exception after the mutex is held;
        /// otherwise it returns the error word read back at the end.
        /// </summary>
        public KsError GetStatusEx(
            SubsystemStatusEx Status,
            SubsystemDiagnostics Diagnostics)
        {
            // Checked before any lock is taken, so no command block is written when the subsystem
            // is down.
            if (SubsystemIsRunningInt(false).Value == false)
                return KsError.errSubsystemNotRunning;
            if (Status == null && Diagnostics == null)
                return KsError.errNullParameter;

            // The monitor lock serializes callers within this process. CmdMutex then guards the
            // shared block itself, and failing to get it within one second is reported as
            // errLinkBusy.
            lock (CmdMemory)
            {
                try
                {
                    if (CmdMutex.WaitOne(1000) == false)
                        return KsError.errLinkBusy;
                }
                catch
                {
                    // Any exception from the mutex wait is reported as the subsystem not running.
                    // The mutex is not held at this point, so nothing is released.
                    return KsError.errSubsystemNotRunning;
                }


                // Set the function
                try
                {
                    byte[] buf = BitConverter.GetBytes((int)KsFunctions.fctGetStatusEx);
                    // The whole APISMemSize block is zeroed first, so fields the reply leaves
                    // untouched, and bytes left over from an earlier command, read back as zero.
                    byte[] zeroArray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroArray, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Generate the event with the API info
                    CmdAckEvt.WaitOne(0);
                    // The zero-timeout wait on CmdAckEvt just above polls without blocking. For an
                    // event that resets on a successful wait, this keeps a stale acknowledgement
                    // from satisfying the ten-second wait below.
                    CmdReqEvt.Set();

                    // Wait for an ACK
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        // On timeout the mutex is released before returning, so later commands are
                        // not locked out.
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Get the result
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // The 4-byte buf that carried the function code is reused to read the reply's
                    // error word at offset 4. Any value other than errNoError is returned as the
                    // KsError, leaving Status and Diagnostics unfilled.
                    CmdMemory.Read(buf, 0, 4);
                    if (BitConverter.ToInt32(buf, 0) != (int)KsError.errNoError)
                    {
                        CmdMutex.ReleaseMutex();
                        return (KsError)BitConverter.ToInt32(buf, 0);
                    }

                    // Status reply layout: int32 fields at bytes 8 to 32, a uint64 stamp at 40,
                    // then per-entity tables. State tables are 256 words each, starting at words
                    // 12, 268, 524, 780 and 1036. Stamp tables are 512 words each, starting at
                    // words 1292, 1804, 2316, 2828 and 3340.
                    if (Status != null)
                    {
                        CmdMemory.Seek(8, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Status.State = (EthercatState)BitConverter.ToInt32(buf, 0);

                        CmdMemory.Seek(12, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Status.RequestedState = (EthercatState)BitConverter.ToInt32(buf, 0);
                        // Also stores the requested state in this object's RequestedState field,
                        // so that field follows the latest status read.
                        RequestedState = Status.RequestedState;

                        CmdMemory.Seek(16, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Status.SlaveCount = BitConverter.ToInt32(buf, 0);

                        CmdMemory.Seek(20, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Status.IOCount = BitConverter.ToInt32(buf, 0);

                        CmdMemory.Seek(24, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Status.AxesCount = BitConverter.ToInt32(buf, 0);

                        CmdMemory.Seek(28, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Status.GroupCount = BitConverter.ToInt32(buf, 0);

                        CmdMemory.Seek(32, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Status.CamCount = BitConverter.ToInt32(buf, 0);

                        // buf grows to 8 bytes for the ulong stamps. Later 4-byte reads fill only
                        // its first half, which is all that ToInt32 and ToUInt32 use. When Status
                        // is null, buf stays 4 bytes, which is enough for the Diagnostics reads.
                        buf = new byte[8];

                        CmdMemory.Seek(40, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 8);
                        Status.SubsystemConfigurationStamp = BitConverter.ToUInt64(buf, 0);


                        // Slave states are one word each from byte 48, so slave 2 is read at (12 +
                        // 2) * 4 = 56. The array is sized to SlaveCount.
                        if (Status.SlaveCount > 0)
                        {
                            Status.SlaveStates = new EthercatState[Status.SlaveCount];

                            for (int i = 0; i < Status.SlaveCount; i++)
                            {
                                CmdMemory.Seek((12 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 4);
                                Status.SlaveStates[i] = (EthercatState)BitConverter.ToInt32(buf, 0);
                            }
                        }

                        if (Status.IOCount > 0)
                        {
                            // Unlike the slave, group and cam tables, the IO and axis arrays
                            // always receive all 256 slots once their count is non-zero. Here that
                            // is words 268 to 523, from byte 1072.
                            Status.IOStates = new EthercatState[256];

                            for (int i = 0; i < 256; i++)
                            {
                                CmdMemory.Seek((268 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 4);
                                Status.IOStates[i] = (EthercatState)BitConverter.ToInt32(buf, 0);
                            }
                        }

                        if (Status.AxesCount > 0)
                        {
                            // Axis states cover words 524 to 779 (byte 2096 on), again as a fixed
                            // 256 entries.
                            Status.AxesStates = new AxisState[256];

                            for (int i = 0; i < 256; i++)
                            {
                                CmdMemory.Seek((524 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 4);
                                Status.AxesStates[i] = (AxisState)BitConverter.ToInt32(buf, 0);
                            }
                        }

                        if (Status.GroupCount > 0)
                        {
                            // Group states start at word 780 (byte 3120), and only GroupCount
                            // entries are read.
                            Status.GroupStates = new GroupState[Status.GroupCount];

                            for (int i = 0; i < Status.GroupCount; i++)
                            {
                                CmdMemory.Seek((780 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 4);
                                Status.GroupStates[i] = (GroupState)BitConverter.ToInt32(buf, 0);
                            }
                        }

                        if (Status.CamCount > 0)
                        {
                            // Cam flags start at word 1036 (byte 4144). Only the value 1 counts as
                            // true; 0 and every other value give false.
                            Status.CamStates = new bool[Status.CamCount];

                            for (int i = 0; i < Status.CamCount; i++)
                            {
                                CmdMemory.Seek((1036 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 4);
                                Status.CamStates[i] = BitConverter.ToInt32(buf, 0) == 1;
                            }
                        }

                        // Each stamp takes two words. Slave stamps start at word 1292 (byte 5168),
                        // so slave 3 reads 8 bytes at (1292 + 6) * 4 = 5192.
                        if (Status.SlaveCount > 0)
                        {
                            Status.SlaveConfigurationStamps = new ulong[Status.SlaveCount];

                            for (int i = 0; i < Status.SlaveCount; i++)
                            {
                                CmdMemory.Seek((1292 + i * 2) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 8);
                                Status.SlaveConfigurationStamps[i] = BitConverter.ToUInt64(buf, 0);
                            }
                        }

                        if (Status.IOCount > 0)
                        {
                            // IO stamps start at word 1804 (byte 7216), with 256 entries, matching
                            // the IOStates size.
                            Status.IOConfigurationStamps = new ulong[256];

                            for (int i = 0; i < 256; i++)
                            {
                                CmdMemory.Seek((1804 + i * 2) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 8);
                                Status.IOConfigurationStamps[i] = BitConverter.ToUInt64(buf, 0);
                            }
                        }

                        if (Status.AxesCount > 0)
                        {
                            // Axis stamps start at word 2316 (byte 9264), also with a fixed 256
                            // entries.
                            Status.AxesConfigurationStamps = new ulong[256];

                            for (int i = 0; i < 256; i++)
                            {
                                CmdMemory.Seek((2316 + i * 2) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 8);
                                Status.AxesConfigurationStamps[i] = BitConverter.ToUInt64(buf, 0);
                            }
                        }

                        if (Status.GroupCount > 0)
                        {
                            // Group stamps start at word 2828 (byte 11312) and are sized by
                            // GroupCount.
                            Status.GroupConfigurationStamps = new ulong[Status.GroupCount];

                            for (int i = 0; i < Status.GroupCount; i++)
                            {
                                CmdMemory.Seek((2828 + i * 2) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 8);
                                Status.GroupConfigurationStamps[i] = BitConverter.ToUInt64(buf, 0);
                            }
                        }

                        if (Status.CamCount > 0)
                        {
                            // Cam stamps start at word 3340 (byte 13360). Their 512-word region
                            // ends at word 3852, which is byte 15408, where the diagnostics begin.
                            Status.CamConfigurationStamps = new ulong[Status.CamCount];

                            for (int i = 0; i < Status.CamCount; i++)
                            {
                                CmdMemory.Seek((3340 + i * 2) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(buf, 0, 8);
                                Status.CamConfigurationStamps[i] = BitConverter.ToUInt64(buf, 0);
                            }
                        }
                    }

                    // Diagnostics layout: six uint32 master fields at bytes 15408 to 15428, the
                    // slave record count at 15432, then one 51-word (204-byte) record per slave
                    // from word 3859 (byte 15436).
                    if (Diagnostics != null)
                    {
                        CmdMemory.Seek(15408, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Diagnostics.VendorId = BitConverter.ToUInt32(buf, 0);

                        CmdMemory.Seek(15412, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Diagnostics.ProductCode = BitConverter.ToUInt32(buf, 0);

                        CmdMemory.Seek(15416, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Diagnostics.RevisionNo = BitConverter.ToUInt32(buf, 0);

                        CmdMemory.Seek(15420, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Diagnostics.SerialNo = BitConverter.ToUInt32(buf, 0);

                        CmdMemory.Seek(15424, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Diagnostics.CyclicPacketLost = BitConverter.ToUInt32(buf, 0);

                        CmdMemory.Seek(15428, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        Diagnostics.AcyclicPacketLost = BitConverter.ToUInt32(buf, 0);

                        CmdMemory.Seek(15432, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, 4);
                        int i_diag_count = BitConverter.ToInt32(buf, 0);

                        // The count comes straight from the reply. Zero yields an empty Slaves
                        // array rather than null. A negative count makes the array allocation
                        // throw, which the catch below turns into errFailed.
                        Diagnostics.Slaves = new SlaveDiagnostics[i_diag_count];

                        for (int i = 0; i < i_diag_count; i++)
                        {
                            Diagnostics.Slaves[i] = new SlaveDiagnostics();

                            // Record i starts at byte 15436 + 204 * i, so slave 1 begins at 15640.
                            // FixedAddress takes only the first two bytes of that word.
                            CmdMemory.Seek((3859 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 2);
                            Diagnostics.Slaves[i].FixedAddress = BitConverter.ToUInt16(buf, 0);

                            byte[] byte_arr = new byte[64];

                            CmdMemory.Seek((3859 + (51 * i)) * 4 + 2, SeekOrigin.Begin);
                            CmdMemory.Read(byte_arr, 0, 64);
                            // Type is 64 ASCII bytes at record offset 2. Trim('\0') strips NUL
                            // padding from both ends and leaves any interior NULs in place.
                            Diagnostics.Slaves[i].Type = new string(Encoding.ASCII.GetChars(byte_arr)).Trim('\0');

                            // Name is the next 64 bytes: word 3875 plus 2 bytes, which is record
                            // offset 66, right after Type.
                            CmdMemory.Seek((3875 + (51 * i)) * 4 + 2, SeekOrigin.Begin);
                            CmdMemory.Read(byte_arr, 0, 64);
                            Diagnostics.Slaves[i].Name = new string(Encoding.ASCII.GetChars(byte_arr)).Trim('\0');

                            // From DeviceType on, fields are word-aligned again. DeviceType is
                            // record word 33, byte offset 132.
                            CmdMemory.Seek((3892 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].DeviceType = BitConverter.ToUInt32(buf, 0);

                            CmdMemory.Seek((3893 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].VendorId = BitConverter.ToUInt32(buf, 0);

                            CmdMemory.Seek((3894 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].ProductCode = BitConverter.ToUInt32(buf, 0);

                            CmdMemory.Seek((3895 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].RevisionNo = BitConverter.ToUInt32(buf, 0);

                            CmdMemory.Seek((3896 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].SerialNo = BitConverter.ToUInt32(buf, 0);

                            CmdMemory.Seek((3897 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            // Two 16-bit halves of one word: the first two bytes give MailboxIn
                            // and the next two give MailboxOut, in BitConverter's machine byte
                            // order.
                            Diagnostics.Slaves[i].MailboxIn = BitConverter.ToUInt16(buf, 0);
                            Diagnostics.Slaves[i].MailboxOut = BitConverter.ToUInt16(buf, 2);

                            CmdMemory.Seek((3898 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            // Three single bytes of one word are taken; its fourth byte is not
                            // read.
                            Diagnostics.Slaves[i].LinkStatus = buf[0];
                            Diagnostics.Slaves[i].LinkPreset = buf[1];
                            Diagnostics.Slaves[i].Flags = buf[2];

                            CmdMemory.Seek((3899 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].StationAddress = BitConverter.ToUInt16(buf, 0);
                            Diagnostics.Slaves[i].DlStatus = BitConverter.ToUInt16(buf, 2);

                            CmdMemory.Seek((3900 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].AlStatus = BitConverter.ToUInt16(buf, 0);
                            Diagnostics.Slaves[i].AlControl = BitConverter.ToUInt16(buf, 2);

                            CmdMemory.Seek((3901 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].AlStatusCode = BitConverter.ToUInt16(buf, 0);
                            Diagnostics.Slaves[i].LinkConnStatus = buf[2];
                            Diagnostics.Slaves[i].LinkConnControl = buf[3];

                            CmdMemory.Seek((3902 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            // The four port addresses are packed two per word across record words
                            // 43 and 44.
                            Diagnostics.Slaves[i].PortAddress = new UInt16[4];
                            Diagnostics.Slaves[i].PortAddress[0] = BitConverter.ToUInt16(buf, 0);
                            Diagnostics.Slaves[i].PortAddress[1] = BitConverter.ToUInt16(buf, 2);

                            CmdMemory.Seek((3903 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].PortAddress[2] = BitConverter.ToUInt16(buf, 0);
                            Diagnostics.Slaves[i].PortAddress[3] = BitConverter.ToUInt16(buf, 2);

                            CmdMemory.Seek((3904 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            // FrameCrc, PhyCrc and LostLink each get a new 4-byte array filled
                            // byte by byte, so none of them shares buf, which the next field
                            // overwrites.
                            Diagnostics.Slaves[i].FrameCrc = new byte[4];
                            Diagnostics.Slaves[i].FrameCrc[0] = buf[0];
                            Diagnostics.Slaves[i].FrameCrc[1] = buf[1];
                            Diagnostics.Slaves[i].FrameCrc[2] = buf[2];
                            Diagnostics.Slaves[i].FrameCrc[3] = buf[3];

                            CmdMemory.Seek((3905 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].PhyCrc = new byte[4];
                            Diagnostics.Slaves[i].PhyCrc[0] = buf[0];
                            Diagnostics.Slaves[i].PhyCrc[1] = buf[1];
                            Diagnostics.Slaves[i].PhyCrc[2] = buf[2];
                            Diagnostics.Slaves[i].PhyCrc[3] = buf[3];

                            CmdMemory.Seek((3906 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].LostLink = new byte[4];
                            Diagnostics.Slaves[i].LostLink[0] = buf[0];
                            Diagnostics.Slaves[i].LostLink[1] = buf[1];
                            Diagnostics.Slaves[i].LostLink[2] = buf[2];
                            Diagnostics.Slaves[i].LostLink[3] = buf[3];

                            // CyclicWc is the upper half of record word 48 (record byte offset
                            // 194). The 4-byte read runs into the next word, but only its first
                            // two bytes are used.
                            CmdMemory.Seek((3907 + (51 * i)) * 4 + 2, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].CyclicWc = BitConverter.ToUInt16(buf, 0);

                            CmdMemory.Seek((3908 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            // NotPresent and AbnormalState are the low 16 bits of record words 49
                            // and 50, the last two of the 51.
                            Diagnostics.Slaves[i].NotPresent = BitConverter.ToUInt16(buf, 0);

                            CmdMemory.Seek((3909 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(buf, 0, 4);
                            Diagnostics.Slaves[i].AbnormalState = BitConverter.ToUInt16(buf, 0);
                        }
                    }

                    // The error word at offset 4 is read again, and its value at this point is
                    // what the method returns.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(buf, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The mutex is released only after every field is decoded, so another command
                    // cannot overwrite the block while it is being read.
                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(buf, 0);
                }
                catch
                {
                    // An exception anywhere in the exchange or decode releases the mutex and
                    // returns errFailed. Output fields already assigned keep their values.
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends nothing and always returns errFeatureUnavailable.
        /// </summary>
        public KsError RegisterCallback()
        {
            return KsError.errFeatureUnavailable;
        }

        /// <summary>
        /// Active is written as a 4-byte int, 1 or 0. Success yields errNoError, and an error code
        /// given to the last lambda is returned unchanged.
        /// </summary>
        public KsError EnableAliases(
            bool Active)
        {
            MemoryOffset offset = new MemoryOffset();
            return
                LockExecute(
                    KsFunctions.fctEnableAliases,
                    () => SetParam(
                        offset,
                        BitConverter.GetBytes(Active ? 1 : 0)),
                    () => KsError.errNoError,
                    ksErr => ksErr);
        }

        /// <summary>
        /// Writes no parameters. The first 4 reply bytes at offset are compared with 1, so any
        /// other value reads as false; on error the KsReturn carries only the code.
        /// </summary>
        public KsReturn<bool> GetAliasesStatus()
        {
            MemoryOffset offset = new MemoryOffset();
            return
                LockExecute(
                    KsFunctions.fctGetAliasesStatus,
                    () => { },
                    () => new KsReturn<bool>(
                        KsError.errNoError,
                        BitConverter.ToInt32(GetParam(offset, 4), 0) == 1),
                    ksErr => new KsReturn<bool>(ksErr));
        }

        /// <summary>
        /// Cycle is sent as its int value, and the reply's 8 bytes at offset are returned as an
        /// unsigned 64-bit value.
        /// </summary>
        public KsReturn<ulong> GetDCSystemTime(
            DcCycle Cycle)
        {
            MemoryOffset offset = new MemoryOffset();
            return
                LockExecute(
                    KsFunctions.fctGetDCSystemTime,
                    () => SetParam(
                        offset,
                        BitConverter.GetBytes((int)Cycle)),
                    () => new KsReturn<ulong>(
                        KsError.errNoError,
                        BitConverter.ToUInt64(GetParam(offset, 8), 0)),
                    ksErr => new KsReturn<ulong>(ksErr));
        }

        /// <summary>
        /// Sends fctLog with the trigger settings in a fixed header and one 5-word descriptor per
        /// channel. Failures before the exchange return a KsCommandStatus holding only the error
        /// code.
        /// </summary>
        public KsCommandStatus<int> Log(
            KsLogChannel[] Channels,
            int TriggerChannel,
            double TriggerValue,
            KsLogTriggerType TriggerType,
            double Duration)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<int>(KsError.errSubsystemNotRunning);
            if (Channels == null)
                return new KsCommandStatus<int>(KsError.errNullParameter);

            lock (CmdMemory)
            {
                // A failed one-second wait returns errLinkBusy. This wait sits outside the try
                // block, so exceptions it raises are not caught in this method.
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus<int>(KsError.errLinkBusy);

                // Set the function and its parameters
                try
                {
                    byte[] buf = BitConverter.GetBytes((int)KsFunctions.fctLog);
                    byte[] zeroArray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroArray, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    // Header layout: channel count at 8, trigger channel at 12, the double
                    // TriggerValue at 16 to 23, trigger type at 24, and the double Duration at 28
                    // to 35. Offset 4 stays zero for the reply's error word.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Channels.Length);
                    CmdMemory.Write(buf, 0, buf.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(TriggerChannel);
                    CmdMemory.Write(buf, 0, buf.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(TriggerValue);
                    CmdMemory.Write(buf, 0, buf.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes((int)TriggerType);
                    CmdMemory.Write(buf, 0, buf.Length);

                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Duration);
                    CmdMemory.Write(buf, 0, buf.Length);

                    // Channel i occupies words 23 + 5i to 27 + 5i, so channel 0 starts at byte 92
                    // and channel 1 at 112. A null entry throws and ends up as errFailed.
                    for (int i = 0; i < Channels.Length; i++)
                    {
                        CmdMemory.Seek((23 + (5 * i)) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes((int)Channels[i].Source);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((24 + (5 * i)) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes(Channels[i].Index);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((25 + (5 * i)) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes(Channels[i]._variable);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((26 + (5 * i)) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes(Channels[i].Offset);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((27 + (5 * i)) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes((int)Channels[i].DataType);
                        CmdMemory.Write(buf, 0, buf.Length);
                    }


                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Generate the event with the API info
                    CmdAckEvt.WaitOne(0);
                    // As in GetStatusEx, the acknowledge event is polled just above before the
                    // request is signalled, so the wait below matches this request.
                    CmdReqEvt.Set();

                    // Wait for an ACK
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<int>(KsError.errTimeout);
                    }

                    // The status is built from the reply block at offset 36. Whatever the
                    // constructor put in ValueLength then becomes Value, and ValueLength is set to
                    // 4.
                    KsCommandStatus<int> status =
                        new KsCommandStatus<int>(CmdMemory, 36);
                    status.Value = status.ValueLength;
                    status.ValueLength = 4;
                    CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    // The same failure path as GetStatusEx: the mutex is released and errFailed is
                    // returned.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<int>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Performs no exchange here. It builds a busy status with Handle 6 and ValueLength 0 and
        /// returns whatever AbortCommand produces for it.
        /// </summary>
        public KsCommandStatus<int> StopLog()
        {
            KsCommandStatus<int> cmd = new KsCommandStatus<int>(KsError.errNoError);
            cmd.Busy = true;
            cmd.Handle = 6;
            cmd.ValueLength = 0;

            return AbortCommand(cmd);
        }
    }
}
