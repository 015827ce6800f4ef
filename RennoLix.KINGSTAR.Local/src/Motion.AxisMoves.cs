using System;
using System.ServiceModel;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        #region AXIS

        /// <summary>
        /// MoveAxisRelative is used to perform the movement to the set/computed distance at the defined/set motion parameters with the predefined behavior.
        /// </summary>
        /// <param name="Index"> Axis index for motion. Range[0..N-1].</param>
        /// <param name="Distance">Distance to travel. Units are defined by the controller. Range (32 bits) / Default = 0 - EC_INPUT_LIMIT_NEGATIVE / EC_INPUT_LIMIT_POSITIVE</param>
        /// <param name="Velocity">Velocity of movement: Value - Range Min=0 - EC_INPUT_LIMIT_NEGATIVE Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Acceleration">Rate of increase in velocity: Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Deceleration">Rate of decrease in velocity Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Jerk">Rate of change of acceleration.(Time derivative of acceleration) Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="BufferMode">Defines the buffering mode to be used in the next movement. For example specify if command will abort current move or be queued up to execute after current move.</param>
        public KsCommandStatus MoveAxisRelative(Int32 Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            // Checked before any lock is taken, so a stopped subsystem fails at once and never
            // waits on the mutex or the acknowledgement.
            if( _api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            // The lock keeps threads of this process from interleaving; the CmdMutex below must
            // also be held, so both guards are taken in this order on every call.
            lock (_api.CmdMemory)
            {
                // If the mutex is not free within one second, the call returns before touching the
                // command memory, so a command in progress is never overwritten.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // The block layout for this command: function id at offset 0 (4 bytes), Index
                    // at 8 (4 bytes), then the doubles at 12, 20, 28, 36 and 44 (8 bytes each),
                    // and BufferMode at 52 (4 bytes). The status is read back from 52 + 4 = 56.
                    byte[] intBytes = BitConverter.GetBytes((int)KsFunctions.fctMoveAxisRelative);
                    // The whole command area is zeroed first so that no field left by an earlier,
                    // longer command survives into this one. Any offset this command does not
                    // write, such as bytes 4 to 7, stays zero.
                    byte[] TmpBuffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(TmpBuffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // BitConverter uses the byte order of the machine, which on this Windows
                    // platform is little-endian, and the controller reads this block in that
                    // order.
                    intBytes = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    // The position is reset to the start before the controller is signalled, so
                    // the stream is left at offset 0 for it and for the next call.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The controller is signalled only after every field is in place. Setting this
                    // earlier would let it read a half-written block.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    // The controller gets ten seconds to acknowledge. On timeout the mutex is
                    // released and the status area is not read, because it may still hold old or
                    // partial data.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status is read from the first byte past the last argument, so this
                    // offset must move whenever a field is added or resized.
                    var retVal = new KsCommandStatus(_api.CmdMemory, 56);
                    // The mutex is released only after the status has been read. Releasing it
                    // first would let another command overwrite the result.
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    // Any exception from the stream writes or the status read ends here, and the
                    // mutex is still released so later calls are not blocked until it times out.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// MoveAxisAdditive is used to perform the movement including the distance to previous movement to the new set/computed distance at the defined motion
        /// parameters with the predefined behavior.
        /// This allows on the fly changes by adding movement to the previous move instead of relative movement which is from/to the current position.
        /// </summary>
        /// <param name="Index"> Axis index for motion. Range[0..N-1].</param>
        /// <param name="Distance">Distance to travel. Units are defined by the controller. Range (32 bits) / Default = 0 - EC_INPUT_LIMIT_NEGATIVE / EC_INPUT_LIMIT_POSITIVE</param>
        /// <param name="Velocity">Velocity of movement: Value - Range Min=0 - EC_INPUT_LIMIT_NEGATIVE Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Acceleration">Rate of increase in velocity: Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Deceleration">Rate of decrease in velocity Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Jerk">Rate of change of acceleration.(Time derivative of acceleration) Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="BufferMode">Defines the buffering mode to be used in the next movement. For example specify if command will abort current move or be queued up to execute after current move.</param>
        public KsCommandStatus MoveAxisAdditive(Int32 Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // Waiting at most one second means a busy controller turns into an error status
                // instead of a blocked caller.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // This uses the same layout as MoveAxisRelative: id at 0, Index at 8, five
                    // doubles from 12 to 44, and BufferMode at 52. Only the function id differs,
                    // and the status is read at 56.
                    byte[] intBytes = BitConverter.GetBytes((int)KsFunctions.fctMoveAxisAdditive);
                    byte[] TmpBuffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(TmpBuffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // As in the other commands, the request is raised only after the whole block
                    // is written and the position is back at 0.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    // On timeout the mutex is released and no status is read.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status offset is 56, the same as in MoveAxisRelative, because the
                    // argument block is the same size.
                    var retVal = new KsCommandStatus(_api.CmdMemory, 56);
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// MoveAxisVelocity is used to for cotinous movement at the defined direction at the defined velocity and motion parameters with
        /// the predefined behavior.
        /// </summary>
        /// <param name="Index"> Axis index for motion. Range[0..N-1].</param>
        /// <param name="Acceleration">Rate of increase in velocity: Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Deceleration">Rate of decrease in velocity Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Jerk">Rate of change of acceleration.(Time derivative of acceleration) Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Direction">Direction of motion from its current position.</param>
        /// <param name="BufferMode">Defines the buffering mode to be used in the next movement. For example specify if command will abort current move or be queued up to execute after current move.</param>
        public KsCommandStatus MoveAxisVelocity(Int32 Index, double Velocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction, McBufferMode BufferMode)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // There is no Distance here, so Velocity moves up to 12. The doubles take 12
                    // to 43, Direction sits at 44, BufferMode at 48, and the status follows at 52.
                    byte[] intBytes = BitConverter.GetBytes((int)KsFunctions.fctMoveAxisVelocity);
                    byte[] TmpBuffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(TmpBuffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes((int)Direction);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(48, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The request is raised only once all fields are written.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // 48 + 4 = 52, the first byte after BufferMode.
                    var retVal = new KsCommandStatus(_api.CmdMemory, 52);
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    // The mutex is released on every failure path so that the next command can
                    // acquire it.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// JogAxis is used to for cotinous movement at the defined direction at the defined velocity and motion parameters.
        /// </summary>
        /// <param name="Index"> Axis index for motion. Range[0..N-1].</param>
        /// <param name="Velocity">Velocity of movement: Value - Range Min=0 - EC_INPUT_LIMIT_NEGATIVE Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Acceleration">Rate of increase in velocity: Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Deceleration">Rate of decrease in velocity Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Jerk">Rate of change of acceleration.(Time derivative of acceleration) Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Direction">Direction of motion from its current position.</param>
        public KsCommandStatus JogAxis(Int32 Index, double Velocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // This is the MoveAxisVelocity layout without BufferMode: doubles from 12 to
                    // 43 and Direction at 44. The status therefore starts at 44 + 4 = 48.
                    byte[] intBytes = BitConverter.GetBytes((int)KsFunctions.fctJogAxis);
                    byte[] TmpBuffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(TmpBuffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes((int)Direction);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);                  
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The request is raised only once all fields are written.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The offset is 48 because no BufferMode field follows Direction.
                    var retVal = new KsCommandStatus(_api.CmdMemory, 48);
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    // The mutex is released on every failure path so that the next command can
                    // acquire it.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// InchAxis will perform a relative move (distance from current position) until a specified event
        /// occurs that will stop the move abruptly.
        /// ex: Touching a certain object.
        /// </summary>
        /// <param name="Index"> Axis index for motion. Range[0..N-1].</param>
        /// <param name="Distance">Distance to travel. Units are defined by the controller. Range (32 bits) / Default = 0 - EC_INPUT_LIMIT_NEGATIVE / EC_INPUT_LIMIT_POSITIVE</param>
        /// <param name="Velocity">Velocity of movement: Value - Range Min=0 - EC_INPUT_LIMIT_NEGATIVE Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Acceleration">Rate of increase in velocity: Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Deceleration">Rate of decrease in velocity Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Jerk">Rate of change of acceleration.(Time derivative of acceleration) Value - Range Min=0 - Max=EC_INPUT_LIMIT_POSITIVE / Default = ? / Units =0.000001 %</param>
        /// <param name="Direction">Direction of motion from its current position.</param>
        public KsCommandStatus InchAxis(Int32 Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // This follows the MoveAxisRelative layout, with Direction in the 4-byte slot
                    // at 52 where that command puts BufferMode. The status is read at 56.
                    byte[] intBytes = BitConverter.GetBytes((int)KsFunctions.fctInchAxis);
                    byte[] TmpBuffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(TmpBuffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);                    
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes((int)Direction);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);                    
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The request is raised only once all fields are written.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // 52 + 4 = 56, the first byte after Direction.
                    var retVal = new KsCommandStatus(_api.CmdMemory, 56);
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    // The mutex is released on every failure path so that the next command can
                    // acquire it.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// TestAxis will command an axis controller to move from current position Sine motion profile. Test Axis can only
        /// be commanded when Axis controller is in Stopped state.
        /// </summary>
        /// <param name="Index"> Axis index for motion. Range[0..N-1].</param>
        /// <param name="Amplitude">Amplitude of the maximum allowed position error. Default = 0 - EC_INPUT_LIMIT_NEGATIVE / EC_INPUT_LIMIT_POSITIVE</param>
        public KsCommandStatus TestAxis(Int32 Index, double Amplitude)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // Waiting at most one second means a busy controller turns into an error status
                // instead of a blocked caller.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // The layout is id at 0, Index at 8 and Amplitude at 12. The status is read at
                    // 12 + 8 = 20.
                    byte[] intBytes = BitConverter.GetBytes((int)KsFunctions.fctTestAxis);
                    byte[] TmpBuffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(TmpBuffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Amplitude);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);                   
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The request is raised only once all fields are written.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // Offset 20 follows the 8-byte Amplitude that starts at 12.
                    var retVal = new KsCommandStatus(_api.CmdMemory, 20);
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    // The mutex is released on every failure path so that the next command can
                    // acquire it.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// AxisWaitForTrigger command can be used to synchronize the movement of an axis to the a specific event.
        /// </summary>
        /// <param name="Index"> Axis index for motion. Range[0..N-1].</param>
        /// <param name="TriggerIndex">Index of the trigger, 0 for external trigger 1, 1 for external trigger 2...</param>
        /// <param name="BufferMode">Defines the buffering mode to be used in the next movement. For example specify if command will abort current move or be queued up to execute after current move.</param>
        public KsCommandStatus AxisWaitForTrigger(Int32 Index, Int32 TriggerIndex, McBufferMode BufferMode)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // Waiting at most one second means a busy controller turns into an error status
                // instead of a blocked caller.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // This command carries only integers: Index at 8, TriggerIndex at 12 and
                    // BufferMode at 16, each 4 bytes. The status starts at 16 + 4 = 20.
                    byte[] intBytes = BitConverter.GetBytes((int)KsFunctions.fctAxisWaitForTrigger);
                    byte[] TmpBuffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(TmpBuffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes(TriggerIndex);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    intBytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(intBytes, 0, intBytes.Length);                   
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The request is raised only once all fields are written.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // 16 + 4 = 20, the first byte after BufferMode.
                    var retVal = new KsCommandStatus(_api.CmdMemory, 20);
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    // The mutex is released on every failure path so that the next command can
                    // acquire it.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        #endregion AXIS
    }
}
