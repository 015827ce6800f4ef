/*
 * Exchanges axis commands with another party through the shared CmdMemory block. Each method
 * clears the block and writes a command code at offset 0, the axis Index at offset 8 and, for
 * writes, a payload at offset 12. It then raises CmdReqEvt and waits for CmdAckEvt before reading
 * a KsError from offset 4 and, for reads, a reply value from offset 12. Every method checks
 * SubsystemIsRunningInt first, then takes the CmdMemory lock and then CmdMutex, so these methods
 * take turns on the block. Reads return KsReturn<T> carrying both the error and the value, while
 * writes return the bare KsError. The mutex wait is bounded at 1000 ms and the acknowledgement
 * wait at 10000 ms, which map to errLinkBusy and errTimeout.
 */
using System;
using System.IO;

using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api : IApi
    {
        #region class content

        #region Extended Methods
        /// <summary>
        /// Sends command code 0x010054 for axis Index and returns the acknowledged KsError together
        /// with the first two bytes of the reply field at offset 12, read as a ushort.
        /// </summary>
        public KsReturn<ushort> ReadAxisTouchProbeStatus(int Index)
        {
            // Checked before any lock is taken, so a stopped subsystem is reported without
            // touching the shared block or waiting on CmdMutex.
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return new KsReturn<UInt16>(KsError.errSubsystemNotRunning);

            // The monitor lock serializes threads of this process on CmdMemory, and CmdMutex is
            // then taken as well. Every exit after a successful mutex wait releases the mutex
            // before returning.
            lock (CmdMemory)
            {
                // Waits at most 1000 ms. When the mutex is not obtained, the method returns
                // errLinkBusy without having written anything to the block.
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<UInt16>(KsError.errLinkBusy);

                try
                {
                    byte[] tmpVal;
                    // Zero buffer the size of the whole block, used to clear it so that fields
                    // this command does not set hold 0 instead of bytes left by an earlier
                    // command.
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x010054);
                    // The whole block is cleared first, then the 4-byte command code goes to
                    // offset 0 and the 4-byte Index to offset 8. Offsets 4 and 12 stay zero until
                    // the reply fills them.
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)8, SeekOrigin.Begin);
                    // BitConverter.GetBytes(int) yields 4 bytes in the platform's byte order, so
                    // Index fills offsets 8 to 11. The same 4-byte array is reused below as the
                    // read buffer for the reply value.
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    // The acknowledge event is reset before the request is raised. Otherwise a
                    // signal left from an earlier exchange could satisfy the wait below before
                    // this command's reply has been written.
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // Waits up to 10000 ms. On timeout the mutex must be released here, because
                    // this return skips the release further down, and no reply data is read.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt16>(KsError.errTimeout);
                    }

                    // Reply layout: the value at offset 12 and the KsError code at offset 4, both
                    // read as 4 bytes.
                    CmdMemory.Seek((Int64)12, SeekOrigin.Begin);
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)4, SeekOrigin.Begin);
                    byte[] tmpCode = new byte[4];
                    CmdMemory.Read(tmpCode, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    // Released only after both reply fields are copied out, so no other caller can
                    // overwrite the block between the two reads.
                    CmdMutex.ReleaseMutex();

                    // The error code is passed back as read, even when it is not a success code.
                    // The value comes from the first two bytes at offset 12; for example, bytes
                    // 0x34 0x12 0x00 0x00 give 0x1234 on a little-endian machine.
                    return new KsReturn<UInt16>((KsError)BitConverter.ToInt32(tmpCode, (Int32)0), BitConverter.ToUInt16(tmpVal, (Int32)0));
                }
                catch
                {
                    // Any exception during the exchange, such as one thrown by a Seek, Write or
                    // Read on the stream, is reported as errFailed after the mutex is released.
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<UInt16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same request and reply exchange as the 16-bit read, but with command code 0x010055, and
        /// only a single byte of the reply is returned.
        /// </summary>
        public KsReturn<byte> ReadAxisMopDisplay(int Index)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return new KsReturn<byte>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<byte>(KsError.errLinkBusy);

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x010055);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)8, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // Same 10000 ms bound as the other commands. After a timeout, any late reply
                    // left in the block is wiped by the clear step of the next command sent
                    // through these methods.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<byte>(KsError.errTimeout);
                    }

                    CmdMemory.Seek((Int64)12, SeekOrigin.Begin);
                    // Four bytes are read into the 4-byte Index buffer even though only the first
                    // one is used.
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)4, SeekOrigin.Begin);
                    byte[] tmpCode = new byte[4];
                    CmdMemory.Read(tmpCode, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // Only the byte at offset 12 is returned, and bytes 13 to 15 are dropped; for
                    // example, a reply of 0x07 0x01 0x00 0x00 yields 7.
                    return new KsReturn<byte>((KsError)BitConverter.ToInt32(tmpCode, (Int32)0), tmpVal[0]);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<byte>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads a full 32-bit reply for axis Index using command code 0x010056 and returns it with
        /// the acknowledged KsError.
        /// </summary>
        public KsReturn<uint> ReadAxisInputs(int Index)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<uint>(KsError.errLinkBusy);

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x010056);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)8, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }

                    CmdMemory.Seek((Int64)12, SeekOrigin.Begin);
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)4, SeekOrigin.Begin);
                    byte[] tmpCode = new byte[4];
                    CmdMemory.Read(tmpCode, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // ToUInt32 uses all four reply bytes, so unlike the 16-bit and 8-bit reads no
                    // part of offsets 12 to 15 is discarded.
                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(tmpCode, (Int32)0), BitConverter.ToUInt32(tmpVal, (Int32)0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<uint>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Unlike the reads, this command carries a payload: command code 0x010057, Index at 0x08
        /// and the 32-bit Value at 0x0C. Only the KsError from offset 4 is returned.
        /// </summary>
        public KsError ForceAxisInputs(int Index, uint Value)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x010057);
                    // Offsets are written in hex here, 0x08 for Index and 0x0C for Value, which
                    // are the same positions as the decimal 8 and 12 used by the reads.
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x08, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0C, SeekOrigin.Begin);
                    // GetBytes(uint) gives 4 bytes, filling offsets 0x0C to 0x0F completely.
                    tmpVal = BitConverter.GetBytes(Value);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000)) {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek((Int64)0x04, SeekOrigin.Begin);
                    // tmpVal still holds the 4-byte Value array, which is long enough to be reused
                    // for the 4-byte error code.
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // The result is only the error code, and nothing is read back from the payload
                    // field.
                    return (KsError)BitConverter.ToInt32(tmpVal, (Int32)0x0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Identical exchange to ReadAxisInputs except for command code 0x010058. The 32-bit reply
        /// at offset 12 is returned unchanged.
        /// </summary>
        public KsReturn<uint> ReadAxisCustomInput1(int Index)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<uint>(KsError.errLinkBusy);

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x010058);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)8, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }

                    // As in the other reads, the 4-byte Index array serves as the value buffer,
                    // and a separate array is allocated for the error code.
                    CmdMemory.Seek((Int64)12, SeekOrigin.Begin);
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)4, SeekOrigin.Begin);
                    byte[] tmpCode = new byte[4];
                    CmdMemory.Read(tmpCode, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(tmpCode, (Int32)0), BitConverter.ToUInt32(tmpVal, (Int32)0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<uint>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same as ReadAxisCustomInput1 but with command code 0x010059, so the two differ only in
        /// which code the other side receives.
        /// </summary>
        public KsReturn<uint> ReadAxisCustomInput2(int Index)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<uint>(KsError.errLinkBusy);

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x010059);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)8, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // On timeout nothing is read back, and the caller gets errTimeout with no
                    // value.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }

                    CmdMemory.Seek((Int64)12, SeekOrigin.Begin);
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)4, SeekOrigin.Begin);
                    byte[] tmpCode = new byte[4];
                    CmdMemory.Read(tmpCode, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(tmpCode, (Int32)0), BitConverter.ToUInt32(tmpVal, (Int32)0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<uint>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends a 16-bit Value for axis Index under command code 0x01005A and returns the
        /// acknowledged KsError.
        /// </summary>
        public KsError WriteAxisControlWord(int Index, ushort Value)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x01005A);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x08, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0C, SeekOrigin.Begin);
                    // GetBytes(ushort) returns 2 bytes, so only offsets 0x0C and 0x0D are written,
                    // while 0x0E and 0x0F keep the zero from the clear. For example, Value 6
                    // leaves 0x06 0x00 0x00 0x00 on a little-endian machine.
                    tmpVal = BitConverter.GetBytes(Value);
                    CmdMemory.Write(tmpVal, 0, 2);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek((Int64)0x04, SeekOrigin.Begin);
                    // A new 4-byte buffer is required here, because tmpVal is the 2-byte Value
                    // array. Reading 4 bytes into it would throw, and the catch would turn that
                    // into errFailed.
                    tmpVal = new byte[4];
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(tmpVal, (Int32)0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends a signed 32-bit Value with command code 0x01005B, in the same pattern as
        /// ForceAxisInputs but with an int payload.
        /// </summary>
        public KsError WriteAxisTargetPosition(int Index, int Value)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x01005B);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x08, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0C, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Value);
                    // All 4 bytes of the int are written; for example, -1 becomes 0xFF 0xFF 0xFF
                    // 0xFF at 0x0C to 0x0F.
                    CmdMemory.Write(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek((Int64)0x04, SeekOrigin.Begin);
                    // Reusing tmpVal works here because the int array is already 4 bytes long, so
                    // no new buffer is needed as in the 16-bit writers.
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(tmpVal, (Int32)0x0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Same int payload layout as WriteAxisTargetPosition, sent with command code 0x01005C.
        /// </summary>
        public KsError WriteAxisTargetVelocity(int Index, int Value)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x01005C);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x08, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0C, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Value);
                    CmdMemory.Write(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // Beyond any wait for the CmdMemory lock, a caller can block up to about 11
                    // seconds in total: 1000 ms for the mutex plus 10000 ms for the
                    // acknowledgement.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek((Int64)0x04, SeekOrigin.Begin);
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(tmpVal, (Int32)0x0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends a signed 16-bit Value with command code 0x01005D. The layout matches
        /// WriteAxisControlWord except that the payload is a short.
        /// </summary>
        public KsError WriteAxisTargetTorque(int Index, short Value)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x01005D);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x08, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0C, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Value);
                    // The short's two bytes go to 0x0C and 0x0D; for example, -100 is 0x9C 0xFF on
                    // a little-endian machine. The upper half of the field keeps the zero from the
                    // clear rather than carrying the sign.
                    CmdMemory.Write(tmpVal, 0, 2);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek((Int64)0x04, SeekOrigin.Begin);
                    // A fresh 4-byte buffer is needed because the short's byte array is only 2
                    // bytes long.
                    tmpVal = new byte[4];
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(tmpVal, (Int32)0x0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Same short payload exchange as WriteAxisTargetTorque, sent with command code 0x01005E.
        /// </summary>
        public KsError WriteAxisTorqueOffset(int Index, short Value)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x01005E);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x08, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0C, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Value);
                    CmdMemory.Write(tmpVal, 0, 2);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // The acknowledgement wait happens while the CmdMemory lock is still held.
                    // Other threads calling any of these methods therefore stay blocked for up to
                    // the full 10000 ms.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek((Int64)0x04, SeekOrigin.Begin);
                    tmpVal = new byte[4];
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(tmpVal, (Int32)0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Short payload exchange with command code 0x01005F, laid out like WriteAxisTargetTorque.
        /// </summary>
        public KsError WriteAxisMaxTorque(int Index, short Value)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x01005F);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x08, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0C, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Value);
                    CmdMemory.Write(tmpVal, 0, 2);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek((Int64)0x04, SeekOrigin.Begin);
                    tmpVal = new byte[4];
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    // Released before the result is converted, so the mutex is free as soon as the
                    // reply bytes are copied out.
                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(tmpVal, (Int32)0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Short payload exchange with command code 0x010060, the last of the consecutive codes
        /// 0x010054 to 0x010060 used in this file, one per method.
        /// </summary>
        public KsError WriteAxisMaxCurrent(int Index, short Value)
        {
            if (!SubsystemIsRunningInt((Boolean)false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] tmpVal;
                    byte[] tmp = new byte[APISMemSize];

                    tmpVal = BitConverter.GetBytes((UInt32)0x010060);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmp, 0, APISMemSize);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);
                    CmdMemory.Write(tmpVal, (Int32)0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x08, SeekOrigin.Begin);
                    tmpVal = BitConverter.GetBytes(Index);
                    CmdMemory.Write(tmpVal, 0, tmpVal.Length);
                    CmdMemory.Seek((Int64)0x0C, SeekOrigin.Begin);
                    // Same 2-byte write as the other short setters. Changing the type of Value
                    // would also change how many bytes must be written here and whether the buffer
                    // can be reused for the reply.
                    tmpVal = BitConverter.GetBytes(Value);
                    CmdMemory.Write(tmpVal, 0, 2);
                    CmdMemory.Seek((Int64)0x0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek((Int64)0x04, SeekOrigin.Begin);
                    tmpVal = new byte[4];
                    CmdMemory.Read(tmpVal, 0, 4);
                    CmdMemory.Seek((Int64)0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(tmpVal, (Int32)0);
                }
                catch
                {
                    // Exceptions from any step in the try block end here and return errFailed.
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        #endregion
        #endregion
    }
}
