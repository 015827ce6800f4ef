/*
 * Each method sends one numbered command (203, 204, 246 or 247) through the shared memory stream
 * KSMSharedMem and copies the reply fields back into its ref parameters. Every call follows the
 * same order: take Subsystem.MemoryLock, check the link, wait up to 1000 ms for hAPIMutex, zero
 * the APISMemSize-byte block at APIOffset, write the command code at +0 and the inputs from +8,
 * reset hAPIAckEvt, set hAPICmdEvt, and wait up to 10000 ms for the acknowledgement. After that,
 * the outputs are read from fixed offsets that follow the inputs, and the mutex is released.
 * Failures are reported through Error with ErrorID 3 (link check failed), 4 (mutex wait timed out
 * or an exception was thrown) or 10 (no acknowledgement).
 */
using System;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class PLCopen : IPLCopen
        {
            /// <summary>
            /// Sends command 203 with the master and slave axis indexes, queue slot, offsets,
            /// scalings, start settings, cam index and buffer mode. It returns the reply's queue
            /// index and status flags through the ref parameters. Inputs occupy +8 to +79 and
            /// outputs +80 to +107, so the two never overlap in the block.
            /// </summary>
            public void CamIn(Int32 Master, Int32 Slave, ref Int32 QueueIndex, bool ContinuousUpdate, Double MasterOffset, Double SlaveOffset, Double MasterScaling, Double SlaveScaling, MC_CamStartMode StartMode, Double StartParameter, MC_Source MasterValueSource, Int32 Cam, MC_BufferMode BufferMode, ref bool InSync, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID, ref bool EndOfProfile )
            {
                // Cleared before anything else, so every early return below leaves InSync false.
                // Busy, Active and the other outputs keep whatever the caller passed in.
                InSync = false;

                // Serializes threads of this process on the shared stream, whose Seek/Write pairs
                // must not interleave. The mutex below is still taken inside this lock.
                lock (Subsystem.MemoryLock)
                {
                    // When the link check fails, the method returns before the mutex is taken, so
                    // there is nothing to release.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    // Waits at most one second. On timeout the method returns without releasing,
                    // because the mutex is not owned.
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    try
                    {
                        byte[] CommandBytes = new byte[sizeof(int)];
                        // BitConverter produces the machine's byte order; the reader of the block
                        // must use the same order.
                        CommandBytes = BitConverter.GetBytes(203);

                        byte[] TranslateBytes = new byte[4]; // 32bit integer.
                        byte[] Translate8Bytes = new byte[8]; // Double (64 bit).

                        // A fresh zeroed buffer the size of the whole block. Writing it wipes the
                        // previous command's inputs and outputs, so any slot this call does not
                        // write reads as 0.
                        byte[] NullBytes = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(NullBytes, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // The command code takes bytes 0 to 3. Bytes 4 to 7 stay zero from the
                        // clear, and inputs start at +8.
                        KSMSharedMem.Write(CommandBytes, 0, CommandBytes.Length); // Cam in function code.

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        TranslateBytes = BitConverter.GetBytes(Master); // Master axis index.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        TranslateBytes = BitConverter.GetBytes(Slave); // Slave axis index.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // The caller's queue slot goes out at +16. The same slot is read back
                        // after the acknowledgement, so the reply can replace the caller's value.
                        TranslateBytes = BitConverter.GetBytes(QueueIndex); // Index of Queue slot.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        // BitConverter.GetBytes(bool) returns a single byte, 1 for true or 0 for
                        // false. Only byte +20 is written, and +21 to +23 stay zero from the
                        // clear, so the slot reads as a 32-bit 0 or 1.
                        TranslateBytes = BitConverter.GetBytes(ContinuousUpdate); // Continuous Update flag.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        // Doubles take 8 bytes each, so MasterOffset fills +24 to +31 and the next
                        // value starts at +32. The same 8-byte step applies through SlaveScaling
                        // at +48.
                        Translate8Bytes = BitConverter.GetBytes(MasterOffset); // Offset of Master.
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        Translate8Bytes = BitConverter.GetBytes(SlaveOffset); // Offset of Slave.
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 40, System.IO.SeekOrigin.Begin);
                        Translate8Bytes = BitConverter.GetBytes(MasterScaling); // Scaling of Master.
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 48, System.IO.SeekOrigin.Begin);
                        Translate8Bytes = BitConverter.GetBytes(SlaveScaling); // Scaling of Slave.
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 56, System.IO.SeekOrigin.Begin);
                        // Enums are cast to Int32, so the numeric value of MC_CamStartMode goes
                        // out in 4 bytes, not its name.
                        TranslateBytes = BitConverter.GetBytes((Int32)StartMode); // Start Mode enum value.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 60, System.IO.SeekOrigin.Begin);
                        // StartParameter is a double at +60, filling +60 to +67. That is why the
                        // next field sits at +68 and not at +64.
                        Translate8Bytes = BitConverter.GetBytes(StartParameter); // Cam profile Start parameter.
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 68, System.IO.SeekOrigin.Begin);
                        TranslateBytes = BitConverter.GetBytes((Int32)MasterValueSource); // Master source enum value.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 72, System.IO.SeekOrigin.Begin);
                        TranslateBytes = BitConverter.GetBytes(Cam); // Cam index.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 76, System.IO.SeekOrigin.Begin);
                        // The last input ends at +79, just before the first output slot at +80.
                        TranslateBytes = BitConverter.GetBytes((Int32)BufferMode); // Buffer mode flag enum.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        //================================================================================

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // The acknowledgement event is reset before the command event is set. This
                        // way a signal left over from an earlier exchange cannot be taken as the
                        // reply to this one.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Waits at most 10 seconds for the reply. On timeout nothing is read back,
                        // and the outputs keep their prior values apart from Error and ErrorID.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            // The mutex is released by hand on every exit path inside the try,
                            // because there is no finally block.
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // The reply's queue slot is read first. For example, if 5 was sent at +16
                        // and the reply holds 7 there, the caller's QueueIndex becomes 7.
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin); // Return the Queue Index value that may have been changed when the command was processed.
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        QueueIndex = BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset + 80, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // Each flag is true only when its 32-bit slot holds exactly 1. Any other
                        // value, including 2 or -1, reads as false.
                        InSync = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 84, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Busy = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 88, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Active = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 92, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        CommandAborted = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 96, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Error = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 100, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // The 32-bit slot is narrowed to UInt16. In the default unchecked context
                        // only the low 16 bits survive, so 65537 would come back as 1.
                        ErrorID = (UInt16)BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset + 104, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // EndOfProfile at +104 is the last output. The reply occupies +80 to +107.
                        EndOfProfile = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin); // Return the Queue Index value that may have been changed when the command was processed.
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        QueueIndex = BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // On success the mutex is released only after every output has been read,
                        // so no other exchange can rewrite the block mid-read.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch (Exception) { }
                    {
                        // Every path through the try returns, so this block runs only after an
                        // exception inside the try has been caught. In that case ErrorID 4 is
                        // reported and the mutex is released.
                        Error = true;
                        ErrorID = 4;

                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Sends command 204 with a single input, the queue slot Index at +8. It reads Done,
            /// Busy, Error and ErrorID from the four 4-byte slots at +12 to +27.
            /// </summary>
            public void CamOut(Int32 Index, ref bool Done, ref bool Busy, ref bool Error, ref UInt16 ErrorID)
            {
                // Done is cleared up front, so each early return below reports it as false.
                Done = false;

                lock (Subsystem.MemoryLock)
                {
                    // Same link check as the other commands. ErrorID 3 is set without touching the
                    // mutex.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    // The one-second wait is shared by all four commands. ErrorID 4 here is the
                    // same code used for a caught exception, so callers cannot tell the two apart.
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    try
                    {
                        byte[] CommandBytes = new byte[sizeof(int)];
                        CommandBytes = BitConverter.GetBytes(204);

                        byte[] TranslateBytes = new byte[4]; // 32bit integer.
                        byte[] Translate8Bytes = new byte[8]; // Double (64 bit).

                        // This zeroes the whole block, including the slots at +12 onward where the
                        // reply is later read.
                        byte[] NullBytes = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(NullBytes, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(CommandBytes, 0, CommandBytes.Length); // Cam out function code.

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        // Here Index is a queue slot, while in CamInfo and CamSimulate the same +8
                        // position carries a cam index. How the value is read depends on the
                        // command code at +0.
                        TranslateBytes = BitConverter.GetBytes(Index); // Index of Queue slot.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        //================================================================================

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Same handshake as the other commands: reset the acknowledgement, then
                        // signal the command.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // A 10-second timeout gives ErrorID 10 and leaves Done false from the
                        // initial reset.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // The outputs start at +12, directly after the single input. This differs
                        // from CamIn, whose status block begins at +80.
                        Done = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Busy = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Error = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // Narrowed to UInt16 the same way as in CamIn.
                        ErrorID = (UInt16)BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Released before returning. This is the only release on the success path.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch (Exception) { }
                    {
                        // Reached only through the caught exception, because the try returns on
                        // every path. An exception reports ErrorID 4.
                        Error = true;
                        ErrorID = 4;

                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Sends command 246 with a cam index and an enable flag. It reads back Valid, InSync,
            /// Busy, Error, ErrorID, RepetitionCount, RowIndex and the slave target position.
            /// </summary>
            public void CamInfo(Int32 Index, bool Enable, ref bool Valid, ref bool Busy, ref bool Error, ref UInt16 ErrorID, ref bool InSync, ref Int32 RepetitionCount, ref Int32 RowIndex, ref Double SlaveTargetPosition)
            {
                // Reset so that a failed call never reports InSync as true. Valid and the counters
                // are not reset.
                InSync = false;

                lock (Subsystem.MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    try
                    {
                        byte[] CommandBytes = new byte[sizeof(int)];
                        // Command code 246 goes into bytes 0 to 3, and the index and flag follow
                        // at +8 and +12.
                        CommandBytes = BitConverter.GetBytes(246);

                        byte[] TranslateBytes = new byte[4]; // 32bit integer.
                        byte[] Translate8Bytes = new byte[8]; // Double (64 bit).

                        byte[] NullBytes = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(NullBytes, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(CommandBytes, 0, CommandBytes.Length); // Cam info function code.

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        TranslateBytes = BitConverter.GetBytes(Index); // Cam index.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // Unlike CamIn's ContinuousUpdate, the flag is written as a full 4-byte
                        // Int32 holding 1 or 0.
                        TranslateBytes = BitConverter.GetBytes(Enable ? 1 : 0); // 1 to enable, 0 to disable.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        //================================================================================

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // On a 10-second timeout the counters and SlaveTargetPosition keep the
                        // caller's values.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // Outputs run in 4-byte steps from +16 to +43. Valid, InSync, Busy and
                        // Error are true only when their slot holds exactly 1.
                        Valid = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        InSync = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Busy = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Error = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset + 36, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // RepetitionCount and RowIndex are returned as raw Int32 values, with no
                        // range check.
                        RepetitionCount = BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset + 40, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        RowIndex = BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset + 44, System.IO.SeekOrigin.Begin);
                        // The 8-byte buffer is used here because the final output is a double at
                        // +44 to +51. Reading it into the 4-byte buffer would lose half of it.
                        KSMSharedMem.Read(Translate8Bytes, 0, 8);
                        SlaveTargetPosition = BitConverter.ToDouble(Translate8Bytes, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Released after the last read, before returning to the caller.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch (Exception) { }
                    {
                        // Runs only after a caught exception. ErrorID 4 is set and the mutex is
                        // released.
                        Error = true;
                        ErrorID = 4;

                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Sends command 247 with a cam index, an enable flag, a master position and the offset
            /// and scaling pairs. It reads back Valid, Busy, Error, ErrorID, the repetition count,
            /// the row index and a slave target position. Unlike CamInfo it returns no InSync flag.
            /// </summary>
            public void CamSimulate(Int32 Index, bool Enable, Double MasterPosition, Double MasterOffset, Double SlaveOffset, Double MasterScaling, Double SlaveScaling, ref bool Valid, ref bool Busy, ref bool Error, ref UInt16 ErrorID, ref Int32 RepetitionCount, ref Int32 RowIndex, ref Double SlaveTargetPosition)
            {
                // Nothing is reset before the lock, so an early return leaves every output except
                // Error and ErrorID as the caller passed it.
                lock (Subsystem.MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    try
                    {
                        byte[] CommandBytes = new byte[sizeof(int)];
                        // Command code 247 goes at +0, followed by 4-byte index and flag slots and
                        // then five 8-byte doubles.
                        CommandBytes = BitConverter.GetBytes(247);

                        byte[] TranslateBytes = new byte[4]; // 32bit integer.
                        byte[] Translate8Bytes = new byte[8]; // Double (64 bit).

                        byte[] NullBytes = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(NullBytes, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(CommandBytes, 0, CommandBytes.Length); // Cam simulate function code.

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        TranslateBytes = BitConverter.GetBytes(Index); // Cam index.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        TranslateBytes = BitConverter.GetBytes(Enable ? 1 : 0); // 1 to enable, 0 to disable.
                        KSMSharedMem.Write(TranslateBytes, 0, TranslateBytes.Length);

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // MasterPosition fills +16 to +23. Each following double advances by 8, so
                        // SlaveScaling ends at +55.
                        Translate8Bytes = BitConverter.GetBytes(MasterPosition);
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        Translate8Bytes = BitConverter.GetBytes(MasterOffset);
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        Translate8Bytes = BitConverter.GetBytes(SlaveOffset);
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 40, System.IO.SeekOrigin.Begin);
                        Translate8Bytes = BitConverter.GetBytes(MasterScaling);
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset + 48, System.IO.SeekOrigin.Begin);
                        // With SlaveScaling ending at +55, the reply area starts at +56.
                        Translate8Bytes = BitConverter.GetBytes(SlaveScaling);
                        KSMSharedMem.Write(Translate8Bytes, 0, Translate8Bytes.Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        //================================================================================

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // A timeout sets ErrorID 10 and releases the mutex. The outputs are not
                        // read.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 56, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // The reply fields use 4-byte slots from +56 to +83. Each flag is true
                        // only for an exact 1.
                        Valid = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 60, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Busy = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 64, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        Error = BitConverter.ToInt32(TranslateBytes, 0) == 1;

                        KSMSharedMem.Seek(APIOffset + 68, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        // For example, a reply value of 70000 at +68 comes back as 4464, because
                        // only the low 16 bits are kept.
                        ErrorID = (UInt16)BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset + 72, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        RepetitionCount = BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset + 76, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(TranslateBytes, 0, 4);
                        RowIndex = BitConverter.ToInt32(TranslateBytes, 0);

                        KSMSharedMem.Seek(APIOffset + 80, System.IO.SeekOrigin.Begin);
                        // The slave target position is the 8-byte double at +80 to +87, the last
                        // field of the reply.
                        KSMSharedMem.Read(Translate8Bytes, 0, 8);
                        SlaveTargetPosition = BitConverter.ToDouble(Translate8Bytes, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // The success path releases the mutex once, after every read.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch (Exception) { }
                    {
                        // Reached only when the try threw. ErrorID 4 is reported and the mutex is
                        // released before returning.
                        Error = true;
                        ErrorID = 4;

                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
        }
    }
}
