/*
 * Sends gearing and touch-probe commands to the KSM side through a shared memory block and copies
 * its reply into the caller's ref parameters. Every method runs the same exchange while holding
 * MemoryLock and hAPIMutex. It zeroes APISMemSize bytes at APIOffset, writes a command ID at
 * APIOffset, packs its inputs at fixed offsets from APIOffset + 8, resets hAPIAckEvt, sets
 * hAPICmdEvt and waits up to 10 seconds for the acknowledgement. Only after that wait succeeds
 * does it read status fields from higher offsets in the same block. QueueIndex in the two gear-in
 * methods uses one slot for both its input and its reply. Failures detected here are returned as
 * Error = true with ErrorID 3 (link check failed), 4 (mutex wait failed or an exception in the
 * try) or 10 (no acknowledgement in time).
 */
using System;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class PLCopen : IPLCopen
        {
            /// <summary>
            /// Writes command 207 with its inputs from +8 through +63 and reads six reply values
            /// from +64 through +87, so the request and reply areas meet at +64 without
            /// overlapping.
            /// </summary>
            public void GearIn(int Master, int Slave, ref int QueueIndex, bool ContinuousUpdate, int RatioNumerator,
                UInt32 RatioDenominator, MC_Source MasterValueSource, double Acceleration, double Deceleration, double jerk,
                MC_BufferMode BufferMode, ref bool InGear, ref bool Busy, ref bool Active,
                ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
            {
                // InGear is cleared before any check, so an early return on a link or mutex
                // failure never leaves a true from an earlier call; Busy, Active and
                // CommandAborted are not touched on those paths and keep whatever the caller
                // passed in.
                InGear = false;

                // The lock is held for the whole write, signal and read sequence, so no other call
                // taking MemoryLock can move the stream position or overwrite the block between
                // this method's writes and its reads.
                lock (MemoryLock)
                {
                    // ErrorID 3 is returned before the mutex is requested, so this path has
                    // nothing to release.
                    if (!CheckLinkStatus()) { Error = true; ErrorID = 3; return; }

                    // Waits at most 1000 ms; on timeout nothing has been written and the mutex is
                    // not owned, which is why this path returns without calling ReleaseMutex.
                    if (!hAPIMutex.WaitOne(1000)) { Error = true; ErrorID = 4; return; }

                    try
                    {
                        // construct and write command data to KSM
                        byte[] cmd = BitConverter.GetBytes(207);
                        // uint32Array and uint64Array are scratch buffers replaced by each
                        // GetBytes call; the reads after the acknowledgement reuse whichever array
                        // was assigned last.
                        byte[] uint32Array = new byte[4];
                        byte[] uint64Array = new byte[8];
                        // One zeroed buffer covering the whole API area, written once to wipe it
                        // before the request is built.
                        byte[] zeroWrite = new byte[APISMemSize];

                        // clear any existng API return data
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Zeroing first makes every byte this command does not write read as 0.
                        // That includes the four bytes between the command ID and +8 and any reply
                        // left by a previous command, so a status the KSM side leaves unset
                        // decodes as false.
                        KSMSharedMem.Write(zeroWrite, 0, APISMemSize);
                        // Rewinds so the command ID is written at APIOffset itself rather than
                        // after the zeroed area.
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // write command ID
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        // Write Axis ID of master node
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        // Each int is written as the bytes BitConverter produces in this machine's
                        // byte order, so both sides of the shared block must use the same order.
                        uint32Array = BitConverter.GetBytes(Master);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Axis ID of slave node
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(Slave);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write API Queue Index input value
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // QueueIndex goes out at +16 and the reply is read back from the same
                        // offset. The caller's value is replaced by whatever the KSM side leaves
                        // there, which is 0 if it writes nothing because the block was zeroed.
                        uint32Array = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write ContinuousUpdate value
                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(ContinuousUpdate);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write gear ratio numerator input value
                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(RatioNumerator);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write gear ratio denominator input value
                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        // RatioDenominator is unsigned, so a value above int.MaxValue keeps its
                        // bit pattern in the 4-byte slot instead of being rejected.
                        uint32Array = BitConverter.GetBytes(RatioDenominator);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Master Value Source
                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        // The enum is cast to int so the slot carries its numeric value; for
                        // example, a member with value 1 becomes 01 00 00 00 on a little-endian
                        // machine.
                        uint32Array = BitConverter.GetBytes((int)MasterValueSource);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Acceleration value
                        KSMSharedMem.Seek(APIOffset + 36, System.IO.SeekOrigin.Begin);
                        // The doubles at +36, +44 and +52 take 8 bytes each and are packed end to
                        // end with no padding, which is why BufferMode follows at +60.
                        uint64Array = BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Deceleration value
                        KSMSharedMem.Seek(APIOffset + 44, System.IO.SeekOrigin.Begin);
                        uint64Array = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Jerk value
                        KSMSharedMem.Seek(APIOffset + 52, System.IO.SeekOrigin.Begin);
                        uint64Array = BitConverter.GetBytes(jerk);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Buffer Mode
                        KSMSharedMem.Seek(APIOffset + 60, System.IO.SeekOrigin.Begin);
                        // BufferMode fills +60 to +63, so the request area ends exactly where the
                        // reply area at +64 begins.
                        uint32Array = BitConverter.GetBytes((int)BufferMode);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // begin read from offset 
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // signal API command event to KSM
                        hAPIAckEvt.Reset();
                        // Resetting the acknowledgement before raising the command event clears a
                        // signal left from an earlier exchange, so the wait below returns only for
                        // this command.
                        hAPICmdEvt.Set();

                        // wait for ACK from KSM
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On the 10 second timeout no reply is read, so QueueIndex and the
                            // other status parameters keep their earlier values; only Error and
                            // ErrorID report the failure.
                            Error = true;
                            ErrorID = 10;
                            // The mutex is released here because this path returns before the
                            // release at the end of the try.
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // read and set return queue index value
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // uint32Array was last set from the BufferMode int, so it is 4 bytes long
                        // and matches the read length.
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        QueueIndex = BitConverter.ToInt32(uint32Array, 0);

                        // read and set return InGear state
                        KSMSharedMem.Seek(APIOffset + 64, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // Only a stored value of exactly 1 counts as true; a stored 2 or -1
                        // decodes as false.
                        InGear = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return busy state
                        KSMSharedMem.Seek(APIOffset + 68, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        Busy = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return active state
                        KSMSharedMem.Seek(APIOffset + 72, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        Active = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return aborted state
                        KSMSharedMem.Seek(APIOffset + 76, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        CommandAborted = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return error state
                        KSMSharedMem.Seek(APIOffset + 80, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // Error is overwritten by the KSM side's value, so a successful exchange
                        // clears an Error of true that the caller passed in.
                        Error = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return error id value
                        KSMSharedMem.Seek(APIOffset + 84, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // The cast keeps only the low 16 bits; for example, a stored 65539 is
                        // returned as 3.
                        ErrorID = (ushort)BitConverter.ToInt32(uint32Array, 0);

                        // Leaves the stream at APIOffset once the exchange completes, matching the
                        // position the other paths start from.
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // The mutex is released only after every reply field is copied, so no
                        // other exchange can zero the block while it is being read.
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Any exception inside the try, such as from a Seek, Read or Write on the
                        // shared stream, is reported as ErrorID 4, the same code as a mutex
                        // timeout.
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Writes command 208 with a single int input at +8 and reads four reply values from
            /// +12 through +27.
            /// </summary>
            public void GearOut(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
            {
                // Done is cleared before the checks so an early failure never reports a stale
                // completion; Busy is not reset on those paths.
                Done = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus()) { Error = true; ErrorID = 3; return; }

                    if (!hAPIMutex.WaitOne(1000)) { Error = true; ErrorID = 4; return; }

                    try
                    {
                        // construct and write command data to KSM
                        byte[] cmd = BitConverter.GetBytes(208);
                        byte[] uint32Array = new byte[4];
                        // The whole API area is wiped even though this command writes only one
                        // input, so reply slots from a previous longer command cannot be mistaken
                        // for this reply.
                        byte[] zeroWrite = new byte[APISMemSize];

                        // clear any existng API return data
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroWrite, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // write command ID
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        // Write Index input value
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        // Index is the only input, so the reply area starts right after it at +12.
                        uint32Array = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // begin read from offset 
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // signal API command event to KSM
                        hAPIAckEvt.Reset();
                        // Same handshake as GearIn: the acknowledgement is reset before the
                        // command event is raised so a leftover signal cannot end the wait early.
                        hAPICmdEvt.Set();

                        // wait for ACK from KSM
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On timeout Done stays false from its reset above, and Busy keeps its
                            // earlier value.
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // read and set return Done state
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // Done, Busy and Error are each true only when the stored value is exactly
                        // 1.
                        Done = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return busy state
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        Busy = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return error state
                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // The KSM side's Error value replaces the caller's, so a successful
                        // exchange can clear a previous error flag.
                        Error = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return error id value
                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // The cast keeps the low 16 bits of the stored int.
                        ErrorID = (ushort)BitConverter.ToInt32(uint32Array, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Released only after all four reply fields are read.
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Exceptions inside the try map to ErrorID 4, the same code as a mutex
                        // timeout.
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Writes command 209 with inputs from +8 through +95 and reads seven reply values from
            /// +96 through +123.
            /// </summary>
            public void GearInPos(int Master, int Slave, ref int QueueIndex, int RatioNumerator, UInt32 RatioDenominator,
                MC_Source MasterValueSource, double MasterSyncPosition, double SlaveSyncPosition, MC_SyncMode SyncMode,
                double MasterStartPosition, double Velocity, double Acceleration, double Deceleration, double Jerk,
                MC_BufferMode BufferMode, ref bool StartSync, ref bool InSync, ref bool Busy, ref bool Active,
                ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
            {
                // StartSync and InSync are both cleared before any check so a failed call never
                // reports stale synchronisation; Busy, Active and CommandAborted are left as
                // passed in on the early paths.
                StartSync = false;
                InSync = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus()) { Error = true; ErrorID = 3; return; }

                    if (!hAPIMutex.WaitOne(1000)) { Error = true; ErrorID = 4; return; }

                    try
                    {
                        // construct and write command data to KSM
                        byte[] cmd = BitConverter.GetBytes(209);
                        byte[] uint32Array = new byte[4];
                        byte[] uint64Array = new byte[8];
                        // Zeroing the whole area also clears the bytes between the command ID and
                        // +8 and any reply left by an earlier command.
                        byte[] zeroWrite = new byte[APISMemSize];

                        // clear any existng API return data
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroWrite, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // write command ID
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        // Write Axis ID of master node
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(Master);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Axis ID of slave node
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(Slave);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write API Queue Index input value
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // As in GearIn, QueueIndex uses +16 for both input and reply.
                        uint32Array = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write gear ratio numerator input value
                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        // This command has no ContinuousUpdate slot, so the ratio starts at +20
                        // and every later field sits at a different offset than in GearIn.
                        uint32Array = BitConverter.GetBytes(RatioNumerator);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write gear ratio denominator input value
                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(RatioDenominator);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Master Value Source
                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes((int)MasterValueSource);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write MasterSyncPosition value
                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        // The sync positions are 8-byte doubles at +32 and +40, filling +32
                        // through +47.
                        uint64Array = BitConverter.GetBytes(MasterSyncPosition);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write SlaveSyncPosition value
                        KSMSharedMem.Seek(APIOffset + 40, System.IO.SeekOrigin.Begin);
                        uint64Array = BitConverter.GetBytes(SlaveSyncPosition);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Sync Mode
                        KSMSharedMem.Seek(APIOffset + 48, System.IO.SeekOrigin.Begin);
                        // SyncMode takes the 4-byte slot at +48 between the doubles, which moves
                        // MasterStartPosition to +52 and keeps the following doubles packed
                        // without alignment.
                        uint32Array = BitConverter.GetBytes((int)SyncMode);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write MasterStartPosition value
                        KSMSharedMem.Seek(APIOffset + 52, System.IO.SeekOrigin.Begin);
                        uint64Array = BitConverter.GetBytes(MasterStartPosition);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Velocity value
                        KSMSharedMem.Seek(APIOffset + 60, System.IO.SeekOrigin.Begin);
                        // Velocity, Acceleration, Deceleration and Jerk follow at 8-byte steps:
                        // +60, +68, +76 and +84.
                        uint64Array = BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Acceleration value
                        KSMSharedMem.Seek(APIOffset + 68, System.IO.SeekOrigin.Begin);
                        uint64Array = BitConverter.GetBytes(Acceleration);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Deceleration value
                        KSMSharedMem.Seek(APIOffset + 76, System.IO.SeekOrigin.Begin);
                        uint64Array = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Jerk value
                        KSMSharedMem.Seek(APIOffset + 84, System.IO.SeekOrigin.Begin);
                        uint64Array = BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write Buffer Mode
                        KSMSharedMem.Seek(APIOffset + 92, System.IO.SeekOrigin.Begin);
                        // BufferMode fills +92 to +95, ending exactly where the reply area begins
                        // at +96.
                        uint32Array = BitConverter.GetBytes((int)BufferMode);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // begin read from offset 
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // signal API command event to KSM
                        hAPIAckEvt.Reset();
                        // The acknowledgement is reset before the command is signalled so only
                        // this command's acknowledgement ends the wait.
                        hAPICmdEvt.Set();

                        // wait for ACK from KSM
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On timeout StartSync and InSync stay false from their resets, and
                            // QueueIndex is not updated.
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // read and set return queue index value
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // uint32Array was last set from the BufferMode int, so it is 4 bytes and
                        // matches the read length.
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        QueueIndex = BitConverter.ToInt32(uint32Array, 0);

                        // read and set return StartSync state
                        KSMSharedMem.Seek(APIOffset + 96, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // Each flag is true only when its stored value is exactly 1.
                        StartSync = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return InSync state
                        KSMSharedMem.Seek(APIOffset + 100, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        InSync = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return busy state
                        KSMSharedMem.Seek(APIOffset + 104, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        Busy = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return active state
                        KSMSharedMem.Seek(APIOffset + 108, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        Active = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return aborted state
                        KSMSharedMem.Seek(APIOffset + 112, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        CommandAborted = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return error state
                        KSMSharedMem.Seek(APIOffset + 116, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // The KSM side's Error value replaces whatever the caller passed in.
                        Error = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return error id value
                        KSMSharedMem.Seek(APIOffset + 120, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // The cast keeps the low 16 bits of the stored int; a stored 65536 becomes
                        // 0.
                        ErrorID = (ushort)BitConverter.ToInt32(uint32Array, 0);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Released after all reply fields are copied.
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Any exception inside the try becomes ErrorID 4, the same code as a mutex
                        // timeout.
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Writes command 213 with inputs from +8 through +63, including the fields of
            /// TriggerInput, and reads five status values plus an 8-byte recorded position from +64
            /// through +91.
            /// </summary>
            public void TouchProbe(int Index, bool Execute, MC_ProbeTrigger TriggerInput, bool WindowOnly,
                double FirstPosition, double LastPosition, ref bool Done, ref bool Busy,
                ref bool CommandAborted, ref bool Error, ref ushort ErrorID, ref double RecordedPosition)
            {
                // Done is cleared before the checks; RecordedPosition is not touched on the early
                // failure paths and keeps the caller's value.
                Done = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus()) { Error = true; ErrorID = 3; return; }

                    if (!hAPIMutex.WaitOne(1000)) { Error = true; ErrorID = 4; return; }

                    try
                    {
                        // construct and write command data to KSM
                        byte[] cmd = BitConverter.GetBytes(213);
                        byte[] uint32Array = new byte[4];
                        byte[] uint64Array = new byte[8];
                        byte[] zeroWrite = new byte[APISMemSize];

                        // clear any existng API return data
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroWrite, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // write command ID
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        // Write Axis ID
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write execute command flag
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // Each bool is turned into the int 1 or 0 before conversion, so every flag
                        // fills a full 4-byte slot and the following offsets stay 4 apart.
                        uint32Array = BitConverter.GetBytes(Execute == true ? 1 : 0);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Touch Probe ID of TriggerInput
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // The next field starts 4 bytes later, so the TouchProbeID slot assumes a
                        // 4-byte value.
                        uint32Array = BitConverter.GetBytes(TriggerInput.TouchProbeID);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Software value of TriggerInput
                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(TriggerInput.Software == true ? 1 : 0);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Edge value of TriggerInput
                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(TriggerInput.Edge == true ? 1 : 0);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write IndexPulse value of TriggerInput
                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(TriggerInput.IndexPulse == true ? 1 : 0);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Axis value of TriggerInput
                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(TriggerInput.Axis == true ? 1 : 0);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Index value of TriggerInput
                        KSMSharedMem.Seek(APIOffset + 36, System.IO.SeekOrigin.Begin);
                        // Index and Offset are written as their own types into slots 4 bytes apart
                        // at +36 and +40.
                        uint32Array = BitConverter.GetBytes(TriggerInput.Index);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write Offset value of TriggerInput
                        KSMSharedMem.Seek(APIOffset + 40, System.IO.SeekOrigin.Begin);
                        uint32Array = BitConverter.GetBytes(TriggerInput.Offset);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write WindowOnly input value
                        KSMSharedMem.Seek(APIOffset + 44, System.IO.SeekOrigin.Begin);
                        // WindowOnly is written as an int, which also leaves uint32Array 4 bytes
                        // long for the reply reads.
                        uint32Array = BitConverter.GetBytes(WindowOnly == true ? 1 : 0);
                        KSMSharedMem.Write(uint32Array, 0, uint32Array.Length);

                        // Write FirstPosition input value
                        KSMSharedMem.Seek(APIOffset + 48, System.IO.SeekOrigin.Begin);
                        // FirstPosition and LastPosition are 8-byte doubles at +48 and +56, ending
                        // exactly at +64 where the reply area starts.
                        uint64Array = BitConverter.GetBytes(FirstPosition);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // Write LastPosition input value
                        KSMSharedMem.Seek(APIOffset + 56, System.IO.SeekOrigin.Begin);
                        uint64Array = BitConverter.GetBytes(LastPosition);
                        KSMSharedMem.Write(uint64Array, 0, uint64Array.Length);

                        // begin read from offset 
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // signal API cmd event to KSM
                        hAPIAckEvt.Reset();
                        // Same handshake as the other commands: the acknowledgement is reset
                        // before the command event is raised.
                        hAPICmdEvt.Set();

                        // wait for ACK from KSM
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On timeout RecordedPosition and the status flags are not read, so
                            // they keep their earlier values.
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // read and set return Done state
                        KSMSharedMem.Seek(APIOffset + 64, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // Only a stored 1 sets Done; any other value, including the 0 left by the
                        // zeroing, reads as false.
                        Done = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return busy state
                        KSMSharedMem.Seek(APIOffset + 68, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        Busy = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return aborted state
                        KSMSharedMem.Seek(APIOffset + 72, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        CommandAborted = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return error state
                        KSMSharedMem.Seek(APIOffset + 76, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // Error is replaced by the KSM side's value after a successful exchange.
                        Error = BitConverter.ToInt32(uint32Array, 0) == 1 ? true : false;

                        // read and set return error id value
                        KSMSharedMem.Seek(APIOffset + 80, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(uint32Array, 0, 4);
                        // The cast keeps the low 16 bits of the stored int.
                        ErrorID = (ushort)BitConverter.ToInt32(uint32Array, 0);

                        // read and set return RecordedPosition value
                        KSMSharedMem.Seek(APIOffset + 84, System.IO.SeekOrigin.Begin);
                        // RecordedPosition is read as 8 bytes from +84 to +91 into uint64Array,
                        // which was last set from LastPosition and is therefore 8 bytes.
                        KSMSharedMem.Read(uint64Array, 0, 8);
                        RecordedPosition = BitConverter.ToDouble(uint64Array, 0);

                        // Leaves the stream at APIOffset for the next exchange.
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Exceptions inside the try are reported as ErrorID 4, and the mutex is
                        // released before returning.
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
        }
    }
}
