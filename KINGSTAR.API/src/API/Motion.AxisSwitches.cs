/*
 * Sends axis touch-probe, cam-switch, cyclic-switch and axis-release requests through one shared
 * exchange over the CmdMemory stream owned by _api. Each method checks that the subsystem is
 * running, locks CmdMemory, then waits on CmdMutex. It then zeroes the whole block, writes a fixed
 * integer at offset 0 and the axis number at offset 8, and places its own fields at fixed byte
 * offsets. It resets CmdAckEvt, signals CmdReqEvt, waits up to ten seconds for the acknowledgement
 * and reads the result from the same memory. Every path that returns after the mutex is acquired
 * releases CmdMutex first.
 */
using System;
using System.IO;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Motion: IMotion
    {
        /// <summary>
        /// Set touch probe settings.
        /// </summary>
        /// <param name="Index">Axis number</param>
        /// <param name="TriggerInput">Trigger condition's combination</param>
        /// <param name="WindowOnly">Window flag: TRUE to enable window selection criteria</param>
        /// <param name="firstPosition">First position of trigger windows</param>
        /// <param name="lastPosition">Last position of trigger windows</param>
        /// <returns>Status</returns>
        public KsCommandStatus<double> SetAxisTouchProbe(int Index, McProbeTrigger TriggerInput,
                                   bool WindowOnly, double firstPosition, double lastPosition)
        {
            // Checked before any locking, so a stopped subsystem returns errSubsystemNotRunning at
            // once, without touching shared memory or waiting on the mutex.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus<double>(KsError.errSubsystemNotRunning);

            // The monitor lock on CmdMemory serializes callers in this process, since they all
            // seek and write the same stream position. CmdMutex is a second guard that gives up
            // after one second.
            lock (_api.CmdMemory)
            {
                // If the wait runs past 1000 ms, the call ends with errLinkBusy before anything is
                // written, so the block keeps whatever the previous exchange left in it.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus<double>(KsError.errLinkBusy);

                // From here on the mutex is held, so the timeout, success and catch paths each
                // release it before returning.
                try
                {
                    // Copy command to shared memory
                    byte[] intByte = BitConverter.GetBytes(131110);
                    // APISMemSize zero bytes wipe the whole block, so every field this command
                    // leaves unset reads as zero rather than as leftovers from an earlier command.
                    // That includes bytes 4 to 7, the gaps between fields and offsets 32 to 95.
                    byte[] bytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    // The axis number sits at offset 8 in every command of this file.
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    // Probe trigger fields start at byte 96. The id is at 96, four flags follow at
                    // 100, 104, 108 and 112, then Index at 116 and Offset at 120, each in a
                    // four-byte slot.
                    _api.CmdMemory.Seek(96, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(TriggerInput.TouchProbeId);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    // Each bool is turned into an int 0 or 1, because BitConverter.GetBytes(bool)
                    // yields a single byte, while an int fills the whole four-byte slot.
                    int Flag = 0;
                    if (TriggerInput.Software)
                        Flag = 1;
                    _api.CmdMemory.Seek(100, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Flag);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    Flag = 0;
                    if (TriggerInput.Edge)
                        Flag = 1;
                    _api.CmdMemory.Seek(104, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Flag);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    Flag = 0;
                    if (TriggerInput.IndexPulse)
                        Flag = 1;
                    _api.CmdMemory.Seek(108, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Flag);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    Flag = 0;
                    if (TriggerInput.AxisSwitch)
                        Flag = 1;
                    _api.CmdMemory.Seek(112, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Flag);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    _api.CmdMemory.Seek(116, SeekOrigin.Begin); // Seek to Trigger.Index
                    intByte = BitConverter.GetBytes(TriggerInput.Index);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    _api.CmdMemory.Seek(120, SeekOrigin.Begin); // Seek to Trigger.Offset
                    intByte = BitConverter.GetBytes(TriggerInput.Offset);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    Flag = 0;
                    if (WindowOnly)
                        Flag = 1;
                    // WindowOnly goes back near the head of the block at offset 12. Every write is
                    // preceded by an absolute Seek, so the order in which fields are written does
                    // not affect the layout.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Flag);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    // firstPosition and lastPosition are doubles, so they take eight bytes each,
                    // at 16 to 23 and 24 to 31.
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(firstPosition);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(lastPosition);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start

                    // Send command
                    _api.CmdAckEvt.Reset();
                    // CmdAckEvt is reset before CmdReqEvt is set, so an acknowledgement still
                    // signalled from an earlier exchange cannot satisfy the wait below. Setting
                    // the request first could let a fresh ack arrive and then be wiped by the
                    // reset.
                    _api.CmdReqEvt.Set();

                    // Wait for response
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // With no acknowledgement within 10000 ms, the mutex is released and
                        // errTimeout is returned without reading anything back from the block.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<double>(KsError.errTimeout);
                    }

                    // Get response
                    var status = new KsCommandStatus<double>(_api.CmdMemory, 40);
                    // The status is built from CmdMemory, with argument 40, before the mutex is
                    // released, so no other command can overwrite the response while it is being
                    // read.
                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    // Any exception while writing, signalling or reading becomes errFailed. The
                    // mutex is still released, so later commands can acquire it.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<double>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Set cam switch settings of an axis.
        /// </summary>
        /// <param name="Index">Axis Number.</param>
        /// <param name="Switches">Settings of cam switches.</param>
        /// <param name="Outputs">Settings of output port corresponding to each cam switch.</param>
        /// <param name="Tracks">Settings of compensation and hysteresis corresponding to each cam switch.</param>
        /// <param name="EnableMask">Bit-wise axis engaged flags corresponding to each cam switch.</param>
        /// <param name="ValueSource">Cam switch data source.</param>
        /// <returns>Status</returns>
        public KsCommandStatus SetAxisCamSwitch(int Index, McCamSwitch[] Switches, McOutput[] Outputs, McTrack[] Tracks, uint EnableMask, McSource ValueSource)
        {
            // Null arrays are rejected before the subsystem check, so argument errors are reported
            // even while the subsystem is stopped.
            if (Switches == null || Outputs == null || Tracks == null)
                return new KsCommandStatus(KsError.errNullParameter);

            // Outputs and Tracks are walked by the same loop index below, so their lengths must
            // match. For example, three outputs with two tracks returns errWrongParameter.
            // Switches may have any length, including zero.
            if (Outputs.Length != Tracks.Length)
                return new KsCommandStatus(KsError.errWrongParameter);

            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                // Same one-second limit as the other commands. Nothing has been written yet when
                // this returns errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Copy command to shared memory
                    byte[] intByte = BitConverter.GetBytes(131111);
                    // Clearing matters most here: slots beyond the given array lengths stay zero
                    // instead of keeping entries from an earlier, longer table.
                    byte[] bytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    // The header after the axis number holds the switch count at 12, the output
                    // count at 16, EnableMask at 20 and ValueSource cast to int at 24. The two
                    // counts record how many of the slots below are filled.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Switches.Length);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Outputs.Length);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(EnableMask);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes((int)ValueSource);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    // An empty Switches array writes no slots and leaves the switch area zeroed.
                    if (Switches.Length > 0)
                    {
                        for (int i = 0; i < Switches.Length; i++)
                        {
                            // Offsets count four-byte words. Slot i starts at word 21 + 10i, which
                            // is byte 84 for i = 0 and byte 124 for i = 1, so each switch takes 40
                            // bytes. Within a slot the fields sit at relative bytes 0, 8, 16, 24,
                            // 28 and 32. The area runs up to byte 10324, where outputs begin,
                            // which is room for 256 slots.
                            _api.CmdMemory.Seek((21 + 10 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Switches[i].TrackNumber);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((23 + 10 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Switches[i].FirstOnPosition);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((25 + 10 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Switches[i].LastOnPosition);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((27 + 10 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Switches[i].AxisDirection);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((28 + 10 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Switches[i].CamSwitchMode);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((29 + 10 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Switches[i].Duration);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                        }
                    }

                    if (Outputs.Length > 0)
                    {
                        for (int i = 0; i < Outputs.Length; i++)
                        {
                            // The Axis bool becomes an int 0 or 1, so it fills its full four-byte
                            // word.
                            int Flag = 0;
                            if (Outputs[i].Axis)
                                Flag = 1;
                            // Output i takes three words from word 2581 + 3i. That is byte 10324
                            // for i = 0 and 10336 for i = 1, 12 bytes per output. The 384 bytes up
                            // to 10708 hold 32 such slots.
                            _api.CmdMemory.Seek((2581 + 3 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Flag);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((2582 + 3 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Outputs[i].Index);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((2583 + 3 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Outputs[i].Offset);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            // Track i shares the index of output i but has its own area from word
                            // 2677 + 6i, which is byte 10708 for i = 0 and 10732 for i = 1. Its
                            // three values sit eight bytes apart within a 24-byte slot.
                            _api.CmdMemory.Seek((2677 + 6 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Tracks[i].OnCompensation);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((2679 + 6 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Tracks[i].OffCompensation);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                            _api.CmdMemory.Seek((2681 + 6 * i) * 4, SeekOrigin.Begin);
                            intByte = BitConverter.GetBytes(Tracks[i].Hysteresis);
                            _api.CmdMemory.Write(intByte, 0, intByte.Length);
                        }
                    }


                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start

                    // Send command
                    _api.CmdAckEvt.Reset();
                    // The ack is reset before the request is signalled, for the same reason as in
                    // SetAxisTouchProbe: a stale acknowledgement must not end the wait early.
                    _api.CmdReqEvt.Set();

                    // Wait for response
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout path: the mutex is freed and errTimeout returned, with the
                        // response area left unread.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get response
                    var status = new KsCommandStatus(_api.CmdMemory, 28);
                    // The mutex is released only after the status has been built from CmdMemory
                    // with argument 28, so the response stays intact while it is read.
                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    // Exceptions during the exchange map to errFailed after the mutex is released.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Set the output of an axis to a periodic on-off cam switch.
        /// </summary>
        /// <param name="Index">Axis number</param>
        /// <param name="Output">Axis output.</param>
        /// <param name="StartPosition">The start position.</param>
        /// <param name="CyclicSwitch">A repeat on-off cam switch.</param>
        /// <param name="IntervalType">Type of cam switch interval.</param>
        /// <param name="Interval">Interval.</param>
        /// <param name="DurationType">Type of cam switch duration.</param>
        /// <param name="Duration">Duration.</param>
        /// <param name="ValueSource">Axis data source.</param>
        /// <returns>Status</returns>
        public KsCommandStatus SetAxisCyclicSwitch(int Index, McOutput Output, double StartPosition, McCamSwitch CyclicSwitch, McLengthType IntervalType, double Interval, McLengthType DurationType, double Duration, McSource ValueSource)
        {
            // Unlike SetAxisCamSwitch, this method checks no parameters. It checks only that the
            // subsystem is running.
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                // A one-second wait for exclusive use of the block, failing with errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Copy command to shared memory
                    byte[] intByte = BitConverter.GetBytes(131134);
                    // The block is zeroed first, so bytes 48 to 103, between the scalar fields and
                    // the output, read as zero.
                    byte[] bytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    // Scalar fields are packed back to back. StartPosition is a double at 12 to
                    // 19, IntervalType an int at 20, Interval a double at 24 to 31, DurationType
                    // at 32, Duration a double at 36 to 43 and ValueSource at 44. Casting the
                    // enums to int makes each fill exactly four bytes.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(StartPosition);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes((int)IntervalType);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Interval);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes((int)DurationType);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Duration);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes((int)ValueSource);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    // The Axis flag goes at 104 as 0 or 1, followed by Index at 108 and Offset at
                    // 112. This is the same three-word order as each output slot in
                    // SetAxisCamSwitch.
                    int Flag = 0;
                    if (Output.Axis)
                        Flag = 1;
                    _api.CmdMemory.Seek(104, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Flag);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(108, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Output.Index);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(112, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Output.Offset);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    // The switch fields start at 116 and keep the relative spacing of a cam-switch
                    // slot (0, 8, 16, 24, 28 and 32). A single McCamSwitch is therefore laid out
                    // the same way in both commands, only at a different base.
                    _api.CmdMemory.Seek(116, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(CyclicSwitch.TrackNumber);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(124, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(CyclicSwitch.FirstOnPosition);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(132, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(CyclicSwitch.LastOnPosition);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(140, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(CyclicSwitch.AxisDirection);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(144, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(CyclicSwitch.CamSwitchMode);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(148, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(CyclicSwitch.Duration);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start

                    // Send command
                    _api.CmdAckEvt.Reset();
                    // Reset-then-set ordering again, so only an acknowledgement of this request
                    // ends the wait.
                    _api.CmdReqEvt.Set();

                    // Wait for response
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // After ten seconds without an acknowledgement, the mutex is released and
                        // errTimeout is returned.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get response
                    var status = new KsCommandStatus(_api.CmdMemory, 48);
                    // The status is taken from CmdMemory with argument 48 while the mutex is still
                    // held, then the mutex is released.
                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    // Any exception becomes errFailed, with the mutex released so the link is not
                    // left locked.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Release the axis from being controlled by the Motion subsystem.
        /// </summary>
        /// <param name="Index">Axis number.</param>
        /// <returns>Status</returns>

        public KsError ReleaseAxis(int Index)
        {
            // Returns a bare KsError rather than a status object, so every failure path below
            // returns the error value directly.
            if (!_api.SubsystemIsRunning().Value)
                return KsError.errSubsystemNotRunning;

            lock (_api.CmdMemory)
            {
                // If the mutex is not obtained within a second, errLinkBusy is returned without
                // writing.
                if (!_api.CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    // Copy command to shared memory
                    byte[] intByte = BitConverter.GetBytes(131135);
                    // Only the fixed integer at 0 and the axis number at 8 are written over the
                    // zeroed block. Every other byte of the request is zero.
                    byte[] bytes = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    intByte = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(intByte, 0, intByte.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start

                    // Send command
                    _api.CmdAckEvt.Reset();
                    // The ack is reset before the request is set, so a leftover signal cannot be
                    // mistaken for this command's reply.
                    _api.CmdReqEvt.Set();

                    // Wait for response
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // Timeout releases the mutex and returns errTimeout without reading offset
                        // 4.
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Get response
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // The result is the four-byte integer at offset 4, a word no command in this
                    // file writes except by zeroing. It is read into intByte, which already holds
                    // four bytes from GetBytes(Index), and is later cast to KsError.
                    _api.CmdMemory.Read(intByte, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin); // Seek to start
                    // The mutex is released once the four bytes are copied out. The conversion
                    // below works only on that local copy.
                    _api.CmdMutex.ReleaseMutex();
                    KsError KsErr = (KsError)BitConverter.ToInt32(intByte, 0);
                    return KsErr;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    // Exceptions while writing, signalling or reading are reported as errFailed
                    // after the mutex is released.
                    return KsError.errFailed;
                }
            }
        }

    }
}
