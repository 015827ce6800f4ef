/*
 * Sends linear and circular move commands through a shared command block and returns the status
 * written back into that block. Each public method checks that the subsystem is running and that
 * its arrays are valid, then takes a lock on CmdMemory and waits on CmdMutex. It then clears the
 * whole block, writes a function code at byte 0 and the parameters at fixed byte offsets, and
 * raises CmdReqEvt. It waits up to ten seconds on CmdAckEvt and builds a KsCommandStatus from a
 * fixed offset in the same block. The two linear methods share one layout and the three circular
 * methods share another; only the function code differs between them.
 */
using System;
using System.Text;
using RennoLix.RTX64.RTAPI.Threading;
using System.IO;
using System.Runtime.InteropServices;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Motion : IMotion
    {


        #region MC_ level commands

        /// <summary>
        /// MC_MoveLinearRelative
        /// </summary>
        public KsCommandStatus MoveLinearRelative(int Index, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            // The running check comes first, so a stopped subsystem gives errSubsystemNotRunning
            // even when Distance is also null.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            else if (Distance == null )
            {
                // Only Distance is required. A null TransitionParameter is accepted and leaves its
                // slot zero. An empty Distance array passes this check and is sent with an axis
                // count of 0.
                return new KsCommandStatus(KsError.errNullParameter);
            }            
            else
            {
                // The lock only orders threads in this process that lock the same CmdMemory
                // object. The mutex below adds a wait capped at one second, so contention returns
                // errLinkBusy instead of blocking the caller.
                lock (_api.CmdMemory)
                {
                    if (_api.CmdMutex.WaitOne(1000) == false)
                    {
                        // No release is needed on this path because WaitOne failed, so the mutex
                        // is not held.
                        return new KsCommandStatus(KsError.errLinkBusy);
                    }
                    else
                    {
                        try
                        {
                            // The function code at byte 0 is the only field that tells the two
                            // linear methods apart. MoveLinearAdditive writes the same layout with
                            // a different code.
                            var command = BitConverter.GetBytes((int)KsFunctions.fctMoveLinearRelative);

                            var emptyCommand = new byte[_api.APISMemSize];

                            // send 0 to command
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // Clearing all APISMemSize bytes first makes every slot this command
                            // skips read as zero instead of a value left by an earlier command.
                            // Skipped slots include bytes 4 to 7, the transition parameter when
                            // none is given, and the distance slots past Distance.Length.
                            _api.CmdMemory.Write(emptyCommand, 0, _api.APISMemSize);

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // Linear layout in bytes: code 0, Index 8, axis count 12, Velocity 16,
                            // Acceleration 24, Deceleration 32, Jerk 40. These are followed by
                            // CoordSystem 48, BufferMode 52 and TransitionMode 56 as 4-byte ints,
                            // distances from 116, and the transition parameter at 628.
                            _api.CmdMemory.Write(command, 0, command.Length);

                            _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                            var data = BitConverter.GetBytes(Index);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(3*4, SeekOrigin.Begin);
                            // The count is taken from Distance.Length, so it always equals the
                            // number of distance values the loop below copies.
                            data = BitConverter.GetBytes(Distance.Length);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(4*4, SeekOrigin.Begin);
                            // Each double takes 8 bytes, which is why the double fields advance by
                            // two 4-byte words, 16 to 24 to 32 to 40.
                            data = BitConverter.GetBytes(Velocity);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(6*4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Acceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(8*4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Deceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(10*4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Jerk);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(12*4, SeekOrigin.Begin);
                            // Enums are sent as their underlying int values, 4 bytes each.
                            // Renumbering an enum member changes what is written here.
                            data = BitConverter.GetBytes((int)CoordSystem);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(13*4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)BufferMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(14*4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)TransitionMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            // Only the first element of TransitionParameter is sent; any further
                            // elements are ignored.
                            if (TransitionParameter != null && TransitionParameter.Length>0)
                            {
                                // Byte 628 lies past the distance slots for up to 64 axes, since
                                // distance i starts at 116 + 8i and reaches 628 only at i = 64.
                                _api.CmdMemory.Seek(157*4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(TransitionParameter[0]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            for (int i = 0; i < Distance.Length; i++)
                            {
                                // Distance i goes to byte (29 + 2i) * 4 = 116 + 8i, so three axes
                                // land at 116, 124 and 132. This loop has no cap of three, unlike
                                // the circular methods.
                                _api.CmdMemory.Seek((29+2*i)*4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(Distance[i]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }
                            // The stream is rewound before the handshake so that it sits at a
                            // known position while the block is handed over.
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // The acknowledge event is reset before the request is raised, so a
                            // signal left over from an earlier command cannot be taken as the
                            // reply to this one.
                            _api.CmdAckEvt.Reset();
                            _api.CmdReqEvt.Set();
                            // The wait lasts up to ten seconds. On timeout the block is not read,
                            // the mutex is released and errTimeout is returned. A late reply stays
                            // in the block until the next command clears it.
                            if (_api.CmdAckEvt.WaitOne(10000) == false)
                            {
                                _api.CmdMutex.ReleaseMutex();
                                return new KsCommandStatus(KsError.errTimeout);
                            }
                            // The status is built from the shared block at byte 60, the word after
                            // TransitionMode in this layout. It must be read while the mutex is
                            // still held, before another command can overwrite the block.
                            KsCommandStatus Out = new KsCommandStatus(_api.CmdMemory, 60);
                            // Rewinding again leaves the stream at the start for the next caller.
                            _api.CmdMemory.Seek(0,SeekOrigin.Begin);
                            _api.CmdMutex.ReleaseMutex();
                            return Out;
                        }
                        catch
                        {
                            // The mutex was taken before the try, so any exception while writing,
                            // signalling or reading the status reaches here with the mutex held.
                            // It is released before errFailed is returned.
                            _api.CmdMutex.ReleaseMutex();
                            return new KsCommandStatus(KsError.errFailed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// MC_MoveLinearAdditive
        /// </summary>
        public KsCommandStatus MoveLinearAdditive(int Index, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            // The checks and their order match MoveLinearRelative: a stopped subsystem is reported
            // before a null Distance.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            else if (Distance == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            else
            {
                // Same two-stage guard: the in-process lock on CmdMemory, then CmdMutex with a
                // one-second limit.
                lock (_api.CmdMemory)
                {
                    if (_api.CmdMutex.WaitOne(1000) == false)
                    {
                        // The mutex was not acquired, so nothing is released.
                        return new KsCommandStatus(KsError.errLinkBusy);
                    }
                    else
                    {
                        try
                        {
                            // This is the only line that differs from MoveLinearRelative; every
                            // other field goes to the same byte offset. Any change to the linear
                            // layout has to be made in both methods.
                            var command = BitConverter.GetBytes((int)KsFunctions.fctMoveLinearAdditive);

                            var emptyCommand = new byte[_api.APISMemSize];

                            // send 0 to command
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // The full clear keeps unwritten slots at zero. With two distances,
                            // for example, everything from byte 132 up to the transition parameter
                            // stays zero.
                            _api.CmdMemory.Write(emptyCommand, 0, _api.APISMemSize);

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            _api.CmdMemory.Write(command, 0, command.Length);

                            _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                            var data = BitConverter.GetBytes(Index);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(3 * 4, SeekOrigin.Begin);
                            // The axis count at byte 12 equals the number of 8-byte distance slots
                            // filled from byte 116 below.
                            data = BitConverter.GetBytes(Distance.Length);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(4 * 4, SeekOrigin.Begin);
                            // Velocity, Acceleration, Deceleration and Jerk are 8-byte doubles at
                            // 16, 24, 32 and 40.
                            data = BitConverter.GetBytes(Velocity);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(6 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Acceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(8 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Deceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(10 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Jerk);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(12 * 4, SeekOrigin.Begin);
                            // CoordSystem, BufferMode and TransitionMode are 4-byte ints at 48, 52
                            // and 56, ending right where the status word at 60 begins.
                            data = BitConverter.GetBytes((int)CoordSystem);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(13 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)BufferMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(14 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)TransitionMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            // A null or empty TransitionParameter skips this write, and byte 628
                            // keeps the zero from the clear.
                            if (TransitionParameter != null && TransitionParameter.Length > 0)
                            {
                                _api.CmdMemory.Seek(157 * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(TransitionParameter[0]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            for (int i = 0; i < Distance.Length; i++)
                            {
                                // Example: Distance = {10, 20} writes 10 at byte 116 and 20 at
                                // byte 124, matching the count of 2 at byte 12.
                                _api.CmdMemory.Seek((29 + 2 * i) * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(Distance[i]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // Reset first, then raise the request, so only an acknowledgement
                            // given after this request ends the wait.
                            _api.CmdAckEvt.Reset();
                            _api.CmdReqEvt.Set();
                            // On a ten-second timeout the mutex is released and errTimeout is
                            // returned without reading the status.
                            if (_api.CmdAckEvt.WaitOne(10000) == false)
                            {
                                _api.CmdMutex.ReleaseMutex();
                                return new KsCommandStatus(KsError.errTimeout);
                            }
                            // As in MoveLinearRelative, the status comes from byte 60 and is read
                            // before the mutex is released.
                            KsCommandStatus Out = new KsCommandStatus(_api.CmdMemory, 60);
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            _api.CmdMutex.ReleaseMutex();
                            return Out;
                        }
                        catch
                        {
                            // The mutex is still owned when an exception reaches here, so it is
                            // released before errFailed is returned.
                            _api.CmdMutex.ReleaseMutex();
                            return new KsCommandStatus(KsError.errFailed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// MC_MoveCircularAbsolute
        /// </summary>
        public KsCommandStatus MoveCircularAbsolute(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, 
            McCircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, 
            double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, 
            double[] TransitionParameter)
        {
            // A stopped subsystem is reported before any parameter check.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            else if (AuxPoint == null || EndPoint == null)
            {
                // Both points are required. A null TransitionParameter is allowed and leaves its
                // slot zero.
                return new KsCommandStatus(KsError.errNullParameter);
            }
            else if (AuxPoint.Length != EndPoint.Length)
            {
                // AuxPoint[i] and EndPoint[i] are written together in one loop step, so the two
                // lengths must match. This check returns errWrongParameter before any lock is
                // taken or any byte is written.
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            else
            {
                lock (_api.CmdMemory)
                {
                    // The lock orders threads in this process; the mutex wait is capped at one
                    // second and failure returns errLinkBusy.
                    if (_api.CmdMutex.WaitOne(1000) == false)
                    {
                        return new KsCommandStatus(KsError.errLinkBusy);
                    }
                    else
                    {
                        try
                        {
                            // The three circular methods write the same layout and differ only in
                            // this function code.
                            var command = BitConverter.GetBytes((int)KsFunctions.fctMoveCircularAbsolute);

                            var emptyCommand = new byte[_api.APISMemSize];

                            // send 0 to command
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // Clearing the block first leaves unused coordinate slots zero. Here
                            // that covers the third slots at 36 and 60 when only two axes are
                            // given.
                            _api.CmdMemory.Write(emptyCommand, 0, _api.APISMemSize);

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // Circular layout in bytes: code 0, Index 8, CircMode 12, point length
                            // 16, AuxPoint 20/28/36, EndPoint 44/52/60, PathChoice 68, Velocity
                            // 72, Acceleration 80, Deceleration 88, Jerk 96. These are followed by
                            // CoordSystem 104, BufferMode 108, TransitionMode 112 and the
                            // transition parameter at 172.
                            _api.CmdMemory.Write(command, 0, command.Length);

                            _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                            var data = BitConverter.GetBytes(Index);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(3 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)CircMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(4 * 4, SeekOrigin.Begin);
                            // The full AuxPoint.Length is stored here even when it is above three,
                            // while the loop below copies at most three coordinates.
                            data = BitConverter.GetBytes(AuxPoint.Length);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            // AuxPoint[i] goes to (5 + 2i) * 4 = 20 + 8i and EndPoint[i] to (11 +
                            // 2i) * 4 = 44 + 8i. For a two-axis arc the aux values go to 20 and
                            // 28, the end values to 44 and 52, and the slots at 36 and 60 stay
                            // zero.
                            for (int i = 0; i < AuxPoint.Length && i<3; i++)
                            {
                                _api.CmdMemory.Seek((5 + 2 * i) * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(AuxPoint[i]);
                                _api.CmdMemory.Write(data, 0, data.Length);

                                _api.CmdMemory.Seek((11 + 2 * i) * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(EndPoint[i]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            _api.CmdMemory.Seek(17 * 4, SeekOrigin.Begin);
                            // PathChoice starts at 68, directly after the third EndPoint slot,
                            // which covers bytes 60 to 67.
                            data = BitConverter.GetBytes((int)PathChoice);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(18 * 4, SeekOrigin.Begin);
                            // Velocity, Acceleration, Deceleration and Jerk are doubles at 72, 80,
                            // 88 and 96, each two 4-byte words apart.
                            data = BitConverter.GetBytes(Velocity);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(20 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Acceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(22 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Deceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(24 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Jerk);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(26 * 4, SeekOrigin.Begin);
                            // CoordSystem, BufferMode and TransitionMode are 4-byte ints at 104,
                            // 108 and 112, ending at the status word at 116.
                            data = BitConverter.GetBytes((int)CoordSystem);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(27 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)BufferMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(28 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)TransitionMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            // Only TransitionParameter[0] is used. A null or empty array leaves
                            // byte 172 zero.
                            if (TransitionParameter != null && TransitionParameter.Length > 0)
                            {
                                // 43 * 4 is byte 172, beyond the status word at 116, so the
                                // transition parameter is not touched when the status is written.
                                _api.CmdMemory.Seek(43 * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(TransitionParameter[0]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // Resetting the acknowledgement before raising the request stops an
                            // earlier signal from satisfying this wait.
                            _api.CmdAckEvt.Reset();
                            _api.CmdReqEvt.Set();
                            // After ten seconds without an acknowledgement the mutex is released
                            // and errTimeout is returned. The status is not read.
                            if (_api.CmdAckEvt.WaitOne(10000) == false)
                            {
                                _api.CmdMutex.ReleaseMutex();
                                return new KsCommandStatus(KsError.errTimeout);
                            }
                            // Circular moves read the status at byte 116, right after
                            // TransitionMode. The linear methods use 60 because their header is
                            // shorter, and in this layout byte 60 holds the third EndPoint value.
                            KsCommandStatus Out = new KsCommandStatus(_api.CmdMemory, 116);
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // The status has already been read, so releasing the mutex now lets
                            // the next command reuse the block.
                            _api.CmdMutex.ReleaseMutex();
                            return Out;
                        }
                        catch
                        {
                            // Any exception reaches here with the mutex still held, so it is
                            // released before errFailed is returned.
                            _api.CmdMutex.ReleaseMutex();
                            return new KsCommandStatus(KsError.errFailed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// MC_MoveCircularRelative
        /// </summary>
        public KsCommandStatus MoveCircularRelative(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint,
            McCircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration,
            double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode,
            double[] TransitionParameter)
        {
            // Same order of checks as MoveCircularAbsolute: subsystem state, then null points,
            // then matching lengths.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            else if (AuxPoint == null || EndPoint == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            else if (AuxPoint.Length != EndPoint.Length)
            {
                // Matching lengths keep EndPoint[i] within bounds in the paired loop below.
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            else
            {
                lock (_api.CmdMemory)
                {
                    // The mutex wait is capped at one second; failure means it is not held and
                    // needs no release.
                    if (_api.CmdMutex.WaitOne(1000) == false)
                    {
                        return new KsCommandStatus(KsError.errLinkBusy);
                    }
                    else
                    {
                        try
                        {
                            // Only the function code differs from MoveCircularAbsolute. A change
                            // to any offset below has to be repeated in all three circular
                            // methods.
                            var command = BitConverter.GetBytes((int)KsFunctions.fctMoveCircularRelative);

                            var emptyCommand = new byte[_api.APISMemSize];

                            // send 0 to command
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // Zeroing the block removes values from a previous command, including
                            // linear distances at 116 onward, which this layout would otherwise
                            // read as the status word.
                            _api.CmdMemory.Write(emptyCommand, 0, _api.APISMemSize);

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            _api.CmdMemory.Write(command, 0, command.Length);

                            _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                            var data = BitConverter.GetBytes(Index);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(3 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)CircMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(4 * 4, SeekOrigin.Begin);
                            // The point length at byte 16 is written in full, while only the first
                            // three coordinates are copied.
                            data = BitConverter.GetBytes(AuxPoint.Length);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            // Example: AuxPoint = {1, 2, 3} and EndPoint = {4, 5, 6} put 1, 2, 3
                            // at bytes 20, 28, 36 and 4, 5, 6 at bytes 44, 52, 60.
                            for (int i = 0; i < AuxPoint.Length && i < 3; i++)
                            {
                                _api.CmdMemory.Seek((5 + 2 * i) * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(AuxPoint[i]);
                                _api.CmdMemory.Write(data, 0, data.Length);

                                _api.CmdMemory.Seek((11 + 2 * i) * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(EndPoint[i]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            _api.CmdMemory.Seek(17 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)PathChoice);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(18 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Velocity);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(20 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Acceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(22 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Deceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(24 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Jerk);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(26 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)CoordSystem);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(27 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)BufferMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(28 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)TransitionMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            // The transition parameter, when given, goes to byte 172; otherwise
                            // that slot stays zero from the clear.
                            if (TransitionParameter != null && TransitionParameter.Length > 0)
                            {
                                _api.CmdMemory.Seek(43 * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(TransitionParameter[0]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            // The acknowledgement is reset before the request is raised so this
                            // wait ends only on a reply to this command.
                            _api.CmdAckEvt.Reset();
                            _api.CmdReqEvt.Set();
                            if (_api.CmdAckEvt.WaitOne(10000) == false)
                            {
                                _api.CmdMutex.ReleaseMutex();
                                return new KsCommandStatus(KsError.errTimeout);
                            }
                            // The status is read at byte 116, as in the other circular methods,
                            // while the mutex is still held.
                            KsCommandStatus Out = new KsCommandStatus(_api.CmdMemory, 116);
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            _api.CmdMutex.ReleaseMutex();
                            return Out;
                        }
                        catch
                        {
                            // The release here balances the WaitOne that succeeded before the try.
                            _api.CmdMutex.ReleaseMutex();
                            return new KsCommandStatus(KsError.errFailed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// MC_MoveCircularAdditive
        /// </summary>
        public KsCommandStatus MoveCircularAdditive(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint,
            McCircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration,
            double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode,
            double[] TransitionParameter)
        {
            // A stopped subsystem is reported before the null and length checks.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            else if (AuxPoint == null || EndPoint == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            else if (AuxPoint.Length != EndPoint.Length)
            {
                // Unequal point lengths are rejected here, before the shared block is touched.
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            else
            {
                lock (_api.CmdMemory)
                {
                    // Contention beyond one second gives errLinkBusy with nothing to release.
                    if (_api.CmdMutex.WaitOne(1000) == false)
                    {
                        return new KsCommandStatus(KsError.errLinkBusy);
                    }
                    else
                    {
                        try
                        {
                            // This function code is the only difference from the other two
                            // circular methods.
                            var command = BitConverter.GetBytes((int)KsFunctions.fctMoveCircularAdditive);

                            var emptyCommand = new byte[_api.APISMemSize];

                            // send 0 to command
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            _api.CmdMemory.Write(emptyCommand, 0, _api.APISMemSize);

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            _api.CmdMemory.Write(command, 0, command.Length);

                            _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                            var data = BitConverter.GetBytes(Index);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(3 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)CircMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(4 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(AuxPoint.Length);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            // The loop stops at three coordinates even for longer points, so slots
                            // beyond EndPoint at 60 are never written by it.
                            for (int i = 0; i < AuxPoint.Length && i < 3; i++)
                            {
                                _api.CmdMemory.Seek((5 + 2 * i) * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(AuxPoint[i]);
                                _api.CmdMemory.Write(data, 0, data.Length);

                                _api.CmdMemory.Seek((11 + 2 * i) * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(EndPoint[i]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            _api.CmdMemory.Seek(17 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)PathChoice);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(18 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Velocity);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(20 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Acceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(22 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Deceleration);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(24 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(Jerk);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(26 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)CoordSystem);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(27 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)BufferMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            _api.CmdMemory.Seek(28 * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes((int)TransitionMode);
                            _api.CmdMemory.Write(data, 0, data.Length);

                            if (TransitionParameter != null && TransitionParameter.Length > 0)
                            {
                                // Byte 172 holds TransitionParameter[0] only. Later elements are
                                // not sent.
                                _api.CmdMemory.Seek(43 * 4, SeekOrigin.Begin);
                                data = BitConverter.GetBytes(TransitionParameter[0]);
                                _api.CmdMemory.Write(data, 0, data.Length);
                            }

                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            _api.CmdAckEvt.Reset();
                            _api.CmdReqEvt.Set();
                            // On a ten-second timeout the mutex is released and errTimeout is
                            // returned with the block left unread.
                            if (_api.CmdAckEvt.WaitOne(10000) == false)
                            {
                                _api.CmdMutex.ReleaseMutex();
                                return new KsCommandStatus(KsError.errTimeout);
                            }
                            // The status comes from byte 116, read before the mutex is released so
                            // that no other command can overwrite it first.
                            KsCommandStatus Out = new KsCommandStatus(_api.CmdMemory, 116);
                            _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                            _api.CmdMutex.ReleaseMutex();
                            return Out;
                        }
                        catch
                        {
                            // The catch releases the mutex still held from the successful WaitOne
                            // and reports errFailed.
                            _api.CmdMutex.ReleaseMutex();
                            return new KsCommandStatus(KsError.errFailed);
                        }
                    }
                }
            }
        }

        #endregion
    
        
        
    }
}
