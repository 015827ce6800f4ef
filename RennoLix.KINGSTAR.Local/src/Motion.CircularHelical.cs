/*
 * Sends circular and helical motion commands to a separately running subsystem by writing each
 * command into a shared command memory block at fixed byte offsets and then signaling it. Every
 * method runs the same sequence: check that the subsystem is running, validate the point arrays,
 * take the in-process lock on the memory and then the mutex, zero the block, write the command ID
 * and parameters, set the request event, wait for the acknowledge event and read a status back
 * from a fixed offset. The lock, mutex, memory stream and both events are shared through _api, so
 * once the mutex is acquired each exit path has to release it. The three helical commands use one
 * identical layout, while the circular one puts its kinematics where the helical ones keep Depth
 * and Pitch, which shifts every later field by 16 bytes.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        // Motion.
        #region

        public KsCommandStatus MoveCircularAdditive(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            // Check if subsystem is running.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Verify parameters.
            if ((AuxPoint == null) || (EndPoint == null))
                return new KsCommandStatus(KsError.errNullParameter);
            // One count, taken from AuxPoint.Length, describes both points, so the lengths must
            // match. For example, a 2-element AuxPoint with a 3-element EndPoint returns
            // errWrongParameter before any shared state is touched. Empty arrays pass; the command
            // then carries a count of zero and all coordinate slots stay zero.
            if (AuxPoint.Length != EndPoint.Length)
                return new KsCommandStatus(KsError.errWrongParameter);

            // Enter critical section in order to access the shared command I/O memory now.
            lock (_api.CmdMemory)
            {
                // Wait for mutex to get exclusive access to the shared command I/O memory.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                // The mutex is held from here on, so both the timeout return and the catch block
                // release it. Any new return added inside this try must also call ReleaseMutex
                // first.
                try
                {
                    // Specify the command ID.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctMoveCircularAdditive);

                    // Clear entire memory area for command I/O.
                    byte[] empty = new byte[_api.APISMemSize];
                    // The block is zeroed first so that every byte not written below reads as zero
                    // rather than as leftovers from the previous command or its reply. This covers
                    // bytes 4 to 7, unused coordinate slots, and the transition parameter slot
                    // when none is given.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // If this write or any later one throws, for example because the stream cannot
                    // take APISMemSize bytes, the catch block releases the mutex and returns
                    // errFailed.
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);

                    // Specify the command ID.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // BitConverter produces the 4-byte int in the machine's byte order. The reader
                    // on the other side must use that same order for every field.
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Specify parameters.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // Index is a 4-byte int at offset 8, followed by CircMode at 12. Enum
                    // arguments are cast to int so that each takes exactly four bytes.
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CircMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // The count written at 16 is AuxPoint.Length as passed, even when it is above
                    // 3 and the loop below copies only three coordinates of each point.
                    bytes = BitConverter.GetBytes(AuxPoint.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // At most three axes are copied. AuxPoint[i] goes to (5 + 2i) * 4, that is
                    // offsets 20, 28 and 36, and EndPoint[i] goes to (11 + 2i) * 4, that is 44, 52
                    // and 60. Each double takes 8 bytes, so the auxiliary point fills bytes 20 to
                    // 43 and the end point fills 44 to 67, right up to PathChoice at 68.
                    for (int i = 0; i < AuxPoint.Length && i < 3; i++)
                    {
                        _api.CmdMemory.Seek((5 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(AuxPoint[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);

                        // EndPoint[i] is within range here because the earlier check made its
                        // length equal to AuxPoint's.
                        _api.CmdMemory.Seek((11 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(EndPoint[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // In the circular layout, PathChoice is followed by Velocity, Acceleration,
                    // Deceleration and Jerk as 8-byte doubles at 72, 80, 88 and 96.
                    _api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)PathChoice);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
                    // The three mode enums are written as ints at 104, 108 and 112. The request
                    // fields therefore end at byte 115, directly before the reply status that is
                    // read from 116.
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(108, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Only TransitionParameter[0] is sent, and any further elements are ignored.
                    // It lands at 172, which is 56 bytes past the status offset 116. A null or
                    // empty array leaves that slot at zero from the clearing step.
                    if ((TransitionParameter != null) && (TransitionParameter.Length > 0))
                    {
                        _api.CmdMemory.Seek(172, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Trigger the subsystem to process the command.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The zero-timeout wait returns at once. For an auto-reset event it also
                    // consumes an acknowledgement still signaled from an earlier exchange, so the
                    // 10-second wait below is not satisfied by a stale signal.
                    _api.CmdAckEvt.WaitOne(0);
                    // Setting the request event hands the filled block to the subsystem. It must
                    // come after every field is written, because the subsystem can start reading
                    // as soon as the event is set.
                    _api.CmdReqEvt.Set();

                    // Wait for reply.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // On timeout the mutex is released and the reply area is not read. The
                        // block still holds this request until the next command clears it.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Parse the response.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 116);

                    // Seek back to the beginning.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Exit the critical section and release the mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status is built from the memory at offset 116 before the mutex is
                    // released. Another command therefore cannot overwrite the reply while it is
                    // being read.
                    return status;
                }
                catch
                {
                    // Exit the critical section and release the mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // Any exception thrown while writing, signaling or parsing ends up here. It is
                    // reported only as errFailed, without its details, after the mutex is
                    // released.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Uses the same handshake as MoveCircularAdditive with a different layout. After
        /// PathChoice at 68, Depth and Pitch take 72 and 80. That pushes Velocity through Jerk to
        /// 88 to 119, the three mode ints to 120 to 131, the reply status to 132 and the transition
        /// parameter to 188.
        /// </summary>
        public KsCommandStatus MoveHelicalAbsolute(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            // Check if subsystem is running.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Verify parameters.
            if ((AuxPoint == null) || (EndPoint == null))
                return new KsCommandStatus(KsError.errNullParameter);
            // With one-element arrays the count written is 1 and only offsets 20 and 44 receive
            // coordinates. Bytes 28 to 43 and 52 to 67 keep the zeros written by the clearing
            // step.
            if (AuxPoint.Length != EndPoint.Length)
                return new KsCommandStatus(KsError.errWrongParameter);

            // Enter critical section in order to access the shared command I/O memory now.
            lock (_api.CmdMemory)
            {
                // Wait for mutex to get exclusive access to the shared command I/O memory.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                // ReleaseMutex has to run on the thread that acquired the mutex. That holds here
                // because the acquire and every release happen inside this one lock block on a
                // single thread.
                try
                {
                    // Specify the command ID.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctMoveHelicalAbsolute);

                    // Clear entire memory area for command I/O.
                    byte[] empty = new byte[_api.APISMemSize];
                    // Zeroing matters here as well: when TransitionParameter is null, offset 188
                    // must read 0 rather than a value left by an earlier command.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);

                    // Specify the command ID.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The ID at offset 0 is the only byte pattern that separates this request from
                    // the relative and additive helical requests, whose field layouts are
                    // identical.
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Specify parameters.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CircMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // As in the circular command, the count comes from AuxPoint.Length without the
                    // three-axis cap that the loop applies.
                    bytes = BitConverter.GetBytes(AuxPoint.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // The coordinate offsets match the circular layout. For i = 2, the third
                    // auxiliary coordinate goes to (5 + 4) * 4 = 36 and the third end coordinate
                    // goes to (11 + 4) * 4 = 60.
                    for (int i = 0; i < AuxPoint.Length && i < 3; i++)
                    {
                        _api.CmdMemory.Seek((5 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(AuxPoint[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);

                        _api.CmdMemory.Seek((11 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(EndPoint[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    _api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)PathChoice);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
                    // Depth occupies offset 72, which holds Velocity in the circular command. The
                    // two layouts cannot be swapped without the subsystem misreading every field
                    // from 72 onward.
                    bytes = BitConverter.GetBytes(Depth);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Pitch);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Velocity is at 88 here. The kinematic doubles follow every 8 bytes, ending
                    // with Jerk at 112 to 119.
                    _api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // CoordSystem, BufferMode and TransitionMode are ints at 120, 124 and 128. The
                    // request fields end at 131, directly before the status read at 132.
                    _api.CmdMemory.Seek(120, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(124, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(128, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // The transition slot keeps the same distance from the status as in the
                    // circular command: 132 + 56 = 188, just as 116 + 56 = 172 there.
                    if ((TransitionParameter != null) && (TransitionParameter.Length > 0))
                    {
                        _api.CmdMemory.Seek(188, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Trigger the subsystem to process the command.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // This clears a leftover acknowledgement, as in the circular command, before
                    // the request is raised.
                    _api.CmdAckEvt.WaitOne(0);
                    // All fields from 0 to 131 and the optional 188 slot are in place before this
                    // signal.
                    _api.CmdReqEvt.Set();

                    // Wait for reply.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // A timeout returns errTimeout with the mutex released. Status is not
                        // parsed, so nothing from offset 132 is reported.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Parse the response.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 132);

                    // Seek back to the beginning.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Exit the critical section and release the mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status returned is the one parsed from offset 132 while the mutex was
                    // still held.
                    return status;
                }
                catch
                {
                    // Exit the critical section and release the mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // A failure at any step after the mutex was acquired is reported as errFailed.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Writes exactly the same offsets as MoveHelicalAbsolute. Only the command ID at offset 0,
        /// fctMoveHelicalRelative, differs, and the subsystem tells the commands apart by that
        /// value alone.
        /// </summary>
        public KsCommandStatus MoveHelicalRelative(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            // Check if subsystem is running.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Verify parameters.
            if ((AuxPoint == null) || (EndPoint == null))
                return new KsCommandStatus(KsError.errNullParameter);
            // This check has to run before the lock, so that a mismatched pair returns
            // errWrongParameter without waiting on the mutex or clearing the block.
            if (AuxPoint.Length != EndPoint.Length)
                return new KsCommandStatus(KsError.errWrongParameter);

            // Enter critical section in order to access the shared command I/O memory now.
            lock (_api.CmdMemory)
            {
                // Wait for mutex to get exclusive access to the shared command I/O memory.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                // If the 1-second mutex wait above failed, errLinkBusy was returned without
                // ReleaseMutex, which is correct because the mutex was never owned. Inside this
                // try, the mutex is owned.
                try
                {
                    // Specify the command ID.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctMoveHelicalRelative);

                    // Clear entire memory area for command I/O.
                    byte[] empty = new byte[_api.APISMemSize];
                    // Clearing overwrites the previous reply as well, so a reply can be read only
                    // by the call that produced it, before the next command starts.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);

                    // Specify the command ID.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The command ID takes bytes 0 to 3. Bytes 4 to 7 are never written and keep
                    // the zero from the clearing step.
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Specify parameters.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CircMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(AuxPoint.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // A 3-axis call such as AuxPoint {1, 2, 3} with EndPoint {4, 5, 6} writes 1 at
                    // 20, 2 at 28, 3 at 36, then 4 at 44, 5 at 52 and 6 at 60.
                    for (int i = 0; i < AuxPoint.Length && i < 3; i++)
                    {
                        _api.CmdMemory.Seek((5 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(AuxPoint[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);

                        _api.CmdMemory.Seek((11 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(EndPoint[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    _api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)PathChoice);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Depth and Pitch go to 72 and 80, the same slots the absolute helical command
                    // uses.
                    _api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Depth);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Pitch);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(120, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(124, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(128, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Only the first transition value is sent, at 188. A call with an empty array
                    // produces the same bytes as one with null.
                    if ((TransitionParameter != null) && (TransitionParameter.Length > 0))
                    {
                        _api.CmdMemory.Seek(188, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Trigger the subsystem to process the command.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream position was reset to the start just before this handshake. The
                    // read of the reply at 132 is given that offset explicitly.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for reply.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The timeout return releases the mutex explicitly because it leaves the
                        // try block without going through the catch.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Parse the response.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 132);

                    // Seek back to the beginning.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Exit the critical section and release the mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status comes from the reply at 132, parsed while this call still owned
                    // the block.
                    return status;
                }
                catch
                {
                    // Exit the critical section and release the mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // Any exception, including one from parsing the reply, is reduced to errFailed
                    // here.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// The third helical command again shares the absolute layout. Only fctMoveHelicalAdditive
        /// at offset 0 separates it from the other two.
        /// </summary>
        public KsCommandStatus MoveHelicalAdditive(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            // Check if subsystem is running.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Verify parameters.
            if ((AuxPoint == null) || (EndPoint == null))
                return new KsCommandStatus(KsError.errNullParameter);
            // Both arrays are non-null at this point, so comparing their lengths cannot throw. A
            // length mismatch returns errWrongParameter.
            if (AuxPoint.Length != EndPoint.Length)
                return new KsCommandStatus(KsError.errWrongParameter);

            // Enter critical section in order to access the shared command I/O memory now.
            lock (_api.CmdMemory)
            {
                // Wait for mutex to get exclusive access to the shared command I/O memory.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                // Every write below seeks to an absolute offset first, so the order of the field
                // writes does not affect the layout. Only the ID, which is written after the
                // clearing step, and the final signal depend on their position in the sequence.
                try
                {
                    // Specify the command ID.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctMoveHelicalAdditive);

                    // Clear entire memory area for command I/O.
                    byte[] empty = new byte[_api.APISMemSize];
                    // The clearing must come before the ID and parameters are written, because
                    // writing zeros afterwards would wipe them.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);

                    // Specify the command ID.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // This write overwrites the first four cleared bytes with the additive helical
                    // command ID.
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Specify parameters.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CircMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(AuxPoint.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // With a count above 3, for example 4, the value 4 is written at 16, but only
                    // indices 0 to 2 are copied. The fourth element is never sent.
                    for (int i = 0; i < AuxPoint.Length && i < 3; i++)
                    {
                        _api.CmdMemory.Seek((5 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(AuxPoint[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);

                        _api.CmdMemory.Seek((11 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(EndPoint[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    _api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)PathChoice);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Depth at 72 and Pitch at 80 are written the same way as for the absolute and
                    // relative helical commands.
                    _api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Depth);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Pitch);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(120, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(124, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    _api.CmdMemory.Seek(128, System.IO.SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // The transition value goes to 188 only when the array has at least one
                    // element. Otherwise that slot stays zero.
                    if ((TransitionParameter != null) && (TransitionParameter.Length > 0))
                    {
                        _api.CmdMemory.Seek(188, System.IO.SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Trigger the subsystem to process the command.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // An acknowledgement left signaled by an earlier call is consumed here, so it
                    // cannot satisfy the wait after the request.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for reply.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The call waits up to 10 seconds, ten times the mutex wait. Any longer
                        // reply ends in errTimeout.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Parse the response.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 132);

                    // Seek back to the beginning.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Exit the critical section and release the mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status parsed from offset 132 is returned after the mutex has been
                    // released.
                    return status;
                }
                catch
                {
                    // Exit the critical section and release the mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // Reaching this catch means the exchange was abandoned after the mutex was
                    // acquired. The mutex is released and errFailed is returned.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        #endregion
    }
}
