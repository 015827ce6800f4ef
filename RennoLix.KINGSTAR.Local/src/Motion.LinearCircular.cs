/*
 * Sends linear and circular move requests through a shared memory block and waits for an
 * acknowledgement. Each method checks that the subsystem is running and that its arrays can be
 * used. It then takes the in-process lock on CmdMemory and then CmdMutex, zeroes the whole block,
 * writes a function code at offset 0 and its arguments at fixed byte offsets, sets CmdReqEvt and
 * waits up to ten seconds on CmdAckEvt. The result is a KsCommandStatus built from the same memory
 * at an offset set by each method. The two linear methods share one layout and the two circular
 * methods another; within each pair only the function code differs. CmdMutex is released on the
 * success, timeout and exception paths alike.
 */
namespace RennoLix.KINGSTAR.Local.Api
{
    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Api;
    using System;

    public partial class Motion : IMotion, IMotionInternal
    {
        // Configuration

        // Implements IMotion
        public KsCommandStatus MoveLinearRelative(Int32 Index, Double[] Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, Double[] TransitionParameter)
        {
            // Test subsystem
            if (!_api.SubsystemIsRunning().Value)
            {
                // The subsystem check runs before the argument checks, so a null Distance with a
                // stopped subsystem still reports errSubsystemNotRunning; neither early return
                // touches the shared memory.
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            // Check arguments
            if (Distance == null)
            {
                // Only null is rejected: an empty Distance passes the check and is sent with an
                // axis count of 0 and no distance values.
                return new KsCommandStatus(KsError.errNullParameter);
            }

            // The lock makes threads of this process take turns on CmdMemory, and CmdMutex below
            // also guards the block; the stream position and contents are shared, so every step
            // from blanking to building the status has to happen while both are held.
            lock (_api.CmdMemory)
            {
                // Waits at most one second for the mutex; on failure it returns errLinkBusy before
                // anything is written, and the lock is released as the lock block exits.
                if (!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                // The try covers every stream and event call, so an exception releases the mutex
                // and becomes errFailed instead of leaving the method with the mutex still held.
                try
                {
                    // Request command
                    var SyncByte = BitConverter.GetBytes((Int32)KsFunctions.fctMoveLinearRelative);
                    // Buffer starts as an all-zero array the size of the shared block and is later
                    // reused to hold the bytes of each field.
                    var Buffer = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // Zeroing the whole block first means any field this method does not set, such
                    // as bytes 4 to 7 or an absent transition parameter, reads as zero and not as
                    // a value left by an earlier command.
                    _api.CmdMemory.Write(Buffer, 0, _api.APISMemSize); // Blank shared memory
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The function code fills bytes 0 to 3; it is the only value that differs
                    // between this request and one from MoveLinearAdditive with the same
                    // arguments.
                    _api.CmdMemory.Write(SyncByte, 0, SyncByte.Length); // Sink Byte
                    // Int32 fields take four bytes and Double fields eight, so offsets step by 4
                    // up to 16 and by 8 from 16 to 48.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Index
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // The axis count comes from Distance.Length, so the length of the caller's
                    // array decides how many distance slots are filled.
                    Buffer = BitConverter.GetBytes(Distance.Length);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // NbAxes

                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Velocity

                    _api.CmdMemory.Seek(24, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Acceleration

                    _api.CmdMemory.Seek(32, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Deceleration

                    _api.CmdMemory.Seek(40, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Jerk

                    _api.CmdMemory.Seek(48, System.IO.SeekOrigin.Begin);
                    // Enum arguments are cast to Int32 and stored as four-byte values at 48, 52
                    // and 56.
                    Buffer = BitConverter.GetBytes((Int32)CoordSystem);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // CoordSystem

                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // BufferMode

                    _api.CmdMemory.Seek(56, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)TransitionMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // TransitionMode

                    // Only the first element is sent, at byte 628; a null or empty array leaves
                    // that slot at zero from the blanking step.
                    if (TransitionParameter != null && TransitionParameter.Length > 0)
                    {
                        //Parameter only use TransitionParameter[0], other parameter does not use.
                        _api.CmdMemory.Seek(628, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length);
                    }


                    // Distance i goes to byte (29 + 2i) * 4 = 116 + 8i, so three axes land at 116,
                    // 124 and 132; the 8-byte stride matches the size of each Double.
                    for (Int32 i = 0; i < Distance.Length; i++)
                    {
                        _api.CmdMemory.Seek((29 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Distance[i]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Distance_i
                    }

                    // Rewinding leaves the stream at the start of the block before the request is
                    // signalled.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // A zero-timeout wait never blocks; if CmdAckEvt is an auto-reset event, this
                    // takes any leftover signal so the wait below can only be met by a signal
                    // raised after this request.
                    _api.CmdAckEvt.WaitOne(0);
                    // CmdReqEvt is set only after every field has been written, so the block is
                    // complete when the request is signalled.
                    _api.CmdReqEvt.Set();

                    // Wait ACK but 10 seconds time out
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // On timeout the mutex is released here and errTimeout is returned; this
                        // request's data is left in the block.
                        _api.CmdMutex.ReleaseMutex();

                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // After the acknowledgement, the status is built from CmdMemory with offset
                    // 60, the first byte after the TransitionMode field at 56 to 59.
                    KsCommandStatus CommandStatus = new KsCommandStatus(_api.CmdMemory, 60);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The mutex is released only after the status has been built, so no other
                    // request can rewrite the block while it is being built.
                    _api.CmdMutex.ReleaseMutex();

                    return CommandStatus;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    // Any exception during the exchange, including one from the stream or event
                    // calls, ends here as errFailed once the mutex has been released.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        public KsCommandStatus MoveLinearAdditive(Int32 Index, Double[] Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, Double[] TransitionParameter)
        {
            // Test subsystem
            if (!_api.SubsystemIsRunning().Value)
            {
                // Same checks, locking, layout and status offset as MoveLinearRelative; only the
                // function code at offset 0 differs.
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            // Check arguments
            if (Distance == null)
            {
                // As in the relative form, an empty Distance is accepted and sends an axis count
                // of 0.
                return new KsCommandStatus(KsError.errNullParameter);
            }

            lock (_api.CmdMemory)
            {
                // A busy mutex after one second gives errLinkBusy with the shared block untouched.
                if (!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Request command
                    var SyncByte = BitConverter.GetBytes((Int32)KsFunctions.fctMoveLinearAdditive);
                    var Buffer = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buffer, 0, _api.APISMemSize); // Blank shared memory
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // fctMoveLinearAdditive in bytes 0 to 3 is all that sets this request apart
                    // from a relative linear move; the rest of the block is byte for byte the
                    // same.
                    _api.CmdMemory.Write(SyncByte, 0, SyncByte.Length); // Sink Byte
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Index
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // NbAxes again comes from Distance.Length; for a two-axis call it is 2, and
                    // the distances land at 116 and 124.
                    Buffer = BitConverter.GetBytes(Distance.Length);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // NbAxes

                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Velocity

                    _api.CmdMemory.Seek(24, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Acceleration

                    _api.CmdMemory.Seek(32, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Deceleration

                    _api.CmdMemory.Seek(40, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Jerk

                    _api.CmdMemory.Seek(48, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)CoordSystem);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // CoordSystem

                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // BufferMode

                    _api.CmdMemory.Seek(56, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)TransitionMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // TransitionMode

                    // Elements of TransitionParameter after index 0 are ignored; for { 5.0, 7.0 }
                    // only 5.0 is written, at byte 628.
                    if (TransitionParameter != null && TransitionParameter.Length > 0)
                    {
                        //Parameter only use TransitionParameter[0], other parameter does not use.
                        _api.CmdMemory.Seek(628, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length);
                    }

                    for (Int32 i = 0; i < Distance.Length; i++)
                    {
                        _api.CmdMemory.Seek((29 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Distance[i]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Distance_i
                    }

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait ACK but 10 seconds time out
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();

                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 60 is passed for the status, as in the relative linear move, because
                    // both use one layout.
                    KsCommandStatus CommandStatus = new KsCommandStatus(_api.CmdMemory, 60);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return CommandStatus;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    // Exceptions become errFailed after the mutex is released, so a later call is
                    // not blocked.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        public KsCommandStatus MoveCircularAbsolute(Int32 Index, McCircMode CircMode, Double[] AuxPoint, Double[] EndPoint, McCircPathChoice PathChoice, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, Double[] TransitionParameter)
        {
            // Test subsystem
            if (!_api.SubsystemIsRunning().Value)
            {
                // The circular methods use their own layout: index at 8, circle mode at 12, axis
                // count at 16, then the points, path choice and motion values from 20 to 115.
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            // Check arguments
            if ((AuxPoint == null) || (EndPoint == null))
            {
                // Both point arrays are required; a null in either one returns errNullParameter
                // before the lengths are compared.
                return new KsCommandStatus(KsError.errNullParameter);
            }
            if (AuxPoint.Length != EndPoint.Length)
            {
                // The axis count is written once, from AuxPoint.Length, so both arrays must have
                // the same length; otherwise errWrongParameter is returned with nothing written.
                return new KsCommandStatus(KsError.errWrongParameter);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Request command
                    var SyncByte = BitConverter.GetBytes((Int32)KsFunctions.fctMoveCircularAbsolute);
                    var Buffer = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buffer, 0, _api.APISMemSize); // Blank shared memory
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(SyncByte, 0, SyncByte.Length); // Sink Byte
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Index
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)CircMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // CircMode
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // NbAxes is the full AuxPoint.Length, even though the loop below stores at
                    // most three coordinates of each point.
                    Buffer = BitConverter.GetBytes(AuxPoint.Length);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // NbAxes

                    // AuxPoint i goes to (5 + 2i) * 4 = 20, 28, 36 and EndPoint i to (11 + 2i) * 4
                    // = 44, 52, 60, so the two points fill adjacent 24-byte runs from 20 to 67.
                    for (Int32 i = 0; ((i < AuxPoint.Length) && (i < 3)); i++)
                    {
                        _api.CmdMemory.Seek((5 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(AuxPoint[i]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // AuxPoint
                        _api.CmdMemory.Seek((11 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(EndPoint[i]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // EndPoint
                    }

                    // PathChoice follows the last end-point coordinate at 68, and the Double
                    // motion values start at 72 with an 8-byte stride up to 96.
                    _api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)PathChoice);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // PathChoice

                    _api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Velocity

                    _api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Acceleration

                    _api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Deceleration

                    _api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Jerk

                    // CoordSystem, BufferMode and TransitionMode are Int32 values at 104, 108 and
                    // 112, the last fields before the status offset of 116.
                    _api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)CoordSystem);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // CoordSystem

                    _api.CmdMemory.Seek(108, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // BufferMode

                    _api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)TransitionMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // TransitionMode

                    // The circular layout puts the transition parameter at 172 instead of 628; as
                    // in the linear methods, only element 0 is sent, and a null or empty array
                    // leaves the slot at zero.
                    if (TransitionParameter != null && TransitionParameter.Length > 0)
                    {
                        //Parameter only use TransitionParameter[0], other parameter does not use.
                        _api.CmdMemory.Seek(172, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length);
                    }

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    // The request is raised only after every field is in place and the stream has
                    // been rewound.
                    _api.CmdReqEvt.Set();

                    // Wait ACK but 10 seconds time out
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();

                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status is built from offset 116, just after TransitionMode at 112 to
                    // 115, where the linear methods use 60.
                    KsCommandStatus CommandStatus = new KsCommandStatus(_api.CmdMemory, 116);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return CommandStatus;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    // The exception path returns errFailed with the mutex already released, the
                    // same as the linear methods.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        public KsCommandStatus MoveCircularRelative(Int32 Index, McCircMode CircMode, Double[] AuxPoint, Double[] EndPoint, McCircPathChoice PathChoice, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, Double[] TransitionParameter)
        {
            // Test subsystem
            if (!_api.SubsystemIsRunning().Value)
            {
                // Identical to MoveCircularAbsolute except for the function code
                // fctMoveCircularRelative at offset 0; the checks, offsets and status offset 116
                // all match.
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            // Check arguments
            if ((AuxPoint == null) || (EndPoint == null))
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            if (AuxPoint.Length != EndPoint.Length)
            {
                // Arrays of different lengths are refused here before the lock or mutex is taken.
                return new KsCommandStatus(KsError.errWrongParameter);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Request command
                    var SyncByte = BitConverter.GetBytes((Int32)KsFunctions.fctMoveCircularRelative);
                    var Buffer = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buffer, 0, _api.APISMemSize); // Blank shared memory
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // This code is the only byte-level difference from an absolute circular
                    // request with the same arguments.
                    _api.CmdMemory.Write(SyncByte, 0, SyncByte.Length); // Sink Byte
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Index
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)CircMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // CircMode
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(AuxPoint.Length);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // NbAxes

                    // For a two-axis arc, AuxPoint {1, 2} and EndPoint {3, 4} are written at 20,
                    // 28 and 44, 52, leaving 36 and 60 at zero from the blanking step.
                    for (Int32 i = 0; ((i < AuxPoint.Length) && (i < 3)); i++)
                    {
                        _api.CmdMemory.Seek((5 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(AuxPoint[i]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // AuxPoint
                        _api.CmdMemory.Seek((11 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(EndPoint[i]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // EndPoint
                    }

                    _api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)PathChoice);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // PathChoice

                    _api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Velocity

                    _api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Acceleration

                    _api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Deceleration

                    _api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // Jerk

                    _api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)CoordSystem);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // CoordSystem

                    _api.CmdMemory.Seek(108, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // BufferMode

                    _api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
                    Buffer = BitConverter.GetBytes((Int32)TransitionMode);
                    _api.CmdMemory.Write(Buffer, 0, Buffer.Length); // TransitionMode

                    if (TransitionParameter != null && TransitionParameter.Length > 0)
                    {
                        //Parameter only use TransitionParameter[0], other parameter does not use.
                        _api.CmdMemory.Seek(172, System.IO.SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(Buffer, 0, Buffer.Length);
                    }

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    // CmdReqEvt is raised only after the stream has been rewound and the
                    // acknowledgement event has been polled, so the block is complete when it is
                    // signalled.
                    _api.CmdReqEvt.Set();

                    // Wait ACK but 10 seconds time out
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();

                        // errTimeout means no acknowledgement came within 10000 ms; the mutex has
                        // already been released, so a later call can take it.
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    KsCommandStatus CommandStatus = new KsCommandStatus(_api.CmdMemory, 116);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // On success the mutex has been released, and the lock ends as the method
                    // returns the status built from offset 116.
                    return CommandStatus;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
