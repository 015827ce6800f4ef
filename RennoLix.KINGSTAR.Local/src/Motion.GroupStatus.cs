/*
 * Implements the group status, state, error, stop and halt calls of Motion by exchanging requests
 * with the KINGSTAR subsystem through the shared buffer _api.CmdMemory. Every method follows the
 * same sequence: check that the subsystem is running, lock the buffer within the process, take
 * CmdMutex, zero the buffer, write the function code at byte 0 and the parameters from byte 8, set
 * CmdReqEvt, wait for CmdAckEvt, then read the error code at byte 4 and any results. Once CmdMutex
 * is taken it is released on every exit path, including timeouts and exceptions, so the next
 * caller can get the buffer. Results are decoded at fixed byte offsets that must match the layout
 * the subsystem writes.
 */
using System;
using System.IO;

using RennoLix.RTX64.RTAPI.Threading;

using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
    /// <summary>
    /// Defines the <see cref="Motion" />
    /// </summary>
    public partial class Motion : IMotion, IMotionInternal
    {

        /// <summary>
        /// Used to get the status of controller's group objects
        /// </summary>
        /// <param name="Indexes">Group's array</param>
        /// <returns><see cref="KsReturn{T}" /></returns>
        public KsReturn<GroupStatus[]> GetGroupsStatus(int[] Indexes)
        {
            // A null array is rejected before any shared state is touched.
            if (Indexes == null)
            {
                return new KsReturn<GroupStatus[]>(KsError.errNullParameter);
            }

            // An empty list is rejected with errWrongParameter rather than returning an empty
            // array, so the subsystem is never asked for zero groups.
            if (Indexes.Length == 0)
            {
                return new KsReturn<GroupStatus[]>(KsError.errWrongParameter);
            }

            // Checked before locking, so a stopped subsystem fails at once instead of waiting for
            // the mutex and then the 10 second acknowledgement timeout.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<GroupStatus[]>(KsError.errSubsystemNotRunning);
            }

            // The monitor lock serializes callers inside this process; CmdMutex below guards the
            // same buffer across every user of the mutex, and both are held for the whole request
            // and reply.
            lock (_api.CmdMemory)
            {
                // If the mutex is not obtained within one second the call returns errLinkBusy;
                // nothing has been written yet, so there is nothing to undo.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<GroupStatus[]>(KsError.errLinkBusy);
                }
                try
                {
                    byte[] byteArray = BitConverter.GetBytes((int)KsFunctions.fctGetGroupsStatus);
                    // Zeroing all APISMemSize bytes first keeps leftover parameters or results of
                    // an earlier command from being read as part of this one.
                    byte[] resetByteArray = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(resetByteArray, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The function code occupies bytes 0 to 3; bytes 4 to 7 stay zero until the
                    // subsystem writes its error code there.
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    // The request holds the group count as an int at byte 8, followed by the group
                    // indexes packed from byte 12.
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Indexes.Length);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    for (int i = 0; i < Indexes.Length; i++)
                    {
                        // Index i goes to word 3 + i, that is byte 12 + 4i; for three groups the
                        // indexes fill bytes 12 to 23.
                        _api.CmdMemory.Seek((3 + i) * 4, SeekOrigin.Begin);
                        byteArray = BitConverter.GetBytes(Indexes[i]);
                        _api.CmdMemory.Write(byteArray, 0, byteArray.Length);
                    }
                    // Rewinding to 0 before signaling matches every other request here. The
                    // zero-timeout wait on CmdAckEvt that follows never blocks; if a stale
                    // acknowledgement is still signaled and the event resets on a successful wait,
                    // it is cleared before the request is raised.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // signal the KINGSTAR subsystem that there is a task to execute
                    _api.CmdAckEvt.WaitOne(0);
                    // Setting the request event wakes the subsystem to process the buffer; the
                    // method then blocks up to 10 seconds for the acknowledgement.
                    _api.CmdReqEvt.Set();

                    // On timeout the mutex is released before returning errTimeout, so later
                    // callers are not locked out.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<GroupStatus[]>(KsError.errTimeout);
                    }

                    // Bytes 4 to 7 carry the subsystem's error code; any nonzero value is returned
                    // as the error with no status array.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errorArray = new byte[4];
                    _api.CmdMemory.Read(errorArray, 0, 4);
                    if (BitConverter.ToInt32(errorArray, 0) != 0)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<GroupStatus[]>((KsError)BitConverter.ToInt32(errorArray, 0));
                    }

                    // Each group's reply record is 986 32-bit words (3944 bytes) long, the first
                    // one starting at word 260 (byte 1040). A record holds the state and motion
                    // error as ints, then blocks of doubles that take two words each, laid out
                    // back to back in the order read below.
                    GroupStatus[] returnValue = new GroupStatus[Indexes.Length];
                    for (int i = 0; i < Indexes.Length; i++)
                    {
                        // j is the word offset of group i's record; for i = 1, j = 986, so State
                        // is read from word 1246, byte 4984.
                        int j = i * 986;

                        returnValue[i] = new GroupStatus();

                        _api.CmdMemory.Seek((260 + j) * 4, SeekOrigin.Begin);
                        // Only 4 bytes are read, and ToInt32 uses just the first 4, so for later
                        // groups, where byteArray is the 8-byte buffer, its stale upper half is
                        // ignored.
                        _api.CmdMemory.Read(byteArray, 0, 4);
                        returnValue[i].State = (GroupState)BitConverter.ToInt32(byteArray, 0);

                        _api.CmdMemory.Seek((261 + j) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(byteArray, 0, 4);
                        // A full word is read but only its low two bytes are converted to
                        // MotionError.
                        returnValue[i].MotionError = BitConverter.ToUInt16(byteArray, 0);

                        // The buffer is widened to 8 bytes for the doubles; the next group's State
                        // and MotionError reads reuse it.
                        byteArray = new byte[8];

                        // 64 doubles at words 262 to 389; k * 2 steps two words per double, so k =
                        // 1 is read from word 264, byte 1056, for group 0.
                        returnValue[i].AcsPositionActualValue = new double[64];
                        for (int k = 0; k < 64; k++)
                        {
                            _api.CmdMemory.Seek((262 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].AcsPositionActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 14 doubles at words 390 to 417, starting right after the 64-element
                        // block.
                        returnValue[i].McsPositionActualValue = new double[14];
                        for (int k = 0; k < 14; k++)
                        {
                            _api.CmdMemory.Seek((390 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].McsPositionActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 14 doubles at words 418 to 445.
                        returnValue[i].PcsPositionActualValue = new double[14];
                        for (int k = 0; k < 14; k++)
                        {
                            _api.CmdMemory.Seek((418 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].PcsPositionActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 64 doubles at words 446 to 573.
                        returnValue[i].AcsPositionSetValue = new double[64];
                        for (int k = 0; k < 64; k++)
                        {
                            _api.CmdMemory.Seek((446 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].AcsPositionSetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 14 doubles at words 574 to 601.
                        returnValue[i].McsPositionSetValue = new double[14];
                        for (int k = 0; k < 14; k++)
                        {
                            _api.CmdMemory.Seek((574 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].McsPositionSetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 14 doubles at words 602 to 629.
                        returnValue[i].PcsPositionSetValue = new double[14];
                        for (int k = 0; k < 14; k++)
                        {
                            _api.CmdMemory.Seek((602 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].PcsPositionSetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 64 doubles at words 630 to 757.
                        returnValue[i].AcsVelocityActualValue = new double[64];
                        for (int k = 0; k < 64; k++)
                        {
                            _api.CmdMemory.Seek((630 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].AcsVelocityActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // The velocity and acceleration blocks with 6 elements take 12 words each,
                        // unlike the 14-element position blocks; this one spans words 758 to 769.
                        returnValue[i].McsVelocityActualValue = new double[6];
                        for (int k = 0; k < 6; k++)
                        {
                            _api.CmdMemory.Seek((758 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].McsVelocityActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 6 doubles at words 770 to 781.
                        returnValue[i].PcsVelocityActualValue = new double[6];
                        for (int k = 0; k < 6; k++)
                        {
                            _api.CmdMemory.Seek((770 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].PcsVelocityActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }
                        // 64 doubles at words 782 to 909.
                        returnValue[i].AcsVelocitySetValue = new double[64];
                        for (int k = 0; k < 64; k++)
                        {
                            _api.CmdMemory.Seek((782 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].AcsVelocitySetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 6 doubles at words 910 to 921.
                        returnValue[i].McsVelocitySetValue = new double[6];
                        for (int k = 0; k < 6; k++)
                        {
                            _api.CmdMemory.Seek((910 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].McsVelocitySetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 6 doubles at words 922 to 933.
                        returnValue[i].PcsVelocitySetValue = new double[6];
                        for (int k = 0; k < 6; k++)
                        {
                            _api.CmdMemory.Seek((922 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].PcsVelocitySetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }
                        // 64 doubles at words 934 to 1061.
                        returnValue[i].AcsAccelerationActualValue = new double[64];
                        for (int k = 0; k < 64; k++)
                        {
                            _api.CmdMemory.Seek((934 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].AcsAccelerationActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 6 doubles at words 1062 to 1073.
                        returnValue[i].McsAccelerationActualValue = new double[6];
                        for (int k = 0; k < 6; k++)
                        {
                            _api.CmdMemory.Seek((1062 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].McsAccelerationActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 6 doubles at words 1074 to 1085.
                        returnValue[i].PcsAccelerationActualValue = new double[6];
                        for (int k = 0; k < 6; k++)
                        {
                            _api.CmdMemory.Seek((1074 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].PcsAccelerationActualValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 64 doubles at words 1086 to 1213.
                        returnValue[i].AcsAccelerationSetValue = new double[64];
                        for (int k = 0; k < 64; k++)
                        {
                            _api.CmdMemory.Seek((1086 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].AcsAccelerationSetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 6 doubles at words 1214 to 1225.
                        returnValue[i].McsAccelerationSetValue = new double[6];
                        for (int k = 0; k < 6; k++)
                        {
                            _api.CmdMemory.Seek((1214 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].McsAccelerationSetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // 6 doubles at words 1226 to 1237.
                        returnValue[i].PcsAccelerationSetValue = new double[6];
                        for (int k = 0; k < 6; k++)
                        {
                            _api.CmdMemory.Seek((1226 + (k * 2) + j) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteArray, 0, 8);
                            returnValue[i].PcsAccelerationSetValue[k] = BitConverter.ToDouble(byteArray, 0);
                        }

                        // Four single doubles at words 1238, 1240, 1242 and 1244; the last ends at
                        // word 1245, so the record spans words 260 to 1245, exactly the 986-word
                        // stride used for j.
                        _api.CmdMemory.Seek((1238 + j) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(byteArray, 0, 8);
                        returnValue[i].PathVelocityActualValue = BitConverter.ToDouble(byteArray, 0);
                        _api.CmdMemory.Seek((1240 + j) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(byteArray, 0, 8);
                        returnValue[i].PathVelocitySetValue = BitConverter.ToDouble(byteArray, 0);
                        _api.CmdMemory.Seek((1242 + j) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(byteArray, 0, 8);
                        returnValue[i].PathAccelerationActualValue = BitConverter.ToDouble(byteArray, 0);
                        _api.CmdMemory.Seek((1244 + j) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(byteArray, 0, 8);
                        returnValue[i].PathAccelerationSetValue = BitConverter.ToDouble(byteArray, 0);
                    }

                    // The position is rewound to 0 before the buffer is given up, as after every
                    // request here.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The error code passed here is always zero, since any nonzero value returned
                    // earlier.
                    return new KsReturn<GroupStatus[]>((KsError)BitConverter.ToInt32(errorArray, 0), returnValue);
                }
                catch
                {
                    // Any exception after the mutex is taken lands here; the mutex is released and
                    // errFailed returned without data.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<GroupStatus[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Used to get the state of a controller's group object
        /// </summary>
        /// <param name="Index">Index of the group object</param>
        /// <returns><see cref="KsReturn{T}" /></returns>
        public KsReturn<GroupState> GetGroupState(int Index)
        {
            // Same running check as above, done before any locking.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<GroupState>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // One second to get the mutex, otherwise errLinkBusy with nothing written.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<GroupState>(KsError.errLinkBusy);
                }
                try
                {
                    // Request layout: function code at byte 0, the single group index at byte 8.
                    byte[] byteArray = BitConverter.GetBytes((int)KsFunctions.fctGetGroupState);
                    byte[] resetByteArray = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(resetByteArray, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    // signal the KINGSTAR subsystem that there is a task to execute
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Rewound to 0 just before; this zero-timeout wait never blocks and, if the
                    // event resets on a successful wait, clears a stale acknowledgement before the
                    // request is set.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Ten seconds for the acknowledgement; on timeout the mutex is released and
                    // errTimeout returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<GroupState>(KsError.errTimeout);
                    }
                    // The state comes back as an int at bytes 12 to 15; byteArray is still the
                    // 4-byte buffer that held the index, so the read fills it exactly.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(byteArray, 0, 4);

                    // The subsystem's error code is read from bytes 4 to 7.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errorArray = new byte[4];
                    _api.CmdMemory.Read(errorArray, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The state is returned alongside the error code even when that code is
                    // nonzero, so callers must check the error before using the state.
                    return new KsReturn<GroupState>((KsError)BitConverter.ToInt32(errorArray, 0), (GroupState)BitConverter.ToInt32(byteArray, 0));
                }
                catch
                {
                    // Any exception after the mutex is taken releases it and yields errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<GroupState>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Used to get the last error of controller's group objects
        /// </summary>
        /// <param name="Index">Index of the group object</param>
        /// <returns><see cref="KsReturn{T}" /></returns>
        public KsReturn<KsError> GetGroupError(int Index)
        {
            // Same running check as the other calls, before any locking.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<KsError>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // One second to get the mutex, otherwise errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<KsError>(KsError.errLinkBusy);
                }
                try
                {
                    // Request layout: function code at byte 0, group index at byte 8.
                    byte[] byteArray = BitConverter.GetBytes((int)KsFunctions.fctGetGroupError);
                    byte[] resetByteArray = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(resetByteArray, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    // signal the KINGSTAR subsystem that there is a task to execute
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Zero-timeout wait on the acknowledge event; it never blocks and runs before
                    // the request event is set.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Ten seconds for the acknowledgement; on timeout the mutex is released and
                    // errTimeout returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<KsError>(KsError.errTimeout);
                    }
                    // The group's last error comes back as an int at bytes 12 to 15, read into the
                    // 4-byte buffer that held the index.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(byteArray, 0, 4);

                    // The call's own error code is read from bytes 4 to 7, separate from the group
                    // error above.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errorArray = new byte[4];
                    _api.CmdMemory.Read(errorArray, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // Two codes are returned: the first reports whether the query itself worked,
                    // the second is the group's stored error, returned even when the first is
                    // nonzero.
                    return new KsReturn<KsError>((KsError)BitConverter.ToInt32(errorArray, 0), (KsError)BitConverter.ToInt32(byteArray, 0));
                }
                catch
                {
                    // Any exception after the mutex is taken releases it and yields errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<KsError>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Used to stop group objects
        /// </summary>
        /// <param name="Index">Index of the group object</param>
        /// <param name="Deceleration">Deceleration of the path</param>
        /// <param name="Jerk">Jerk of the path</param>
        /// <returns><see cref="KsCommandStatus" /></returns>
        public KsCommandStatus StopGroup(int Index, double Deceleration, double Jerk)
        {
            // Checked before locking, as in the other calls.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // One second to get the mutex, otherwise errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Request layout: function code at 0, index at 8 to 11, deceleration as a
                    // double at 12 to 19, jerk as a double at 20 to 27.
                    byte[] byteArray = BitConverter.GetBytes((int)KsFunctions.fctStopGroup);
                    byte[] resetByteArray = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(resetByteArray, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    // signal the KINGSTAR subsystem that there is a task to execute
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Zero-timeout wait on the acknowledge event before the request event is set;
                    // it never blocks.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Ten seconds for the acknowledgement; on timeout the mutex is released and
                    // errTimeout returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The command status is built from the buffer starting at byte 28, immediately
                    // after the jerk parameter, while the mutex is still held so the reply cannot
                    // be overwritten.
                    KsCommandStatus returnValue = new KsCommandStatus(_api.CmdMemory, 28);

                    // Released only after the status has been read out of the buffer.
                    _api.CmdMutex.ReleaseMutex();
                    return returnValue;
                }
                catch
                {
                    // Any exception after the mutex is taken releases it and yields errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Used to halt group objects
        /// </summary>
        /// <param name="Index">Index of the group object</param>
        /// <param name="Deceleration">Deceleration of the path</param>
        /// <param name="Jerk">Jerk of the path</param>
        /// <param name="BufferMode"><see cref="McBufferMode" />MC buffer mode to use for program execution</param>
        /// <returns><see cref="KsCommandStatus" /></returns>
        public KsCommandStatus HaltGroup(int Index, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            // Checked before locking, as in the other calls.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // One second to get the mutex, otherwise errLinkBusy.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Same layout as StopGroup for bytes 0 to 27, with the buffer mode added after
                    // the jerk.
                    byte[] byteArray = BitConverter.GetBytes((int)KsFunctions.fctHaltGroup);
                    byte[] resetByteArray = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(resetByteArray, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    // The buffer mode is written as an int at bytes 28 to 31, which moves the
                    // command status to byte 32.
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    byteArray = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(byteArray, 0, byteArray.Length);

                    // signal the KINGSTAR subsystem that there is a task to execute
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Zero-timeout wait on the acknowledge event before the request event is set;
                    // it never blocks.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Ten seconds for the acknowledgement; on timeout the mutex is released and
                    // errTimeout returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status is read from byte 32, right after the buffer mode, before the
                    // mutex is released.
                    KsCommandStatus returnValue = new KsCommandStatus(_api.CmdMemory, 32);

                    _api.CmdMutex.ReleaseMutex();
                    return returnValue;
                }
                catch
                {
                    // Any exception after the mutex is taken releases it and yields errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
