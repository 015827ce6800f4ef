/*
 * Sends motion and tuning requests through a shared command buffer and reads the replies back from
 * the same buffer. Every method follows the same exchange: check the subsystem is running, lock
 * the buffer stream, take CmdMutex, zero the buffer, then write a request code at offset 0 and
 * packed arguments from offset 8. It then sets CmdReqEvt and waits up to 10000 ms on CmdAckEvt
 * before reading reply fields from just past the last argument. Offset 4 carries the reply's error
 * code, and every path that took the mutex releases it before returning.
 */
using System;
using System.Text;
using System.IO;
using System.ServiceModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Returns the acceleration, deceleration and total time of an absolute move as computed on
        /// the other side of the link, together with its error code. Its argument layout ends with
        /// a 4-byte Direction at 52, so reply fields start at 56.
        /// </summary>
        public KsReturn<McMoveDuration> SimulateAxisAbsolute(int Index, double Position, double Velocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction)
        {
            // Returns errSubsystemNotRunning without touching the buffer or the mutex, so no
            // release is needed on this path.
            if (!_api.SubsystemIsRunning().Value)
                return new KsReturn<McMoveDuration>(KsError.errSubsystemNotRunning);

            // The lock serialises threads of this process on the shared stream; the mutex below is
            // taken as well before any byte is written.
            lock (_api.CmdMemory)
            {
                // The mutex wait is capped at 1000 ms, so a held link gives errLinkBusy instead of
                // blocking the caller.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<McMoveDuration>(KsError.errLinkBusy);

                try
                {
                    byte[] bReqCode = BitConverter.GetBytes((int)KsFunctions.fctSimulateAxisAbsolute);
                    // A zeroed array the full size of the command buffer, written over it so that
                    // slots this request does not use hold zeros rather than arguments left by an
                    // earlier, longer request.
                    byte[] bReset = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReset, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The request code is a 4-byte int at offset 0; bytes 4 to 7 stay zero here
                    // and are where the reply's error code is read back.
                    _api.CmdMemory.Write(bReqCode, 0, bReqCode.Length);

                    // Index is a 4-byte int, so the first double starts at 12 and each later
                    // double sits 8 bytes further on: 12, 20, 28, 36, 44.
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);//Index
                    byte[] bArg = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);
                    
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);//Position
                    bArg = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);
                    
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);//Velocity
                    bArg = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);//Acceleration
                    bArg = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);//Deceleration
                    bArg = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);
                    
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);//Jerk
                    bArg = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);
                    
                    // Direction is cast to int and written as 4 bytes at 52, so this request's
                    // arguments end at 56.
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);//Direction
                    bArg = BitConverter.GetBytes((int)Direction);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // A zero-timeout wait polls CmdAckEvt without blocking before the request is
                    // raised, so the 10000 ms wait below is meant to be met by the reply to this
                    // request.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    // On timeout no reply field is read; the mutex is released and errTimeout is
                    // returned with no duration.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McMoveDuration>(KsError.errTimeout);
                    }

                    // bArg is reused as an 8-byte read buffer for the three doubles that follow
                    // the arguments at 56, 64 and 72.
                    McMoveDuration nTime = new McMoveDuration();
                    bArg = new byte[8];

                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);//AccelerationTime
                    _api.CmdMemory.Read(bArg, 0, 8);
                    nTime.AccelerationTime = BitConverter.ToDouble(bArg, 0);

                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);//DecelerationTime
                    _api.CmdMemory.Read(bArg, 0, 8);
                    nTime.DecelerationTime = BitConverter.ToDouble(bArg, 0);

                    _api.CmdMemory.Seek(72, SeekOrigin.Begin);//Duration
                    _api.CmdMemory.Read(bArg, 0, 8);
                    nTime.Duration = BitConverter.ToDouble(bArg, 0);

                    // Only 4 bytes are read into the 8-byte array; ToInt32 at index 0 uses just
                    // those, so the upper bytes left from the Duration read do not matter.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);//ErrorCode
                    _api.CmdMemory.Read(bArg, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // The error code is cast from the raw int to KsError and returned with the
                    // durations, so a caller gets the times even when the code reports a failure.
                    return new KsReturn<McMoveDuration>((KsError)BitConverter.ToInt32(bArg, 0), nTime);
                }
                catch
                {
                    // Any exception between taking the mutex and returning lands here; the mutex
                    // is released and errFailed returned without a duration.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McMoveDuration>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same exchange as the absolute simulation, but there is no Direction argument, so the
        /// layout is 4 bytes shorter and reply fields start at 52 rather than 56.
        /// </summary>
        public KsReturn<McMoveDuration> SimulateAxisRelative(int Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsReturn<McMoveDuration>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<McMoveDuration>(KsError.errLinkBusy);

                try
                {
                    byte[] bReqCode = BitConverter.GetBytes((int)KsFunctions.fctSimulateAxisRelative);
                    byte[] bReset = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReset, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReqCode, 0, bReqCode.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);//Index
                    byte[] bArg = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    // Distance takes the 8-byte slot at 12 that Position uses in the absolute
                    // form; Velocity, Acceleration, Deceleration and Jerk keep the same offsets 20
                    // to 44.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);//Distance
                    bArg = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);
                    
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);//Velocity 
                    bArg = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);//Acceleration
                    bArg = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);//Deceleration
                    bArg = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);
                    
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);//Jerk 
                    bArg = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);
                    
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McMoveDuration>(KsError.errTimeout);
                    }

                    McMoveDuration nTime = new McMoveDuration();
                    bArg = new byte[8];

                    // Reply doubles sit at 52, 60 and 68, each 4 bytes lower than in the absolute
                    // simulation because the Direction int is absent.
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);//AccelerationTime
                    _api.CmdMemory.Read(bArg, 0, 8);
                    nTime.AccelerationTime = BitConverter.ToDouble(bArg, 0);

                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);//DecelerationTime
                    _api.CmdMemory.Read(bArg, 0, 8);
                    nTime.DecelerationTime = BitConverter.ToDouble(bArg, 0);

                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);//Duration
                    _api.CmdMemory.Read(bArg, 0, 8);
                    nTime.Duration = BitConverter.ToDouble(bArg, 0);

                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);//ErrorCode
                    _api.CmdMemory.Read(bArg, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<McMoveDuration>((KsError)BitConverter.ToInt32(bArg, 0), nTime);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<McMoveDuration>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Issues an absolute move that carries an end velocity and a buffer mode and returns a
        /// KsCommandStatus instead of move durations. Its arguments run from 8 to 68: the int
        /// Index, six doubles from 12 to 52, then Direction and BufferMode as 4-byte ints.
        /// </summary>
        public KsCommandStatus MoveAxisContinuousAbsolute(int Index, double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction, McBufferMode BufferMode)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // The request code comes from the KsFunctions enum cast to int, the same way
                    // as in the simulation methods.
                    byte[] bReqCode = BitConverter.GetBytes((int)KsFunctions.fctMoveAxisContinuousAbsolute);//ReqCode
                    byte[] bReset = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReset, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReqCode, 0, bReqCode.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);//index
                    byte[] bArg = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);//Position
                    bArg = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);//Velocity
                    bArg = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    // EndVelocity takes the slot at 28, so Acceleration, Deceleration and Jerk
                    // move 8 bytes higher than in the simulation layout, to 36, 44 and 52.
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);//EndVelocity
                    bArg = BitConverter.GetBytes(EndVelocity);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);//Acceleration
                    bArg = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);//Deceleration
                    bArg = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);//Jerk
                    bArg = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);//Direction
                    bArg = BitConverter.GetBytes((int)Direction);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    // BufferMode is cast to int and stored as 4 bytes at 64, ending the arguments
                    // at 68.
                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);//BufferMode
                    bArg = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();

                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status is built from the stream at offset 68, the first byte past
                    // BufferMode (64 + 4), while the mutex is still held so the reply cannot be
                    // overwritten first.
                    KsCommandStatus nCommand = new KsCommandStatus(_api.CmdMemory, 68);

                    _api.CmdMutex.ReleaseMutex();

                    return nCommand;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Relative counterpart of the continuous move: Distance replaces Position and Direction is
        /// dropped, so BufferMode moves down to 60 and the reply starts at 64.
        /// </summary>
        public KsCommandStatus MoveAxisContinuousRelative(int Index, double Distance, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] bReqCode = BitConverter.GetBytes((int)KsFunctions.fctMoveAxisContinuousRelative);//ReqCode
                    byte[] bReset = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReset, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReqCode, 0, bReqCode.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);//index
                    byte[] bArg = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);//Distance
                    bArg = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);//Velocity
                    bArg = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);//EndVelocity
                    bArg = BitConverter.GetBytes(EndVelocity);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);//Acceleration
                    bArg = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);//Deceleration
                    bArg = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);//Jerk
                    bArg = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    // With no Direction slot, BufferMode occupies 60 to 63, the bytes that hold
                    // Direction in the absolute form.
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);//BufferMode
                    bArg = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 64 is the first byte past BufferMode (60 + 4), where this request's
                    // reply begins.
                    KsCommandStatus nCommand = new KsCommandStatus(_api.CmdMemory, 64);

                    _api.CmdMutex.ReleaseMutex();

                    return nCommand;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Explicit IMotionInternal member, so it is reachable only through a reference of that
        /// interface type, not through Motion or IMotion. It sends the axis index, loop type, two
        /// flags and six doubles, and returns a KsCommandStatus read from offset 72.
        /// </summary>
        KsCommandStatus IMotionInternal.TuneAxisPid(int Index, int loopType, bool SingleDirection, bool TcurveReversed, double TcurveDis, double TcurveVel, double TcurveAcc, double TcurveDec, double TargetOvershoot, double TargetTime)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // The request code is written as a numeric literal rather than a KsFunctions
                    // member, but it is still packed as a 4-byte int at offset 0.
                    byte[] bReqCode = BitConverter.GetBytes(131140);//ReqCode
                    byte[] bReset = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReset, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bReqCode, 0, bReqCode.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);//index
                    byte[] bArg = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin); //LoopType
                    bArg = BitConverter.GetBytes(loopType);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    // The two bool flags are sent as 4-byte ints, 1 for true and 0 for false, at
                    // 16 and 20, so the first double lands at 24.
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin); //SingleDirection
                    bArg = BitConverter.GetBytes(SingleDirection ? 1 : 0);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);//TcurveReversed
                    bArg = BitConverter.GetBytes(TcurveReversed ? 1 : 0);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin); //TcurveDis
                    bArg = BitConverter.GetBytes(TcurveDis);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);//TcurveVel
                    bArg = BitConverter.GetBytes(TcurveVel);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);//TcurveAcc
                    bArg = BitConverter.GetBytes(TcurveAcc);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);//TcurveDec
                    bArg = BitConverter.GetBytes(TcurveDec);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);//TargetOvershoot
                    bArg = BitConverter.GetBytes(TargetOvershoot);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    // TargetTime is the last of six doubles at 24, 32, 40, 48, 56 and 64, so the
                    // arguments end at 72.
                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);//TargetTime
                    bArg = BitConverter.GetBytes(TargetTime);
                    _api.CmdMemory.Write(bArg, 0, bArg.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 72 is the first byte after TargetTime (64 + 8), where this request's
                    // reply is read.
                    KsCommandStatus nCommand = new KsCommandStatus(_api.CmdMemory, 72);

                    _api.CmdMutex.ReleaseMutex();

                    return nCommand;
                }
                catch
                {
                    // As in the other methods, any exception after the mutex was taken releases it
                    // and reports errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
