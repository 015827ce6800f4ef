/*
 * Queries axis status through a shared-memory command channel held by _api, one request per
 * method. Each method takes an in-process lock on CmdMemory and then CmdMutex, waiting at most
 * 1000 ms. It zeroes the whole APISMemSize block, writes a function code at byte 0 and arguments
 * from byte 8, sets CmdReqEvt, and waits up to 10 s for CmdAckEvt. It then reads the error code
 * from byte 4 and results from byte 12 onward. Every return after the mutex is acquired releases
 * it first, whether on timeout, error, success or exception.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
    // Local APIs.
    public partial class Motion : IMotion, IMotionInternal
    {
        #region IMotion Members        
        /// <summary>
        /// Sends fctGetAxisState with one axis index and returns the 4-byte reply at byte 12 cast
        /// to AxisState. The value is paired with whatever error code came back at byte 4, so a
        /// nonzero error still carries a state, and callers must test the error before trusting it.
        /// </summary>
        public KsReturn<AxisState> GetAxisState(int Index)
        {
            // Checked before any lock is taken, so a stopped subsystem fails at once without
            // touching or clearing the shared block.
            if (_api.SubsystemIsRunning().Value == false) return new KsReturn<AxisState>(KsError.errSubsystemNotRunning);

            // The lock orders callers inside this process. CmdMutex, taken next, guards the
            // command block as well. Holding both means the clear, write, signal and read steps of
            // one request never interleave with another request's.
            lock (_api.CmdMemory)
            {
                // Sits outside the try, so a failed wait returns errLinkBusy without calling
                // ReleaseMutex on a mutex this thread does not own.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<AxisState>(KsError.errLinkBusy);

                try
                {
                    // The function code goes in the first 4-byte slot of the block as an unsigned
                    // value.
                    byte[] buffer = System.BitConverter.GetBytes((uint)KsFunctions.fctGetAxisState);
                    // A zero buffer the size of the whole region, so no arguments or results from
                    // the previous command survive into this one.
                    byte[] buffer2 = new byte[_api.APISMemSize];

                    // Clean the shared memory.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer2, 0, _api.APISMemSize);

                    // Set GetAxisState.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // Only bytes 0 to 3 are written here. Bytes 4 to 7 stay zero and are later
                    // read back as the error code.
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Set Index.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = System.BitConverter.GetBytes(Index);
                    // The index occupies bytes 8 to 11. It becomes the 4-byte buffer that the
                    // reply is later read into.
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Signal.
                    _api.CmdAckEvt.WaitOne(0);
                    // The zero-timeout wait just above consumes an acknowledgement left over from
                    // an earlier request, so the 10 s wait below only matches this one. Setting
                    // CmdReqEvt then announces that the block is filled.
                    _api.CmdReqEvt.Set();

                    // Wait for response.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // On timeout nothing is read back. The mutex is released here because the
                        // return skips the release at the end of the try.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<AxisState>(KsError.errTimeout);
                    }

                    // Get Value.
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // Reads into the 4-byte index buffer. That is safe because the index was
                    // already written and the buffer is exactly 4 bytes.
                    _api.CmdMemory.Read(buffer, 0, 4);

                    // Get Last Error.
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] resultBuffer = new byte[4];
                    // A separate buffer keeps the error code apart from the value read at byte 12.
                    _api.CmdMemory.Read(resultBuffer, 0, 4);

                    // rewind
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // Example: byte 4 holding 0 and byte 12 holding 3 give error 0 with
                    // (AxisState)3.
                    return new KsReturn<AxisState>((KsError)System.BitConverter.ToInt32(resultBuffer, 0), (AxisState)System.BitConverter.ToInt32(buffer, 0));
                }
                catch
                {
                    // Any exception from the stream or conversions after the mutex was taken
                    // becomes errFailed, with the mutex released first.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<AxisState>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Batch form of the axis queries. The request holds the count at byte 8 and the indexes
        /// from byte 12 in 4-byte slots. The reply holds one 38-word record per axis, starting at
        /// word 260 (byte 1040) and in the order of Indexes. Each record is decoded field by field
        /// into an AxisStatus.
        /// </summary>
        public KsReturn<AxisStatus[]> GetAxesStatus(int[] Indexes)
        {
            // Both argument checks run before the subsystem check and before any locking, so bad
            // input never touches shared memory.
            if (Indexes == null)
                return new KsReturn<AxisStatus[]>(KsError.errNullParameter);
            // An empty array is rejected rather than sent as a zero-count request.
            if (Indexes.Length == 0)
                return new KsReturn<AxisStatus[]>(KsError.errWrongParameter);

            if (_api.SubsystemIsRunning().Value == false) return new KsReturn<AxisStatus[]>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<AxisStatus[]>(KsError.errLinkBusy);

                try
                {
                    byte[] buffer = System.BitConverter.GetBytes((uint)KsFunctions.fctGetAxesStatus);
                    byte[] buffer2 = new byte[_api.APISMemSize];

                    // Clean the shared memory.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer2, 0, _api.APISMemSize);

                    // Set KsAPI_MC_GetAxesStatus.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Set NumberOfAxes.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // The count tells the other side how many index slots follow.
                    buffer = System.BitConverter.GetBytes(Indexes.Length);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Set Indexes.
                    for (int e = 0; e < Indexes.Length; e++)
                    {
                        // Slot e sits at byte (3 + e) * 4. For example, e = 0 is at byte 12 and e
                        // = 2 at byte 20.
                        _api.CmdMemory.Seek((3 + e) * 4, System.IO.SeekOrigin.Begin);
                        buffer = System.BitConverter.GetBytes(Indexes[e]);
                        _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    }

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Signal.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for response.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<AxisStatus[]>(KsError.errTimeout);
                    }

                    // Get LastError.
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] resultBuffer = new byte[4];
                    // The error code is read before any record is decoded, so a failed request
                    // returns early.
                    _api.CmdMemory.Read(resultBuffer, 0, 4);
                    // Any nonzero error code returns that code with no array. Only an error code
                    // of 0 leads on to decoding.
                    if (System.BitConverter.ToInt32(resultBuffer, 0) != 0)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<AxisStatus[]>((KsError)System.BitConverter.ToInt32(resultBuffer, 0));
                    }

                    // Indexed like Indexes, so value[e] describes the axis asked for in
                    // Indexes[e].
                    AxisStatus[] value = new AxisStatus[Indexes.Length];

                    for (int e = 0; e < Indexes.Length; e++)
                    {
                        value[e] = new AxisStatus();

                        // Get State.
                        _api.CmdMemory.Seek((260 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        // Record e starts at word 260 + e * 38. For e = 1 that is word 298, byte
                        // 1192, where State is read.
                        value[e].State = (AxisState)System.BitConverter.ToInt32(buffer, 0);

                        // Get Motion.
                        _api.CmdMemory.Seek((261 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].Motion = (McMotionState)System.BitConverter.ToInt32(buffer, 0);

                        // Get Direction.
                        _api.CmdMemory.Seek((262 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].Direction = (McDirection)System.BitConverter.ToInt32(buffer, 0);

                        // Get Homed Abs Switch.
                        _api.CmdMemory.Seek((263 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        // A flag is true only when the word equals exactly 1. Any other value,
                        // including other nonzero ones, yields false.
                        value[e].HomeAbsSwitch = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get Limit Switch Positive.
                        _api.CmdMemory.Seek((264 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].LimitSwitchPositive = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get Limit Switch Negative.
                        _api.CmdMemory.Seek((265 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].LimitSwitchNegative = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get Simulation,
                        _api.CmdMemory.Seek((266 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].Simulation = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get CommunicationReady.
                        _api.CmdMemory.Seek((267 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].CommunicationReady = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get ReadyForPowerOn.
                        _api.CmdMemory.Seek((268 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].ReadyForPowerOn = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get PowerOn.                   
                        _api.CmdMemory.Seek((269 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].PowerOn = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get IsHomed.
                        _api.CmdMemory.Seek((270 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].IsHomed = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get Warning.
                        _api.CmdMemory.Seek((271 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].Warning = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get PowerOnPositive.
                        _api.CmdMemory.Seek((272 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].PowerOnPositive = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get PowerOnNegative.
                        _api.CmdMemory.Seek((273 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        value[e].PowerOnNegative = System.BitConverter.ToInt32(buffer, 0) == 1;

                        // Get MotionError.
                        _api.CmdMemory.Seek((274 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        // Four bytes are read, but ToUInt16 uses only the first two of them.
                        value[e].MotionError = System.BitConverter.ToUInt16(buffer, 0);

                        // Get PositionActualValue.
                        buffer = new byte[8];
                        // The 8-byte buffer replaces the 4-byte one so that each double can be
                        // read whole. Word 275 is skipped, and doubles start on word 276, two
                        // words each. The new buffer stays in place for every later iteration.
                        _api.CmdMemory.Seek((276 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        value[e].PositionActualValue = System.BitConverter.ToDouble(buffer, 0);

                        // Get PositionSecondValue.
                        _api.CmdMemory.Seek((278 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        // Each double field is two words past the previous one, so
                        // PositionSecondValue takes words 278 and 279.
                        value[e].PositionSecondValue = System.BitConverter.ToDouble(buffer, 0);

                        // Get PositionSetValue.
                        _api.CmdMemory.Seek((280 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        value[e].PositionSetValue = System.BitConverter.ToDouble(buffer, 0);

                        // Get PositionCommandValue.
                        _api.CmdMemory.Seek((282 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        value[e].PositionCommandValue = System.BitConverter.ToDouble(buffer, 0);

                        // Get VelocityActualValue.
                        _api.CmdMemory.Seek((284 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        value[e].VelocityActualValue = System.BitConverter.ToDouble(buffer, 0);

                        // Get VelocitySetValue.
                        _api.CmdMemory.Seek((286 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        value[e].VelocitySetValue = System.BitConverter.ToDouble(buffer, 0);

                        // Get TorqueActualValue.
                        _api.CmdMemory.Seek((288 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        // Torque values follow velocity in the same two-word spacing, at words 288
                        // and 290 of the record.
                        value[e].TorqueActualValue = System.BitConverter.ToDouble(buffer, 0);

                        // Get TorqueSetValue.
                        _api.CmdMemory.Seek((290 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        value[e].TorqueSetValue = System.BitConverter.ToDouble(buffer, 0);

                        // Get FollowingError.
                        _api.CmdMemory.Seek((292 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        value[e].FollowingError = System.BitConverter.ToDouble(buffer, 0);

                        // Get ActualCurrent.
                        _api.CmdMemory.Seek((294 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 8);
                        // ActualCurrent takes words 294 and 295, the last double in the record.
                        value[e].ActualCurrent = System.BitConverter.ToDouble(buffer, 0);

                        // Get DigitalInputs.
                        _api.CmdMemory.Seek((296 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        // Only 4 bytes are read into the 8-byte buffer. ToUInt32 looks at the
                        // first four, so the stale upper bytes have no effect, and the same holds
                        // for the 4-byte reads in later iterations.
                        value[e].DigitalInputs = System.BitConverter.ToUInt32(buffer, 0);

                        // Get DigitalOutputs.
                        _api.CmdMemory.Seek((297 + (e * 38)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(buffer, 0, 4);
                        // DigitalOutputs at word 297 is the last word of the 38-word record, so
                        // the next axis begins at word 298.
                        value[e].DigitalOutputs = System.BitConverter.ToUInt32(buffer, 0);
                    }

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // Reached only with an error code of 0, so the returned array is always full
                    // here.
                    return new KsReturn<AxisStatus[]>((KsError)System.BitConverter.ToInt32(resultBuffer, 0), value);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<AxisStatus[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends fctGetAxisMotionState with one index and decodes two words, the motion state at
        /// byte 12 and the direction at byte 16, into a McStateDirection.
        /// </summary>
        public KsReturn<McStateDirection> GetAxisMotionState(int Index)
        {
            if (_api.SubsystemIsRunning().Value == false) return new KsReturn<McStateDirection>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<McStateDirection>(KsError.errLinkBusy);

                try
                {
                    byte[] buffer = System.BitConverter.GetBytes((uint)KsFunctions.fctGetAxisMotionState);
                    byte[] buffer2 = new byte[_api.APISMemSize];

                    // Clean the shared memory.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer2, 0, _api.APISMemSize);

                    // Set GetAxisMotionState.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Set Index.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = System.BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Signal.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for response.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        // As with the other queries, a timeout returns without reading the block.
                        return new KsReturn<McStateDirection>(KsError.errTimeout);
                    }

                    McStateDirection returnValue = new McStateDirection();

                    // Get State.
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    // Both values are cast straight from 32-bit integers, so a value outside the
                    // enum comes through unchecked.
                    returnValue.State = (McMotionState)System.BitConverter.ToInt32(buffer, 0);

                    // Get Direction,
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    returnValue.Direction = (McDirection)System.BitConverter.ToInt32(buffer, 0);

                    // Get LastError.
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // The error code reuses buffer. That is safe only because State and Direction
                    // were converted before this overwrite.
                    _api.CmdMemory.Read(buffer, 0, 4);

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The decoded state and direction are returned with the error code, even when
                    // that code is nonzero.
                    return new KsReturn<McStateDirection>((KsError)System.BitConverter.ToInt32(buffer, 0), returnValue);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McStateDirection>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends fctGetAxisInfo with one index and decodes nine consecutive flag words, bytes 12 to
        /// 44, into a McAxisInfo. Each flag is true only when its word equals 1.
        /// </summary>
        public KsReturn<McAxisInfo> GetAxisInfo(int Index)
        {
            if (_api.SubsystemIsRunning().Value == false) return new KsReturn<McAxisInfo>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<McAxisInfo>(KsError.errLinkBusy);

                try
                {
                    byte[] buffer = System.BitConverter.GetBytes((uint)KsFunctions.fctGetAxisInfo);
                    byte[] buffer2 = new byte[_api.APISMemSize];

                    // Clean the shared memory.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer2, 0, _api.APISMemSize);

                    // Set GetAxisInfo.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Set Index.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = System.BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Signal.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for response.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McAxisInfo>(KsError.errTimeout);
                    }

                    McAxisInfo returnValue = new McAxisInfo();

                    // Get HomeAbsSwitch.
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    // The flag words are read one by one in 4-byte steps: HomeAbsSwitch at 12,
                    // LimitSwitchPos at 16, and so on.
                    returnValue.HomeAbsSwitch = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get LimitSwitchPos.
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    returnValue.LimitSwitchPos = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get LimitSwitchNeg.
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    returnValue.LimitSwitchNeg = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get Simulation.
                    _api.CmdMemory.Seek(24, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    // Simulation is the fourth flag word, at byte 24.
                    returnValue.Simulation = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get CommunicationReady.
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    returnValue.CommunicationReady = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get ReadyForPowerOn.
                    _api.CmdMemory.Seek(32, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    returnValue.ReadyForPowerOn = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get PowerOn.
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    // PowerOn, at byte 36, is the seventh flag word.
                    returnValue.PowerOn = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get IsHomed.
                    _api.CmdMemory.Seek(40, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    returnValue.IsHomed = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get Warning.
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    // The word at byte 44 fills the AxisWarning property.
                    returnValue.AxisWarning = System.BitConverter.ToInt32(buffer, 0) == 1;

                    // Get LastError.
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // The error code overwrites buffer only after all nine flags have been
                    // converted into returnValue.
                    _api.CmdMemory.Read(buffer, 0, 4);

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The flags are returned even if the error code is nonzero, so callers must
                    // check the error first.
                    return new KsReturn<McAxisInfo>((KsError)System.BitConverter.ToInt32(buffer, 0), returnValue);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McAxisInfo>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends fctGetAxisError with one index and returns the axis error code read from byte 12,
        /// paired with the request's error code from byte 4.
        /// </summary>
        public KsReturn<ushort> GetAxisError(int Index)
        {
            if (_api.SubsystemIsRunning().Value == false) return new KsReturn<ushort>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<ushort>(KsError.errLinkBusy);

                try
                {
                    byte[] buffer = System.BitConverter.GetBytes((uint)KsFunctions.fctGetAxisError);
                    byte[] buffer2 = new byte[_api.APISMemSize];

                    // Clean the shared memory.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer2, 0, _api.APISMemSize);

                    // Set GetAxisError.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Set Index.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = System.BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Signal.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for response.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<ushort>(KsError.errTimeout);
                    }

                    // Get Value.
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // Reads 4 bytes into the 4-byte index buffer, of which only the first two
                    // become the result.
                    _api.CmdMemory.Read(buffer, 0, 4);

                    // Get LastError.
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] resultBuffer = new byte[4];
                    // Kept in its own buffer so the value at byte 12 is not overwritten before
                    // conversion.
                    _api.CmdMemory.Read(resultBuffer, 0, 4);

                    // Rewind.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // ToUInt16 takes the first two bytes of the word read at byte 12.
                    return new KsReturn<ushort>((KsError)System.BitConverter.ToInt32(resultBuffer, 0), System.BitConverter.ToUInt16(buffer, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    // Exceptions after the mutex was taken are reported as errFailed, matching the
                    // other queries.
                    return new KsReturn<ushort>(KsError.errFailed);
                }
            }
        }
        #endregion
    }
}
