/*
 * Sends PLCopen single-axis motion commands (continuous absolute and relative moves, a position
 * preset and an override) through a shared memory block, and returns the status the block holds
 * afterwards through ref parameters. Every method runs the same handshake. It takes MemoryLock,
 * checks the link and waits on hAPIMutex. It then zeroes APISMemSize bytes at APIOffset and writes
 * a command code plus inputs at per-command offsets. Last, it resets the ack event, sets the
 * command event, waits for the ack and reads outputs from the same block. KSMSharedMem, APIOffset
 * and the three wait handles are shared by all four methods, so each call must finish its
 * handshake before another starts.
 */
using System;
using System.IO;
using RennoLix.RTX64.RTAPI.Threading;
using static RennoLix.KINGSTAR.API.API_Timing;

namespace RennoLix.KINGSTAR.API // (KINGSTAR API Release 3.8)
{	
    public partial class Subsystem : IApiSubsystem
    {
        public partial class PLCopen : IPLCopen
        {
            #region PLCopen Single Axis Motion Function Blocks
            /// <summary>
            /// Packs Index, QueueIndex, ContinuousUpdate, Position, EndVelocity, the kinematic
            /// limits, Direction and BufferMode into the PLCopen_MoveContiAbs_APISMem layout,
            /// signals the command, and after the ack copies QueueIndex and six status outputs back
            /// to the caller. Failures before the ack are reported only through Error and ErrorID:
            /// mcWrongEnvironment for a bad link, mcLinkBusy for a mutex timeout or an exception,
            /// mcTimeout for a missing ack.
            /// </summary>
            public void MoveContinuousAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, double Position, double EndVelocity, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref bool InEndVelocity, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID)
            {
                // Set before the lock so every early return reports false; Busy, Active and
                // CommandAborted are not touched on those paths and keep whatever the caller
                // passed in.
                InEndVelocity = false; // initialize return parameters

                // The lock is held through the whole handshake, including the ack wait, so a slow
                // peer can hold other callers for up to FBCallTimeoutInterval plus
                // AckTimeoutInterval.
                lock (MemoryLock) // make sure just one command is executing at a time
                {
                    // Checked before the mutex wait so a bad link fails at once with
                    // mcWrongEnvironment instead of waiting out FBCallTimeoutInterval.
                    if (!CheckLinkStatus()) { Error = true; ErrorID = (UInt16)MC_Error.mcWrongEnvironment; return; }

                    // The mutex was not acquired on this path, so it is not released; nothing has
                    // been written to the block yet.
                    if (!hAPIMutex.WaitOne(FBCallTimeoutInterval)) { Error = true; ErrorID = (UInt16)MC_Error.mcLinkBusy; return; }

                    // From here every exit (ack timeout, normal return, catch) releases hAPIMutex
                    // exactly once.
                    try
                    {
                        // The command code occupies the first four bytes of the block;
                        // BitConverter uses the machine's byte order, so both sides of the block
                        // must share it.
                        var Command = BitConverter.GetBytes((Int32)KSFunctions.eMC_MoveContinuousAbsolute);
                        // byInt is only ever reassigned from GetBytes of an Int32, so it stays
                        // four bytes long, which the four-byte reads after the ack depend on.
                        var byInt = new byte[4]; // we define this here to improve performance. It would end up being redefined many times below
                        var byDouble = new byte[8]; // ditto
                        var byCleanFuncStatus = new byte[APISMemSize]; // Clean Up Function Status

                        // Zeroing first means any slot this call does not write, and any output
                        // slot not filled in before the ack, reads back as 0, false or ErrorID 0
                        // rather than a value left over from an earlier call.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin); // Clean the current function call status to be all zeroes
                        KSMSharedMem.Write(byCleanFuncStatus, 0, (int)APISMemSize);
                        // Rewind so the command code lands at offset 0 of the block.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        KSMSharedMem.Write(Command, 0, Command.Length);

                        // Each field seeks to its own offset from the layout enum instead of
                        // writing sequentially, so the write order does not matter and any gaps in
                        // the layout are skipped.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToManagerIndex, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        // QueueIndex is in/out: it is written here and read back from the same
                        // slot after the ack.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToQueueIndex, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToContinuousUpdate, SeekOrigin.Begin);
                        // Booleans travel as Int32 1 or 0.
                        byInt = BitConverter.GetBytes((Int32)(ContinuousUpdate ? 1 : 0));
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToPosition, SeekOrigin.Begin);
                        // Doubles take eight bytes each in the block.
                        byDouble = BitConverter.GetBytes(Position);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToEndVelocity, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(EndVelocity);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToVelocity, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToAcceleration, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToDeceleration, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToJerk, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToDirection, SeekOrigin.Begin);
                        // Enums are written as their Int32 value.
                        byInt = BitConverter.GetBytes((Int32)Direction);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToBufferMode, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes((Int32)BufferMode);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        // Leaves the stream at the block base before handing the block over.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Reset before Set so an ack left signaled by an earlier call cannot
                        // satisfy the wait below; with the order reversed, outputs could be read
                        // before they are written.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait until ack with a timeout
                        if (!hAPIAckEvt.WaitOne(AckTimeoutInterval))
                        {
                            // On an ack timeout QueueIndex and the status flags are not read, so
                            // they keep the values from before this call; InEndVelocity stays
                            // false.
                            Error = true;
                            ErrorID = (UInt16)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // Outputs are read only after the ack, from the same block the inputs were
                        // written to.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToQueueIndex, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        QueueIndex = (BitConverter.ToInt32(byInt, 0));

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToInEndVelocity, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        // Only exactly 1 counts as true; a stored 2 or -1 reads as false.
                        InEndVelocity = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToBusy, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Busy = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToActive, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Active = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToCommandAborted, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToError, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Error = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiAbs_APISMem.OffsetToErrorID, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        // The Int32 is narrowed to UInt16; in an unchecked context 0x00010005
                        // becomes 5.
                        ErrorID = (UInt16)(BitConverter.ToInt32(byInt, 0));

                        // Rewind so the stream is left at the block base for the next call.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception in the try maps to mcLinkBusy; outputs already read before
                        // the exception, such as QueueIndex, keep their new values.
                        Error = true;
                        ErrorID = (UInt16)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                } // end of lock (MemoryLock)
            }
            /// <summary>
            /// Same handshake as MoveContinuousAbsolute, but uses the PLCopen_MoveContiRel_APISMem
            /// layout, sends Distance in place of Position and has no Direction input.
            /// </summary>
            public void MoveContinuousRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, double Distance, double EndVelocity, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool InEndVelocity, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID)
            {
                // Cleared before the lock so early returns report false.
                InEndVelocity = false; // initialize return parameters

                lock (MemoryLock) // make sure just one command is executing at a time
                {
                    if (!CheckLinkStatus()) { Error = true; ErrorID = (UInt16)MC_Error.mcWrongEnvironment; return; }

                    // Timeout on hAPIMutex returns mcLinkBusy without touching the block or
                    // releasing the mutex.
                    if (!hAPIMutex.WaitOne(FBCallTimeoutInterval)) { Error = true; ErrorID = (UInt16)MC_Error.mcLinkBusy; return; }

                    try
                    {
                        var Command = BitConverter.GetBytes((Int32)KSFunctions.eMC_MoveContinuousRelative);
                        var byInt = new byte[4]; // we define this here to improve performance. It would end up being redefined many times below
                        var byDouble = new byte[8]; // ditto
                        // Fills the whole block with zeros, so the Direction slot, which this
                        // command never writes, reads as 0.
                        var byCleanFuncStatus = new byte[APISMemSize]; // Clean Up Function Status

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin); // Clean the current function call status to be all zeroes
                        KSMSharedMem.Write(byCleanFuncStatus, 0, (int)APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // The stream is at the block base after the rewind above, so the command
                        // code goes to offset 0.
                        KSMSharedMem.Write(Command, 0, Command.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToManagerIndex, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        // Written as input and read back after the ack.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToQueueIndex, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToContinuousUpdate, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes((Int32)(ContinuousUpdate ? 1 : 0));
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        // Distance is written as an eight-byte double at its layout offset.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToDistance, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Distance);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToEndVelocity, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(EndVelocity);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToVelocity, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToAcceleration, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToDeceleration, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToJerk, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        // BufferMode is the last input written; the block is handed over only
                        // after this.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToBufferMode, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes((Int32)BufferMode);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Clears any stale ack before raising the command event.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait until ack with a timeout
                        if (!hAPIAckEvt.WaitOne(AckTimeoutInterval))
                        {
                            // Ack timeout: QueueIndex and status outputs are left as they were;
                            // the mutex is still released.
                            Error = true;
                            ErrorID = (UInt16)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // byInt still holds four bytes from the BufferMode conversion, enough for
                        // this read.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToQueueIndex, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        QueueIndex = (BitConverter.ToInt32(byInt, 0));

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToInEndVelocity, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        // Any value other than exactly 1 reads as false.
                        InEndVelocity = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToBusy, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Busy = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToActive, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Active = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToCommandAborted, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        CommandAborted = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToError, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Error = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_MoveContiRel_APISMem.OffsetToErrorID, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        // Only the low 16 bits survive the narrowing cast.
                        ErrorID = (UInt16)(BitConverter.ToInt32(byInt, 0));

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception maps to mcLinkBusy; outputs read before it keep their new
                        // values.
                        Error = true;
                        ErrorID = (UInt16)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                } // end of lock (MemoryLock)
            }
            /// <summary>
            /// Sends Position with a Relative flag and an ExecutionMode in the
            /// PLCopen_SetPos_APISMem layout, then reads back QueueIndex, Done, Busy, Error and
            /// ErrorID; it follows the same lock, mutex and ack handshake as the move commands.
            /// </summary>
            public void SetPosition(int Index, ref int QueueIndex, double Position, bool Relative, MC_ExecutionMode ExecutionMode, ref bool Done, ref bool Busy, ref bool Error, ref UInt16 ErrorID)
            {
                // Done is cleared before the lock so every early return reports false.
                Done = false; // initialize return parameters

                lock (MemoryLock) // make sure just one command is executing at a time
                {
                    if (!CheckLinkStatus()) { Error = true; ErrorID = (UInt16)MC_Error.mcWrongEnvironment; return; }

                    // On a mutex timeout, Busy and QueueIndex keep the caller's values.
                    if (!hAPIMutex.WaitOne(FBCallTimeoutInterval)) { Error = true; ErrorID = (UInt16)MC_Error.mcLinkBusy; return; }

                    try
                    {
                        var Command = BitConverter.GetBytes((Int32)KSFunctions.eMC_SetPosition);
                        var byInt = new byte[4]; // we define this here to improve performance. It would end up being redefined many times below
                        var byDouble = new byte[8]; // ditto
                        var byCleanFuncStatus = new byte[APISMemSize]; // Clean Up Function Status

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin); // Clean the current function call status to be all zeroes
                        KSMSharedMem.Write(byCleanFuncStatus, 0, (int)APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        KSMSharedMem.Write(Command, 0, Command.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToManagerIndex, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToQueueIndex, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        // Position is written as a double whether Relative is true or false; the
                        // flag below is a separate slot.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToPosition, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(Position);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToRelative, SeekOrigin.Begin);
                        // Relative is sent as 1 or 0.
                        byInt = BitConverter.GetBytes((Int32)(Relative ? 1 : 0));
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToExecutionMode, SeekOrigin.Begin);
                        // ExecutionMode is sent as its Int32 value.
                        byInt = BitConverter.GetBytes((Int32)ExecutionMode);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Stale ack cleared before the command is raised, as in the other methods.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait until ack with a timeout
                        if (!hAPIAckEvt.WaitOne(AckTimeoutInterval))
                        {
                            // QueueIndex, Done and Busy are not updated on an ack timeout.
                            Error = true;
                            ErrorID = (UInt16)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        
                        // Read only after the ack arrives.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToQueueIndex, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        QueueIndex = (BitConverter.ToInt32(byInt, 0));

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToDone, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        // Done is true only when the slot holds exactly 1.
                        Done = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToBusy, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Busy = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToError, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Error = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetPos_APISMem.OffsetToErrorID, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        // Narrowed to UInt16, keeping the low 16 bits.
                        ErrorID = (UInt16)(BitConverter.ToInt32(byInt, 0));

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception inside the try ends here with mcLinkBusy and a single
                        // mutex release.
                        Error = true;
                        ErrorID = (UInt16)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                } // end of lock (MemoryLock)
            }
            /// <summary>
            /// Sends Enable and three scaling factors for one Index in the
            /// PLCopen_SetOverride_APISMem layout and reads back Enabled, Busy, Error and ErrorID;
            /// unlike the other commands it has no QueueIndex in or out.
            /// </summary>
            public void SetOverride(int Index, bool Enable, double VelFactor, double AccFactor, double JerkFactor, ref bool Enabled, ref bool Busy, ref bool Error, ref UInt16 ErrorID)
            {
                // Enabled is cleared before the lock so early returns report false.
                Enabled = false; // initialize return parameters

                lock (MemoryLock) // make sure just one command is executing at a time
                {
                    if (!CheckLinkStatus()) { Error = true; ErrorID = (UInt16)MC_Error.mcWrongEnvironment; return; }

                    // Mutex timeout returns mcLinkBusy before anything is written.
                    if (!hAPIMutex.WaitOne(FBCallTimeoutInterval)) { Error = true; ErrorID = (UInt16)MC_Error.mcLinkBusy; return; }

                    try
                    {
                        var Command = BitConverter.GetBytes((Int32)KSFunctions.eMC_SetOverride);
                        var byInt = new byte[4]; // we define this here to improve performance. It would end up being redefined many times below
                        // Holds an eight-byte buffer for the doubles; each GetBytes call below
                        // replaces it.
                        var byDouble = new byte[8]; // ditto
                        var byCleanFuncStatus = new byte[APISMemSize]; // Clean Up Function Status

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin); // Clean the current function call status to be all zeroes
                        KSMSharedMem.Write(byCleanFuncStatus, 0, (int)APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        KSMSharedMem.Write(Command, 0, Command.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToManagerIndex, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        // Enable is sent as 1 or 0.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToEnable, SeekOrigin.Begin);
                        byInt = BitConverter.GetBytes((Int32)(Enable ? 1 : 0));
                        KSMSharedMem.Write(byInt, 0, byInt.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToVelFactor, SeekOrigin.Begin);
                        // VelFactor, AccFactor and JerkFactor are each written as eight-byte
                        // doubles at their own offsets.
                        byDouble = BitConverter.GetBytes(VelFactor);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToAccFactor, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(AccFactor);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToJerkFactor, SeekOrigin.Begin);
                        byDouble = BitConverter.GetBytes(JerkFactor);
                        KSMSharedMem.Write(byDouble, 0, byDouble.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The ack is reset before the command is raised, so only an ack from this
                        // call ends the wait.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait until ack with a timeout
                        if (!hAPIAckEvt.WaitOne(AckTimeoutInterval))
                        {
                            // On an ack timeout, Enabled stays false and Busy keeps the caller's
                            // value.
                            Error = true;
                            ErrorID = (UInt16)MC_Error.mcTimeout;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // byInt holds four bytes from the Enable conversion, enough for each read
                        // below.
                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToEnabled, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        // Enabled is true only for a stored value of exactly 1.
                        Enabled = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToBusy, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Busy = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToError, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        Error = (BitConverter.ToInt32(byInt, 0) == 1);

                        KSMSharedMem.Seek(APIOffset + (uint)PLCopen_SetOverride_APISMem.OffsetToErrorID, SeekOrigin.Begin);
                        KSMSharedMem.Read(byInt, 0, 4);
                        // The stored Int32 is narrowed to UInt16.
                        ErrorID = (UInt16)(BitConverter.ToInt32(byInt, 0));

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The mutex is released only after all outputs are read, so no other call
                        // can rewrite the block mid-read.
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        // Any exception maps to mcLinkBusy; outputs read before it keep their new
                        // values.
                        Error = true;
                        ErrorID = (UInt16)MC_Error.mcLinkBusy;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                } // end of lock (MemoryLock)
            }
            #endregion
        } // end of public class PLCopen : IPLCopen
    }
}
