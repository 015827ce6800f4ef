/*
 * Sends logical-group commands to a motion subsystem through a shared command buffer and returns
 * the subsystem's reply. Every method follows the same handshake. It checks that the subsystem is
 * running, locks CmdMemory and takes CmdMutex within 1 second. It then zeroes the whole
 * APISMemSize buffer and writes a command code at byte 0 with the arguments in 4-byte word slots.
 * Finally it resets CmdAckEvt, sets CmdReqEvt and waits up to 10 seconds for the acknowledgement.
 * The reply is read back from the same buffer: a KsError in word 1, plus, depending on the
 * command, a value in word 3, a KsCommandStatus at a fixed offset, or one 986-word status block
 * per group. CmdMutex is released on every path after it is taken, including timeouts and
 * exceptions.
 */
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Motion API
    /// </summary>
    public partial class Motion : IMotion
    {
        /// <summary>
        /// Disables a logical group
        /// </summary>
        public KsError DisableGroup(int Index)
        {
            // The running check comes first, so when the subsystem is down the call returns at
            // once without taking the lock or the mutex.
            if (_api.SubsystemIsRunning().Value != true)
                return KsError.errSubsystemNotRunning;

            // The lock serializes this process's threads on the buffer, and the CmdMutex wait then
            // covers the whole request and acknowledge exchange. If the mutex is not free within
            // 1000 ms, the call gives up with errLinkBusy and touches no memory.
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    // The command code goes into word 0 (bytes 0–3) as an unsigned 32-bit value;
                    // the other methods differ mainly in this code and the slots that follow.
                    Byte[] value = BitConverter.GetBytes((UInt32)0x30008);
                    // Clearing all APISMemSize bytes first makes every slot this command does not
                    // write read as zero, instead of holding arguments or results left by an
                    // earlier command.
                    Byte[] cmd = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(cmd, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    // Slots are 4-byte words, so word 2 starts at byte 8. Word 1 is not written
                    // here; the reply error code is read from it after the acknowledgement.
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The acknowledgement event is cleared before the request is raised, so a
                    // signal left over from an earlier exchange cannot end the wait below early.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // This waits up to 10 seconds for the acknowledgement. On timeout the mutex is
                    // released and errTimeout is returned without reading the buffer.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Word 1 (bytes 4–7) holds the result code. value is still the 4-byte array
                    // from GetBytes(Index), so the 4-byte read fills it exactly.
                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(value, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();


                    // The raw Int32 is cast straight to KsError, so any code found in word 1 is
                    // passed through unchanged, even one with no named member.
                    return (KsError)BitConverter.ToInt32(value, 0);
                }
                catch
                {
                    // Any exception after the mutex was taken ends here. The mutex is released so
                    // later commands can still acquire it, and the cause is reported only as
                    // errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sets a logical group's position offset
        /// </summary>
        public KsCommandStatus SetGroupPositionOffset(int Index, double[] Position, bool Relative, McCoordSystem CoordSystem, McExecutionMode ExecutionMode)
        {
            // A null Position is rejected before the subsystem check, so it gives errNullParameter
            // even when the subsystem is down. An empty array passes, sending a count of zero and
            // no coordinates.
            if (Position == null)
                return new KsCommandStatus(KsError.errNullParameter);

            if (_api.SubsystemIsRunning().Value != true)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                // This uses the same 1000 ms mutex wait as DisableGroup, but the failure is
                // wrapped in a KsCommandStatus because this method returns a status record.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    Byte[] value = BitConverter.GetBytes((UInt32)0x30009);
                    Byte[] cmd = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(cmd, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    // Word 3 carries Position.Length, the number of doubles written from word 21
                    // on.
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Position.Length);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    // The bool is sent as a full Int32 word: 1 when Relative is true, 0 otherwise.
                    _api.CmdMemory.Seek(4 * 4, System.IO.SeekOrigin.Begin);
                    int rel;
                    if (Relative == true)
                        rel = 1;
                    else
                        rel = 0;
                    value = BitConverter.GetBytes(rel);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    // Both enums are sent as their Int32 values, CoordSystem in word 5 and
                    // ExecutionMode in word 6.
                    _api.CmdMemory.Seek(5 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes((Int32)CoordSystem);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    _api.CmdMemory.Seek(6 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes((Int32)ExecutionMode);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    // Each double takes 8 bytes, or two words, so coordinate i starts at word 21 +
                    // 2i. Coordinate 0 is at byte 84, and coordinate 2 at word 25, byte 100. Words
                    // 7 to 20 are not written and stay zero from the clear.
                    for (int i = 0; i < Position.Length; ++i)
                    {
                        _api.CmdMemory.Seek((21 + 2 * i) * 4, System.IO.SeekOrigin.Begin);
                        value = BitConverter.GetBytes(Position[i]);
                        _api.CmdMemory.Write(value, 0, value.Length);
                    }

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // This is the same 10-second acknowledgement wait. On timeout no part of the
                    // reply is read.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(value, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // KsCommandStatus is parsed from the buffer starting at byte 28 (word 7), the
                    // first word after the request arguments. It is built before the mutex is
                    // released, while no other command can overwrite the buffer.
                    KsCommandStatus cs = new KsCommandStatus(_api.CmdMemory, 7 * 4);
                    _api.CmdMutex.ReleaseMutex();

                    return cs;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    // Exceptions, including ones thrown while parsing the status record, are
                    // reported as errFailed after the mutex is released.
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }


        /// <summary>
        /// Sends three scaling factors for one group and returns only the reply error code from
        /// word 1. Each factor is a double filling two words: velocity at word 3 (bytes 12–19),
        /// acceleration at word 5 (bytes 20–27) and jerk at word 7 (bytes 28–35). The factors are
        /// sent as given, with no range check here.
        /// </summary>
        public KsError SetGroupMotionProfileOverride(int Index, double VelocityFactor, double AccelerationFactor, double JerkFactor)
        {
            if (_api.SubsystemIsRunning().Value != true)
                return KsError.errSubsystemNotRunning;

            lock (_api.CmdMemory)
            {
                // This is the same 1000 ms busy check as the other commands; errLinkBusy means
                // another exchange held the mutex for the whole wait.
                if (!_api.CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try
                {
                    Byte[] value = BitConverter.GetBytes((UInt32)0x3000A);
                    Byte[] cmd = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(cmd, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(VelocityFactor);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    _api.CmdMemory.Seek(5 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(AccelerationFactor);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    _api.CmdMemory.Seek(7 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(JerkFactor);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    // The stream is left positioned at byte 0 before the request is raised, as in
                    // every command here.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // value is now the 8-byte array from the jerk factor. The read fills only its
                    // first 4 bytes, and ToInt32 uses only those.
                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(value, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();


                    return (KsError)BitConverter.ToInt32(value, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends only the command code and group index, and returns the KsCommandStatus found at
        /// word 3 (byte 12) after the acknowledgement. Unlike DisableGroup it does not read word 1
        /// separately; the status record is the whole result.
        /// </summary>
        public KsCommandStatus ResetGroup(int Index)
        {
            if (_api.SubsystemIsRunning().Value != true)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    Byte[] value = BitConverter.GetBytes((UInt32)0x3000B);
                    Byte[] cmd = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(cmd, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    // Words 3 onward are left zero from the clear, so the status read later at
                    // byte 12 comes only from what the subsystem writes there.
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The status is parsed from byte 12 while the mutex is still held; after
                    // ReleaseMutex another command could clear the buffer.
                    KsCommandStatus cs = new KsCommandStatus(_api.CmdMemory, 3 * 4);
                    _api.CmdMutex.ReleaseMutex();

                    return cs;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Requests status records for several groups in one exchange. A null Indexes gives
        /// errNullParameter and an empty array gives errWrongParameter, both before the subsystem
        /// check. On success Statuses[ii] is decoded from reply block ii, so the result has exactly
        /// Indexes.Length entries.
        /// </summary>
        public KsReturn<GroupStatus[]> GetGroupsStatus(int[] Indexes)
        {
            if (Indexes == null)
                return new KsReturn<GroupStatus[]>(KsError.errNullParameter);

            if (Indexes.Length == 0)
                return new KsReturn<GroupStatus[]>(KsError.errWrongParameter);

            if (_api.SubsystemIsRunning().Value != true)
                return new KsReturn<GroupStatus[]>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<GroupStatus[]>(KsError.errLinkBusy);

                try
                {
                    Byte[] value = BitConverter.GetBytes((UInt32)0x20041);
                    Byte[] cmd = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(cmd, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    // Word 2 holds the count and words 3 onward the indexes, one Int32 each. For
                    // Indexes {4, 7}, word 2 is 2, word 3 (byte 12) is 4 and word 4 (byte 16) is
                    // 7.
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Indexes.Length);
                    _api.CmdMemory.Write(value, 0, value.Length);

                    for (int i = 0; i < Indexes.Length; ++i)
                    {
                        _api.CmdMemory.Seek((3 + i) * 4, System.IO.SeekOrigin.Begin);
                        value = BitConverter.GetBytes(Indexes[i]);
                        _api.CmdMemory.Write(value, 0, value.Length);
                    }

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<GroupStatus[]>(KsError.errTimeout);
                    }

                    // Word 1 is checked before any status is decoded. Any code other than
                    // errNoError returns that error alone, with no status array.
                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    byte[] Error = new byte[4];
                    _api.CmdMemory.Read(Error, 0, 4);


                    if (BitConverter.ToInt32(Error, 0) != (int)KsError.errNoError)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<GroupStatus[]>((KsError)BitConverter.ToInt32(Error, 0));
                    }


                    // Group records start at word 260 and repeat every 986 words. The last field
                    // of a record, PathAccelerationSetValue, occupies record words 1244–1245, so
                    // 260 + 986 = 1246 is exactly where the next record's State word begins; for
                    // ii = 1 that is byte 4984.
                    GroupStatus[] Statuses = new GroupStatus[Indexes.Length];
                    for (int ii = 0; ii < Indexes.Length; ++ii)
                    {
                        int offset = ii * 986;
                        Statuses[ii] = new GroupStatus();

                        // State and MotionError take one word each at the start of the record.
                        // MotionError keeps only the first two bytes of its word, since ToUInt16
                        // reads only those.
                        _api.CmdMemory.Seek((260 + offset) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(value, 0, 4);
                        Statuses[ii].State = (GroupState)BitConverter.ToInt32(value, 0);

                        _api.CmdMemory.Seek((261 + offset) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(value, 0, 4);
                        Statuses[ii].MotionError = BitConverter.ToUInt16(value, 0);

                        // Every remaining field is a double, so the read buffer is widened to 8
                        // bytes. On the next group's pass the 4-byte State and MotionError reads
                        // refill only its first bytes, which is all ToInt32 and ToUInt16 use.
                        value = new byte[8];

                        // Arrays are laid out back to back, two words per element. The 64 Acs
                        // actual positions span words 262–389, so the 14 Mcs values start at 390
                        // and the 14 Pcs values at 418, ending at 445.
                        Statuses[ii].AcsPositionActualValue = new double[64];
                        for (int jj = 0; jj < 64; ++jj)
                        {
                            _api.CmdMemory.Seek((262 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].AcsPositionActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].McsPositionActualValue = new double[14];
                        for (int jj = 0; jj < 14; ++jj)
                        {
                            _api.CmdMemory.Seek((390 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].McsPositionActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].PcsPositionActualValue = new double[14];
                        for (int jj = 0; jj < 14; ++jj)
                        {
                            _api.CmdMemory.Seek((418 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].PcsPositionActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        // Set positions repeat the same 64/14/14 pattern from word 446: Acs
                        // through 573, Mcs from 574, and Pcs from 602 through 629.
                        Statuses[ii].AcsPositionSetValue = new double[64];
                        for (int jj = 0; jj < 64; ++jj)
                        {
                            _api.CmdMemory.Seek((446 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].AcsPositionSetValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].McsPositionSetValue = new double[14];
                        for (int jj = 0; jj < 14; ++jj)
                        {
                            _api.CmdMemory.Seek((574 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].McsPositionSetValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].PcsPositionSetValue = new double[14];
                        for (int jj = 0; jj < 14; ++jj)
                        {
                            _api.CmdMemory.Seek((602 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].PcsPositionSetValue[jj] = BitConverter.ToDouble(value, 0);
                        }


                        // From here the Mcs and Pcs arrays hold 6 elements instead of 14, so each
                        // spans 12 words. Actual velocities start at 630 (Acs), 758 (Mcs) and 770
                        // (Pcs), and set velocities at 782, 910 and 922.
                        Statuses[ii].AcsVelocityActualValue = new double[64];
                        for (int jj = 0; jj < 64; ++jj)
                        {
                            _api.CmdMemory.Seek((630 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].AcsVelocityActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].McsVelocityActualValue = new double[6];
                        for (int jj = 0; jj < 6; ++jj)
                        {
                            _api.CmdMemory.Seek((758 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].McsVelocityActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].PcsVelocityActualValue = new double[6];
                        for (int jj = 0; jj < 6; ++jj)
                        {
                            _api.CmdMemory.Seek((770 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].PcsVelocityActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].AcsVelocitySetValue = new double[64];
                        for (int jj = 0; jj < 64; ++jj)
                        {
                            _api.CmdMemory.Seek((782 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].AcsVelocitySetValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].McsVelocitySetValue = new double[6];
                        for (int jj = 0; jj < 6; ++jj)
                        {
                            _api.CmdMemory.Seek((910 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].McsVelocitySetValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].PcsVelocitySetValue = new double[6];
                        for (int jj = 0; jj < 6; ++jj)
                        {
                            _api.CmdMemory.Seek((922 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].PcsVelocitySetValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        // Accelerations follow the same 64/6/6 pattern: actual values at 934, 1062
                        // and 1074, and set values at 1086, 1214 and 1226. The last Pcs array ends
                        // at word 1237.
                        Statuses[ii].AcsAccelerationActualValue = new double[64];
                        for (int jj = 0; jj < 64; ++jj)
                        {
                            _api.CmdMemory.Seek((934 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].AcsAccelerationActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].McsAccelerationActualValue = new double[6];
                        for (int jj = 0; jj < 6; ++jj)
                        {
                            _api.CmdMemory.Seek((1062 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].McsAccelerationActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].PcsAccelerationActualValue = new double[6];
                        for (int jj = 0; jj < 6; ++jj)
                        {
                            _api.CmdMemory.Seek((1074 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].PcsAccelerationActualValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].AcsAccelerationSetValue = new double[64];
                        for (int jj = 0; jj < 64; ++jj)
                        {
                            _api.CmdMemory.Seek((1086 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].AcsAccelerationSetValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].McsAccelerationSetValue = new double[6];
                        for (int jj = 0; jj < 6; ++jj)
                        {
                            _api.CmdMemory.Seek((1214 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].McsAccelerationSetValue[jj] = BitConverter.ToDouble(value, 0);
                        }

                        Statuses[ii].PcsAccelerationSetValue = new double[6];
                        for (int jj = 0; jj < 6; ++jj)
                        {
                            _api.CmdMemory.Seek((1226 + jj * 2 + offset) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(value, 0, 8);
                            Statuses[ii].PcsAccelerationSetValue[jj] = BitConverter.ToDouble(value, 0);
                        }


                        // Four scalar path values, two words each, fill words 1238–1245 and close
                        // the 986-word block.
                        _api.CmdMemory.Seek((1238 + offset) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(value, 0, 8);
                        Statuses[ii].PathVelocityActualValue = BitConverter.ToDouble(value, 0);

                        _api.CmdMemory.Seek((1240 + offset) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(value, 0, 8);
                        Statuses[ii].PathVelocitySetValue = BitConverter.ToDouble(value, 0);

                        _api.CmdMemory.Seek((1242 + offset) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(value, 0, 8);
                        Statuses[ii].PathAccelerationActualValue = BitConverter.ToDouble(value, 0);

                        _api.CmdMemory.Seek((1244 + offset) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(value, 0, 8);
                        Statuses[ii].PathAccelerationSetValue = BitConverter.ToDouble(value, 0);
                    }

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    // Error can only be errNoError here, because other codes returned earlier; it
                    // is passed on with the filled array.
                    return new KsReturn<GroupStatus[]>((KsError)BitConverter.ToInt32(Error, 0), Statuses);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    // An exception while writing or decoding discards any partly filled statuses
                    // and returns errFailed after releasing the mutex.
                    return new KsReturn<GroupStatus[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Returns both the reply error code from word 1 and the group state from word 3. The state
        /// is decoded and returned whatever the error code says, so it is meaningful only when the
        /// code is errNoError.
        /// </summary>
        public KsReturn<GroupState> GetGroupState(int Index)
        {
            if (_api.SubsystemIsRunning().Value != true)
                return new KsReturn<GroupState>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<GroupState>(KsError.errLinkBusy);

                try
                {
                    Byte[] value = BitConverter.GetBytes((UInt32)0x3000C);
                    Byte[] cmd = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(cmd, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<GroupState>(KsError.errTimeout);
                    }

                    // The state read overwrites value, which still holds the 4 bytes from
                    // GetBytes(Index). Word 3 is read before word 1, but both come from the same
                    // acknowledged reply, so the order does not change the result.
                    _api.CmdMemory.Seek(3 * 4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(value, 0, 4);
                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    byte[] Error = new byte[4];
                    _api.CmdMemory.Read(Error, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);


                    _api.CmdMutex.ReleaseMutex();

                    // Both the error and the state are raw Int32 casts, so unknown codes pass
                    // through as unnamed enum values.
                    return new KsReturn<GroupState>((KsError)BitConverter.ToInt32(Error, 0), (GroupState)BitConverter.ToInt32(value, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<GroupState>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Uses the same exchange as GetGroupState with its own command code. Word 3 is cast to
        /// KsError and returned as the value, separate from the call's own error code in word 1. A
        /// call can therefore report errNoError as its result while the value holds the group's
        /// error.
        /// </summary>
        public KsReturn<KsError> GetGroupError(int Index)
        {
            if (_api.SubsystemIsRunning().Value != true)
                return new KsReturn<KsError>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<KsError>(KsError.errLinkBusy);

                try
                {
                    Byte[] value = BitConverter.GetBytes((UInt32)0x3000D);
                    Byte[] cmd = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(cmd, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    value = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(value, 0, value.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<KsError>(KsError.errTimeout);
                    }

                    // The value word is read before the call's error word, and both are copied out
                    // before the mutex is released.
                    _api.CmdMemory.Seek(3 * 4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(value, 0, 4);
                    _api.CmdMemory.Seek(1 * 4, SeekOrigin.Begin);
                    byte[] Error = new byte[4];
                    _api.CmdMemory.Read(Error, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);


                    _api.CmdMutex.ReleaseMutex();

                    // The first argument is the call's outcome and the second the group's error
                    // code, both passed through without checking.
                    return new KsReturn<KsError>((KsError)BitConverter.ToInt32(Error, 0), (KsError)BitConverter.ToInt32(value, 0));
                }
                catch
                {
                    // Exceptions end here with errFailed and no group error value, after the mutex
                    // is released.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<KsError>(KsError.errFailed);
                }
            }
        }
    }
}
