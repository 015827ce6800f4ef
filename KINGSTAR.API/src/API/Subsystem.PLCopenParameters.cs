/*
 * Five calls here each run one request/reply exchange through a block of shared memory that starts
 * at APIOffset: reading a numeric or boolean parameter, writing one, and reading a digital input
 * or output. Each call holds MemoryLock and then hAPIMutex, clears APISMemSize bytes, and writes a
 * command code at offset 0 and its arguments at fixed offsets from 8. It then resets hAPIAckEvt,
 * sets hAPICmdEvt and waits up to ten seconds for the acknowledgement. After that it reads status
 * flags, an error code and the result from later offsets in the same block, so request and reply
 * share one buffer and every offset must match what the responder expects. Link, mutex, timeout
 * and stream failures come back to the caller through Error and ErrorID.
 */
using System;
using System.IO;
using System.Text;

using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class PLCopen : IPLCopen
        {
            /// <summary>
            /// Reads one numeric parameter for Index and returns it as a double through Value,
            /// along with Valid, Busy, Error and ErrorID. The request puts Index at +8, Enable at
            /// +12 and ParameterNumber at +16. The reply holds four 4-byte status fields at +20 to
            /// +35, followed by the 8-byte Value at +36.
            /// </summary>
            public void ReadParameter(int Index, bool Enable, MC_AxisParameter ParameterNumber, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref double Value)
            {
                // Valid is cleared first so every early return below reports no valid value; Busy
                // and Value keep whatever the caller passed in on those paths.
                Valid = false;
                // MemoryLock serialises callers within this process, and hAPIMutex below is taken
                // around every use of the shared block. Both are held for the whole exchange, so
                // no other command can rewrite the block between the request and the reply.
                lock (MemoryLock)
                {
                    // If the link check fails, nothing is written to shared memory and the call
                    // ends with mcWrongEnvironment.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }
                    // Waits at most one second for the mutex; on timeout the block is left
                    // untouched and the caller gets mcLinkBusy.
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        // The command code goes at offset 0 as a 4-byte integer; offsets 4 to 7
                        // stay zero from the clear below, and arguments start at offset 8.
                        byte[] apiRTX = BitConverter.GetBytes((int)KSFunctions.eMC_ReadParameter);
                        byte[] iRTX = new byte[4];
                        byte[] lRTX = new byte[8];

                        // Clearing the whole block first means every field this command does not
                        // write reads as zero on the other side, rather than as a value left over
                        // from the previous command.
                        byte[] bkill = new byte[APISMemSize];
                        for (int i = 0; i < APISMemSize; i++) bkill[i] = 0;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bkill, 0, APISMemSize);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(apiRTX, 0, apiRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);
                        // BitConverter uses the machine byte order, so on a little-endian machine
                        // an Index of 5 is written as bytes 05 00 00 00 at offset 8.
                        iRTX = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);
                        // Enable is sent as the integer 1 for true or 0 for false.
                        iRTX = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 16, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes((int)ParameterNumber);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        // The acknowledgement event is reset before the command event is set, so
                        // an acknowledgement left signalled from an earlier exchange cannot be
                        // taken as the reply to this one. Swapping these two lines would let a
                        // fast reply be reset away, and the wait below would then time out.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Waits up to ten seconds for the reply. On timeout the mutex is released
                        // here because the early return skips the release at the end of the try
                        // block, and no reply field is read.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        // Reply fields begin at +20, just past ParameterNumber at +16 to +19, so
                        // they overlap nothing in the request.
                        KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        // Each flag is true only for the exact value 1, so a stored 2 or -1
                        // decodes as false.
                        Valid = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Busy = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Error = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        // The 4-byte code is narrowed to ushort by an explicit cast, which in the
                        // default unchecked context keeps only the low 16 bits; 65537 would become
                        // 1.
                        ErrorID = (ushort)BitConverter.ToInt32(iRTX, 0);
                        KSMSharedMem.Seek((long)APIOffset + 36, SeekOrigin.Begin);
                        // Value is the only 8-byte reply field, read into lRTX and decoded as a
                        // double from offsets +36 to +43.
                        KSMSharedMem.Read(lRTX, 0, 8);
                        Value = BitConverter.ToDouble(lRTX, 0);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        // The mutex is released only after every reply field has been read, so
                        // another command cannot overwrite them mid-read.
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Any exception inside the exchange is reported as mcLinkBusy, and the
                        // mutex is released so it does not block later calls.
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// Same exchange as ReadParameter under a different command code, but the result is a
            /// 4-byte integer at +36 turned into a bool, so only offsets +36 to +39 carry Value.
            /// </summary>
            public void ReadBoolParameter(int Index, bool Enable, MC_AxisParameter ParameterNumber, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool Value)
            {
                // As in ReadParameter, Valid starts false and Busy and Value are left as passed in
                // if the call returns early.
                Valid = false;
                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        byte[] apiRTX = BitConverter.GetBytes((int)KSFunctions.eMC_ReadBoolParameter);
                        byte[] iRTX = new byte[4];
                        // Here lRTX is the block-sized zero buffer used for the clear, not an
                        // 8-byte value holder as in ReadParameter.
                        byte[] lRTX = new byte[APISMemSize];
                        for (int i = 0; i < APISMemSize; i++) lRTX[i] = 0;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(lRTX, 0, APISMemSize);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(apiRTX, 0, apiRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 16, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes((int)ParameterNumber);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        // Same reset-then-set order as ReadParameter, so a stale acknowledgement
                        // cannot satisfy the wait.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Valid = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Busy = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Error = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        ErrorID = (ushort)BitConverter.ToInt32(iRTX, 0);
                        KSMSharedMem.Seek((long)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        // Value follows the same rule as the flags: only a stored 1 gives true.
                        Value = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// Sends a double for ParameterNumber together with ExecutionMode and the caller's
            /// QueueIndex, then reads back QueueIndex, Done, Busy, Error and ErrorID. The request
            /// puts Index at +8, QueueIndex at +12, ParameterNumber at +16, Value at +20 to +27 and
            /// ExecutionMode at +28; the reply starts at +32.
            /// </summary>
            public void WriteParameter(int Index, ref int QueueIndex, MC_AxisParameter ParameterNumber, double Value, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
            {
                // Done starts false so any early return reports the write as not done; QueueIndex
                // keeps the caller's value on those paths.
                Done = false;
                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        byte[] apiRTX = BitConverter.GetBytes((int)KSFunctions.eMC_WriteParameter);
                        byte[] iRTX = new byte[4];
                        // lRTX is reassigned below to the eight bytes of Value, so its initial
                        // contents are never written.
                        byte[] lRTX = new byte[8];
                        byte[] bkill = new byte[APISMemSize];
                        for (int i = 0; i < APISMemSize; i++) bkill[i] = 0;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bkill, 0, APISMemSize);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(apiRTX, 0, apiRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);
                        // QueueIndex is sent and returned through the same slot at +12, and the
                        // responder's reply overwrites it there.
                        iRTX = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 16, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes((int)ParameterNumber);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                        // The 8-byte double takes +20 to +27, which pushes ExecutionMode to +28
                        // and every reply field four bytes later than in WriteBoolParameter.
                        lRTX = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(lRTX, 0, lRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 28, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes((int)ExecutionMode);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        // Reading +12 after the acknowledgement returns whatever the responder
                        // left there; if it did not change the slot, the caller gets its own
                        // QueueIndex back.
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        QueueIndex = BitConverter.ToInt32(iRTX, 0);
                        // The reply puts Done at +32, Busy at +36, Error at +40 and ErrorID at
                        // +44, each 4 bytes. The flags use the same rule as the read methods: only
                        // 1 is true.
                        KSMSharedMem.Seek((long)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Done = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Busy = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Error = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        ErrorID = (ushort)BitConverter.ToInt32(iRTX, 0);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // As in the read methods, any exception becomes mcLinkBusy with the mutex
                        // released.
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// Boolean counterpart of WriteParameter. Value is sent as a 4-byte 1 or 0 at +20, so
            /// ExecutionMode sits at +24 and the reply moves four bytes earlier: Done at +28, Busy
            /// at +32, Error at +36 and ErrorID at +40. QueueIndex is still sent and read back at
            /// +12.
            /// </summary>
            public void WriteBoolParameter(int Index, ref int QueueIndex, MC_AxisParameter ParameterNumber, bool Value, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
            {
                // Done starts false and QueueIndex keeps the caller's value if the call returns
                // before the exchange.
                Done = false;
                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        byte[] apiRTX = BitConverter.GetBytes((int)KSFunctions.eMC_WriteBoolParameter);
                        byte[] iRTX = new byte[4];
                        byte[] lRTX = new byte[APISMemSize];
                        for (int i = 0; i < APISMemSize; i++) lRTX[i] = 0;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(lRTX, 0, APISMemSize);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(apiRTX, 0, apiRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 16, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes((int)ParameterNumber);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                        // true is written as 1 and false as 0, in a 4-byte slot rather than the
                        // eight bytes the double takes in WriteParameter.
                        iRTX = BitConverter.GetBytes(Value ? 1 : 0);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 24, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes((int)ExecutionMode);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        // Reset before set, for the same reason as in ReadParameter.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        QueueIndex = BitConverter.ToInt32(iRTX, 0);
                        // Done at +28 overlaps no request field, because ExecutionMode ends at
                        // +27.
                        KSMSharedMem.Seek((long)APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Done = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Busy = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Error = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        // ErrorID is narrowed to its low 16 bits, as in the other methods.
                        ErrorID = (ushort)BitConverter.ToInt32(iRTX, 0);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// Reads one digital input. The request carries Index at +8, Enable at +12 and
            /// InputNumber at +16 as plain integers. The reply uses the same layout as
            /// ReadBoolParameter: Valid, Busy, Error and ErrorID at +20 to +35, and the input state
            /// at +36.
            /// </summary>
            public void ReadDigitalInput(int Index, bool Enable, int InputNumber, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool Value)
            {
                Valid = false;
                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        byte[] apiRTX = BitConverter.GetBytes((int)KSFunctions.eMC_ReadDigitalInput);
                        byte[] iRTX = new byte[4];
                        byte[] lRTX = new byte[APISMemSize];
                        for (int i = 0; i < APISMemSize; i++) lRTX[i] = 0;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(lRTX, 0, APISMemSize);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(apiRTX, 0, apiRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 16, SeekOrigin.Begin);
                        // This method does no range check on InputNumber before writing it to +16.
                        iRTX = BitConverter.GetBytes(InputNumber);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // The ten-second wait and the mutex release on timeout match the other
                        // methods.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Valid = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Busy = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Error = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        ErrorID = (ushort)BitConverter.ToInt32(iRTX, 0);
                        KSMSharedMem.Seek((long)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        // The input reads true only when the stored integer is exactly 1.
                        Value = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// Counterpart of ReadDigitalInput for an output. Only the command code and the meaning
            /// of the number at +16 differ, and the two methods share their request and reply
            /// offsets.
            /// </summary>
            public void ReadDigitalOutput(int Index, bool Enable, int OutputNumber, ref bool Valid, ref bool Busy, ref bool Error, ref ushort ErrorID, ref bool Value)
            {
                Valid = false;
                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcWrongEnvironment;
                        return;
                    }
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        return;
                    }
                    try
                    {
                        byte[] apiRTX = BitConverter.GetBytes((int)KSFunctions.eMC_ReadDigitalOutput);
                        byte[] iRTX = new byte[4];
                        byte[] lRTX = new byte[APISMemSize];
                        for (int i = 0; i < APISMemSize; i++) lRTX[i] = 0;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(lRTX, 0, APISMemSize);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(apiRTX, 0, apiRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 12, SeekOrigin.Begin);
                        iRTX = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset + 16, SeekOrigin.Begin);
                        // OutputNumber goes into the slot at +16 without a range check, like
                        // InputNumber.
                        iRTX = BitConverter.GetBytes(OutputNumber);
                        KSMSharedMem.Write(iRTX, 0, iRTX.Length);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = (ushort)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        KSMSharedMem.Seek((long)APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Valid = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Busy = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        Error = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        ErrorID = (ushort)BitConverter.ToInt32(iRTX, 0);
                        KSMSharedMem.Seek((long)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(iRTX, 0, 4);
                        // Value reports the output's state, true only for a stored 1.
                        Value = BitConverter.ToInt32(iRTX, 0) == 1;
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Exceptions are mapped to mcLinkBusy here too, with the mutex released.
                        Error = true;
                        ErrorID = (ushort)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }
        }
    }
}
