/*
 * Asks the running subsystem for a status snapshot through a shared command memory block and
 * copies the reply into caller-supplied objects. GetStatus takes an in-process lock on CmdMemory,
 * then CmdMutex, zeroes the block and writes the request code 65573 at offset 0. It then resets
 * CmdAckEvt, sets CmdReqEvt and waits for the acknowledgement. Fields are then read from fixed
 * byte offsets: a status header and state tables first, then a diagnostics area from byte 3100.
 * The method returns the result code found at offset 4, and the mutex is released on each path
 * that acquired it.
 */
#region Imports

using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

#endregion

namespace RennoLix.KINGSTAR.API
{
    using System;
    using System.IO;

    public partial class Api : IApi
    {
        /// <summary>
        /// Status and Diagnostics may each be null, but not both; only the non-null one is filled.
        /// The return value is the subsystem's own code from offset 4 unless a local check, timeout
        /// or exception produces a fixed error first.
        /// </summary>
        public KsError GetStatus(SubsystemStatus Status, SubsystemDiagnostics Diagnostics)
        {
            // Checked before any lock is taken, so a stopped subsystem fails fast without waiting
            // on the mutex.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            // With both outputs null there is nothing to fill, so the call is rejected before the
            // exchange starts.
            if (Status == null && Diagnostics == null)
            {
                return KsError.errNullParameter;
            }

            // The lock keeps threads of this process apart on the block, and CmdMutex is waited on
            // second. Both stay held for the whole exchange, which can last up to about eleven
            // seconds.
            lock (this.CmdMemory)
            {
                try
                {
                    // After 1000 ms the call gives up with errLinkBusy; the mutex was not
                    // acquired, so nothing is released here.
                    if (!this.CmdMutex.WaitOne(1000))
                    {
                        return KsError.errLinkBusy;
                    }
                }
                catch
                {
                    // Any exception from waiting on the mutex is reported as the subsystem not
                    // running.
                    return KsError.errSubsystemNotRunning;
                }

                try
                {
                    // data holds the four bytes of the request code and is later reused as the
                    // four-byte read buffer for every field.
                    byte[] data = BitConverter.GetBytes(65573);
                    // Zeroing the whole block first means bytes left by an earlier reply cannot be
                    // read as part of this one; offset 4 stays 0 unless the responder writes it.
                    byte[] clr = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(clr, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, data.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The acknowledgement is reset before the request is signalled, so a leftover
                    // signal from a previous exchange cannot satisfy the wait below.
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // On timeout the held mutex is released and the caller's objects are left
                    // untouched.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        this.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    if (Status != null)
                    {
                        // Header layout: bytes 8, 12, 16, 20 and 24 hold state, requested state,
                        // slave count, IO count and axis count as 32-bit values.
                        CmdMemory.Seek(8, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Status.State = (EthercatState)BitConverter.ToInt32(data, 0);
                        CmdMemory.Seek(12, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Status.RequestedState = (EthercatState)BitConverter.ToInt32(data, 0);
                        CmdMemory.Seek(16, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Status.SlaveCount = BitConverter.ToInt32(data, 0);
                        CmdMemory.Seek(20, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Status.IOCount = BitConverter.ToInt32(data, 0);
                        CmdMemory.Seek(24, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Status.AxesCount = BitConverter.ToInt32(data, 0);

                        // Per-slave states start at word 7, so slave 0 is at byte 28 and slave 1
                        // at byte 32. With a count of zero or less, SlaveStates is not assigned.
                        if (Status.SlaveCount > 0)
                        {
                            Status.SlaveStates = new EthercatState[Status.SlaveCount];

                            for (int i = 0; i < Status.SlaveCount; i++)
                            {
                                CmdMemory.Seek((7 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(data, 0, 4);
                                Status.SlaveStates[i] = (EthercatState)BitConverter.ToInt32(data, 0);
                            }
                        }

                        if (Status.IOCount > 0)
                        {
                            // IO states are always read as 256 entries, whatever IOCount is, from
                            // word 263 (byte 1052) to byte 2072; that region begins right after
                            // 256 slave-state slots.
                            Status.IOStates = new EthercatState[256];

                            for (int i = 0; i < 256; i++)
                            {
                                CmdMemory.Seek((263 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(data, 0, 4);
                                Status.IOStates[i] = (EthercatState)BitConverter.ToInt32(data, 0);
                            }
                        }

                        if (Status.AxesCount > 0)
                        {
                            // Axis states are also a fixed 256 entries, from word 519 (byte 2076)
                            // through byte 3096, ending exactly where the diagnostics area starts
                            // at 3100.
                            Status.AxesStates = new Base.AxisState[256];

                            for (int i = 0; i < 256; i++)
                            {
                                CmdMemory.Seek((519 + i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(data, 0, 4);
                                Status.AxesStates[i] = (Base.AxisState)BitConverter.ToInt32(data, 0);
                            }
                        }
                    }

                    if (Diagnostics != null)
                    {
                        // The diagnostics header is six unsigned 32-bit values at bytes 3100 to
                        // 3120, followed by the slave count at 3124.
                        CmdMemory.Seek(3100, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Diagnostics.VendorId = BitConverter.ToUInt32(data, 0);
                        CmdMemory.Seek(3104, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Diagnostics.ProductCode = BitConverter.ToUInt32(data, 0);
                        CmdMemory.Seek(3108, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Diagnostics.RevisionNo = BitConverter.ToUInt32(data, 0);
                        CmdMemory.Seek(3112, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Diagnostics.SerialNo = BitConverter.ToUInt32(data, 0);
                        CmdMemory.Seek(3116, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Diagnostics.CyclicPacketLost = BitConverter.ToUInt32(data, 0);
                        CmdMemory.Seek(3120, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, 4);
                        Diagnostics.AcyclicPacketLost = BitConverter.ToUInt32(data, 0);
                        CmdMemory.Seek(3124, SeekOrigin.Begin); // 4 Slave Count
                        CmdMemory.Read(data, 0, 4);
                        int sc = BitConverter.ToInt32(data, 0);
                        // A negative count makes this array creation throw, which the outer catch
                        // turns into errFailed; a count of zero yields an empty array.
                        Diagnostics.Slaves = new SlaveDiagnostics[sc];

                        for (int i = 0; i < sc; i++)
                        {
                            Diagnostics.Slaves[i] = new SlaveDiagnostics();
                            // Each slave record is 51 four-byte words (204 bytes) starting at word
                            // 782, byte 3128, directly after the count; slave 1's record begins at
                            // byte 3332. Its first two bytes are the fixed address.
                            CmdMemory.Seek((782 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 2);
                            Diagnostics.Slaves[i].FixedAddress = BitConverter.ToUInt16(data, 0);
                            // Type is 64 ASCII bytes starting two bytes into the record; trailing
                            // NUL padding is trimmed off.
                            CmdMemory.Seek((782 + (51 * i)) * 4 + 2, SeekOrigin.Begin);
                            byte[] chr = new byte[64];
                            CmdMemory.Read(chr, 0, 64);
                            Diagnostics.Slaves[i].Type = new string(Encoding.ASCII.GetChars(chr)).Trim('\0');
                            // Word 798 plus 2 bytes is record byte 66, so Name follows the Type
                            // text directly and is decoded the same way.
                            CmdMemory.Seek((798 + (51 * i)) * 4 + 2, SeekOrigin.Begin);
                            CmdMemory.Read(chr, 0, 64);
                            Diagnostics.Slaves[i].Name = new string(Encoding.ASCII.GetChars(chr)).Trim('\0');
                            // From record word 33 onward, each field sits in its own four-byte
                            // word.
                            CmdMemory.Seek((815 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].DeviceType = BitConverter.ToUInt32(data, 0);
                            CmdMemory.Seek((816 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].VendorId = BitConverter.ToUInt32(data, 0);
                            CmdMemory.Seek((817 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].ProductCode = BitConverter.ToUInt32(data, 0);
                            CmdMemory.Seek((818 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].RevisionNo = BitConverter.ToUInt32(data, 0);
                            CmdMemory.Seek((819 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].SerialNo = BitConverter.ToUInt32(data, 0);
                            CmdMemory.Seek((820 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            // One word carries two 16-bit values, mailbox-in in the low half and
                            // mailbox-out in the high half.
                            Diagnostics.Slaves[i].MailboxIn = BitConverter.ToUInt16(data, 0);
                            Diagnostics.Slaves[i].MailboxOut = BitConverter.ToUInt16(data, 2);
                            CmdMemory.Seek((821 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            // Only the first three bytes of this word are used.
                            Diagnostics.Slaves[i].LinkStatus = data[0];
                            Diagnostics.Slaves[i].LinkPreset = data[1];
                            Diagnostics.Slaves[i].Flags = data[2];
                            CmdMemory.Seek((822 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].StationAddress = BitConverter.ToUInt16(data, 0);
                            Diagnostics.Slaves[i].DlStatus = BitConverter.ToUInt16(data, 2);
                            CmdMemory.Seek((823 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].AlStatus = BitConverter.ToUInt16(data, 0);
                            Diagnostics.Slaves[i].AlControl = BitConverter.ToUInt16(data, 2);
                            CmdMemory.Seek((824 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            // The low half is the status code; bytes 2 and 3 are the link
                            // connection status and control.
                            Diagnostics.Slaves[i].AlStatusCode = BitConverter.ToUInt16(data, 0);
                            Diagnostics.Slaves[i].LinkConnStatus = data[2];
                            Diagnostics.Slaves[i].LinkConnControl = data[3];
                            CmdMemory.Seek((825 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            // The four 16-bit port addresses span two consecutive words, two per
                            // word.
                            Diagnostics.Slaves[i].PortAddress = new UInt16[4];
                            Diagnostics.Slaves[i].PortAddress[0] = BitConverter.ToUInt16(data, 0);
                            Diagnostics.Slaves[i].PortAddress[1] = BitConverter.ToUInt16(data, 2);
                            CmdMemory.Seek((826 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].PortAddress[2] = BitConverter.ToUInt16(data, 0);
                            Diagnostics.Slaves[i].PortAddress[3] = BitConverter.ToUInt16(data, 2);
                            CmdMemory.Seek((827 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            // These 4-byte arrays (FrameCrc, PhyCrc, LostLink) are copied byte by
                            // byte from one word each.
                            Diagnostics.Slaves[i].FrameCrc = new Byte[4];
                            Diagnostics.Slaves[i].FrameCrc[0] = data[0];
                            Diagnostics.Slaves[i].FrameCrc[1] = data[1];
                            Diagnostics.Slaves[i].FrameCrc[2] = data[2];
                            Diagnostics.Slaves[i].FrameCrc[3] = data[3];
                            CmdMemory.Seek((828 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].PhyCrc = new Byte[4];
                            Diagnostics.Slaves[i].PhyCrc[0] = data[0];
                            Diagnostics.Slaves[i].PhyCrc[1] = data[1];
                            Diagnostics.Slaves[i].PhyCrc[2] = data[2];
                            Diagnostics.Slaves[i].PhyCrc[3] = data[3];
                            CmdMemory.Seek((829 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].LostLink = new Byte[4];
                            Diagnostics.Slaves[i].LostLink[0] = data[0];
                            Diagnostics.Slaves[i].LostLink[1] = data[1];
                            Diagnostics.Slaves[i].LostLink[2] = data[2];
                            Diagnostics.Slaves[i].LostLink[3] = data[3];
                            // This read starts two bytes into word 830, so CyclicWc is taken from
                            // that word's upper 16 bits.
                            CmdMemory.Seek((830 + (51 * i)) * 4 + 2, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].CyclicWc = BitConverter.ToUInt16(data, 0);
                            CmdMemory.Seek((831 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            // Only the lower 16 bits of words 831 and 832 are kept, for NotPresent
                            // and AbnormalState.
                            Diagnostics.Slaves[i].NotPresent = BitConverter.ToUInt16(data, 0);
                            CmdMemory.Seek((832 + (51 * i)) * 4, SeekOrigin.Begin);
                            CmdMemory.Read(data, 0, 4);
                            Diagnostics.Slaves[i].AbnormalState = BitConverter.ToUInt16(data, 0);
                        }
                    }

                    // The result code is read last from offset 4, then the position is returned to
                    // 0 before the mutex is released.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(data, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    this.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(data, 0);
                }
                catch
                {
                    // Any exception while exchanging or parsing releases the mutex and yields
                    // errFailed; fields already copied into the caller's objects stay as written.
                    this.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
    }
}
