/*
 * Sends single-value axis I/O requests to another party through a shared command memory block and
 * returns its reply, and adds async wrappers that run the command-status wait on a thread-pool
 * thread. Each request method follows one sequence: check the subsystem, take the in-process lock
 * on CmdMemory, take CmdMutex, zero the block, write the request fields, set CmdReqEvt, then wait
 * for CmdAckEvt. The request puts a function code at offset 0, Index at 8 and an offset at 12,
 * plus a value at 16 for forces. After the acknowledgement the status is read from offset 4 and
 * any returned value from offset 16. CmdMemory, CmdMutex and both events are shared by all these
 * methods, so once the mutex is acquired each exit path releases it.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api
    {

        #region Non Timed Versions

        #region OutputData

        /// <inheritdoc/>
        public KsReturn<uint> ReadAxisOutputDWord(int Index, int ByteOffset)
        {
            // Reads one 32-bit value for an axis through a full request and acknowledge exchange.
            // The subsystem check comes first, so a stopped subsystem yields
            // errSubsystemNotRunning without touching the shared block or its mutex.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);

            // The C# lock serializes callers inside this process, and CmdMutex below is a separate
            // wait handle; both are held while the block is being written and read.
            lock (CmdMemory)
            {
                // Waits at most 1000 ms for CmdMutex. On timeout errTimeout is returned, and
                // nothing is released because the mutex was never acquired.
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<uint>(KsError.errTimeout);
                }
                // From here on the mutex is owned, so every return below is preceded by
                // ReleaseMutex. Any exception inside, for example from a stream read or write, is
                // turned into errWrongParameter instead of being rethrown.
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctReadAxisOutputDWord);
                    // APISMemSize zero bytes first overwrite the whole block. Fields this command
                    // does not write, such as the status at offset 4 and the value at offset 16,
                    // then start as zero instead of holding the previous command's bytes.
                    byte[] EmptyBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The function code goes at offset 0 as a 4-byte int, Index at 8 and
                    // ByteOffset at 12. Offsets 4 and 16 stay zero for the reply.
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // A zero-timeout wait on the acknowledgement event happens before the request
                    // is raised. If that event resets when waited on, this consumes a leftover
                    // signal so the wait below can only succeed on a new reply.
                    CmdAckEvt.WaitOne(0);
                    // Setting CmdReqEvt hands the prepared block to the other side. This must come
                    // after every field is written.
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }

                    // Read Status
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // Buffer still holds the four bytes of ByteOffset, so it is reused as a 4-byte
                    // array to receive the value at offset 16.
                    CmdMemory.Read(Buffer, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] LocalStatus = new byte[4];
                    // The status is read separately from offset 4 into its own array, so the value
                    // already in Buffer is kept.
                    CmdMemory.Read(LocalStatus, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The status is cast to KsError and the value is decoded with BitConverter in
                    // machine byte order. Both are returned as read, even when the status reports
                    // an error.
                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(LocalStatus, 0), BitConverter.ToUInt32(Buffer, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<uint>(KsError.errWrongParameter);
                }
            }
        }


        /// <inheritdoc/>
        public KsError ForceAxisInputBit(int Index, int BitOffset, bool Value)
        {
            // Forces one input bit of an axis. The exchange is the same as for the reads, but only
            // a status comes back.
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errTimeout;
                }
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctForceAxisInputBit);
                    byte[] EmptyBuffer = new byte[APISMemSize];
                    // The bool goes into the block as a 4-byte int, 1 for true and 0 for false,
                    // written at offset 16.
                    int BoolVal = 0;
                    if (Value)
                        BoolVal = 1;

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(BitOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(BoolVal);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // This clears any stale acknowledgement before the request is signalled, as in
                    // the other methods.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Read Status
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Buffer holds the four bytes of BoolVal at this point, so it is large enough
                    // to receive the status from offset 4.
                    CmdMemory.Read(Buffer, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The int at offset 4 is the whole result, cast straight to KsError.
                    return (KsError)BitConverter.ToInt32(Buffer, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    // Releasing here keeps the mutex from staying owned after a failed stream
                    // operation.
                    return KsError.errWrongParameter;
                }
            }
        }


        /// <inheritdoc/>
        public KsError ForceAxisInputByte(int Index, int ByteOffset, byte Value)
        {
            // Forces one input byte of an axis. The layout matches ForceAxisInputBit, with
            // ByteOffset at 12 and the byte value at 16.
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errTimeout;
                }
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctForceAxisInputByte);
                    byte[] EmptyBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The number of bytes written at offset 16 is whatever length
                    // BitConverter.GetBytes returns for Value, because Buffer.Length is used as
                    // the count.
                    Buffer = BitConverter.GetBytes(Value);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Read Status
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // A fresh 4-byte array receives the status, so the read does not depend on the
                    // length of the encoded Value left in Buffer.
                    Buffer = new byte[4];
                    CmdMemory.Read(Buffer, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The status is the only result returned, and nothing is read from offset 16.
                    return (KsError)BitConverter.ToInt32(Buffer, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errWrongParameter;
                }
            }
        }


        /// <inheritdoc/>
        public KsError ForceAxisInputWord(int Index, int ByteOffset, ushort Value)
        {
            // Forces a 16-bit input word of an axis through the same exchange.
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errTimeout;
                }
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctForceAxisInputWord);
                    byte[] EmptyBuffer = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // A ushort encodes to 2 bytes, so only offsets 16 and 17 get the value.
                    // Offsets 18 and 19 keep the zeros from the clearing step.
                    Buffer = BitConverter.GetBytes(Value);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Read Status
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // The 2-byte Buffer holding the word is too short for the 4-byte status read,
                    // so a new array is allocated.
                    Buffer = new byte[4];
                    CmdMemory.Read(Buffer, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The status read from offset 4 is returned as a KsError.
                    return (KsError)BitConverter.ToInt32(Buffer, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errWrongParameter;
                }
            }
        }


        /// <inheritdoc/>
        public KsError ForceAxisInputDWord(int Index, int ByteOffset, uint Value)
        {
            // Forces a 32-bit input value of an axis through the same exchange.
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errTimeout;
                }
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctForceAxisInputDWord);
                    byte[] EmptyBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // A uint encodes to exactly 4 bytes, filling offsets 16 to 19.
                    Buffer = BitConverter.GetBytes(Value);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Read Status
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Buffer already has 4 bytes from the encoded uint, so it can be reused for
                    // the status without reallocating.
                    CmdMemory.Read(Buffer, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(Buffer, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    // As elsewhere, any exception in the exchange is reported as errWrongParameter
                    // after the mutex is released.
                    return KsError.errWrongParameter;
                }
            }
        }
        #endregion

        #region Input Data
        //Input
        /// <inheritdoc/>
        public KsReturn<bool> ReadAxisInputBit(int Index, int BitOffset)
        {
            // Reads one input bit of an axis. The request carries Index and BitOffset, and the
            // reply value comes back as an int at offset 16.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<bool>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<bool>(KsError.errTimeout);
                }
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctReadAxisInputBit);
                    byte[] EmptyBuffer = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(BitOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // This clears a pending acknowledgement so the wait below only ends on this
                    // request's reply.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<bool>(KsError.errTimeout);
                    }

                    // Read Status
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The four bytes at offset 16 are read into the array that held BitOffset.
                    CmdMemory.Read(Buffer, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] LocalStatus = new byte[4];
                    CmdMemory.Read(LocalStatus, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // Only an int equal to 1 becomes true. A 0, or any other value such as 2,
                    // becomes false.
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(LocalStatus, 0), BitConverter.ToInt32(Buffer, 0) == 1);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<bool>(KsError.errWrongParameter);
                }
            }
        }


        /// <inheritdoc/>
        public KsReturn<byte> ReadAxisInputByte(int Index, int ByteOffset)
        {
            // Reads one input byte of an axis. The request is the same as for the word and dword
            // reads, with only the function code differing.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<byte>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<byte>(KsError.errTimeout);
                }
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctReadAxisInputByte);
                    byte[] EmptyBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<byte>(KsError.errTimeout);
                    }

                    // Read Status
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // Four bytes are read from offset 16 even though only one is used.
                    CmdMemory.Read(Buffer, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] LocalStatus = new byte[4];
                    CmdMemory.Read(LocalStatus, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // Only the first of the four bytes read from offset 16 is returned. For
                    // example, bytes 0x7F 0x00 0x00 0x00 yield 0x7F.
                    return new KsReturn<byte>((KsError)BitConverter.ToInt32(LocalStatus, 0), Buffer[0]);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<byte>(KsError.errWrongParameter);
                }
            }
        }


        /// <inheritdoc/>
        public KsReturn<ushort> ReadAxisInputWord(int Index, int ByteOffset)
        {
            // Reads a 16-bit input word of an axis by the same request and acknowledge exchange.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<ushort>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<ushort>(KsError.errTimeout);
                }
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctReadAxisInputWord);
                    byte[] EmptyBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<ushort>(KsError.errTimeout);
                    }

                    // Read Status
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The read fills the 4-byte array that held ByteOffset with the reply area at
                    // offset 16.
                    CmdMemory.Read(Buffer, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] LocalStatus = new byte[4];
                    CmdMemory.Read(LocalStatus, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // ToUInt16 uses only the first two of the four bytes read. On a little-endian
                    // machine, bytes 0x34 0x12 give 0x1234, and the upper two bytes are ignored.
                    return new KsReturn<ushort>((KsError)BitConverter.ToInt32(LocalStatus, 0), BitConverter.ToUInt16(Buffer, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<ushort>(KsError.errWrongParameter);
                }
            }
        }


        /// <inheritdoc/>
        public KsReturn<uint> ReadAxisInputDWord(int Index, int ByteOffset)
        {
            // Reads a 32-bit input value of an axis. It matches ReadAxisOutputDWord except for the
            // function code sent at offset 0.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<uint>(KsError.errTimeout);
                }
                try
                {
                    //Signal J2I
                    //=========================================
                    byte[] Buffer = BitConverter.GetBytes((int)KsFunctions.fctReadAxisInputDWord);
                    byte[] EmptyBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(EmptyBuffer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Buffer, 0, Buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    //Wait for J2I
                    //=========================================
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }

                    // Read Status
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // All four bytes at offset 16 are read, since the whole reply field is the
                    // result.
                    CmdMemory.Read(Buffer, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] LocalStatus = new byte[4];
                    CmdMemory.Read(LocalStatus, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // Both the status and the full 32-bit value are returned, decoded in machine
                    // byte order.
                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(LocalStatus, 0), BitConverter.ToUInt32(Buffer, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    // A thrown exception yields errWrongParameter with no value, after the mutex
                    // is released.
                    return new KsReturn<uint>(KsError.errWrongParameter);
                }
            }
        }
        #endregion


        #endregion

        #region Timed Versions
        #region OutputData

        #region Wait for Command Bytearray Object
        /// <summary>
        /// Waits on command status asyncronously
        /// </summary>
        /// <param name="Timeout"></param>
        /// <param name="AbortOnTimeout"></param>
        /// <param name="Status"></param>
        public async Task<KsCommandStatus> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus Status)
        {
            // Runs the synchronous WaitForCommand on a thread-pool thread and awaits it with
            // ConfigureAwait(false), so the continuation does not resume on the caller's
            // synchronization context. The call keeps a pool thread busy until WaitForCommand
            // returns.
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }

        /// <summary>
        /// Waits on command status asyncronously
        /// </summary>
        /// <param name="Timeout"></param>
        /// <param name="AbortOnTimeout"></param>
        /// <param name="Status"></param>
        public async Task<KsCommandStatus<byte>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte> Status)
        {
            // This is the same wrapper for a byte-valued command status. Timeout, AbortOnTimeout
            // and Status are passed on unchanged, and the result is whatever WaitForCommand
            // returns for them.
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }

        /// <summary>
        /// Waits on command status asyncronously
        /// </summary>
        /// <param name="Timeout"></param>
        /// <param name="AbortOnTimeout"></param>
        /// <param name="Status"></param>
        public async Task<KsCommandStatus<ushort>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort> Status)
        {
            // This overload covers a ushort-valued status. Overload resolution on the Status type
            // selects the matching WaitForCommand.
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }

        /// <summary>
        /// Waits on command status asyncronously
        /// </summary>
        /// <param name="Timeout"></param>
        /// <param name="AbortOnTimeout"></param>
        /// <param name="Status"></param>
        public async Task<KsCommandStatus<short>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<short> Status)
        {
            // This overload covers a short-valued status and forwards all three arguments
            // unchanged.
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }

        /// <summary>
        /// Waits on command status asyncronously
        /// </summary>
        /// <param name="Timeout"></param>
        /// <param name="AbortOnTimeout"></param>
        /// <param name="Status"></param>
        public async Task<KsCommandStatus<uint>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<uint> Status)
        {
            // This overload covers a uint-valued status. No work is done here beyond scheduling
            // WaitForCommand and awaiting it.
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }

        /// <summary>
        /// Waits on command status asyncronously
        /// </summary>
        /// <param name="Timeout"></param>
        /// <param name="AbortOnTimeout"></param>
        /// <param name="Status"></param>
        public async Task<KsCommandStatus<int>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<int> Status)
        {
            // This overload covers an int-valued status. Any exception thrown by WaitForCommand
            // surfaces when the returned task is awaited.
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }

        /// <summary>
        /// Waits on command status asyncronously
        /// </summary>
        /// <param name="Timeout"></param>
        /// <param name="AbortOnTimeout"></param>
        /// <param name="Status"></param>
        public async Task<KsCommandStatus<ulong>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<ulong> Status)
        {
            // This overload covers a ulong-valued status and completes when WaitForCommand returns
            // on its pool thread.
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        #endregion
        #endregion
        #endregion
    }
}
