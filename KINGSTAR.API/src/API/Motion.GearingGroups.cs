/*
 * Wraps gearing, cam-simulation and axis-group calls as request/response exchanges over one shared
 * command block, `_api.CmdMemory`. Each method follows the same order. It checks that the
 * subsystem is running, takes the in-process lock and then `CmdMutex`, and zeroes the block. It
 * writes a 4-byte command code at offset 0 and packed parameters from offset 8. It resets the
 * acknowledge event, raises the request event, and waits for the acknowledgement. Finally it reads
 * results back, with the error code at offset 4, and releases the mutex. All state between caller
 * and responder lives in the block and the two events, so the fixed byte offsets here are the
 * contract.
 */
using System;
using System.IO;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Implements the KINGSTAR Motion Interface.
    /// </summary>
    public partial class Motion : IMotion
    {
        /// <summary>
        /// Sends the cam simulation request and unpacks the reply into an McCamInfo. The inputs
        /// fill offsets 8 to 51 (one int, then five doubles). The outputs start at 52. The returned
        /// KsReturn carries the responder's error code together with the info, so the info is
        /// returned even when that code is not a success value.
        /// </summary>
        public KsReturn<McCamInfo> SimulateAxisCam(int Index, double MasterPosition, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling)
        {
            // Fails fast without touching shared memory when the subsystem reports it is not
            // running, so no lock or mutex is taken on this path.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<McCamInfo>(KsError.errSubsystemNotRunning);
            }

            // The lock serializes threads of this process on the stream object, because they share
            // one stream position and Seek/Write pairs must not interleave; CmdMutex is still
            // taken inside it to guard the block itself.
            lock (_api.CmdMemory)
            {
                // Waits at most 1000 ms for the command mutex; if another holder keeps it longer
                // the call gives up with errLinkBusy rather than blocking the caller indefinitely.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<McCamInfo>(KsError.errLinkBusy);
                }
                try
                {
                    // Command
                    byte[] bin = BitConverter.GetBytes(131131);
                    // A zeroed buffer the size of the whole block, so any field this command does
                    // not set reads as zero instead of holding bytes left by the previous command.
                    byte[] blank = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Clears the entire block first; the command code and parameters are then
                    // written over the zeros.
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The 4-byte command code goes at offset 0 in the host's byte order; offset 4
                    // is left zero here because the responder's error code is read back from it.
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Parameters start at offset 8; Index is a 4-byte int occupying 8 to 11.
                    bin = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // MasterPosition
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Each double takes 8 bytes, so the doubles sit at 12, 20, 28, 36 and 44, with
                    // the last ending at byte 51.
                    bin = BitConverter.GetBytes(MasterPosition);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // MasterOffset
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(MasterOffset);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // SlaveOffset
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(SlaveOffset);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // MasterScaling
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(MasterScaling);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // SlaveScaling
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(SlaveScaling);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Rewinds the stream so it is left at offset 0 before the responder is
                    // signalled.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Resetting the acknowledge event before raising the request means a leftover
                    // signal from an earlier exchange cannot satisfy the wait below.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Allows the responder up to 10000 ms; on timeout the mutex is released here
                    // because the return skips the normal release further down.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McCamInfo>(KsError.errTimeout);
                    }

                    // Read status
                    McCamInfo info = new McCamInfo();
                    // One 8-byte scratch buffer is reused for every result: the ints read 4 bytes
                    // into its start, the doubles read all 8.
                    byte[] status = new byte[8];
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    _api.CmdMemory.Read(status, 0, 4);
                    // Results are packed after the inputs: RepetitionCount at 52 and RowIndex at
                    // 56 (4 bytes each).
                    info.RepetitionCount = BitConverter.ToInt32(status, 0);
                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    _api.CmdMemory.Read(status, 0, 4);
                    info.RowIndex = BitConverter.ToInt32(status, 0);
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    _api.CmdMemory.Read(status, 0, 8);
                    // The three doubles follow at 60, 68 and 76, so the reply ends at byte 83.
                    info.SlaveTargetPosition = BitConverter.ToDouble(status, 0);
                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);
                    _api.CmdMemory.Read(status, 0, 8);
                    info.MinimumSlavePosition = BitConverter.ToDouble(status, 0);
                    _api.CmdMemory.Seek(76, SeekOrigin.Begin);
                    _api.CmdMemory.Read(status, 0, 8);
                    info.MaximumSlavePosition = BitConverter.ToDouble(status, 0);
                    // Reads the error code from offset 4 into the first four bytes of the scratch
                    // buffer; the last four still hold part of MaximumSlavePosition, but ToInt32
                    // below reads only bytes 0 to 3.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(status, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // All reads are finished before the mutex is released, so the next command
                    // cannot overwrite the reply while it is being copied out.
                    _api.CmdMutex.ReleaseMutex();

                    int error = BitConverter.ToInt32(status, 0);
                    return new KsReturn<McCamInfo>((KsError)error, info);
                }
                catch (Exception)
                {
                    // Any exception during the exchange releases the mutex and reports the generic
                    // errFailed, without passing the exception to the caller.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McCamInfo>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends an axis gearing request for a master/slave pair and returns a KsCommandStatus read
        /// from the reply area just past the parameters. The layout puts Master at 8 and Slave at
        /// 12. Permanent goes at 16 as a 0/1 int, and Ratio as a double at 20. MasterValueSource is
        /// an int at 28. The three motion doubles sit at 32, 40 and 48, and BufferMode is an int at
        /// 56.
        /// </summary>
        public KsCommandStatus SetAxisGear(int Master, int Slave, bool Permanent, double Ratio, McSource MasterValueSource, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            // Without a running subsystem the command is not sent and no lock is taken.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // Same 1000 ms limit on the command mutex; failing to get it yields errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Command
                    byte[] bin = BitConverter.GetBytes(131132);
                    // The zeroed image wipes the previous command's parameters and replies before
                    // this command is laid out.
                    byte[] blank = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Master
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Master);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Slave
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Slave);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Permanent
                    int iPerm = 0;
                    // The bool is sent as a 4-byte int, 1 for true and 0 for false, so the field
                    // has a fixed width in the block.
                    if (Permanent)
                    {
                        iPerm = 1;
                    }
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(iPerm);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Ratio
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Ratio);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // MasterValueSource
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    // Enum parameters are cast to int and written as 4 bytes, so the value
                    // crossing the block is the enum's underlying number.
                    bin = BitConverter.GetBytes((int)MasterValueSource);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Acceleration
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Deceleration
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Jerk
                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // BufferMode
                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // The stream is rewound before signalling, matching the other commands in this
                    // class.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Clears any stale acknowledgement before raising the request, so the wait
                    // below can only be satisfied by the reply to this request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // The 10000 ms reply timeout returns errTimeout after releasing the mutex
                    // itself.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Read command execution and response status
                    KsCommandStatus s = new KsCommandStatus(_api.CmdMemory, 60);
                    // The status was built from offset 60, the first byte after BufferMode (56 +
                    // 4), and the mutex is released only after that read finishes.
                    _api.CmdMutex.ReleaseMutex();

                    return s;
                }
                catch (Exception)
                {
                    // Any exception after the mutex was taken becomes errFailed, with the mutex
                    // released first.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }

            }

        }

        /// <summary>
        /// Sends a gearing request that includes sync positions and returns the KsCommandStatus
        /// that follows the parameters. Master, Slave, Permanent, Ratio and MasterValueSource sit
        /// at 8 to 31 as in SetAxisGear. MasterSyncPosition and SlaveSyncPosition are doubles at 32
        /// and 40, and SyncMode is an int at 48. Five doubles follow from 52 to 91, and BufferMode
        /// is an int at 92.
        /// </summary>
        public KsCommandStatus SetAxisGearInPos(int Master, int Slave, bool Permanent, double Ratio, McSource MasterValueSource, double MasterSyncPosition, double SlaveSyncPosition, McSyncMode SyncMode, double MasterStartDistance, double Velocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            // The subsystem check runs before any shared state is touched.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // The command mutex is waited on for at most 1000 ms, giving errLinkBusy on
                // failure.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Command
                    byte[] bin = BitConverter.GetBytes(131133);
                    // Zero-filling the whole block keeps unset fields at zero for this longer
                    // layout.
                    byte[] blank = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Master
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Master);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Slave
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Slave);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Permanent
                    int iPerm = 0;
                    // Permanent is encoded as int 1 or 0 at offset 16.
                    if (Permanent)
                    {
                        iPerm = 1;
                    }
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(iPerm);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Ratio
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Ratio);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // MasterValueSource
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes((int)MasterValueSource);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // MasterSyncPosition
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(MasterSyncPosition);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // SlaveSyncPosition
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(SlaveSyncPosition);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // SyncMode
                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    // SyncMode is a 4-byte int at 48, so the next double starts at 52; the fields
                    // are packed back to back with no alignment padding.
                    bin = BitConverter.GetBytes((int)SyncMode);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // MasterStartDistance
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    // MasterStartDistance at 52 is followed by Velocity at 60, Acceleration at 68,
                    // Deceleration at 76 and Jerk at 84.
                    bin = BitConverter.GetBytes(MasterStartDistance);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Velocity
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Acceleration
                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Deceleration
                    _api.CmdMemory.Seek(76, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Jerk
                    _api.CmdMemory.Seek(84, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // BufferMode
                    _api.CmdMemory.Seek(92, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Rewinds the stream before the handshake.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The acknowledge event is reset before the request is raised, so an earlier
                    // acknowledgement is not mistaken for this reply.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // After 10000 ms without a reply the mutex is released and errTimeout
                    // returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Read command execution and response status
                    KsCommandStatus s = new KsCommandStatus(_api.CmdMemory, 96);
                    // The status was read from offset 96, right after BufferMode at 92 + 4, and
                    // the mutex is released once it is copied out.
                    _api.CmdMutex.ReleaseMutex();

                    return s;
                }
                catch (Exception)
                {
                    // Exceptions release the mutex and are reported as errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Asks the responder to place axis AxisIndex into group Index at position IndexInGroup,
        /// using three ints at 8, 12 and 16. The result is the error code the responder leaves at
        /// offset 4.
        /// </summary>
        public KsError AddAxisToGroup(int Index, int AxisIndex, int IndexInGroup)
        {
            // No command is sent while the subsystem is not running.
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // The 1000 ms mutex wait maps contention to errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Command
                    byte[] bin = BitConverter.GetBytes(196608);
                    // The whole block is blanked so bytes past offset 19 read as zero for this
                    // short command.
                    byte[] blank = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // AxisIndex
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(AxisIndex);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // IndexInGroup
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(IndexInGroup);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // If no acknowledgement arrives within 10000 ms, the mutex is released here
                    // and errTimeout returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Read response status
                    byte[] error = new byte[4];
                    // The responder's error code is read from offset 4, the slot left zero when
                    // the block was blanked.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(error, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // The raw int is cast straight to KsError, so a value outside the enum's named
                    // members passes through unchanged.
                    return (KsError)BitConverter.ToInt32(error, 0);
                }
                catch (Exception)
                {
                    // Exceptions are reported as errFailed after the mutex is released.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Asks for the member at IndexInGroup to be taken out of group Index, with two ints at 8
        /// and 12, and returns the error code read from offset 4.
        /// </summary>
        public KsError RemoveAxisFromGroup(int Index, int IndexInGroup)
        {
            // Returns before any locking when the subsystem is down.
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // Gives up with errLinkBusy if the mutex stays held past 1000 ms.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Command
                    byte[] bin = BitConverter.GetBytes(196609);
                    // Blanking the block clears the fields an earlier, longer command may have
                    // left past offset 15.
                    byte[] blank = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // IndexInGroup
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(IndexInGroup);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // The 10000 ms acknowledgement timeout releases the mutex itself before
                    // returning errTimeout.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Read response status
                    byte[] error = new byte[4];
                    // Only the 4-byte error code at offset 4 is read back; this command returns no
                    // other data.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(error, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(error, 0);
                }
                catch (Exception)
                {
                    // On any exception the mutex is released and errFailed returned.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends the group Index (an int at 8) as a request that carries a single parameter, and
        /// returns the error code from offset 4.
        /// </summary>
        public KsError UngroupAllAxes(int Index)
        {
            // Skips the exchange when the subsystem is not running.
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // A held mutex past 1000 ms results in errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Command
                    byte[] bin = BitConverter.GetBytes(196610);
                    // Everything after offset 11 stays zero, because the block is blanked and only
                    // the index is written.
                    byte[] blank = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // A missing acknowledgement after 10000 ms returns errTimeout, with the mutex
                    // released first.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Read response status
                    byte[] error = new byte[4];
                    // The error code at offset 4 is the only reply read.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(error, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(error, 0);
                }
                catch (Exception)
                {
                    // Exceptions release the mutex and return errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends group Index, IndexInGroup and CoordSystem as ints at 8, 12 and 16. It returns the
        /// int the responder writes at 20, paired with the error code from offset 4.
        /// </summary>
        public KsReturn<int> GetGroupConfiguration(int Index, int IndexInGroup, McCoordSystem CoordSystem)
        {
            // No request is sent while the subsystem is not running.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<int>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // Mutex contention beyond 1000 ms gives errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<int>(KsError.errLinkBusy);
                }
                try
                {
                    // Command
                    byte[] bin = BitConverter.GetBytes(196611);
                    // Zeroing the block means the reply slot at 20 starts as zero.
                    byte[] blank = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // IndexInGroup
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(IndexInGroup);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // CoordSystem
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // After 10000 ms without acknowledgement the mutex is released and errTimeout
                    // returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<int>(KsError.errTimeout);
                    }

                    // Read response status
                    byte[] geometry = new byte[4];
                    // The reply value sits immediately after the CoordSystem field (16 + 4 = 20).
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    _api.CmdMemory.Read(geometry, 0, 4);

                    byte[] error = new byte[4];
                    // The error code is read after the value, and both come from the block while
                    // the mutex is still held.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(error, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // The value is returned alongside the error code whatever that code is, so
                    // callers must check the error before trusting it.
                    return new KsReturn<int>((KsError)BitConverter.ToInt32(error, 0), BitConverter.ToInt32(geometry, 0));
                }
                catch (Exception)
                {
                    // Any exception is reported as errFailed with the mutex released.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<int>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Requests the positions of group Index and always returns a 64-element array. Only the
        /// first nAxesCount entries are read from the block (64 or 14, depending on CoordSystem),
        /// and the rest are zero. Index, CoordSystem and Source are ints at 8, 12 and 16, and the
        /// count is an int at 20.
        /// </summary>
        public KsReturn<double[]> GetGroupPosition(int Index, McCoordSystem CoordSystem, McSource Source)
        {
            // Returns before any shared access if the subsystem is not running.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<double[]>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // The 1000 ms mutex wait returns errLinkBusy on contention.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<double[]>(KsError.errLinkBusy);
                }
                try
                {
                    // Command
                    byte[] bin = BitConverter.GetBytes(196612);
                    // The zeroed block also clears the position area that the responder fills from
                    // offset 24.
                    byte[] blank = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(blank, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // CoordSystem
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // Source
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    bin = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    // AxesCount
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    // The count sent to the responder also bounds the read loop below. It is 64
                    // for mcAxisCoordSystem and 14 for any other coordinate system.
                    int nAxesCount = 64;
                    if (CoordSystem != McCoordSystem.mcAxisCoordSystem)
                    {
                        nAxesCount = 14;
                    }
                    bin = BitConverter.GetBytes(nAxesCount);
                    _api.CmdMemory.Write(bin, 0, bin.Length);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // On a 10000 ms timeout the mutex is released and errTimeout returned without
                    // any positions.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double[]>(KsError.errTimeout);
                    }

                    // Read response status
                    double[] position = new double[64];
                    // Walks all 64 slots so the returned array has a fixed length regardless of
                    // the coordinate system.
                    for (int i = 0; i < 64; i++)
                    {
                        // Only slots below the count sent in the request are read; for a non-axis
                        // system that means indices 0 to 13.
                        if (i < nAxesCount)
                        {
                            byte[] val = new byte[8];
                            // Each position is an 8-byte double starting at byte 24, right after
                            // the count field. For example, i = 0 reads 24 to 31 and i = 1 reads
                            // 32 to 39. With a count of 14, i = 13 reads 128 to 135; with 64, i =
                            // 63 reads 528 to 535.
                            _api.CmdMemory.Seek((6 + 2 * i) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(val, 0, 8);
                            position[i] = BitConverter.ToDouble(val, 0);
                        }
                        else
                        {
                            // Slots at or beyond the count are set to 0.0 and not read from the
                            // block.
                            position[i] = 0.0;
                        }
                    }

                    // The error code at offset 4 is read only after all positions have been copied
                    // out.
                    byte[] error = new byte[4];
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(error, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // The positions are returned alongside the error code even when that code
                    // signals failure.
                    return new KsReturn<double[]>((KsError)BitConverter.ToInt32(error, 0), position);
                }
                catch (Exception)
                {
                    // Any exception releases the mutex and returns errFailed without a position
                    // array.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double[]>(KsError.errFailed);
                }
            }
        }
    }
}
