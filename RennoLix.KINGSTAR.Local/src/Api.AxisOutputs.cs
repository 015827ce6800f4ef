/*
 * Sends axis profile and axis output commands to the party that services the shared command block
 * CmdMemory, and waits for its answer. Each command method except GetAxisBuffers works the same
 * way. It checks the subsystem, takes the in-process lock and then CmdMutex, and zeroes the block.
 * It writes the function code at offset 0 and up to three 4-byte argument slots at 8, 12 and 16.
 * It clears CmdAckEvt, raises CmdReqEvt, waits up to ten seconds for the acknowledgement, then
 * reads the error code back from offset 4 and, for reads, the result from offset 16.
 */
using System;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api
    {
        #region AxisProfile
        /// <summary>
        /// Sets the profile acceleration of axis Index to Value and returns the KsError written
        /// back into the block by the servicing side. It also returns errSubsystemNotRunning,
        /// errLinkBusy, errTimeout or errFailed when the exchange cannot complete.
        /// </summary>
        public KsError WriteAxisProfileAcceleration(int Index, int Value)
        {
            // The subsystem check comes before any locking, so a stopped subsystem fails at once
            // and never touches the block or the mutex.
            if (SubsystemIsRunningInt(false).Value == false) return KsError.errSubsystemNotRunning;
            // Threads of this process are serialised on CmdMemory first, so only one of them at a
            // time can be waiting on CmdMutex.
            lock (CmdMemory)
            {
                // A one-second wait for the mutex; if another holder keeps it longer, the call
                // gives up with errLinkBusy and writes nothing.
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] CmdCode;
                    // A fresh array is zero-filled, so writing it over the whole block wipes the
                    // previous command's arguments and results.
                    byte[] bCmd = new byte[APISMemSize];
                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisProfileAcceleration);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // Clearing first means any slot this command does not write reads as zero on
                    // the other side, and a 2-byte value leaves the rest of its 4-byte slot at
                    // zero.
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The function code is written as a 4-byte int in host byte order at offset 0.
                    // Offsets 4 to 7 are left zero here, because that is where the answer's error
                    // code comes back.
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    // First argument slot: the axis index, 4 bytes at offset 8.
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    // Second argument slot: the acceleration value, 4 bytes at offset 12.
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Value);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // A zero-timeout wait takes any acknowledgement still signalled from an
                    // earlier exchange, if the event resets on a successful wait. This is done
                    // before the request is raised, so the wait below only matches an ack for this
                    // command.
                    CmdAckEvt.WaitOne(0);
                    // The request is raised only after every argument is in place, so the
                    // servicing side never sees a half-written block.
                    CmdReqEvt.Set();
                    // Waits up to ten seconds for the servicing side to finish. On timeout the
                    // mutex is released and errTimeout returned, although the command may still be
                    // carried out later.
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // CmdCode still holds the 4 bytes of Value, so it is reused as the buffer for
                    // the 4-byte error code at offset 4.
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(CmdCode, 0, 4);

                    // The stream position is put back at 0 and the mutex released before the code
                    // is returned, so the next caller finds the block free.
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(CmdCode, 0);
                }
                catch
                {
                    // Any exception while using the stream or the events lands here. The mutex is
                    // released and errFailed returned in place of the servicing side's code.
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Same exchange as WriteAxisProfileAcceleration with its own function code: index at
        /// offset 8, deceleration value at offset 12, error code read back from offset 4.
        /// </summary>
        public KsError WriteAxisProfileDeceleration(int Index, int Value)
        {
            if (SubsystemIsRunningInt(false).Value == false) return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];
                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisProfileDeceleration);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Value);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(CmdCode, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(CmdCode, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Writes a raw 32-bit value to the first custom output of axis Index. GetBytes(UInt32)
        /// yields 4 bytes, so the slot at 12 is filled exactly. For example 0xFFFFFFFF goes in as
        /// four 0xFF bytes, with no sign handling.
        /// </summary>
        public KsError WriteAxisCustomOutput1(int Index, UInt32 Value)
        {
            if (SubsystemIsRunningInt(false).Value == false) return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];
                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisCustomOutput1);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Value);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(CmdCode, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(CmdCode, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Identical exchange to WriteAxisCustomOutput1 except for the function code, so the
        /// servicing side tells the two outputs apart only by offset 0.
        /// </summary>
        public KsError WriteAxisCustomOutput2(int Index, UInt32 Value)
        {
            if (SubsystemIsRunningInt(false).Value == false) return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];
                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisCustomOutput2);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Value);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(CmdCode, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(CmdCode, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Always returns errFeatureUnavailable without checking the subsystem or touching the
        /// command block.
        /// </summary>
        public KsError GetAxisBuffers(int Index)
        {
            return KsError.errFeatureUnavailable;
        }
        #endregion
        #region AxisIO
        /// <summary>
        /// Sets one output bit of axis Index. The block carries the index at 8, the bit offset at
        /// 12 and the bit state at 16 as a 4-byte int.
        /// </summary>
        public KsError WriteAxisOutputBit(int Index, int BitOffset, bool Value)
        {
            if (SubsystemIsRunningInt(false).Value == false) return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];
                    // The bool is sent as an int: true becomes 1 and false stays 0, so the slot at
                    // 16 never holds any other value.
                    int iValue = 0;
                    if (Value)
                    {
                        iValue = 1;
                    }

                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisOutputBit);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(BitOffset);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    // Third argument slot at offset 16; the read methods use the same offset for
                    // their result.
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(iValue);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(CmdCode, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(CmdCode, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Writes one output byte of axis Index at ByteOffset: index at 8, offset at 12, value at
        /// 16, error code back at 4.
        /// </summary>
        public KsError WriteAxisOutputByte(int Index, int ByteOffset, byte Value)
        {
            if (SubsystemIsRunningInt(false).Value == false) return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];

                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisOutputByte);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // There is no byte overload of GetBytes, so Value is widened by overload
                    // resolution and writes more than one byte. The value sits in the low byte in
                    // little-endian order, and the extra bytes are zero.
                    CmdCode = BitConverter.GetBytes(Value);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // The last GetBytes call left CmdCode shorter than 4 bytes, so a new 4-byte
                    // buffer is needed. Reading 4 bytes into the shorter array would throw and end
                    // in errFailed.
                    CmdCode = new byte[4];
                    CmdMemory.Read(CmdCode, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(CmdCode, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Writes a 16-bit output word of axis Index at ByteOffset with the same slot layout as
        /// WriteAxisOutputByte.
        /// </summary>
        public KsError WriteAxisOutputWord(int Index, int ByteOffset, UInt16 Value)
        {
            if (SubsystemIsRunningInt(false).Value == false) return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];

                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisOutputWord);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // GetBytes(UInt16) yields 2 bytes, so only offsets 16 and 17 are written.
                    // Offsets 18 and 19 keep the zeros from the initial clear; for example 0x1234
                    // gives the slot 34 12 00 00 on a little-endian host.
                    CmdCode = BitConverter.GetBytes(Value);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // CmdCode is only 2 bytes after the word was written, so a new 4-byte buffer
                    // takes the error code.
                    CmdCode = new byte[4];
                    CmdMemory.Read(CmdCode, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(CmdCode, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Writes a 32-bit output double word of axis Index at ByteOffset: index at 8, offset at
        /// 12, value at 16.
        /// </summary>
        public KsError WriteAxisOutputDWord(int Index, int ByteOffset, UInt32 Value)
        {
            if (SubsystemIsRunningInt(false).Value == false) return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];

                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisOutputDWord);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Value);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Unlike the byte and word writers, CmdCode is already 4 bytes long from the
                    // UInt32 value, so it can hold the error code as it is.
                    CmdMemory.Read(CmdCode, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(CmdCode, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Reads one output bit of axis Index. Only the index and bit offset are sent; the
        /// servicing side writes the bit state at 16 and its error code at 4. Both are returned
        /// together, and the bit is false in the error-only results.
        /// </summary>
        public KsReturn<bool> ReadAxisOutputBit(int Index, int BitOffset)
        {
            if (SubsystemIsRunningInt(false).Value == false) return new KsReturn<bool>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<bool>(KsError.errLinkBusy);
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];
                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctReadAxisOutputBit);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(BitOffset);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<bool>(KsError.errTimeout);
                    }
                    // The result at offset 16 is read into CmdCode, still 4 bytes from BitOffset.
                    // The error code goes into its own buffer, so both survive to the return.
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(CmdCode, 0, 4);
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] CmdErr;
                    CmdErr = new byte[4];
                    CmdMemory.Read(CmdErr, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The bit counts as set only when the 4-byte result equals exactly 1, so 0, 2
                    // or any other value reads as false. The value is returned even when the error
                    // code reports a failure.
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(CmdErr, 0), (BitConverter.ToInt32(CmdCode, 0) == 1));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Reads one output byte of axis Index at ByteOffset with the same request layout as
        /// ReadAxisOutputBit.
        /// </summary>
        public KsReturn<byte> ReadAxisOutputByte(int Index, int ByteOffset)
        {
            if (SubsystemIsRunningInt(false).Value == false) return new KsReturn<byte>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<byte>(KsError.errLinkBusy);
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];
                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctReadAxisOutputByte);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<byte>(KsError.errTimeout);
                    }
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(CmdCode, 0, 4);
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] CmdErr;
                    CmdErr = new byte[4];
                    CmdMemory.Read(CmdErr, 0, 4);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // Only the first byte of the 4-byte result slot is returned. On a
                    // little-endian host, a slot holding 0x00001234 yields 0x34.
                    return new KsReturn<byte>((KsError)BitConverter.ToInt32(CmdErr, 0), CmdCode[0]);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<byte>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Reads a 16-bit output word of axis Index at ByteOffset with the same request layout as
        /// ReadAxisOutputByte.
        /// </summary>
        public KsReturn<UInt16> ReadAxisOutputWord(int Index, int ByteOffset)
        {
            if (SubsystemIsRunningInt(false).Value == false) return new KsReturn<ushort>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<ushort>(KsError.errLinkBusy);
                try
                {
                    byte[] CmdCode;
                    byte[] bCmd = new byte[APISMemSize];
                    CmdCode = BitConverter.GetBytes((int)KsFunctions.fctReadAxisOutputWord);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(bCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(Index);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdCode = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(CmdCode, 0, CmdCode.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<ushort>(KsError.errTimeout);
                    }
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(CmdCode, 0, 4);
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] CmdErr;
                    CmdErr = new byte[4];
                    CmdMemory.Read(CmdErr, 0, 4);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // ToUInt16 takes the first two bytes of the result slot in host byte order,
                    // and the upper two bytes are ignored. For example, bytes 34 12 00 00 give
                    // 0x1234 on a little-endian host.
                    return new KsReturn<ushort>((KsError)BitConverter.ToInt32(CmdErr, 0), BitConverter.ToUInt16(CmdCode, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<ushort>(KsError.errFailed);
                }
            }
        }
        #endregion
    }
}
