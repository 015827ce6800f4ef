/*
 * Queries and commands motion axes by trading fixed-layout binary messages with a running
 * subsystem through the shared command memory on _api. Every method runs the same handshake. It
 * checks that the subsystem is running, takes the in-process lock on CmdMemory and then CmdMutex,
 * and zeroes the whole exchange area. It then writes a 32-bit opcode at byte 0 and parameters from
 * byte 8, resets the acknowledge event, signals the request event and waits up to ten seconds for
 * the acknowledgement. Replies come back in the same memory, with a 32-bit error code at byte 4
 * and results from byte 12 on; every exit after the mutex is taken releases it.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Implements the IMotion interface for Kingstar API.
    /// </summary>
    public partial class Motion : IMotion
    {
        /// <summary>
        /// Get axes status (output parameter equal to index axis array)
        /// </summary>
        /// <param name="Indexes">Indexes axis</param>
        /// <returns>AXIS status</returns>
        public KsReturn<AxisStatus[]> GetAxesStatus(int[] Indexes)
        {
            // A null array and an empty array are told apart: null gives errNullParameter, while a
            // zero-length array gives errWrongParameter, so no command is ever sent for zero axes.
            if (Indexes == null) return new KsReturn<AxisStatus[]>(KsError.errNullParameter);
            if (Indexes.Length == 0) return new KsReturn<AxisStatus[]>(KsError.errWrongParameter);
            // The running check comes before any lock or mutex wait, so a stopped subsystem is
            // reported at once and never holds up other callers.
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<AxisStatus[]>(KsError.errSubsystemNotRunning);
            // The lock serializes threads of this process around CmdMemory, whose single stream
            // position is shared by every Seek, Write and Read below; CmdMutex is then held for
            // the whole request and reply exchange.
            lock (_api.CmdMemory)
            {
                // If the mutex is not gained within one second, errLinkBusy is returned without
                // touching the memory, so nothing needs undoing.
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<AxisStatus[]>(KsError.errLinkBusy);
                try
                {
                    // Write command opcode in command exchange memory
                    byte[] outDataBuf = BitConverter.GetBytes(131136);
                    // The zero buffer is exactly APISMemSize bytes, so the whole exchange area is
                    // cleared; any field the subsystem leaves unwritten reads as zero instead of a
                    // value left by an earlier command.
                    byte[] emptyDataBuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyDataBuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The opcode always goes to byte 0, after the clear, so the request starts
                    // from a zeroed area with only this command's opcode in place.
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write number of Axis indexes
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // The number of requested axes goes to byte 8, the slot the single-axis
                    // methods below use for their one axis index.
                    outDataBuf = BitConverter.GetBytes(Indexes.Length);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write Axis indexes
                    for (int i = 0; i < Indexes.Length; i++)
                    {
                        // Index i is written at byte (3 + i) * 4, so the list starts right after
                        // the count; for three axes the indexes land at bytes 12, 16 and 20.
                        _api.CmdMemory.Seek((3 + i) * 4, SeekOrigin.Begin);
                        outDataBuf = BitConverter.GetBytes(Indexes[i]);
                        _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    }
                    // Push command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The acknowledge event is reset before the request is signalled, so an
                    // acknowledgement left over from an earlier exchange cannot satisfy the wait
                    // that follows.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait command ack for 10s
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // On timeout the mutex is released and errTimeout returned; the exchange
                        // memory is left as it is and the next command clears it anyway.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<AxisStatus[]>(KsError.errTimeout);
                    }
                    _api.CmdMemory.Seek(3 * 4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    // Read error code
                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    byte[] inDataBuf = new byte[4];
                    _api.CmdMemory.Read(inDataBuf, 0, 4);
                    // A nonzero error code is returned on its own, with no status array, so
                    // callers get either a full array or none.
                    if (BitConverter.ToInt32(inDataBuf, 0) != 0)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<AxisStatus[]>((KsError)BitConverter.ToInt32(inDataBuf, 0));
                    }
                    // Read axes status
                    AxisStatus[] axStatus = new AxisStatus[Indexes.Length];
                    // Each axis has a 38-word (152-byte) reply record starting at word 260 (byte
                    // 1040); record i begins at word 260 + 38 * i, so the second axis starts at
                    // byte (260 + 38) * 4 = 1192.
                    for (int i = 0; i < Indexes.Length; i++)
                    {
                        axStatus[i] = new AxisStatus();
                        // Word 0 of the record holds the axis state as a 32-bit value cast to
                        // Base.AxisState, whatever its numeric value.
                        _api.CmdMemory.Seek((260 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].State = (Base.AxisState)BitConverter.ToInt32(outDataBuf, 0);

                        _api.CmdMemory.Seek((261 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        // Words 1 and 2 of the record hold the motion state and direction, each
                        // cast from a 32-bit value to its enum.
                        axStatus[i].Motion = (McMotionState)BitConverter.ToInt32(outDataBuf, 0);

                        _api.CmdMemory.Seek((262 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].Direction = (McDirection)BitConverter.ToInt32(outDataBuf, 0);

                        _api.CmdMemory.Seek((263 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        // Only a stored value of exactly 1 counts as true; 0 and any other value,
                        // such as 2 or -1, give false. The same rule holds for every flag in words
                        // 3 to 13 of the record.
                        axStatus[i].HomeAbsSwitch = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((264 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].LimitSwitchPositive = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((265 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].LimitSwitchNegative = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((266 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].Simulation = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((267 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].CommunicationReady = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((268 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].ReadyForPowerOn = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((269 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].PowerOn = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((270 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].IsHomed = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((271 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].Warning = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((272 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].PowerOnPositive = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((273 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].PowerOnNegative = (BitConverter.ToInt32(outDataBuf, 0) == 1);

                        _api.CmdMemory.Seek((274 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        // Word 14 of the record holds the motion error; the four bytes are read
                        // but only the first two become the ushort, and word 15 is never read.
                        axStatus[i].MotionError = BitConverter.ToUInt16(outDataBuf, 0);

                        // double value , so read 8 bytes
                        outDataBuf = new byte[8];
                        // From here on the buffer is 8 bytes long, also for the 4-byte reads of
                        // later axes; those fill only its first four bytes, which are the only
                        // ones ToInt32, ToUInt16 and ToUInt32 use.
                        _api.CmdMemory.Seek((276 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        // Each double spans two words, so the ten doubles fill words 16 to 35 of
                        // the record, in steps of two starting at word 276 for axis 0.
                        axStatus[i].PositionActualValue = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((278 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        axStatus[i].PositionSecondValue = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((280 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        axStatus[i].PositionSetValue = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((282 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        axStatus[i].PositionCommandValue = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((284 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        axStatus[i].VelocityActualValue = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((286 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        axStatus[i].VelocitySetValue = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((288 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        axStatus[i].TorqueActualValue = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((290 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        axStatus[i].TorqueSetValue = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((292 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        // The following error is read as a double like the other measured values,
                        // unlike MotionError, which is a ushort.
                        axStatus[i].FollowingError = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((294 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 8);
                        axStatus[i].ActualCurrent = BitConverter.ToDouble(outDataBuf, 0);

                        _api.CmdMemory.Seek((296 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        // Digital inputs and outputs take the last two words, 36 and 37, which
                        // fills the 38-word record; the next axis starts at word 298, that is 260
                        // + 38.
                        axStatus[i].DigitalInputs = BitConverter.ToUInt32(outDataBuf, 0);

                        _api.CmdMemory.Seek((297 + (i * 38)) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(outDataBuf, 0, 4);
                        axStatus[i].DigitalOutputs = BitConverter.ToUInt32(outDataBuf, 0);
                    }
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    // The error code was checked above, so the status returned here always carries
                    // code zero together with the filled array.
                    return new KsReturn<AxisStatus[]>((KsError)BitConverter.ToInt32(inDataBuf, 0), axStatus);
                }
                catch
                {
                    // Any exception in the exchange ends up here: the mutex is released, partial
                    // results are dropped and the caller gets errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<AxisStatus[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Get motion state direction for the specified Index axis
        /// </summary>
        /// <param name="Index">Index axis</param>
        /// <returns>AXIS motion state and direction</returns>
        public KsReturn<McStateDirection> GetAxisMotionState(int Index)
        {
            // Unlike GetAxesStatus there is no validation of the argument; Index is passed to the
            // subsystem as is and any range check is left to the subsystem's error code.
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<McStateDirection>(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<McStateDirection>(KsError.errLinkBusy);
                try
                {
                    // Write command opcode in command exchange memory
                    byte[] outDataBuf = BitConverter.GetBytes(131105);
                    byte[] emptyDataBuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyDataBuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write Axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // The single axis index occupies byte 8, the slot the multi-axis query uses
                    // for its count.
                    outDataBuf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Push command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait command ack for 10s
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McStateDirection>(KsError.errTimeout);
                    }
                    // The state and direction are read whatever the error code, so on failure the
                    // result holds whatever the subsystem left, or zero from the clear; callers
                    // must check the error first.
                    McStateDirection mcState = new McStateDirection();
                    // Read second out parameter
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    // The reply's motion state is at byte 12, the word right after the axis index.
                    mcState.State = (McMotionState)BitConverter.ToInt32(outDataBuf, 0);
                    // Read third out parameter
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    // The direction follows at byte 16, again cast from a 32-bit value to its
                    // enum.
                    mcState.Direction = (McDirection)BitConverter.ToInt32(outDataBuf, 0);
                    // Read error code
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // The error code is read last, into the same reused buffer, after both fields
                    // have been taken out of it, so overwriting it does no harm.
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    // The error code and the state are returned together even when the code is
                    // nonzero.
                    return new KsReturn<McStateDirection>((KsError)BitConverter.ToInt32(outDataBuf, 0), mcState);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McStateDirection>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Get select axis information
        /// </summary>
        /// <param name="Index">Index axis</param>
        /// <returns>AXIS information</returns>
        public KsReturn<McAxisInfo> GetAxisInfo(int Index)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<McAxisInfo>(KsError.errSubsystemNotRunning);
            // The same lock, mutex and event order is kept here as in the other methods, so all of
            // them share one exchange area without clashing.
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<McAxisInfo>(KsError.errLinkBusy);
                try
                {
                    // Write command opcode in command exchange memory
                    byte[] outDataBuf = BitConverter.GetBytes(131106);
                    byte[] emptyDataBuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyDataBuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write Axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    outDataBuf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Push command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait command ack for 10s
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McAxisInfo>(KsError.errTimeout);
                    }
                    // The nine flags come back in consecutive words from byte 12 to byte 44, one
                    // per out parameter, in the order they are assigned below.
                    McAxisInfo axInfo = new McAxisInfo();
                    // Read second out parameter
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    // As in GetAxesStatus, only a stored 1 becomes true; after a failed command
                    // the cleared memory makes every flag false.
                    axInfo.HomeAbsSwitch = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read third out parameter
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    axInfo.LimitSwitchPos = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read 4th out parameter
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    axInfo.LimitSwitchNeg = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read 5th out parameter
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    axInfo.Simulation = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read 6th out parameter
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    axInfo.CommunicationReady = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read 7th out parameter
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    axInfo.ReadyForPowerOn = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read 8th out parameter
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    axInfo.PowerOn = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read 9th out parameter
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    axInfo.IsHomed = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read 10th out parameter
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    // The last flag, the axis warning, is at byte 44, which is 12 + 8 * 4.
                    axInfo.AxisWarning = (BitConverter.ToInt32(outDataBuf, 0) == 1);
                    // Read error code
                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    // The error code is read after all flags because the same buffer is reused; it
                    // is then returned alongside axInfo even when nonzero.
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McAxisInfo>((KsError)BitConverter.ToInt32(outDataBuf, 0), axInfo);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McAxisInfo>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Get axis error
        /// </summary>
        /// <param name="Index">Index axis</param>
        /// <returns>Axis error</returns>
        public KsReturn<ushort> GetAxisError(int Index)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<ushort>(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // The one-second mutex timeout and the errLinkBusy result match the other methods,
                // so a busy link is reported the same way by each.
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<ushort>(KsError.errLinkBusy);
                try
                {
                    // Write command opcode in command exchange memory
                    byte[] outDataBuf = BitConverter.GetBytes(131107);
                    byte[] emptyDataBuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyDataBuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write Axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    outDataBuf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Push command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait command ack for 10s
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<ushort>(KsError.errTimeout);
                    }
                    // The result word at byte 12 is read into the 4-byte buffer that still holds
                    // the index bytes, fully replacing them.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(outDataBuf, 0, 4);
                    // Read error code
                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    // The error code gets a buffer of its own so that reading it does not
                    // overwrite the result still held in outDataBuf.
                    byte[] inDataBuf = new byte[4];
                    _api.CmdMemory.Read(inDataBuf, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    // Only the first two bytes of the 32-bit result word become the ushort. The
                    // value is returned even with a nonzero error code, so a caller sees the
                    // cleared zero or a partial value in that case.
                    return new KsReturn<ushort>((KsError)BitConverter.ToInt32(inDataBuf, 0), BitConverter.ToUInt16(outDataBuf, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<ushort>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reset axis index
        /// </summary>
        /// <param name="Index">Index axis</param>
        /// <returns>command return status</returns>
        public KsCommandStatus ResetAxis(int Index)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Write command opcode in command exchange memory
                    byte[] outDataBuf = BitConverter.GetBytes(131108);
                    byte[] emptyDataBuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyDataBuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write Axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // ResetAxis sends only the axis index; apart from the opcode the request is
                    // identical to GetAxisError's.
                    outDataBuf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Push command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Resetting the acknowledge event before signalling keeps this command from
                    // being answered by an acknowledgement left from an earlier one.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait command ack for 10s
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status is built from CmdMemory at byte 12 (3 * 4), the first word after
                    // the single index parameter. It is built before the mutex is released, so
                    // another caller cannot clear the memory while it is being read.
                    KsCommandStatus cmdStatus = new KsCommandStatus(_api.CmdMemory, 3 * 4);
                    _api.CmdMutex.ReleaseMutex();
                    return cmdStatus;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Enable/Disable drive and enable/disable allowed direction
        /// </summary>
        /// <param name="Index">Index axis</param>
        /// <param name="Enable">Enable drive</param>
        /// <param name="EnablePositiveDirection">Enable positive direction</param>
        /// <param name="EnableNegativeDirection">Enable negative direction</param>
        /// <returns>command return status</returns>
        public KsCommandStatus PowerAxis(int Index, bool Enable, bool EnablePositiveDirection, bool EnableNegativeDirection)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Write command opcode in command exchange memory
                    byte[] outDataBuf = BitConverter.GetBytes(131109);
                    byte[] emptyDataBuf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(emptyDataBuf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write Axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    outDataBuf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write drive flag
                    int enable = 0;
                    // Each bool is sent as a 32-bit 1 or 0; the three flags go to bytes 12, 16 and
                    // 20, right after the index at byte 8.
                    if (Enable == true) enable = 1;
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    outDataBuf = BitConverter.GetBytes(enable);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write positive direction flag
                    int enablePositiveDirection = 0;
                    if (EnablePositiveDirection == true) enablePositiveDirection = 1;
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    outDataBuf = BitConverter.GetBytes(enablePositiveDirection);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Write negative direction flag
                    int enableNegativeDirection = 0;
                    // The negative-direction flag fills the last parameter word at byte 20; the
                    // positive and negative directions are sent separately, so any mix of the two
                    // can be requested.
                    if (EnableNegativeDirection == true) enableNegativeDirection = 1;
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    outDataBuf = BitConverter.GetBytes(enableNegativeDirection);
                    _api.CmdMemory.Write(outDataBuf, 0, outDataBuf.Length);
                    // Push command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait command ack for 10s
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status is read from byte 24, the first word after the three flag
                    // parameters, in the same way as ResetAxis reads from the word after its one
                    // parameter; again this happens while the mutex is still held.
                    KsCommandStatus cmdStatus = new KsCommandStatus(_api.CmdMemory, 24);
                    _api.CmdMutex.ReleaseMutex();
                    return cmdStatus;
                }
                catch
                {
                    // As in the other methods, any exception releases the mutex and turns into
                    // errFailed, so a failed write or read never leaves CmdMutex held.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
