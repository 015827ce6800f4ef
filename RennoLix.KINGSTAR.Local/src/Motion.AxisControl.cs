/*
 * Sends axis commands to a real-time subsystem through a shared command memory block and returns
 * the reply it writes back. Each method first confirms the subsystem is running, then takes a CLR
 * lock on the memory stream and the command mutex. It zeroes the whole block, writes a function
 * code at offset 0 and its arguments at fixed byte offsets, signals the request event and waits
 * for the acknowledge event. The reply is read from the same block, either by a KsCommandStatus
 * constructor given a status kind or, in ReleaseAxis, as a raw error code at offset 4. Each return
 * made after the mutex is taken releases it first.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Sends fctResetAxis with only the axis index, at offset 8, and parses the reply as
        /// AXIS_STATUS.
        /// </summary>
        public KsCommandStatus ResetAxis(int Index)
        {
            // Check to see if the real-time subsystem is running first.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // The CLR lock keeps threads in this process from interleaving Seek and Write calls on
            // the one shared stream. The command mutex taken inside it is a second guard, so both
            // must be held while the block is written and read.
            lock (_api.CmdMemory)
            {
                // Waits at most 1000 ms for the mutex. On failure it returns errLinkBusy before
                // the try block, so it never calls ReleaseMutex on a mutex it does not own.
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] buf = BitConverter.GetBytes((int)KsFunctions.fctResetAxis);
                    // Zeroes the whole block first, so fields left by an earlier, longer command
                    // read as zero in this one. Unused argument slots and offset 4 start at zero.
                    byte[] inibuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(inibuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The function code takes the four bytes at offset 0. Arguments start at
                    // offset 8, and offset 4 holds the reply code ReleaseAxis reads back after the
                    // acknowledge.
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    // Leaves the stream at position 0 before signalling, the same state every
                    // method hands over in.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Polls the acknowledge event with a zero timeout. If the event resets on a
                    // successful wait, this clears a leftover signal, so the wait below only ends
                    // on an acknowledge that follows this request.
                    _api.CmdAckEvt.WaitOne(0);
                    // The request is signalled only after every argument is written. Moving it
                    // earlier would let the other side read a half-built command.
                    _api.CmdReqEvt.Set();
                    // Waits up to 10 s for the acknowledge. On timeout the mutex is released and
                    // errTimeout returned, and the block keeps this request's contents.
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The reply is parsed while the mutex is still held. Releasing first would let
                    // another caller clear and overwrite the block before it is read.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, (int)KsStatus.AXIS_STATUS);
                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    // Any exception from the stream or from parsing the reply releases the mutex
                    // and becomes errFailed. The exception itself is discarded.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// The command layout is the index at 8, then Enable at 12, EnablePositiveDirection at 16
        /// and EnableNegativeDirection at 20, each a 4-byte 0 or 1. For example, PowerAxis(2, true,
        /// true, false) writes 2, 1, 1 and 0 at those offsets.
        /// </summary>
        public KsCommandStatus PowerAxis( Int32 Index, Boolean Enable, Boolean EnablePositiveDirection, Boolean EnableNegativeDirection )
        {
            // Check to see if the real-time subsystem is running first.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] buf = BitConverter.GetBytes((int)KsFunctions.fctPowerAxis);
                    byte[] inibuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(inibuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Booleans are sent as a 4-byte Int32 of 0 or 1. BitConverter.GetBytes(bool)
                    // would give a single byte and leave the slot's other three bytes at zero.
                    int arg = 0;
                    if (Enable)
                        arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    arg = 0;
                    if (EnablePositiveDirection)
                        arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    arg = 0;
                    if (EnableNegativeDirection)
                       arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The reply is parsed with the AXIS_POWER kind rather than the AXIS_STATUS
                    // kind used by ResetAxis.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, (int)KsStatus.AXIS_POWER);
                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// The command puts the index at 8, WindowOnly at 12, firstPosition at 16 and lastPosition
        /// at 24, with the trigger description from 96 onward. The reply is parsed with the
        /// AXIS_TOUCHPROBE kind into a status carrying a Double.
        /// </summary>
        public KsCommandStatus<Double> SetAxisTouchProbe(Int32 Index, McProbeTrigger TriggerInput, Boolean WindowOnly, Double firstPosition, Double lastPosition)
        {
            // Check to see if the real-time subsystem is running first.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus<Double>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                    return new KsCommandStatus<Double>(KsError.errLinkBusy);

                try
                {
                    byte[] buf = BitConverter.GetBytes((int)KsFunctions.fctSetAxisTouchProbe);
                    byte[] inibuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(inibuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    // The trigger fields go at 96, 100, 104, 108, 116 and 120, with Software, Edge
                    // and IndexPulse sent as 0 or 1 and AxisSwitch at 112 between them. Offsets 32
                    // to 95 stay zero from the clearing step.
                    _api.CmdMemory.Seek(96, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(TriggerInput.TouchProbeId);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(100, SeekOrigin.Begin);
                    Int32 arg = 0;
                    if (TriggerInput.Software)
                        arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(104, SeekOrigin.Begin);
                    arg = 0;
                    if (TriggerInput.Edge)
                        arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(108, SeekOrigin.Begin);
                    arg = 0;
                    if (TriggerInput.IndexPulse)
                        arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(112, SeekOrigin.Begin);
                    arg = 0;
                    if (TriggerInput.AxisSwitch)
                        arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(116, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(TriggerInput.Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(120, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(TriggerInput.Offset);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    // The window fields are written after the trigger block. Every Seek uses an
                    // absolute offset and the ranges do not overlap, so the write order does not
                    // change the bytes sent.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    arg = 0;
                    if (WindowOnly)
                        arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    // A Double takes 8 bytes, so firstPosition fills offsets 16 to 23 and
                    // lastPosition starts right after, at 24.
                    buf = BitConverter.GetBytes((Double)firstPosition);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes((Double)lastPosition);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<Double>(KsError.errTimeout);
                    }
                    KsCommandStatus<Double> status = new KsCommandStatus<Double>(_api.CmdMemory, (int)KsStatus.AXIS_TOUCHPROBE);
                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<Double>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Argument checks run before the subsystem check, so bad arrays are rejected even when the
        /// subsystem is down. Null arrays give errNullParameter. Empty arrays are accepted, and
        /// their counts are sent as zero.
        /// </summary>
        public KsCommandStatus SetAxisCamSwitch(Int32 Index, McCamSwitch[] Switches, McOutput[] Outputs, McTrack[] Tracks, UInt32 EnableMask, McSource ValueSource)
        {
            if (Switches == null || Outputs == null || Tracks == null)
               return new KsCommandStatus(KsError.errNullParameter);

            // Tracks are paired with Outputs by position, and the output loop reads Tracks[i] for
            // each output index. Unequal lengths are rejected with errWrongParameter.
            if (Outputs.Length != Tracks.Length)
                return new KsCommandStatus(KsError.errWrongParameter);

            // Check to see if the real-time subsystem is running first.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] buf = BitConverter.GetBytes((int)KsFunctions.fctSetAxisCamSwitch);
                    byte[] inibuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(inibuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);   //Axis number
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The switch count at 12 and the output count at 16 tell the receiver how many
                    // entries in the tables further on hold data. EnableMask goes at 20 and
                    // ValueSource at 24.
                    buf = BitConverter.GetBytes(Switches.Length);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Outputs.Length);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(EnableMask);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes((Int32)ValueSource);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    // Each switch entry takes ten 4-byte words starting at word 21, which is byte
                    // 84. Within an entry, fields sit at word offsets 0, 2, 4, 6, 7 and 8. For i =
                    // 1 that gives TrackNumber at byte 124, FirstOnPosition at 132, LastOnPosition
                    // at 140, AxisDirection at 148, CamSwitchMode at 152 and Duration at 156.
                    // Words 21 to 2580 leave room for 256 entries before the output table.
                    if (Switches.Length != 0)
                    {
                        for (Int32 i = 0; i < Switches.Length; ++i)
                        {
                            _api.CmdMemory.Seek((21 + 10 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Switches[i].TrackNumber);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((23 + 10 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Switches[i].FirstOnPosition);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((25 + 10 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Switches[i].LastOnPosition);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((27 + 10 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Switches[i].AxisDirection);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((28 + 10 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Switches[i].CamSwitchMode);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((29 + 10 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Switches[i].Duration);
                            _api.CmdMemory.Write(buf, 0, buf.Length);
                        }
                    }

                    // Output i fills three words from word 2581: the Axis flag as 0 or 1, then
                    // Index, then Offset. The matching track fills a six-word entry from word
                    // 2677, with its values two words apart. For i = 0, outputs land at bytes
                    // 10324, 10328 and 10332 and tracks at 10708, 10716 and 10724. Words 2581 to
                    // 2676 hold 32 output entries.
                    if (Outputs.Length != 0)
                    {
                        for (Int32 i = 0; i < Outputs.Length; ++i)
                        {
                            Int32 arg = 0;
                            if (Outputs[i].Axis)
                                arg = 1;
                            _api.CmdMemory.Seek((2581 + 3 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(arg);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((2582 + 3 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Outputs[i].Index);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((2583 + 3 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Outputs[i].Offset);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((2677 + 6 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Tracks[i].OnCompensation);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((2679 + 6 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Tracks[i].OffCompensation);
                            _api.CmdMemory.Write(buf, 0, buf.Length);

                            _api.CmdMemory.Seek((2681 + 6 * i) * 4, SeekOrigin.Begin);
                            buf = BitConverter.GetBytes(Tracks[i].Hysteresis);
                            _api.CmdMemory.Write(buf, 0, buf.Length);
                        }
                    }

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The reply is parsed with the AXIS_CAM_SWITCH kind.
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, (int)KsStatus.AXIS_CAM_SWITCH);
                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// The layout is the index at 8, StartPosition at 12, IntervalType at 20, Interval at 24,
        /// DurationType at 32, Duration at 36 and ValueSource at 44. Output goes at 104 to 112 and
        /// CyclicSwitch from 116. The reply is parsed with the AXIS_CYCLIC_SWITCH kind.
        /// </summary>
        public KsCommandStatus SetAxisCyclicSwitch(Int32 Index, McOutput Output, Double StartPosition, McCamSwitch CyclicSwitch, McLengthType IntervalType, Double Interval, McLengthType DurationType, Double Duration, McSource ValueSource )
        {
            // Check to see if the real-time subsystem is running first.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    byte[] buf = BitConverter.GetBytes((int)KsFunctions.fctSetAxisCyclicSwitch);
                    byte[] inibuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(inibuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    // StartPosition is an 8-byte Double filling 12 to 19, so IntervalType follows
                    // at 20. Interval and Duration also take 8 bytes each, which places
                    // DurationType at 32 and ValueSource at 44.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(StartPosition);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes((Int32)IntervalType);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Interval);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes((Int32)DurationType);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Duration);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes((Int32)ValueSource);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    // Offsets 48 to 103 are not written and stay zero from the clearing step. The
                    // Axis flag is sent as 0 or 1 like the other booleans.
                    _api.CmdMemory.Seek(104, SeekOrigin.Begin);
                    int arg = 0;
                    if (Output.Axis)
                        arg = 1;
                    buf = BitConverter.GetBytes(arg);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(108, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Output.Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(112, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Output.Offset);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(116, SeekOrigin.Begin);
                    // The switch fields keep the same relative spacing as one entry in
                    // SetAxisCamSwitch. From the base at 116 they sit at +0, +8, +16, +24, +28 and
                    // +32.
                    buf = BitConverter.GetBytes(CyclicSwitch.TrackNumber);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(124, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(CyclicSwitch.FirstOnPosition);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(132, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(CyclicSwitch.LastOnPosition);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(140, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(CyclicSwitch.AxisDirection);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(144, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(CyclicSwitch.CamSwitchMode);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(148, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(CyclicSwitch.Duration);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, (int)KsStatus.AXIS_CYCLIC_SWITCH);
                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends fctReleaseAxis with the index at 8 and returns a bare KsError, not a status
        /// object. The error is read as the Int32 the other side leaves at offset 4.
        /// </summary>
        public KsError ReleaseAxis(Int32 Index)
        {
            // Check to see if the real-time subsystem is running first.
            if (!_api.SubsystemIsRunning().Value)
                return KsError.errSubsystemNotRunning;

            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    byte[] buf = BitConverter.GetBytes((int)KsFunctions.fctReleaseAxis);
                    byte[] inibuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(inibuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, buf.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buf, 0, buf.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // Reads into buf, which still holds the 4-byte array from GetBytes(Index).
                    // That is exactly sizeof(Int32), so the read fills it and overwrites the index
                    // bytes.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Only four bytes are read, and the stream is rewound to 0 afterwards so the
                    // next caller sees the same starting position.
                    _api.CmdMemory.Read(buf, 0, sizeof(Int32));
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // A raw Int32 cast to KsError is returned unchanged even when it matches no
                    // named member of the enum.
                    return (KsError)BitConverter.ToInt32(buf, 0);
                }
                catch
                {
                    // As in the other methods, any exception here releases the mutex and is
                    // reported only as errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
    }
}
