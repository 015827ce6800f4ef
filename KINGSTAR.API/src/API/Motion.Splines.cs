/*
 * Sends motion-group, cam-switch and spline commands to the motion subsystem through a shared
 * command memory block, using one request/acknowledge handshake. Every method checks that the
 * subsystem runs, locks the command memory and then takes the command mutex. It zeroes the whole
 * frame, writes a command code at byte 0 and its arguments at fixed byte offsets, and raises the
 * request event. It then waits up to ten seconds for the acknowledge event and reads the reply
 * from the same memory before releasing the mutex. Results come back either as a KsCommandStatus
 * built from a method-specific offset or as a KsError read from byte 4.
 */
using System;
using System.Text;
using System.IO;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64;
using System.Timers;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Motion : IMotion
    {
        /// <summary>
        /// Defines a path (lookup table) using cams.
        /// Usage: Allows to define a path (lookup table) (velocity profile) using cams to follow
        /// </summary>
        /// <param name="Index"> Group Index </param>
        /// <param name="MotionCommand"> Corresponding command </param>
        /// <param name="SwitchLength"> Number of cam switches </param>
        /// <param name="TrackLength"> Number of cam tracks </param>
        /// <param name="Switches"> </param>
        /// <param name="Outputs"> </param>
        /// <param name="Tracks"> </param>
        /// <returns> Return a KsCommandStatus structure that indicates the execution status</returns>
        public KsCommandStatus SetGroupPathCamSwitch(int Index, KsCommandStatus MotionCommand, int SwitchLength, McCamSwitch[] Switches, int TrackLength, McOutput[] Outputs, McTrack[] Tracks, UInt32 EnableMask)
        {
            // Fails fast before taking any lock, so callers get errSubsystemNotRunning without
            // waiting on a busy link.
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // All three arrays are dereferenced below, so null is rejected up front; empty arrays
            // pass and simply write no entries.
            if (Switches == null || Outputs == null || Tracks == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }

            // Outputs and Tracks are written pairwise in one loop bounded by Outputs.Length, so
            // equal lengths keep Tracks[i] in range.
            if (Outputs.Length != Tracks.Length)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }

            // The lock orders threads of this process on the stream, and the mutex guards the
            // shared memory for the whole write, signal, wait and read cycle; every exit after a
            // successful WaitOne releases the mutex.
            lock (_api.CmdMemory)
            {
                // Waits at most one second for the mutex; on timeout nothing has been written yet
                // and errLinkBusy is returned.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Command code for this request, stored as a 4-byte integer at byte 0 of the
                    // frame.
                    byte[] _data = BitConverter.GetBytes(0x30021);
                    // A zero-filled buffer the size of the command memory; writing it first clears
                    // fields left by an earlier command, so any offset this method skips reads as
                    // zero.
                    byte[] _frame = new byte[_api.APISMemSize];


                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_frame, 0, _api.APISMemSize);

                    // Rewinds after the clear, because the full-frame write left the position at
                    // the end of the memory.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Group index at byte 8; every value is written in the platform's native byte
                    // order as BitConverter produces it.
                    _data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_data, 0, _data.Length);


                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The caller's status is echoed into the frame: handle at byte 12, value
                    // length at byte 28 and the status flags from byte 32 on.
                    _data = BitConverter.GetBytes(MotionCommand.Handle);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(MotionCommand.ValueLength);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);

                    // Each boolean flag is encoded as a 4-byte integer, 1 for true and 0 for
                    // false, in consecutive slots: Done 32, InSync 36, InVelocity 40, Busy 44,
                    // Active 48, CommandAborted 52, Error 56.
                    int value = 0;

                    if (MotionCommand.Done)
                        value = 1;
                    _data = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);

                    value = 0;

                    if (MotionCommand.InSync)
                        value = 1;
                    _data = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);

                    value = 0;

                    if (MotionCommand.InVelocity)
                        value = 1;
                    _data = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);


                    value = 0;

                    if (MotionCommand.Busy)
                        value = 1;
                    _data = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);

                    value = 0;

                    if (MotionCommand.Active)
                        value = 1;
                    _data = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(_data, 0, _data.Length);


                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);

                    value = 0;

                    if (MotionCommand.CommandAborted)
                        value = 1;
                    _data = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);

                    value = 0;

                    if (MotionCommand.Error)
                        value = 1;
                    _data = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(_data, 0, _data.Length);


                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);

                    // The error id enum is stored as its integer value at byte 60.
                    _data = BitConverter.GetBytes((int)MotionCommand.ErrorId);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    
                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);

                    // The declared switch and track counts go to bytes 68 and 72 exactly as
                    // passed, independent of the array lengths; the 32-bit unsigned enable mask
                    // follows at byte 76.
                    _data = BitConverter.GetBytes(SwitchLength);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(72, SeekOrigin.Begin);

                    _data = BitConverter.GetBytes(TrackLength);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(76, SeekOrigin.Begin);

                    _data = BitConverter.GetBytes(EnableMask);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    if (Switches.Length != 0)
                    {

                        // Writes only as many switches as both the array and SwitchLength allow;
                        // with SwitchLength 2 and five switches, two are written, and with
                        // SwitchLength 8 and three switches, three are written.
                        for (int i = 0; i < Switches.Length && i < SwitchLength; i++)
                        {
                            // Each switch occupies a 10-int (40-byte) block starting at int 34
                            // (byte 136); track number and the two positions sit two ints apart,
                            // and the last three fields one int apart. For i = 1 the fields land
                            // at bytes 176, 184, 192, 200, 204 and 208.
                            _api.CmdMemory.Seek((34 + 10 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Switches[i].TrackNumber);
                            _api.CmdMemory.Write(_data, 0, _data.Length);


                            _api.CmdMemory.Seek((36 + 10 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Switches[i].FirstOnPosition);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((38 + 10 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Switches[i].LastOnPosition);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((40 + 10 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Switches[i].AxisDirection);
                            _api.CmdMemory.Write(_data, 0, _data.Length);


                            _api.CmdMemory.Seek((41 + 10 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Switches[i].CamSwitchMode);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((42 + 10 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Switches[i].Duration);
                            _api.CmdMemory.Write(_data, 0, _data.Length);
                        }
                    }

                    // Output i takes a 3-int block from int 274 (byte 1096), and its paired track
                    // a 6-int block from int 283 (byte 1132); for i = 1 the output fields are at
                    // bytes 1108, 1112 and 1116 and the track fields at 1156, 1164 and 1172.
                    if (Outputs.Length != 0)
                    {
                        for (int i = 0; i < Outputs.Length; i++)
                        {
                            int _Axis = 0;
                            // The Axis flag is stored as the integer 1 or 0.
                            if (Outputs[i].Axis == true)
                                _Axis = 1;

                            _api.CmdMemory.Seek((274 + 3 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(_Axis);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((275 + 3 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Outputs[i].Index);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((276 + 3 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Outputs[i].Offset);
                            _api.CmdMemory.Write(_data, 0, _data.Length);


                            _api.CmdMemory.Seek((283 + 6 * i) * sizeof(int), SeekOrigin.Begin);

                            // Track fields use the same index i as the output, so Tracks[i] is
                            // sent as the track belonging to Outputs[i]; TrackLength does not
                            // bound this loop.
                            _data = BitConverter.GetBytes(Tracks[i].OnCompensation);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((285 + 6 * i) * sizeof(int), SeekOrigin.Begin);

                            _data = BitConverter.GetBytes(Tracks[i].OffCompensation);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((287 + 6 * i) * sizeof(int), SeekOrigin.Begin);
                            _data = BitConverter.GetBytes(Tracks[i].Hysteresis);
                            _api.CmdMemory.Write(_data, 0, _data.Length);
                        }
                    }


                    // Rewinds the stream before handing over the memory, so the reply read that
                    // follows starts from a known position.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The acknowledge event is reset before the request is raised, so an
                    // acknowledge left signaled by an earlier command cannot be taken as the reply
                    // to this one.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for KINGSTAR ACK to cease handling of SRAM
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // On the ten-second timeout the mutex is released and errTimeout returned;
                        // the reply area is not read.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The KsCommandStatus constructor builds the reply status from the command
                    // memory at byte 80, just past the last header field written above.
                    KsCommandStatus value2 = new KsCommandStatus(_api.CmdMemory, 80);

                    // The mutex is released only after the reply has been read, so another command
                    // cannot overwrite the status first.
                    _api.CmdMutex.ReleaseMutex();

                    return value2;
                }
                catch
                {
                    // Any exception during the cycle, such as a stream I/O failure, is reported as
                    // errFailed after releasing the mutex, so the next command can still acquire
                    // it.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }


        /// <summary>
        /// Waits for trigger.
        /// Usage: Blocks a specified axis in the motion group until its dedicated trigger
        ///				 input is set to "on", or until the maximum waiting time
        ///				 has elapsed. 
        /// </summary>
        /// <param name="Index"> Group Index </param>
        /// <param name="TriggerIndex"> Identification number of the trigger object. </param>
        /// <param name="BufferMode"> Method by which the respective command should be started. <see cref="McBufferMode"/> </param>
        /// <returns> Return a KsCommandStatus structure that indicates the execution status</returns>
        public KsCommandStatus GroupWaitForTrigger(int Index, int TriggerIndex, McBufferMode BufferMode)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Uses the same handshake with three integer arguments: group index at byte 8,
                    // trigger index at byte 12 and buffer mode at byte 16.
                    byte[] _data = BitConverter.GetBytes(0x30027);
                    byte[] _frame = new byte[_api.APISMemSize];


                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_frame, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(TriggerIndex);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The buffer mode enum is sent as its integer value.
                    _data = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for KINGSTAR ACK to cease handling of SRAM
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status is read from byte 20, directly after the last argument.
                    KsCommandStatus value2 = new KsCommandStatus(_api.CmdMemory, 20);

                    _api.CmdMutex.ReleaseMutex();

                    return value2;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }


        /// <summary>
        /// Releases a motion group.
        /// Usage: Deletes a motion group.
        ///		   To create a group use <see cref="SetGroupMotion"/>
        /// </summary>
        /// <param name="Index"> Group Index </param>
        /// <returns> Return a KsError code enum that indicates the execution status</returns>
        public KsError ReleaseGroup(int Index)
        {
            // Returns a bare KsError instead of a status structure, so each failure path maps to a
            // single error code.
            if (_api.SubsystemIsRunning().Value == false)
                return KsError.errSubsystemNotRunning;

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;


                try
                {
                    // Only the group index at byte 8 follows the command code.
                    byte[] _data = BitConverter.GetBytes(0x30024);
                    byte[] _frame = new byte[_api.APISMemSize];


                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_frame, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_data, 0, _data.Length);


                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for KINGSTAR ACK to cease handling of SRAM
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }


                    // The result is read as a 4-byte integer from byte 4 and cast to KsError;
                    // _data is reused as the read buffer because GetBytes(Index) already made it 4
                    // bytes long.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(_data, 0, 4);

                    // Rewinds again so the next command starts at byte 0.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(_data, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }


        /// <summary>
        /// Create a spline.
        /// Usage: Allows to create a curve based on the route points.
        /// </summary>
        /// <param name="Index"> Group Index </param>
        /// <param name="Mode"> SplineMode (EquidistantTime, Vmax, EquidistantPath, NonEquidistant4... <see cref="McSplineMode"/> </param>
        /// <param name="SplineId"> Spline create number </param>
        /// <param name="Dimension"> Curve dimensions(2D, 3D) </param>
        /// <param name="SplineData"> Route points information </param>
        /// <param name="CurveParam"> Additonal parameters, currently it is not allowed to input a value. </param>
        /// <returns> Return a KsCommandStatus structure that indicates the execution status</returns>
        public KsCommandStatus CreateSpline(int Index, McSplineMode Mode, int SplineId, int Dimension, McSplineData[] SplineData, Double[] CurveParam)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Only SplineData is required; a null Point inside an entry is allowed and switches
            // the frame to table mode below.
            if (SplineData == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Header layout: group index at 8, mode at 12, spline id at 16, point count at
                    // 20 and dimension at 24, each a 4-byte integer.
                    byte[] _data = BitConverter.GetBytes(0x30028);
                    byte[] _frame = new byte[_api.APISMemSize];


                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_frame, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes((int)Mode);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(SplineId);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    // The point count is taken from the array length, so every entry in SplineData
                    // is sent.
                    _data = BitConverter.GetBytes(SplineData.Length);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(Dimension);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    // Byte 84 holds the table-mode flag. It starts at 0 and becomes -1 if any
                    // entry below lacks a Point, and it stays -1 even when later entries have
                    // points.
                    _api.CmdMemory.Seek(84, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(0);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    if (SplineData.Length != 0)
                    {
                        for (int i = 0; i < SplineData.Length; i++)
                        {
                            if (SplineData[i].Point != null)
                            {
                                // Always writes three coordinates per entry so each entry keeps a
                                // fixed 24-byte slot; coordinates at or above Dimension are
                                // written as 0.0, so a 2D point stores x, y and a zero third
                                // value.
                                for (int j = 0; j < 3; j++)
                                {
                                    // Coordinate j of entry i goes to int 790 + (i*3 + j)*2, which
                                    // is byte 3160 + 24*i + 8*j; for i = 1 and j = 2 that is int
                                    // 800, byte 3200.
                                    _api.CmdMemory.Seek((790 + (i * 3 + j) * 2) * sizeof(int), SeekOrigin.Begin);

                                    if (j >= Dimension)
                                    {
                                        _data = BitConverter.GetBytes(0.0);
                                    }
                                    else
                                    {
                                        // Point[j] is read only for j below Dimension, so a Point
                                        // array needs at least Dimension elements; a shorter one
                                        // throws, and the call returns errFailed.
                                        _data = BitConverter.GetBytes(SplineData[i].Point[j]);
                                    }
                                    _api.CmdMemory.Write(_data, 0, _data.Length);
                                }

                            }
                            else // table mode, no position or point
                            {
                                _api.CmdMemory.Seek(84, SeekOrigin.Begin);
                                _data = BitConverter.GetBytes(-1);
                                _api.CmdMemory.Write(_data, 0, _data.Length);
                            }

                            // The dynamic limits of entry i sit in a 12-int (48-byte) block from
                            // int 26 (byte 104), two ints apart, whether or not the entry has a
                            // Point; for i = 1, velocity, acceleration, deceleration and jerk land
                            // at bytes 152, 160, 168 and 176.
                            _api.CmdMemory.Seek((26 + i * 12) * sizeof(int), SeekOrigin.Begin);
                            _data = BitConverter.GetBytes(SplineData[i].Velocity);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((28 + i * 12) * sizeof(int), SeekOrigin.Begin);
                            _data = BitConverter.GetBytes(SplineData[i].Acceleration);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((30 + i * 12) * sizeof(int), SeekOrigin.Begin);
                            _data = BitConverter.GetBytes(SplineData[i].Deceleration);
                            _api.CmdMemory.Write(_data, 0, _data.Length);

                            _api.CmdMemory.Seek((32 + i * 12) * sizeof(int), SeekOrigin.Begin);
                            _data = BitConverter.GetBytes(SplineData[i].Jerk);
                            _api.CmdMemory.Write(_data, 0, _data.Length);
                        }
                    }

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for KINGSTAR ACK to cease handling of SRAM
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status is read from byte 28, after the dimension field.
                    KsCommandStatus value2 = new KsCommandStatus(_api.CmdMemory, 28);

                    _api.CmdMutex.ReleaseMutex();
                    return value2;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }


        /// <summary>
        /// Moves chosen axes along a spline.
        /// Usage: Allows to move chosen axes along a curve specified by a spline.
        /// </summary>
        /// <param name="Index"> Group Index </param>
        /// <param name="SplineId"> Id of the spline curve object whose samples are moved along. </param>
        /// <param name="CoordSystem"> Specifies whether the spline points are defined relative to the start position or in an absolute notation. <see cref="McCoordSystem"/> </param>
        /// <param name="BufferMode"> Method by which the respective command should be started. <see cref="McBufferMode"/> </param>
        /// <param name="TransitionMode"> Defines if and how to move over into another curve.<see cref="McTransitionMode"/> </param>
        /// <param name="TransitionParameter"> Additional input parameter to realize S-curve transition, if not, just input null </param>
        /// <param name="Time"> Time taken by the entire curve. </param>
        /// <returns> Return a KsCommandStatus structure that indicates the execution status</returns>
        public KsCommandStatus MoveSpline(int Index, int SplineId, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, Double[] TransitionParameter, Double Time)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Header layout: group index at 8, spline id at 12, then coordinate system at
                    // 16, buffer mode at 20 and transition mode at 24 as integers.
                    byte[] _data = BitConverter.GetBytes(0x30029);
                    byte[] _frame = new byte[_api.APISMemSize];


                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_frame, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(SplineId);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    // Time is a Double, so it fills bytes 28 to 35, and the reply status is read
                    // from byte 36.
                    _data = BitConverter.GetBytes(Time);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    // Only the first element of TransitionParameter is sent, at byte 92; a null or
                    // empty array leaves that slot at the zero written by the frame clear.
                    if(TransitionParameter != null && TransitionParameter.Length != 0)
                    {
                        _api.CmdMemory.Seek(92, SeekOrigin.Begin);
                        _data = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(_data, 0, _data.Length);
                    }

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for KINGSTAR ACK to cease handling of SRAM
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    KsCommandStatus value2 = new KsCommandStatus(_api.CmdMemory, 36);

                    _api.CmdMutex.ReleaseMutex();
                    return value2;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }


        /// <summary>
        /// Deletes a spline.
        /// Usage: Allows to delete a curve according to the curve ID.
        /// </summary>
        /// <param name="Index">Group Index</param>
        /// <param name="SplineId">Identification number of a spline curve object.</param>
        /// <returns>Return a KsError code enum that indicates the execution status</returns>
        public KsError DeleteSpline(int Index, int SplineId)
        {
            if (_api.SubsystemIsRunning().Value == false)
                return KsError.errSubsystemNotRunning;

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    // Sends the group index at byte 8 and the spline id at byte 12; like
                    // ReleaseGroup, it returns the KsError found at byte 4 of the reply.
                    byte[] _data = BitConverter.GetBytes(0x3002A);
                    byte[] _frame = new byte[_api.APISMemSize];


                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_frame, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(_data, 0, _data.Length);


                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _data = BitConverter.GetBytes(SplineId);
                    _api.CmdMemory.Write(_data, 0, _data.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for KINGSTAR ACK to cease handling of SRAM
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // _data is 4 bytes long from GetBytes(SplineId), so it can hold the 4-byte
                    // result code read here.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(_data, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(_data, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
    }
}
