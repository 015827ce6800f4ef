using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// The Motion class implement the IMotion interface.
    /// </summary>
    public partial class Motion : IMotion
    {
        //===============================================================================================================================================
        // Member functions
        //===============================================================================================================================================

        /// <summary>
        /// This function stops a group of axes, if motion is active. Functional Group: MC Stop Group
        /// </summary>
        /// <param name="Index">index of the group of the axis</param>
        /// <param name="Deceleration">Deceleration of the MCStopGroup</param>
        /// <param name="Jerk">Jerk of the MCStopGroup</param>
        /// <returns>A status of subsystem control and the execution result of this command</returns>
        public KsCommandStatus StopGroup(int Index, double Deceleration, double Jerk)
        {
            // The subsystem state is checked first. While it is not running, this error is
            // returned even when the other arguments are invalid.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // The lock serializes callers in this process on the stream, whose position is shared.
            // The mutex below guards the same area against other users of the command channel.
            lock (_api.CmdMemory)
            {
                // Request the API command mutex.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // If the mutex is not obtained within 1000 ms, it is not owned, so it must not
                    // be released on this path.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                // From here on the mutex is held, so every exit path (success, timeout or
                // exception) must release it exactly once.
                try
                {
                    // Set the command ID to 196622 (0x3000E).
                    byte[] bytes = BitConverter.GetBytes(0x3000E);

                    // The whole command area is zeroed before each command. Otherwise fields this
                    // command does not write, such as bytes 4 to 7 after the ID, would still hold
                    // the previous command's values.
                    byte[] clearBytes = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The clear must come before the ID and parameters are written, since it
                    // overwrites the whole area from offset 0.
                    _api.CmdMemory.Write(clearBytes, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The 4-byte command ID goes at offset 0. Parameters start at offset 8, so
                    // bytes 4 to 7 stay zero.
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[0]: Index of axis. 
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // The int takes 4 bytes (8 to 11). Deceleration follows at 12 as an 8-byte
                    // double (12 to 19), then Jerk at 20 (20 to 27).
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[1]: Deceleration
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[2]: Jerk
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Set the command request event.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for command to complete
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The subsystem gave no acknowledgement within 10000 ms. The mutex is
                        // released so later commands are not blocked.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get the command status.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 28);

                    // Release the command mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status is read at byte 28, the first byte after Jerk (20 + 8). If a
                    // parameter is added, this offset must move with it.
                    return status;
                }
                catch
                {
                    // Any exception while writing or reading shared memory becomes a generic
                    // failure. The mutex is released because it is held at this point.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// This function halts a group of dedicated axes, if motion is active. Functional Group: MC Halt Group
        /// </summary>
        /// <param name="Index">index of the group of the axis</param>
        /// <param name="Deceleration">Deceleration of the MCHaltGroup</param>
        /// <param name="Jerk">Jerk of the MCHaltGroup</param>
        /// <param name="BufferMode">Buffer mode for MCHaltGroup</param>
        /// <returns>A status of subsystem control and the execution result of this command</returns>
        public KsCommandStatus HaltGroup(int Index, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            // The subsystem state is checked before anything is locked or written, so a stopped
            // subsystem leaves shared memory untouched.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Same locking order as every command here: the stream lock first, then the command
            // mutex.
            lock (_api.CmdMemory)
            {
                // Request the API command mutex.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // Busy is returned without releasing, because the wait failed and the mutex is
                    // not held.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // Set the command ID to 196623 (0x3000F). 
                    byte[] bytes = BitConverter.GetBytes(0x3000F);

                    // The area is zeroed first, so nothing from an earlier, longer command
                    // survives past the fields written here.
                    byte[] clearBytes = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(clearBytes, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[0]: Index of axis
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[1]: Deceleration
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[2]: Jerk
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[3]: Buffer Mode
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    // The enum is cast to int so it occupies exactly 4 bytes (28 to 31). The
                    // status therefore starts at 32.
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Set the command request event.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for command to complete
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released on timeout so the channel is not left locked.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get the command status.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 32);

                    // Release the command mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status is read at 32, right after the 4-byte buffer mode at 28.
                    return status;
                }
                catch
                {
                    // Any exception inside the try is reported as a failure after releasing the
                    // held mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// This function jogs a group of axes. Functional Group: MC Jog Axis
        /// </summary>
        /// <param name="Index">Index of axis</param>
        /// <param name="Velocity">Target velocity to be achieved</param>
        /// <param name="Acceleration">Acceleration of the MCJogGroup</param>
        /// <param name="Deceleration">Deceleration of the MCJogGroup</param>
        /// <param name="Jerk">Jerk of the MCJogGroup</param>
        /// <param name="CoordSystem">Coordinate system: ACS or MCS</param>
        /// <returns>A status of subsystem control and the execution result of this command</returns>
        public KsCommandStatus JogGroup(int Index, double[] Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // The null check runs after the subsystem check and before locking, so a null array
            // never reaches shared memory.
            if (Velocity == null)
                return new KsCommandStatus(KsError.errNullParameter);

            // The stream lock is taken before the mutex, the same order as the other commands.
            lock (_api.CmdMemory)
            {
                // Request the API command mutex.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // Busy is returned without releasing, because the wait failed and the mutex is
                    // not held.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // Set the command ID to 196624 (0x30010). 
                    byte[] bytes = BitConverter.GetBytes(0x30010);

                    // Zeroing matters here because only Velocity.Length entries are written.
                    // Without it, slots for higher axes would keep velocities from an earlier
                    // command.
                    byte[] clearBytes = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(clearBytes, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[0]: Index of axis
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[1]: Number of axis
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The axis count is taken from the array length, so the subsystem reads
                    // exactly as many velocity entries as are written below. An empty array sends
                    // a count of zero and no velocities.
                    bytes = BitConverter.GetBytes(Velocity.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[2]: Acceleration
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[3]: Deceleration
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[4]: Jerk
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[5]: CoordSystem
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    // CoordSystem is a 4-byte int at 40 to 43, so the status is read at 44.
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[6]: Velocity
                    for (int i = 0; i < Velocity.Length; i++)
                    {
                        // Each velocity is a double in two 4-byte slots starting at slot 25, so
                        // the byte offset is 100 + 8*i: axis 0 at 100, axis 1 at 108, axis 2 at
                        // 116. Everything between 44 and 100 stays zero from the clear above.
                        _api.CmdMemory.Seek((25 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Velocity[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Set the command request event.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for command to complete
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released on timeout so the channel is not left locked.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get the command status.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 44);

                    // Release the command mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status is read at 44, right after CoordSystem at 40.
                    return status;
                }
                catch
                {
                    // Any exception inside the try is reported as a failure after releasing the
                    // held mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// This function steps a group of axes with specified distances. Functional Group: MC Inch Group
        /// </summary>
        /// <param name="Index">Index of axis</param>
        /// <param name="Distance">Relative distance to be traveled</param>
        /// <param name="Velocity">Velocity during the movement</param>
        /// <param name="Acceleration">Acceleration of the MCInchGroup</param>
        /// <param name="Deceleration">Deceleration of the MCInchGroup</param>
        /// <param name="Jerk">Jerk of the MCInchGroup</param>
        /// <param name="CoordSystem">Coordinate system: ACS or MCS</param>
        /// <returns>A status of subsystem control and the execution result of this command</returns>
        public KsCommandStatus InchGroup(int Index, double[] Distance, double[] Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Both arrays are required because each axis needs a distance and a velocity.
            if (null == Distance || null == Velocity)
                return new KsCommandStatus(KsError.errNullParameter);

            // The lengths must match because one loop indexes both arrays. A mismatch is rejected
            // before any shared memory is written.
            if (Distance.Length != Velocity.Length)
                return new KsCommandStatus(KsError.errWrongParameter);

            // The stream lock is taken before the mutex, the same order as the other commands.
            lock (_api.CmdMemory)
            {
                // Request the API command mutex.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // Busy is returned without releasing, because the wait failed and the mutex is
                    // not held.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // Set the command ID to 196625 (0x30011). 
                    byte[] bytes = BitConverter.GetBytes(0x30011);

                    // Zeroing keeps unwritten distance and velocity slots from carrying values of
                    // a previous command.
                    byte[] clearBytes = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(clearBytes, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[0]: Index of axis
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[1]: Number of axis
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Velocity.Length equals Distance.Length here because of the check before the
                    // lock. Either length gives the same count.
                    bytes = BitConverter.GetBytes(Velocity.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[2]: Acceleration
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[3]: Deceleration
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[4]: Jerk
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[5]: CoordSystem
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    // The layout up to 44 matches JogGroup, so the status is read at 44 here too.
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[6]: Velocity and Position                
                    for (int i = 0; i < Velocity.Length; i++)
                    {
                        // Distances start at slot 25, so they go at byte 100 + 8*i: axis 0 at 100,
                        // axis 1 at 108.
                        _api.CmdMemory.Seek((25 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Distance[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);

                        // Velocities start at slot 152, so they go at byte 608 + 8*i: axis 0 at
                        // 608, axis 1 at 616. Both arrays share the loop index, which is why
                        // lengths were checked equal before locking.
                        _api.CmdMemory.Seek((152 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Velocity[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Set the command request event.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for command to complete
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released on timeout so the channel is not left locked.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get the command status.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 44);

                    // Release the command mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status is read at 44, right after CoordSystem at 40.
                    return status;
                }
                catch
                {
                    // Any exception inside the try is reported as a failure after releasing the
                    // held mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// This function moves a group of axes directly to an absolute target position. Functional Group: MC Move Direct Absolute
        /// </summary>
        /// <param name="Index">Index of axis</param>
        /// <param name="Position">Target position (absolute) to be reached</param>
        /// <param name="VelRatio">Velocity ratio of the MCMoveDirectAbsolute movement</param>
        /// <param name="AccRatio">Acceleration ratio of the MCMoveDirectAbsolute movement</param>
        /// <param name="DecRatio">Deceleration ratio of the MCMoveDirectAbsolute movement</param>
        /// <param name="JerkRatio">Jerk ratio of the MCMoveDirectAbsolute movement</param>
        /// <param name="CoordSystem">Coordinate system: ACS or MCS</param>
        /// <param name="BufferMode">Buffer Mode</param>
        /// <param name="TransitionMode">Transition Mode</param>
        /// <param name="TransitionParameter">Transition Parameter</param>
        /// <returns>A status of subsystem control and the execution result of this command</returns>
        public KsCommandStatus MoveDirectAbsolute(int Index, double[] Position, double VelRatio, double AccRatio, double DecRatio, double JerkRatio, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // A null Position is rejected before locking. An empty array is accepted and sends
            // zero axes.
            if (Position == null)
                return new KsCommandStatus(KsError.errNullParameter);

            // The stream lock is taken before the mutex, the same order as the other commands.
            lock (_api.CmdMemory)
            {
                // Request the API command mutex.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // Busy is returned without releasing, because the wait failed and the mutex is
                    // not held.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // Set the command ID to 196645 (0x30025). 
                    byte[] bytes = BitConverter.GetBytes(0x30025);

                    // Zeroing gives the transition parameter and unused position slots a defined
                    // value of zero when they are not written.
                    byte[] clearBytes = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(clearBytes, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[0]: Index of axis
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[1]: Number of axis
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The axis count comes from Position.Length and matches the number of entries
                    // written in the loop below.
                    bytes = BitConverter.GetBytes(Position.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[2]: Velocity Ratio
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(VelRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[3]: Acceleration Ratio
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(AccRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[4]: Deceleration Ratio
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(DecRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[5]: Jerk Ratio
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(JerkRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[6]: CoordSystem
                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    // Slots 6 to 8 are 4-byte ints at 48, 52 and 56. The status follows at 60.
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[7]: Buffer Mode
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[8]: Transition Mode
                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[157]: Transition Parameter
                    if (TransitionParameter != null && TransitionParameter.Length != 0)
                    {
                        // Byte 628 is 4-byte slot 157. Only the first element is sent and any
                        // further elements are ignored. When the array is null or empty, the slot
                        // keeps the zero written by the clear.
                        _api.CmdMemory.Seek(628, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Parameter[29]: Position
                    for (int i = 0; i < Position.Length; i++)
                    {
                        // Positions start at slot 29, so they go at byte 116 + 8*i: axis 0 at 116,
                        // axis 1 at 124, axis 2 at 132. Bytes 60 to 115 stay zero from the clear.
                        _api.CmdMemory.Seek((29 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Position[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Set the command request event.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for command to complete
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released on timeout so the channel is not left locked.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get the command status.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 60);

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Release the command mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status is read at 60, right after the transition mode at 56. The
                    // position values lie beyond it.
                    return status;
                }
                catch
                {
                    // Any exception inside the try is reported as a failure after releasing the
                    // held mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// This function moves a group of axes directly to a relative target position. Functional Group: MC Move Direct Relative
        /// </summary>
        /// <param name="Index">Index of axis</param>
        /// <param name="Distance">Target position (relative) to be reached</param>
        /// <param name="VelRatio">Velocity ratio of the MCMoveDirectRelative movement</param>
        /// <param name="AccRatio">Acceleration ratio of the MCMoveDirectRelative movement</param>
        /// <param name="DecRatio">Deceleration ratio of the MCMoveDirectRelative movement</param>
        /// <param name="JerkRatio">Jerk ratio of the MCMoveDirectRelative movement</param>
        /// <param name="CoordSystem">Coordinate system: ACS or MCS</param>
        /// <param name="BufferMode">Buffer Mode</param>
        /// <param name="TransitionMode">Transition Mode</param>
        /// <param name="TransitionParameter">Transition Parameter</param>
        /// <returns>A status of subsystem control and the execution result of this command</returns>
        public KsCommandStatus MoveDirectRelative(int Index, double[] Distance, double VelRatio, double AccRatio, double DecRatio, double JerkRatio, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // A null Distance is rejected before locking. An empty array is accepted and sends
            // zero axes.
            if (Distance == null)
                return new KsCommandStatus(KsError.errNullParameter);

            // The stream lock is taken before the mutex, the same order as the other commands.
            lock (_api.CmdMemory)
            {
                // Request the API command mutex. 
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // Busy is returned without releasing, because the wait failed and the mutex is
                    // not held.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // Set the command ID to 196646 (0x30026). 
                    byte[] bytes = BitConverter.GetBytes(0x30026);

                    // Zeroing gives the transition parameter and unused distance slots a defined
                    // value of zero when they are not written.
                    byte[] clearBytes = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(clearBytes, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[0]: Index of axis
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[1]: Number of axis
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The axis count comes from Distance.Length and matches the number of entries
                    // written in the loop below.
                    bytes = BitConverter.GetBytes(Distance.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[2]: Velocity Ratio
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(VelRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[3]: Acceleration Ratio
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(AccRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[4]: Deceleration Ratio
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(DecRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[5]: Jerk Ratio
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(JerkRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[6]: CoordSystem
                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    // Slots 6 to 8 are 4-byte ints at 48, 52 and 56, so the status is read at 60.
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[7]: BufferMode
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[8]: TransitionMode
                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    // Parameter[157]: Transition Parameter
                    if (TransitionParameter != null && TransitionParameter.Length != 0)
                    {
                        // Only TransitionParameter[0] is written, at byte 628 (slot 157). A null
                        // or empty array leaves the zeroed value in place.
                        _api.CmdMemory.Seek(628, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Parameter[29]: Position
                    for (int i = 0; i < Distance.Length; i++)
                    {
                        // Distances use the same slot 29 layout as the absolute move, at byte 116
                        // + 8*i. The subsystem tells the two apart only by the command ID.
                        _api.CmdMemory.Seek((29 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Distance[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Set the command request event.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for command to complete.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released on timeout so the channel is not left locked.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get the command status.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 60);

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Release the command mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status is read at 60, right after the transition mode at 56.
                    return status;
                }
                catch
                {
                    // Any exception inside the try is reported as a failure after releasing the
                    // held mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// This function moves a group of axes with interpolation to an absolute target position. Functional Group: MC Move Linear Absolute
        /// </summary>
        /// <param name="Index">Index of axis</param>
        /// <param name="Position">Target position (absolute) to be reached</param>
        /// <param name="Velocity">Velocity of the MCMoveLinearAbsolute movement</param>
        /// <param name="Acceleration">Acceleration of the MCMoveLinearAbsolute movement</param>
        /// <param name="Deceleration">Deceleration of the MCMoveLinearAbsolute movement</param>
        /// <param name="Jerk">Jerk of the MCMoveLinearAbsolute movement</param>
        /// <param name="CoordSystem">Coordinate system: ACS or MCS</param>
        /// <param name="BufferMode">Buffer Mode</param>
        /// <param name="TransitionMode">Transition Mode</param>
        /// <param name="TransitionParameter">Transition Parameter</param>
        /// <returns>A status of subsystem control and the execution result of this command</returns>
        public KsCommandStatus MoveLinearAbsolute(int Index, double[] Position, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // A null Position is rejected before locking. An empty array is accepted and sends
            // zero axes.
            if (Position == null)
                return new KsCommandStatus(KsError.errNullParameter);

            // The stream lock is taken before the mutex, the same order as the other commands.
            lock (_api.CmdMemory)
            {
                // Request the API command mutex.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    // Busy is returned without releasing, because the wait failed and the mutex is
                    // not held.
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // Set the command ID to 196626 (0x30012).
                    byte[] bytes = BitConverter.GetBytes(0x30012);

                    // Zeroing gives the transition parameter and unused position slots a defined
                    // value of zero when they are not written.
                    byte[] clearBytes = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(clearBytes, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 0: Index of axis
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 1: Number of axis
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The axis count comes from Position.Length and matches the number of entries
                    // written in the loop below.
                    bytes = BitConverter.GetBytes(Position.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 2: Velocity
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 3: Acceleration
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 4: Deceleration
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 5: Jerk
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 6: CoordSystem
                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    // Slots 6 to 8 are 4-byte ints at 48, 52 and 56, so the status is read at 60.
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 7: Buffer mode
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 8: Transition mode
                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);

                    //Parameter 157: Transition parameter
                    if (TransitionParameter != null && TransitionParameter.Length != 0)
                    {
                        // Slot 157 is at byte 628 = 157 * 4. Only the first element is used, and a
                        // null or empty array leaves zero there.
                        _api.CmdMemory.Seek(628, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Parameter 29: Position
                    for (int i = 0; i < Position.Length; i++)
                    {
                        // Positions start at slot 29 (byte 116 + 8*i), the same layout as the
                        // direct moves.
                        _api.CmdMemory.Seek((29 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Position[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Set the command request event.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for command to complete.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released on timeout so the channel is not left locked.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get the command status.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 60);

                    // Set the file pointer back to the begining.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Release the command mutex.
                    _api.CmdMutex.ReleaseMutex();

                    // The status is read at 60, right after the transition mode at 56.
                    return status;
                }
                catch
                {
                    // Any exception inside the try is reported as a failure after releasing the
                    // held mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
