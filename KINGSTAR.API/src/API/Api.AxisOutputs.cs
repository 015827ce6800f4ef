/*
 * Sends per-axis output commands to another side through a shared command block, CmdMemory, and
 * returns that side's reply as a KsError. Every method except GetAxisBuffers uses the same
 * handshake. It checks that the subsystem is running, locks CmdMemory and then takes CmdMutex, and
 * zeroes the block. It then writes a command code at offset 0, the axis Index at offset 8 and
 * arguments from offset 12 on. Finally it resets CmdAckEvt, sets CmdReqEvt, waits for the
 * acknowledgement and reads the result code from offset 4. CmdMemory, CmdMutex, CmdAckEvt,
 * CmdReqEvt and APISMemSize are shared with the rest of the Api class, so any new command must
 * hold both locks for the whole exchange and release CmdMutex on every exit inside them.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Principal;

using RennoLix.RTX64;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;         //  RTSharedMemory
using System.Runtime.CompilerServices;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api : IApi
    {
        /// <summary>
        /// Sends command code 0x10061 with the axis Index and a 16-bit Value, then returns the
        /// result code read back from offset 4. The methods below repeat these steps, so the
        /// reasons for each step are given once here.
        /// </summary>
        public KsError WriteAxisTouchProbeControl(int Index, ushort Value)
        {

            // Checked before any lock is taken, so a stopped subsystem returns
            // errSubsystemNotRunning at once without waiting on CmdMutex or touching the shared
            // block.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            // The monitor on CmdMemory serializes threads of this process. The stream has one
            // shared position, and Seek and Write calls from two threads would interleave.
            // CmdMutex is waited on only inside this monitor.
            lock (CmdMemory)
            {

                // Waits at most 1000 ms for the second lock. On timeout it returns errLinkBusy
                // before anything is written, so this path has nothing to release.
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                // From here on CmdMutex is held, so each return inside the try and the catch
                // releases it first.
                try
                {
                    byte[] returnValue1;
                    byte[] zeroarray;

                    // Each method writes its own code at offset 0. The methods before
                    // GetAxisBuffers use 0x10061 to 0x10069, and the offset-based writes after it
                    // use 0x1009C to 0x1009F.
                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10061);

                    // A new array is all zeros. Writing APISMemSize of them clears the whole
                    // block, so bytes left by an earlier, longer command are not read as arguments
                    // of this one.
                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Offset 0 holds the command code as four bytes in the machine's byte order.
                    // Offset 4 stays zero here and is where the reply's result code is read from
                    // later.
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Index is sent as given, with no range check in this code, so an out-of-range
                    // Index reaches the other side unchanged.
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // A ushort yields two bytes, which fill offsets 12 and 13; offsets 14 and 15
                    // stay zero from the clearing step.
                    returnValue1 = BitConverter.GetBytes((ushort)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    // Every access below is preceded by its own Seek, so these methods do not
                    // depend on the position left here.
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Reset comes before Set so that an acknowledgement still signalled from an
                    // earlier exchange cannot end the wait below before the other side has handled
                    // this request.
                    CmdAckEvt.Reset();
                    // Setting the request event tells the other side the block is ready, so every
                    // field must be written before this line.
                    CmdReqEvt.Set();

                    // Waits up to 10000 ms. On timeout it releases CmdMutex and returns errTimeout
                    // without reading offset 4, since no reply is known to be there.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // Offset 4 is read only after the acknowledgement, when the other side has
                    // written its result code there.
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    // A new four-byte buffer is needed because returnValue1 holds only the two
                    // bytes of the ushort and could not take a four-byte read.
                    returnValue1 = new byte[4];
                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // CmdMutex is released only after the result is copied out, so no other holder
                    // of the mutex can overwrite the block between the acknowledgement and the
                    // read.
                    CmdMutex.ReleaseMutex();

                    // The four bytes at offset 4 are read as an int and cast straight to KsError,
                    // so whatever code the other side wrote, success or error, is returned
                    // unchanged.
                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    // Any exception from the stream calls or conversions ends here with its cause
                    // discarded. Without this release CmdMutex would stay held, and other callers
                    // waiting on it would time out with errLinkBusy.
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Same handshake with command code 0x10062, carrying an axis Index and a byte Value.
        /// </summary>
        public KsError WriteAxisMop(int Index, byte Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10062);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The byte is widened to UInt16. On a little-endian machine Value 3 becomes
                    // bytes 03 00 at offsets 12 and 13, and since 14 and 15 are already zero, a
                    // four-byte read at 12 also gives 3.
                    returnValue1 = BitConverter.GetBytes((UInt16)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    // A new buffer is allocated because the widened value left only two bytes in
                    // returnValue1.
                    returnValue1 = new byte[4];
                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Reads instead of writing: it sends command code 0x10063 with only the axis Index. It
        /// then takes a 32-bit value from offset 12 and the result code from offset 4 of the reply,
        /// and returns both in a KsReturn&lt;uint&gt;.
        /// </summary>
        public KsReturn<uint> ReadAxisOutputs(int Index)
        {

            if (!SubsystemIsRunningInt(false).Value)
            {
                // Early failures pass only the error code to KsReturn.
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);
            }

            lock (CmdMemory)
            {

                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<uint>(KsError.errLinkBusy);
                }

                try
                {
                    byte[] returnValue1;
                    byte[] returnValue2;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10063);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    // Only Index is written, so offset 12 is still zero when the request is sent.
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }
                    // On the request offset 12 held zero, so whatever is read here was put there
                    // by the other side before it acknowledged.
                    CmdMemory.Seek(12, SeekOrigin.Begin);

                    // Reuses returnValue1, which still holds the four bytes of Index, as the read
                    // buffer; its length matches the four bytes read.
                    CmdMemory.Read(returnValue1, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    // A separate buffer keeps the result code apart from the value already read
                    // into returnValue1.
                    returnValue2 = new byte[4];

                    CmdMemory.Read(returnValue2, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // The value is returned with the result code whatever that code is, so callers
                    // should check the error before trusting the value.
                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(returnValue2, 0), BitConverter.ToUInt32(returnValue1, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<uint>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same handshake with command code 0x10064 and an unsigned 32-bit Value at offset 12.
        /// </summary>
        public KsError WriteAxisOutputs(int Index, uint Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10064);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((uint)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    // returnValue1 already holds four bytes from the uint, so it is reused for the
                    // result instead of allocating a new buffer.
                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Command code 0x10065 with a signed 32-bit Value at offset 12. Negative values are sent
        /// as their two's-complement bytes, for example -1 as FF FF FF FF.
        /// </summary>
        public KsError WriteAxisProfileVelocity(int Index, int Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10065);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Command code 0x10066, with the same layout as WriteAxisProfileVelocity: Index at 8 and a
        /// signed 32-bit Value at 12.
        /// </summary>
        public KsError WriteAxisProfileAcceleration(int Index, int Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10066);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Command code 0x10067, with the same layout: Index at 8 and a signed 32-bit Value at 12,
        /// read back through the same four-byte buffer.
        /// </summary>
        public KsError WriteAxisProfileDeceleration(int Index, int Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10067);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Command code 0x10068 with Index at 8 and an unsigned 32-bit Value at 12. Apart from the
        /// code, the body matches WriteAxisOutputs.
        /// </summary>
        public KsError WriteAxisCustomOutput1(int Index, uint Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10068);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((uint)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Command code 0x10069, otherwise identical to WriteAxisCustomOutput1.
        /// </summary>
        public KsError WriteAxisCustomOutput2(int Index, uint Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x10069);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((uint)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Returns errWrongEnvironment at once, without the subsystem check, the locks or any
        /// access to the shared block.
        /// </summary>
        public KsError GetAxisBuffers(int Index)
        {
            return KsError.errWrongEnvironment;
        }

        /// <summary>
        /// Command code 0x1009C with three four-byte arguments: Index at 8, BitOffset at 12 and the
        /// bit value at 16 as 0 or 1. For Index 2, BitOffset 5 and Value true, the block holds 2, 5
        /// and 1 at those offsets.
        /// </summary>
        public KsError WriteAxisOutputBit(int Index, int BitOffset, bool Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x1009C);

                    // The bool is sent as a four-byte int so the third slot has the same width as
                    // the others; false leaves 0.
                    int valu = 0;

                    if (Value == true)
                    {
                        valu = 1;
                    }

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // BitOffset is sent unchecked, so any range limit is up to the receiving side.
                    returnValue1 = BitConverter.GetBytes((int)BitOffset);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)valu);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    // returnValue1 holds the four bytes of valu, so it can take the result without
                    // a new buffer.
                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Command code 0x1009D with Index at 8, ByteOffset at 12 and the byte Value at 16.
        /// </summary>
        public KsError WriteAxisOutputByte(int Index, int ByteOffset, byte Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x1009D);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)ByteOffset);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // As in WriteAxisMop, the byte is widened to UInt16 and fills offsets 16 and
                    // 17. On a little-endian machine Value 0xAB gives AB 00, and offsets 18 and 19
                    // stay zero.
                    returnValue1 = BitConverter.GetBytes((UInt16)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    // The two-byte buffer from the UInt16 cannot take a four-byte read, so a new
                    // array is allocated.
                    returnValue1 = new byte[4];
                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Command code 0x1009E with Index at 8, ByteOffset at 12 and a 16-bit Value at offsets 16
        /// and 17.
        /// </summary>
        public KsError WriteAxisOutputWord(int Index, int ByteOffset, ushort Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x1009E);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)ByteOffset);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((UInt16)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    // Like WriteAxisOutputByte, this needs a fresh buffer because returnValue1
                    // holds only the two bytes of the UInt16.
                    returnValue1 = new byte[4];
                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Command code 0x1009F with Index at 8, ByteOffset at 12 and a 32-bit Value filling
        /// offsets 16 to 19.
        /// </summary>
        public KsError WriteAxisOutputDWord(int Index, int ByteOffset, uint Value)
        {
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
                    byte[] returnValue1;
                    byte[] zeroarray;

                    byte[] UpdateReason = BitConverter.GetBytes((int)0x1009F);

                    zeroarray = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeroarray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(UpdateReason, 0, UpdateReason.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)Index);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((int)ByteOffset);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    returnValue1 = BitConverter.GetBytes((uint)Value);
                    CmdMemory.Write(returnValue1, 0, returnValue1.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);

                    // The buffer holds four bytes from the uint, so it is reused for the result.
                    CmdMemory.Read(returnValue1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(returnValue1, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
    }
}
