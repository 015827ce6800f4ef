/*
 * Sends group cam-switch, trigger-wait, group-release and spline commands to the subsystem through
 * the shared command memory. Each method refuses when the subsystem is not running, then takes the
 * in-process lock on CmdMemory and then CmdMutex. It zeroes the whole APISMemSize area, writes the
 * function code at offset 0 and its arguments at fixed byte offsets, signals CmdReqEvt and waits
 * up to ten seconds for CmdAckEvt. The reply is read from the same memory, either as a
 * KsCommandStatus parsed just past the inputs or as a KsError read from offset 4. Once CmdMutex is
 * held, each return path releases it.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Api;
using System;
using System.Text;


namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Sends a path cam-switch setup for group Index. It writes a copy of the MotionCommand
        /// status block, the switch and track counts, EnableMask, one record per switch, and one
        /// output/track pair per index. It returns the status written back at offset 80. It returns
        /// errNullParameter if any array is null, errWrongParameter when Outputs and Tracks differ
        /// in length, errLinkBusy or errTimeout when the handshake stalls, and errFailed on any
        /// exception.
        /// </summary>
        public KsCommandStatus SetGroupPathCamSwitch(int Index, KsCommandStatus MotionCommand, int SwitchLength, McCamSwitch[] Switches, int TrackLength, McOutput[] Outputs, McTrack[] Tracks, uint EnableMask)
        {
            // This check comes before any lock, so nothing in the shared memory is touched while
            // the subsystem is down.
            if (!_api.SubsystemIsRunning().Value)
                // Not running error
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // SwitchLength and TrackLength are not checked against these arrays. Both are written
            // as given, and only SwitchLength limits the switch loop.
            if (Switches == null || Outputs == null || Tracks == null)
                // Invalid pointer
                return new KsCommandStatus(KsError.errNullParameter);

            // The output loop indexes Tracks with the Outputs index, so equal lengths keep
            // Tracks[i] in range.
            if (Outputs.Length != Tracks.Length)
                // Invalid parameter
                return new KsCommandStatus(KsError.errWrongParameter);

            // The monitor lock serializes threads of this process before they compete for
            // CmdMutex. Nothing else is changed before either is held.
            lock (_api.CmdMemory)
            {
                // On a one-second timeout nothing has been acquired, so the method returns
                // errLinkBusy without releasing the mutex.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    // Timeout
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] Convert = null;
                    // A fresh zero buffer the size of the whole command area. It is written over
                    // everything, so fields this command leaves unset, and leftovers from the
                    // previous command, read as zero.
                    byte[] Zeros = new byte[_api.APISMemSize];

                    // Write the Command Code
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The function code at offset 0 selects how the rest of the area is read.
                    // Bytes 4 to 7 stay zero here; ReleaseGroup and DeleteSpline read their result
                    // from there.
                    Convert = BitConverter.GetBytes((int)KsFunctions.fctSetGroupPathCamSwitch);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Write the Input
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Write the Status
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // Bytes 12 to 63 mirror the MotionCommand status. Handle comes first, then
                    // ValueLength at 28. Done, InSync, InVelocity, Busy, Active, CommandAborted
                    // and Error follow as 4-byte 0/1 ints from 32 to 56, and ErrorId goes at 60.
                    Convert = BitConverter.GetBytes(MotionCommand.Handle);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(MotionCommand.ValueLength);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // flagValue is reset to 0 before each flag, so a true flag cannot carry over
                    // into the next field.
                    int flagValue = 0;
                    _api.CmdMemory.Seek(32, System.IO.SeekOrigin.Begin);
                    if (MotionCommand.Done)
                        flagValue = 1;
                    Convert = BitConverter.GetBytes(flagValue);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    flagValue = 0;
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    if (MotionCommand.InSync)
                        flagValue = 1;
                    Convert = BitConverter.GetBytes(flagValue);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    flagValue = 0;
                    _api.CmdMemory.Seek(40, System.IO.SeekOrigin.Begin);
                    if (MotionCommand.InVelocity)
                        flagValue = 1;
                    Convert = BitConverter.GetBytes(flagValue);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    flagValue = 0;
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    if (MotionCommand.Busy)
                        flagValue = 1;
                    Convert = BitConverter.GetBytes(flagValue);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    flagValue = 0;
                    _api.CmdMemory.Seek(48, System.IO.SeekOrigin.Begin);
                    if (MotionCommand.Active)
                        flagValue = 1;
                    Convert = BitConverter.GetBytes(flagValue);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    flagValue = 0;
                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    if (MotionCommand.CommandAborted)
                        flagValue = 1;
                    Convert = BitConverter.GetBytes(flagValue);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    flagValue = 0;
                    _api.CmdMemory.Seek(56, System.IO.SeekOrigin.Begin);
                    if (MotionCommand.Error)
                        flagValue = 1;
                    Convert = BitConverter.GetBytes(flagValue);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(60, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)MotionCommand.ErrorId);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Write input data
                    _api.CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    // The counts and mask sit at 68, 72 and 76. The reply status follows directly
                    // at 80, which is the offset KsCommandStatus is later built from.
                    Convert = BitConverter.GetBytes(SwitchLength);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(TrackLength);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(76, System.IO.SeekOrigin.Begin);
                    // EnableMask is a uint and goes out as its four raw bytes.
                    Convert = BitConverter.GetBytes(EnableMask);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    if (Switches.Length > 0)
                    {
                        // Writes min(Switches.Length, SwitchLength) records, so the array is never
                        // read past its end. For example, 5 switches with SwitchLength 3 send
                        // three records, while offset 68 still says 3.
                        for (int i = 0; (i < Switches.Length) && (i < SwitchLength); i++)
                        {
                            // Each switch takes a 10-word (40-byte) slot starting at word 34 (byte
                            // 136). TrackNumber is at slot word 0, FirstOnPosition at 2,
                            // LastOnPosition at 4, AxisDirection at 6, CamSwitchMode at 7 and
                            // Duration at 8. For i = 1, TrackNumber lands at (34 + 10) * 4 = 176
                            // bytes.
                            _api.CmdMemory.Seek((34 + 10 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Switches[i].TrackNumber);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((36 + 10 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Switches[i].FirstOnPosition);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((38 + 10 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Switches[i].LastOnPosition);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((40 + 10 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Switches[i].AxisDirection);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((41 + 10 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Switches[i].CamSwitchMode);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((42 + 10 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Switches[i].Duration);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);
                        }
                    }

                    if (Outputs.Length > 0)
                    {
                        // Output slots start at word 274, which is 240 words (24 switch slots)
                        // after the first switch. Track slots start at word 283, nine words (three
                        // output slots) after the first output.
                        for (int i = 0; i < Outputs.Length; i++)
                        {
                            int axisValue = 0;

                            // Axis is sent as a 4-byte 1 or 0, the same encoding as the status
                            // flags.
                            if (Outputs[i].Axis)
                                axisValue = 1;

                            // Each output takes three consecutive words: Axis, Index, Offset. For
                            // i = 1 they go to bytes 1108, 1112 and 1116.
                            _api.CmdMemory.Seek((274 + 3 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(axisValue);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((275 + 3 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Outputs[i].Index);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((276 + 3 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Outputs[i].Offset);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            // Each track takes six words, with its three values two words apart.
                            // For i = 1, OnCompensation is at (283 + 6) * 4 = 1156,
                            // OffCompensation at 1164 and Hysteresis at 1172.
                            _api.CmdMemory.Seek((283 + 6 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Tracks[i].OnCompensation);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((285 + 6 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Tracks[i].OffCompensation);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((287 + 6 * i) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(Tracks[i].Hysteresis);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);
                        }
                    }

                    // Send the API command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // WaitOne(0) returns at once. On an auto-reset event it consumes a stale
                    // acknowledgement, so the wait below ends only on the reply to this request.
                    _api.CmdAckEvt.WaitOne(0);
                    // The request is signalled only after every field is written and the stream is
                    // rewound, so the other side sees a complete command.
                    _api.CmdReqEvt.Set();

                    // Wait for the command to be processed
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // On a missed acknowledgement the mutex is released and the memory is left
                        // as written. The next command zeroes it before writing.
                        _api.CmdMutex.ReleaseMutex();
                        // Response timeout        
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return the results from the input/output data
                    KsCommandStatus ret = new KsCommandStatus(_api.CmdMemory, 80);

                    // The status is parsed before the mutex is released, so no other caller can
                    // overwrite the reply first.
                    _api.CmdMutex.ReleaseMutex();

                    return ret;
                }
                catch
                {
                    // Some kind of exception, likely caused by bad input parameters.
                    _api.CmdMutex.ReleaseMutex();
                    // Any exception during the writes or the parse ends here, such as a write the
                    // stream rejects. The mutex is released because it was acquired before the
                    // try.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Asks the subsystem to make group Index wait for trigger TriggerIndex, queued according
        /// to BufferMode. The inputs fill bytes 8 to 19, so the returned status is parsed from
        /// offset 20.
        /// </summary>
        public KsCommandStatus GroupWaitForTrigger(int Index, int TriggerIndex, McBufferMode BufferMode)
        {
            if (!_api.SubsystemIsRunning().Value)
                // Not running error
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    // Timeout
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] Convert = null;
                    byte[] Zeros = new byte[_api.APISMemSize];

                    // Write the Command Code
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)KsFunctions.fctGroupWaitForTrigger);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Write the Input
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // Index, TriggerIndex and BufferMode fill consecutive 4-byte slots at 8, 12
                    // and 16.
                    Convert = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(TriggerIndex);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Send the API command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for the command to be processed
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        // Response timeout        
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return the results from the input/output data
                    KsCommandStatus ret = new KsCommandStatus(_api.CmdMemory, 20);

                    _api.CmdMutex.ReleaseMutex();

                    return ret;
                }
                catch
                {
                    // Some kind of exception, likely caused by bad input parameters.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Releases group Index and returns the bare KsError stored at offset 4, not a full status
        /// block. Locking and the handshake match the other commands.
        /// </summary>
        public KsError ReleaseGroup(int Index)
        {
            if (!_api.SubsystemIsRunning().Value)

                // Not running error
                return KsError.errSubsystemNotRunning;

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    // Timeout
                    return KsError.errLinkBusy;

                try
                {
                    byte[] Convert = null;
                    byte[] Zeros = new byte[_api.APISMemSize];

                    // Write the Command Code
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)KsFunctions.fctReleaseGroup);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Write the Input
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Send the API command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for the command to be processed
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        // Response timeout        
                        return KsError.errTimeout;
                    }

                    // Return the results from the input/output data
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Convert is reused as the read buffer. It is still the 4-byte array from
                    // GetBytes(Index), so the last write before this point must produce at least
                    // four bytes.
                    _api.CmdMemory.Read(Convert, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The raw int is cast without a range check, so a code not defined in KsError
                    // is passed through unchanged.
                    return (KsError)BitConverter.ToInt32(Convert, 0);
                }
                catch
                {
                    // Some kind of exception, likely caused by bad input parameters.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }


        /// <summary>
        /// Defines spline SplineId on group Index. Header fields go at bytes 8 to 27, per-point
        /// motion limits from byte 104, and point coordinates from byte 3160. The point count is
        /// SplineData.Length, Dimension decides how many coordinates are real, and the status is
        /// parsed from offset 28, just past Dimension.
        /// </summary>
        public KsCommandStatus CreateSpline(int Index, McSplineMode Mode, int SplineId, int Dimension, McSplineData[] SplineData, double[] CurveParam)
        {
            if (!_api.SubsystemIsRunning().Value)
                // Not running error
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Only SplineData itself must be non-null. A point with no coordinates is handled
            // below by flagging offset 84.
            if (SplineData == null)
                // Invalid pointer
                return new KsCommandStatus(KsError.errNullParameter);

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    // Timeout
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] Convert = null;
                    byte[] Zeros = new byte[_api.APISMemSize];

                    // Write the Command Code
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)KsFunctions.fctCreateSpline);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Write the Input
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // Mode is sent as its underlying int value. MoveSpline does the same for
                    // CoordSystem, BufferMode and TransitionMode.
                    Convert = BitConverter.GetBytes((int)Mode);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(SplineId);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    // The count sent is always the array length. An empty array sends 0 and no
                    // records, and offset 84 stays 0.
                    Convert = BitConverter.GetBytes(SplineData.Length);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(24, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(Dimension);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Initially clear the spline point indexes and write once if necessary below
                    _api.CmdMemory.Seek(84, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(0);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    if (SplineData.Length > 0)
                    {
                        for (int i = 0; i < SplineData.Length; i++)
                        {
                            if (SplineData[i].Point != null)
                            {
                                // Three coordinate slots are written per point whatever Dimension
                                // is. Only the first Dimension values come from Point, so Point
                                // must hold at least min(Dimension, 3) values; otherwise the read
                                // throws and the call returns errFailed.
                                for (int j = 0; j < 3; j++)
                                {
                                    // Each coordinate is a two-word double, and point i occupies
                                    // six words from word 790 + 6i. For i = 2, j = 1 the slot is
                                    // 790 + (7 * 2) = 804 words, byte 3216.
                                    _api.CmdMemory.Seek((790 + ((i * 3 + j) * 2)) * 4, System.IO.SeekOrigin.Begin);

                                    if (j >= Dimension)
                                    {
                                        // Axes beyond Dimension are written as 0.0, so a 2-D point
                                        // sends x, y, 0.
                                        Convert = BitConverter.GetBytes((double)0);
                                    }
                                    else
                                    {
                                        Convert = BitConverter.GetBytes(SplineData[i].Point[j]);
                                    }

                                    _api.CmdMemory.Write(Convert, 0, Convert.Length);
                                }
                            }
                            else
                            {
                                // A point without coordinates sets offset 84 to -1, and its
                                // coordinate slots keep the zeros from the clear. The flag stays
                                // -1 for the rest of the loop because nothing resets it.
                                _api.CmdMemory.Seek(84, System.IO.SeekOrigin.Begin);
                                Convert = BitConverter.GetBytes(-1);
                                _api.CmdMemory.Write(Convert, 0, Convert.Length);
                            }

                            // Motion limits use a 12-word stride per point, with each value taking
                            // two words; they are written even for a point without coordinates.
                            // For i = 1, Velocity is at (26 + 12) * 4 = 152, Acceleration at 160,
                            // Deceleration at 168 and Jerk at 176.
                            _api.CmdMemory.Seek((26 + (i * 12)) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(SplineData[i].Velocity);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((28 + (i * 12)) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(SplineData[i].Acceleration);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((30 + (i * 12)) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(SplineData[i].Deceleration);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);

                            _api.CmdMemory.Seek((32 + (i * 12)) * 4, System.IO.SeekOrigin.Begin);
                            Convert = BitConverter.GetBytes(SplineData[i].Jerk);
                            _api.CmdMemory.Write(Convert, 0, Convert.Length);
                        }
                    }

                    // Send the API command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for the command to be processed
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        // Response timeout        
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return the results from the input/output data
                    KsCommandStatus ret = new KsCommandStatus(_api.CmdMemory, 28);

                    _api.CmdMutex.ReleaseMutex();

                    return ret;
                }
                catch
                {
                    // Some kind of exception, likely caused by bad input parameters.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Starts spline SplineId on group Index with the given coordinate system, buffer mode,
        /// transition mode and Time. Time is an 8-byte double at 28, so the status is parsed from
        /// 36.
        /// </summary>
        public KsCommandStatus MoveSpline(int Index, int SplineId, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter, double Time)
        {
            if (!_api.SubsystemIsRunning().Value)

                // Not running error
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    // Timeout
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] Convert = null;
                    byte[] Zeros = new byte[_api.APISMemSize];

                    // Write the Command Code
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)KsFunctions.fctMoveSpline);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Write the Input
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(SplineId);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(24, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(Time);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Only the first transition parameter is sent, at byte 92. With a null or
                    // empty array that slot keeps the zero from the clear.
                    if (TransitionParameter != null && TransitionParameter.Length > 0)
                    {
                        _api.CmdMemory.Seek(92, System.IO.SeekOrigin.Begin);
                        Convert = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(Convert, 0, Convert.Length);
                    }


                    // Send the API command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for the command to be processed
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        // Response timeout        
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return the results from the input/output data
                    KsCommandStatus ret = new KsCommandStatus(_api.CmdMemory, 36);

                    _api.CmdMutex.ReleaseMutex();

                    return ret;
                }
                catch
                {
                    // Some kind of exception, likely caused by bad input parameters.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Deletes spline SplineId of group Index. Like ReleaseGroup, it returns the KsError read
        /// from offset 4 after the acknowledgement.
        /// </summary>
        public KsError DeleteSpline(int Index, int SplineId)
        {
            if (!_api.SubsystemIsRunning().Value)
                // Not running error
                return KsError.errSubsystemNotRunning;

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    // Timeout
                    return KsError.errLinkBusy;

                try
                {
                    byte[] Convert = null;
                    byte[] Zeros = new byte[_api.APISMemSize];

                    // Write the Command Code
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes((int)KsFunctions.fctDeleteSpline);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Write the Input
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Convert = BitConverter.GetBytes(SplineId);
                    _api.CmdMemory.Write(Convert, 0, Convert.Length);

                    // Send the API command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for the command to be processed
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        // Response timeout        
                        return KsError.errTimeout;
                    }

                    // Return the results from the input/output data
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Convert is still the 4-byte array from GetBytes(SplineId) and is reused here
                    // as the read buffer.
                    _api.CmdMemory.Read(Convert, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(Convert, 0);
                }
                catch
                {
                    // Some kind of exception, likely caused by bad input parameters.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }

            }

        }


    }
}
