/*
 * Marshals batch command-status queries, command aborts, and Aoe object reads and writes into the
 * shared block CmdMemory, then waits for the other side to answer. Each public entry point checks
 * that the subsystem is running and takes the CmdMemory lock and CmdMutex. It then zeroes the
 * APISMemSize-byte block, writes the function id at offset 0 and the arguments at fixed offsets,
 * resets CmdAckEvt, signals CmdReqEvt and waits up to 10 s for the acknowledgement. Replies are
 * decoded from fixed offsets of the same block. The typed AbortCommand overloads share
 * AbortCommandInternal, which relies on AbortCommandBase for the request and reply fields and
 * takes a per-type decoder for the returned bytes. Failures come back as error statuses or codes,
 * not as exceptions.
 */
using System;
using System.IO;
using System.Text;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api : IApi
    {
        /// <summary>
        /// Delegates to GetCommandStatusInternal with two functions: one turns an error code into a
        /// failed status of the same type, and one builds the description from the raw value bytes.
        /// </summary>
        public KsCommandStatus<SdoObjectDescription> GetCommandStatus(KsCommandStatus<SdoObjectDescription> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<SdoObjectDescription>, e => new SdoObjectDescription(e));
        }
        
        /// <summary>
        /// Same pattern as the object-description overload, with the decoder building an
        /// SdoEntryDescription instead.
        /// </summary>
        public KsCommandStatus<SdoEntryDescription> GetCommandStatus(KsCommandStatus<SdoEntryDescription> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<SdoEntryDescription>, e => new SdoEntryDescription(e));
        }

        /// <summary>
        /// Sends the statuses of several commands in one request and returns refreshed copies of
        /// those marked Busy. Entries that are not Busy come back as the same objects that were
        /// passed in. The result wraps the error code from offset 4 and, on success, an array in
        /// the same order as Statuses.
        /// </summary>
        public KsReturn<KsCommandStatus<byte[]>[]> GetCommandsStatus(KsCommandStatus<byte[]>[] Statuses)
        {
            // The running check happens before any lock, so a stopped subsystem never waits on the
            // mutex.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errSubsystemNotRunning);
            }

            // The monitor on CmdMemory serializes callers in this process. CmdMutex is then
            // awaited for at most 1000 ms, and errLinkBusy is returned if it is not obtained.
            // Because the mutex is acquired outside the try, the returns below release it first.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errLinkBusy);
                }

                try
                {
                    //Check parameters
                    if (Statuses == null)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errNullParameter);
                    }

                    // An empty array is treated as a parameter error rather than producing an
                    // empty result.
                    if (Statuses.Length == 0)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errWrongParameter);
                    }

                    var cmd_id = BitConverter.GetBytes((Int32)KsFunctions.fctGetCommandsStatus);
                    // Zeroing the whole block first means any field not written below reads as
                    // zero on the other side, and no bytes from a previous command survive.
                    var arr = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(arr, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd_id, 0, cmd_id.Length);

                    // The entry count belongs at offset 8. The first pass of the loop writes it
                    // there, because the stream is positioned at 8 when the loop starts.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var buf = BitConverter.GetBytes(Statuses.Length);

                    //Write the specifics
                    for (var i = 0; i < Statuses.Length; i++)
                    {
                        CmdMemory.Write(buf, 0, buf.Length);

                        // Each status occupies a block of 14 four-byte words starting at word 3,
                        // that is byte 12 + 56*i. The 8-byte handle fills words 3 and 4. For i = 1
                        // the handle lands at 68 and ValueLength at (7 + 14) * 4 = 84.
                        CmdMemory.Seek((3 + 14 * i) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes(Statuses[i].Handle);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((7 + 14 * i) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes(Statuses[i].ValueLength);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((8 + 14 * i) * 4, SeekOrigin.Begin);
                        // Booleans travel as 32-bit integers, 1 for true and 0 for false.
                        var Done = 0;
                        if (Statuses[i].Done) { Done = 1; }
                        buf = BitConverter.GetBytes(Done);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((9 + 14 * i) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes(Statuses[i].InSyncLatch);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((10 + 14 * i) * 4, SeekOrigin.Begin);
                        var InVelocity = 0;
                        if (Statuses[i].InVelocity) { InVelocity = 1; }
                        buf = BitConverter.GetBytes(InVelocity);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((11 + 14 * i) * 4, SeekOrigin.Begin);
                        var Busy = 0;
                        if (Statuses[i].Busy) { Busy = 1; }
                        buf = BitConverter.GetBytes(Busy);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((12 + 14 * i) * 4, SeekOrigin.Begin);
                        var Active = 0;
                        if (Statuses[i].Active) { Active = 1; }
                        buf = BitConverter.GetBytes(Active);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((13 + 14 * i) * 4, SeekOrigin.Begin);
                        var InterruptedLt = 0;
                        if (Statuses[i].CommandAborted) { InterruptedLt = 1; }
                        buf = BitConverter.GetBytes(InterruptedLt);
                        CmdMemory.Write(buf, 0, buf.Length);

                        // ErrorId is the last word of each block, at byte 60 + 56*i; for i = 1
                        // that is 116.
                        CmdMemory.Seek((14 + 14 * i) * 4, SeekOrigin.Begin);
                        var Error = 0;
                        if (Statuses[i].Error) { Error = 1; }
                        buf = BitConverter.GetBytes(Error);
                        CmdMemory.Write(buf, 0, buf.Length);

                        CmdMemory.Seek((15 + 14 * i) * 4, SeekOrigin.Begin);
                        buf = BitConverter.GetBytes((Int32)Statuses[i].ErrorId);
                        CmdMemory.Write(buf, 0, buf.Length);
                    }

                    // The stream is rewound, and the acknowledgement is reset before the request
                    // is raised. This order keeps an acknowledgement left over from an earlier
                    // command from being taken as the answer to this one.
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    //Time out to wait for (in the IRQ)
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // On timeout nothing is read back, and the caller's statuses keep their
                        // previous field values.
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errTimeout);
                    }

                    // The overall result code is at offset 4. buf still holds the 4-byte array
                    // from the loop, which is large enough for this read. Any non-zero code ends
                    // the call with that error and no results.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(buf, 0, 4);
                    var err = (KsError)BitConverter.ToInt32(buf, 0);
                    if (err != KsError.errNoError)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<KsCommandStatus<byte[]>[]>(err);
                    }

                    var Results = new KsCommandStatus<byte[]>[Statuses.Length];
                    for (var i = 0; i < Statuses.Length; i++)
                    {
                        // Only entries the caller marked Busy are rebuilt. Each one is constructed
                        // from CmdMemory at the same block offset its request was written to.
                        if (Statuses[i].Busy)
                        {
                            Results[i] = new KsCommandStatus<byte[]>(CmdMemory, (3 + 14 * i) * 4);
                        }
                        else
                        {
                            Results[i] = Statuses[i];
                        }
                    }

                    for (var i = 0; i < Statuses.Length; i++)
                    {
                        if (Statuses[i].Busy)
                        {
                            // For handle 6 no data bytes are read. Value becomes the 4 bytes of
                            // the returned ValueLength, and ValueLength is set to 4.
                            if (Results[i].Handle == 6)
                            {
                                Results[i].Value = BitConverter.GetBytes(Results[i].ValueLength);
                                Results[i].ValueLength = 4;
                            }
                            else if (Results[i].Done && Results[i].ValueLength > 0 && Statuses[i].Busy && (Results[i].Handle >> 56) != 0)
                            {
                                // Data is copied only for finished commands with a positive length
                                // whose handle has a non-zero top byte. It comes from a per-entry
                                // 8-byte slot after all status blocks, at word 3 + 14*N + 2*i.
                                // With N = 2 and i = 1 that is (3 + 28 + 2) * 4 = 132.
                                Results[i].Value = new byte[Results[i].ValueLength];
                                CmdMemory.Seek((3 + 14 * Statuses.Length + 2 * i) * 4, SeekOrigin.Begin);
                                CmdMemory.Read(Results[i].Value, 0, Results[i].ValueLength);
                            }
                        }
                    }
                    // err is errNoError at this point, so the result carries success together with
                    // the array.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<KsCommandStatus<byte[]>[]>(err, Results);
                }
                catch
                {
                    // Any exception while marshalling is reported as errFailed. The mutex is
                    // released here because it was acquired outside the try.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Writes one abort request for Status, waits for the acknowledgement and copies the
        /// returned fields back into Status. It takes no lock itself, so callers must already hold
        /// the CmdMemory lock and CmdMutex. It reports problems through Status.SetError rather than
        /// a return value. A status that is not Busy is rejected with errWrongParameter before the
        /// shared memory is touched.
        /// </summary>
        private void AbortCommandBase(KsCommandStatus Status)
        {
            if (!Status.Busy)
            {
                Status.SetError(KsError.errWrongParameter);
                return;
            }

            var cmd_id = BitConverter.GetBytes((Int32)KsFunctions.fctAbortCommand);
            var arr = new byte[APISMemSize];

            CmdMemory.Seek(0, SeekOrigin.Begin);
            CmdMemory.Write(arr, 0, APISMemSize);

            CmdMemory.Seek(0, SeekOrigin.Begin);
            CmdMemory.Write(cmd_id, 0, cmd_id.Length);

            // The request mirrors one status block: the handle at 8, ValueLength at 24, one 32-bit
            // word per flag from 28 to 52, and ErrorId at 56. Bytes 16 to 23 stay zero from the
            // clearing above.
            var buf = BitConverter.GetBytes(Status.Handle);
            CmdMemory.Seek(8, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            buf = BitConverter.GetBytes(Status.ValueLength);
            CmdMemory.Seek(24, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            var Done = 0;
            if (Status.Done) { Done = 1; }
            buf = BitConverter.GetBytes(Done);
            CmdMemory.Seek(28, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            var InSync = 0;
            if (Status.InSync) { InSync = 1; }
            buf = BitConverter.GetBytes(InSync);
            CmdMemory.Seek(32, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            var InVelocity = 0;
            if (Status.InVelocity) { InVelocity = 1; }
            buf = BitConverter.GetBytes(InVelocity);
            CmdMemory.Seek(36, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            var Busy = 0;
            if (Status.Busy) { Busy = 1; }
            buf = BitConverter.GetBytes(Busy);
            CmdMemory.Seek(40, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            var Active = 0;
            if (Status.Active) { Active = 1; }
            buf = BitConverter.GetBytes(Active);
            CmdMemory.Seek(44, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            var InterruptedLt = 0;
            if (Status.CommandAborted) { InterruptedLt = 1; }
            buf = BitConverter.GetBytes(InterruptedLt);
            CmdMemory.Seek(48, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            var Error = 0;
            if (Status.Error) { Error = 1; }
            buf = BitConverter.GetBytes(Error);
            CmdMemory.Seek(52, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            buf = BitConverter.GetBytes((Int32)Status.ErrorId);
            CmdMemory.Seek(56, SeekOrigin.Begin);
            CmdMemory.Write(buf, 0, buf.Length);

            CmdMemory.Seek(0, SeekOrigin.Begin);
            CmdAckEvt.Reset();
            CmdReqEvt.Set();

            //Time out to wait for (in the IRQ)
            if (!CmdAckEvt.WaitOne(10000))
            {
                // On timeout the error is recorded in Status instead of being thrown; the caller
                // releases the mutex.
                Status.SetError(KsError.errTimeout);
                return;
            }

            // An 8-byte buffer is needed for the handle. The later 4-byte reads reuse it and
            // decode only its first four bytes.
            buf = new byte[8];
            // Each reply field sits 56 bytes after its request field: the handle at 64,
            // ValueLength at 80, flags from 84 to 108 and ErrorId at 112. Status therefore ends up
            // holding the values returned for the aborted command.
            CmdMemory.Seek(64, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 8);
            Status.Handle = BitConverter.ToUInt64(buf, 0);

            CmdMemory.Seek(80, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            Status.ValueLength = BitConverter.ToInt32(buf, 0);

            CmdMemory.Seek(84, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            // A flag is true only when its word equals exactly 1; any other non-zero value reads
            // as false.
            Status.Done = BitConverter.ToInt32(buf, 0) == 1;

            CmdMemory.Seek(88, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            Status.InSync = BitConverter.ToInt32(buf, 0) == 1;

            CmdMemory.Seek(92, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            Status.InVelocity = BitConverter.ToInt32(buf, 0) == 1;

            CmdMemory.Seek(96, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            Status.Busy = BitConverter.ToInt32(buf, 0) == 1;

            CmdMemory.Seek(100, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            Status.Active = BitConverter.ToInt32(buf, 0) == 1;

            CmdMemory.Seek(104, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            Status.CommandAborted = BitConverter.ToInt32(buf, 0) == 1;

            CmdMemory.Seek(108, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            Status.Error = BitConverter.ToInt32(buf, 0) == 1;

            CmdMemory.Seek(112, SeekOrigin.Begin);
            CmdMemory.Read(buf, 0, 4);
            Status.ErrorId = (KsError)BitConverter.ToInt32(buf, 0);
        }

        /// <summary>
        /// Shared body of the typed AbortCommand overloads. createStatus turns an error code into a
        /// failed status of the caller's type, and getValue converts the raw returned bytes into T.
        /// On success the same Status object is returned, updated in place by AbortCommandBase and
        /// possibly given a Value.
        /// </summary>
        private KsCommandStatus<T> AbortCommandInternal<T>(KsCommandStatus<T> Status, Func<KsError, KsCommandStatus<T>> createStatus, Func<byte[], T> getValue)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return createStatus(KsError.errSubsystemNotRunning);
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return createStatus(KsError.errLinkBusy);
                }

                try
                {
                    // The null check runs after the mutex is taken, so it must release the mutex
                    // before returning.
                    if (Status == null)
                    {
                        CmdMutex.ReleaseMutex();
                        return createStatus(KsError.errNullParameter);
                    }

                    // Any error AbortCommandBase records, such as a timeout or a non-busy status,
                    // stays on Status, and the method still falls through and returns it.
                    AbortCommandBase(Status);

                    // For handle 6 nothing is read from the data area. A byte[] status gets the
                    // four bytes of ValueLength, an int status gets ValueLength itself, and both
                    // end with ValueLength 4; other types keep their Value. Convert.ChangeType
                    // passes a byte[] through because the value already has the target type.
                    if (Status.Handle == 6)
                    {
                        if (Status.GetType() == typeof(KsCommandStatus<byte[]>))
                        {
                            Status.Value = (T)Convert.ChangeType(BitConverter.GetBytes(Status.ValueLength), typeof(T));
                            Status.ValueLength = 4;
                        }
                        else if (Status.GetType() == typeof(KsCommandStatus<int>))
                        {
                            Status.Value = (T)Convert.ChangeType(Status.ValueLength, typeof(T));
                            Status.ValueLength = 4;
                        }
                    }
                    else if (Status.Done && (Status.Handle >> 56) != 0 && Status.ValueLength > 0)
                    {
                        // Returned data starts at offset 120, just after the reply fields. It is
                        // read only for a finished command with a positive length and a non-zero
                        // top byte in its handle, and exactly ValueLength bytes are passed to
                        // getValue.
                        var buf = new byte[Status.ValueLength];
                        CmdMemory.Seek(120, SeekOrigin.Begin);
                        CmdMemory.Read(buf, 0, Status.ValueLength);

                        Status.Value = getValue(buf);
                    }

                    CmdMutex.ReleaseMutex();
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return createStatus(KsError.errFailed);
                }
            }
            return Status;
        }

        /// <summary>
        /// The untyped abort uses the same locking and error handling as AbortCommandInternal. With
        /// no value to decode, only AbortCommandBase's field updates reach the caller.
        /// </summary>
        public KsCommandStatus AbortCommand(KsCommandStatus Status)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    if (Status == null)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errNullParameter);
                    }

                    AbortCommandBase(Status);

                    CmdMutex.ReleaseMutex();
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
            return Status;
        }

        public KsCommandStatus<byte> AbortCommand(KsCommandStatus<byte> Status)
        {
            // Each typed overload supplies the decoder for its width, and BitConverter reads from
            // offset 0. If the returned data is shorter than the type, the decoder throws, and
            // AbortCommandInternal turns that into errFailed.
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<byte>, e => e[0]);
        }

        public KsCommandStatus<ushort> AbortCommand(KsCommandStatus<ushort> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<ushort>, e => BitConverter.ToUInt16(e, 0));
        }

        public KsCommandStatus<short> AbortCommand(KsCommandStatus<short> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<short>, e => BitConverter.ToInt16(e, 0));
        }

        public KsCommandStatus<uint> AbortCommand(KsCommandStatus<uint> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<uint>, e => BitConverter.ToUInt32(e, 0));
        }

        public KsCommandStatus<int> AbortCommand(KsCommandStatus<int> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<int>, e => BitConverter.ToInt32(e, 0));
        }

        public KsCommandStatus<ulong> AbortCommand(KsCommandStatus<ulong> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<ulong>, e => BitConverter.ToUInt64(e, 0));
        }

        public KsCommandStatus<long> AbortCommand(KsCommandStatus<long> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<long>, e => BitConverter.ToInt64(e, 0));
        }

        public KsCommandStatus<double> AbortCommand(KsCommandStatus<double> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<double>, e => BitConverter.ToDouble(e, 0));
        }

        public KsCommandStatus<byte[]> AbortCommand(KsCommandStatus<byte[]> Status)
        {
            // The byte[] overload returns the buffer unchanged, so Value has exactly ValueLength
            // bytes.
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<byte[]>, e => e);
        }

        public KsCommandStatus<ushort[]> AbortCommand(KsCommandStatus<ushort[]> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<ushort[]>, e =>
                {
                    // Pairs of bytes become ushort values. With ValueLength 6 the result holds
                    // three values read from bytes 0, 2 and 4. An odd trailing byte is ignored, so
                    // 5 bytes yield two values.
                    var values = new ushort[Status.ValueLength / 2];
                    for (var i = 0; i < Status.ValueLength / 2; i++)
                    {
                        values[i] = BitConverter.ToUInt16(e, 2 * i);
                    }
                    return values;
                });
        }

        public KsCommandStatus<SdoObjectDescription> AbortCommand(KsCommandStatus<SdoObjectDescription> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<SdoObjectDescription>, e => new SdoObjectDescription(e));
        }

        public KsCommandStatus<SdoEntryDescription> AbortCommand(KsCommandStatus<SdoEntryDescription> Status)
        {
            return AbortCommandInternal(Status, e => Status.Failed(e) as KsCommandStatus<SdoEntryDescription>, e => new SdoEntryDescription(e));
        }

        public KsError RegisterMailboxCallback(MailboxCallback callback)
        {
            return KsError.errNoError;
        }

        /// <summary>
        /// Reads an object through an Aoe request addressed by SlaveId, Port, index, subindex and
        /// the complete-access flag. Length must be positive; it is sent to the other side and also
        /// sets the size of the returned Value.
        /// </summary>
        public KsCommandStatus<byte[]> AoeReadSdoObject(int SlaveId, int Port, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);
            }

            // Validation happens before locking, so a bad Length never waits on the mutex.
            if (Length <= 0)
            {
                return new KsCommandStatus<byte[]>(KsError.errWrongParameter);
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus<byte[]>(KsError.errLinkBusy);
                }

                try
                {
                    var cmd_id = BitConverter.GetBytes((Int32)KsFunctions.fctAoeReadSdoObject);
                    var arr = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(arr, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd_id, 0, cmd_id.Length);

                    // The arguments are 32-bit words at offsets 8 to 28: slave, port, index,
                    // subindex, complete access as 0 or 1, and the length.
                    var buf = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    buf = BitConverter.GetBytes(Port);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    buf = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    buf = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    var ca = 0;
                    if (CompleteAccess) { ca = 1; }
                    buf = BitConverter.GetBytes(ca);
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    buf = BitConverter.GetBytes(Length);
                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    //Time out to wait for (in the IRQ)
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);
                    }

                    // The command status is decoded from offset 32 of the reply, right after the
                    // argument words.
                    var StatusC = new KsCommandStatus<byte[]>(CmdMemory, 32);
                    if (StatusC.Done)
                    {
                        // On completion exactly Length bytes are copied from offset 88, whatever
                        // ValueLength the decoded status holds.
                        CmdMemory.Seek(88, SeekOrigin.Begin);
                        StatusC.Value = new byte[Length];
                        CmdMemory.Read(StatusC.Value, 0, Length);
                    }
                    else
                    {
                        // When the command has not completed, the caller still gets a zero-filled
                        // buffer of Length bytes, and ValueLength is set to Length.
                        StatusC.Value = new byte[Length];
                        StatusC.ValueLength = Length;
                    }
                    CmdMutex.ReleaseMutex();
                    return StatusC;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Writes Value to an object using the same argument layout as AoeReadSdoObject, with the
        /// length taken from Value.Length. An empty array passes validation and sends a length of
        /// 0.
        /// </summary>
        public KsCommandStatus AoeWriteSdoObject(int SlaveId, int Port, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            if (Value == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    var cmd_id = BitConverter.GetBytes((Int32)KsFunctions.fctAoeWriteSdoObject);
                    var arr = new byte[APISMemSize];

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(arr, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd_id, 0, cmd_id.Length);

                    var buf = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    buf = BitConverter.GetBytes(Port);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    buf = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    buf = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    var ca = 0;
                    if (CompleteAccess) { ca = 1; }
                    buf = BitConverter.GetBytes(ca);
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    buf = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    CmdMemory.Write(buf, 0, buf.Length);

                    // The payload goes at offset 88, the same place AoeReadSdoObject reads its
                    // data from.
                    CmdMemory.Seek(88, SeekOrigin.Begin);
                    CmdMemory.Write(Value, 0, Value.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    //Time out to wait for (in the IRQ)
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Only the command status at offset 32 is decoded; no data is read back.
                    var StatusC = new KsCommandStatus(CmdMemory, 32);
                    CmdMutex.ReleaseMutex();
                    return StatusC;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
