/*
 * Polls a previously issued command's status until it finishes, times out or is aborted, using a
 * memory block shared with the command processor. The WaitForCommand overloads loop in 10 ms
 * sleeps and refresh the status through GetCommandStatus, and the async overloads run those loops
 * on the thread pool. GetCommandStatusBase writes the current status fields into CmdMemory, sets
 * CmdReqEvt, waits up to 10 s on CmdAckEvt and then reads the reply fields back into the same
 * status object. Both shown callers of GetCommandStatusBase take the CmdMemory monitor and
 * CmdMutex first, because every request reuses the same block. GetCommandStatusInternal also
 * decodes a typed value from the reply area.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal, IAction, IDisposable
    {
        /// <summary>
        /// Runs the blocking WaitForCommand loop on a thread-pool thread, so the caller's thread
        /// does not block on Thread.Sleep. ConfigureAwait(false) lets the continuation run without
        /// returning to the caller's synchronization context. The other async overloads follow the
        /// same pattern for their own value types.
        /// </summary>
        public async Task<KsCommandStatus<long>> WaitForCommandAsync(Double Timeout, Boolean AbortOnTimeout,
                    KsCommandStatus<long> Status)
        {
            return await Task.Run(() =>
            {
                var Res = WaitForCommand(Timeout, AbortOnTimeout, Status);
                return Res;
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<double>> WaitForCommandAsync(Double Timeout, Boolean AbortOnTimeout,
                    KsCommandStatus<double> Status)
        {
            return await Task.Run(() =>
            {
                var Res = WaitForCommand(Timeout, AbortOnTimeout, Status);
                return Res;
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<byte[]>> WaitForCommandAsync(Double Timeout, Boolean AbortOnTimeout,
                    KsCommandStatus<byte[]> Status)
        {
            return await Task.Run(() =>
            {
                var Res = WaitForCommand(Timeout, AbortOnTimeout, Status);
                return Res;
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<UInt16[]>> WaitForCommandAsync(Double Timeout, Boolean AbortOnTimeout,
                    KsCommandStatus<UInt16[]> Status)
        {
            return await Task.Run(() =>
            {
                var Res = WaitForCommand(Timeout, AbortOnTimeout, Status);
                return Res;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same Task.Run wrapper as the overloads above, here for an SDO object description status.
        /// </summary>
        public async Task<KsCommandStatus<SdoObjectDescription>> WaitForCommandAsync(Double Timeout, 
                    Boolean AbortOnTimeout, KsCommandStatus<SdoObjectDescription> Status)
        {
            return await Task.Run(() =>
            {
                var Res = WaitForCommand(Timeout, AbortOnTimeout, Status);
                return Res;
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<SdoEntryDescription>> WaitForCommandAsync(Double Timeout,
                    Boolean AbortOnTimeout, KsCommandStatus<SdoEntryDescription> Status)
        {
            return await Task.Run(() =>
            {
                var Res = WaitForCommand(Timeout, AbortOnTimeout, Status);
                return Res;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Timeout is in seconds and Timer counts 10 ms sleeps, so Timeout 0.5 gives a limit of 500
        /// and at most 50 polls. Timer counts sleeps, not elapsed time, so each GetCommandStatus
        /// round trip makes the real wait longer. With Timeout 0 or less, no poll happens and a
        /// busy status goes straight to the abort step.
        /// </summary>
        public KsCommandStatus WaitForCommand(Double Timeout, Boolean AbortOnTimeout, KsCommandStatus Status)
        {
            // The subsystem check runs before the null check, and both return a fresh status
            // object rather than changing the one passed in.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus(KsError.errNullParameter);

            var Timer = 0;

            while (Status.Busy && (Timer < Timeout * 1000))
            {
                System.Threading.Thread.Sleep(10);
                Timer = Timer + 10;
                Status = GetCommandStatus(Status);
                // This overload returns early once InVelocity and InSync are both set, even if
                // Busy is still true. None of the typed overloads make this check.
                if (Status.InVelocity && Status.InSync) return Status;
                // Done ends the wait at once, without waiting for a later poll to clear Busy.
                if (Status.Done) return Status;
            }

            // The abort runs only if the command is still busy after the timeout loop. The status
            // returned by AbortCommand replaces the caller's status from this point on.
            if (Status.Busy && AbortOnTimeout)
            {
                Status = this.AbortCommand(Status);
                // The follow-up wait runs only when the handle returned by AbortCommand is below
                // 6. It polls for up to 1000 ms (100 polls of 10 ms) until Busy clears.
                if (Status.Handle < 6ul)
                {
                    Timer = 0;
                    while (Status.Busy && (Timer < 1000))
                    {
                        System.Threading.Thread.Sleep(10);
                        Timer = Timer + 10;
                        Status = this.GetCommandStatus(Status);
                    }
                }
            }

            return Status;
        }

        /// <summary>
        /// Uses the same timeout arithmetic as the non-generic overload, but stops only when Busy
        /// clears or time runs out. There is no early return on Done or InVelocity/InSync, and no
        /// extra wait after an abort.
        /// </summary>
        public KsCommandStatus<Byte> WaitForCommand(Double Timeout, Boolean AbortOnTimeout, KsCommandStatus<Byte> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<Byte>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<Byte>(KsError.errNullParameter);

            // The Busy test runs before the first sleep, so a status that is already not busy
            // comes back at once without any exchange.
            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10) 
            {
                System.Threading.Thread.Sleep(10);
                Status = this.GetCommandStatus(Status);
            }

            // Whatever AbortCommand returns is passed back unchanged, whether or not it is still
            // busy.
            if (Status.Busy && AbortOnTimeout) Status = this.AbortCommand(Status);

            return Status;
        }            

        /// <summary>
        /// Same polling and abort steps as the Byte overload. Each typed overload calls the
        /// GetCommandStatus overload for its own status type.
        /// </summary>
        public KsCommandStatus<UInt16> WaitForCommand(Double Timeout, Boolean AbortOnTimeout,
                    KsCommandStatus<UInt16> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<UInt16>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<UInt16>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        public KsCommandStatus<Int16> WaitForCommand(Double Timeout, Boolean AbortOnTimeout, KsCommandStatus<Int16> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<Int16>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<Int16>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        public KsCommandStatus<UInt32> WaitForCommand(Double Timeout, Boolean AbortOnTimeout,
                    KsCommandStatus<UInt32> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<UInt32>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<UInt32>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        public KsCommandStatus<Int32> WaitForCommand(Double Timeout, Boolean AbortOnTimeout, KsCommandStatus<Int32> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<Int32>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<Int32>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        public KsCommandStatus<UInt64> WaitForCommand(Double Timeout, Boolean AbortOnTimeout,
                    KsCommandStatus<UInt64> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<UInt64>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<UInt64>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        public KsCommandStatus<Int64> WaitForCommand(Double Timeout, Boolean AbortOnTimeout, KsCommandStatus<Int64> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<Int64>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<Int64>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        /// <summary>
        /// Same loop as the integer overloads. Only Busy is used to decide when to stop.
        /// </summary>
        public KsCommandStatus<Double> WaitForCommand(Double Timeout, Boolean AbortOnTimeout,
                    KsCommandStatus<Double> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<Double>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<Double>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10) 
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        /// <summary>
        /// Same loop. Decoding the byte-array value, including the InSyncLatch length override,
        /// happens inside the status call, not here.
        /// </summary>
        public KsCommandStatus<Byte[]> WaitForCommand(Double Timeout, Boolean AbortOnTimeout, KsCommandStatus<Byte[]> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<Byte[]>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<Byte[]>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        public KsCommandStatus<UInt16[]> WaitForCommand(Double Timeout, Boolean AbortOnTimeout,
                KsCommandStatus<UInt16[]> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<UInt16[]>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<UInt16[]>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        public KsCommandStatus<SdoObjectDescription> WaitForCommand(Double Timeout, Boolean AbortOnTimeout,
                KsCommandStatus<SdoObjectDescription> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<SdoObjectDescription>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<SdoObjectDescription>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        public KsCommandStatus<SdoEntryDescription> WaitForCommand(Double Timeout, Boolean AbortOnTimeout,
                KsCommandStatus<SdoEntryDescription> Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<SdoEntryDescription>(KsError.errSubsystemNotRunning);

            if (Status == null) return new KsCommandStatus<SdoEntryDescription>(KsError.errNullParameter);

            for (var Timer = 0; Status.Busy && (Timer < Timeout * 1000); Timer = Timer + 10)
            {
                System.Threading.Thread.Sleep(10);
                Status = GetCommandStatus(Status);
            }

            if (Status.Busy && AbortOnTimeout) Status = AbortCommand(Status);

            return Status;
        }

        /// <summary>
        /// Does nothing when Status is not busy, so a finished command never causes an exchange.
        /// Otherwise it writes the request fields at the KSOFF_* offsets, signals the other side
        /// and copies the reply fields at the KSOFF_R_* offsets back into Status.
        /// </summary>
        private void GetCommandStatusBase(KsCommandStatus Status)
        {
            if (!Status.Busy) return;

            Byte[] Bytes = BitConverter.GetBytes((int)KsFunctions.fctGetCommandStatus);
            // The whole APISMemSize block is zero-filled before the fields are written, so bytes
            // left by an earlier request cannot show up in fields this request does not set.
            Byte[] bClean = new Byte[APISMemSize];

            CmdMemory.Seek(0, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Write(bClean, 0, APISMemSize);
            CmdMemory.Seek(0, global::System.IO.SeekOrigin.Begin);
            // The function code goes at offset 0 as a 4-byte int, marking the block as a
            // command-status request.
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_HANDLE, global::System.IO.SeekOrigin.Begin);
            // Handle is written with the byte width of its own type. The reply handle is read back
            // as 8 bytes into a UInt64.
            Bytes = BitConverter.GetBytes(Status.Handle);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_VALUE_LENGTH, global::System.IO.SeekOrigin.Begin);
            Bytes = BitConverter.GetBytes(Status.ValueLength);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_DONE, global::System.IO.SeekOrigin.Begin);
            // Booleans are sent as 4-byte ints, 1 or 0. When the reply is decoded, only the value
            // 1 counts as true.
            var iVal = Status.Done ? 1 : 0;
            Bytes = BitConverter.GetBytes(iVal);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_IN_SYNC_LATCH, global::System.IO.SeekOrigin.Begin);
            Bytes = BitConverter.GetBytes(Status.InSyncLatch);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_IN_VELOCITY, global::System.IO.SeekOrigin.Begin);
            iVal = Status.InVelocity ? 1 : 0;
            Bytes = BitConverter.GetBytes(iVal);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_BUSY, global::System.IO.SeekOrigin.Begin);
            iVal = Status.Busy ? 1 : 0;
            Bytes = BitConverter.GetBytes(iVal);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_ACTIVE, global::System.IO.SeekOrigin.Begin);
            iVal = Status.Active ? 1 : 0;
            Bytes = BitConverter.GetBytes(iVal);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_COMMAND_ABORTED, global::System.IO.SeekOrigin.Begin);
            iVal = Status.CommandAborted ? 1 : 0;
            Bytes = BitConverter.GetBytes(iVal);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_ERROR, global::System.IO.SeekOrigin.Begin);
            iVal = Status.Error ? 1 : 0;
            Bytes = BitConverter.GetBytes(iVal);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_ERROR_ID, global::System.IO.SeekOrigin.Begin);
            Bytes = BitConverter.GetBytes((int)Status.ErrorId);
            CmdMemory.Write(Bytes, 0, Bytes.Length);

            // The stream position is rewound to the start before the request is signalled.
            CmdMemory.Seek(0, global::System.IO.SeekOrigin.Begin);

            // A zero-timeout wait on the ack event before setting the request consumes any
            // acknowledgement still pending from an earlier exchange, so the wait below responds
            // only to this request's reply.
            CmdAckEvt.WaitOne(0);
            CmdReqEvt.Set();
            // The wait for the reply is capped at 10000 ms. On timeout the status is marked
            // errTimeout and the reply area is not read.
            if (!CmdAckEvt.WaitOne(10000))
            {
                Status.Failed(KsError.errTimeout);
                return;
            }

            // One 8-byte buffer serves every reply read. The 4-byte fields fill only its first
            // four bytes before ToInt32 decodes them.
            Bytes = new Byte[8];
            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_HANDLE, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 8);
            Status.Handle = BitConverter.ToUInt64(Bytes, 0);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_VALUE_LENGTH, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            Status.ValueLength = BitConverter.ToInt32(Bytes, 0);

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_DONE, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            Status.Done = BitConverter.ToInt32(Bytes, 0) == 1;

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_IN_SYNC_LATCH, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            // The raw latch integer is kept, and InSync is true only when it equals 1.
            // GetCommandStatusInternal also uses this latch value as a byte count for byte-array
            // replies.
            Status.InSyncLatch = BitConverter.ToInt32(Bytes, 0);
            Status.InSync = BitConverter.ToInt32(Bytes, 0) == 1;

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_IN_VELOCITY, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            Status.InVelocity = BitConverter.ToInt32(Bytes, 0) == 1;

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_BUSY, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            Status.Busy = BitConverter.ToInt32(Bytes, 0) == 1;

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_ACTIVE, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            Status.Active = BitConverter.ToInt32(Bytes, 0) == 1;

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_COMMAND_ABORTED, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            Status.CommandAborted = BitConverter.ToInt32(Bytes, 0) == 1;

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_ERROR, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            Status.Error = BitConverter.ToInt32(Bytes, 0) == 1;

            CmdMemory.Seek((int)KsApiConstants.KSOFF_R_ERROR_ID, global::System.IO.SeekOrigin.Begin);
            CmdMemory.Read(Bytes, 0, 4);
            // The reply integer is cast straight to KsError. A code with no named member is still
            // stored as a numeric enum value.
            Status.ErrorId = (KsError)BitConverter.ToInt32(Bytes, 0);
        }

        /// <summary>
        /// createStatus builds the error status returned on failure, and getValue turns the raw
        /// reply bytes into T. A status that is not busy comes back unchanged, without taking the
        /// lock or the mutex.
        /// </summary>
        private KsCommandStatus<T> GetCommandStatusInternal<T>(KsCommandStatus<T> Status,
            Func<KsError, KsCommandStatus<T>> createStatus, Func<byte[], T> getValue)
        {
            if (!Status.Busy) return Status;

            if (!SubsystemIsRunningInt(false).Value) return createStatus(KsError.errSubsystemNotRunning);

            // Read action and wait for reply.
            lock (this.CmdMemory)
            {
                // The monitor on CmdMemory serializes threads of this process. CmdMutex is also
                // awaited for up to 1000 ms, and failure returns errLinkBusy before the shared
                // memory is touched. Every path after a successful wait releases the mutex once:
                // the null branch, the normal end and the catch.
                if (!CmdMutex.WaitOne(1000))
                    return createStatus(KsError.errLinkBusy);

                try
                {
                    if (Status == null)
                    {
                        CmdMutex.ReleaseMutex();
                        return createStatus(KsError.errNullParameter);
                    }

                    this.GetCommandStatusBase(Status);
                    // When the reply handle is 6, no value area is read. Instead, ValueLength
                    // carries the result. A Byte[] status gets the 4 bytes BitConverter produces
                    // from it, and an Int32 status gets the number itself. Both then set
                    // ValueLength to 4, while any other T keeps its previous Value.
                    if (Status.Handle == 6ul)
                    {

                        // Reply for a request status, which is always 4 bytes.
                        if (Status.GetType() == typeof(KsCommandStatus<Byte[]>))
                        {
                            Status.Value = (T)Convert.ChangeType(BitConverter.GetBytes(Status.ValueLength), typeof(T));
                            Status.ValueLength = 4;
                        }
                        else if (Status.GetType() == typeof(KsCommandStatus<Int32>))
                        {
                            Status.Value = (T)Convert.ChangeType(Status.ValueLength, typeof(T));
                            Status.ValueLength = 4;
                        }
                        

                    }
                    else if (Status.Done && ((Status.Handle >> 56) != 0) && Status.ValueLength > 0)
                    {
                        // The value is read only when the command is Done, the top byte of the
                        // handle (bits 56 to 63) is nonzero and ValueLength is positive. For
                        // example, handle 0x0100000000000001 shifted right by 56 gives 1, so its
                        // value is read, while handle 5 gives 0 and nothing is read. For
                        // byte-array statuses, a nonzero InSyncLatch replaces ValueLength as the
                        // number of bytes to read.
                        if (Status.GetType() == typeof(KsCommandStatus<Byte[]>) && Status.InSyncLatch != 0)
                            Status.ValueLength = Status.InSyncLatch;

                        // Exactly ValueLength bytes are copied from the KSOFF_R_VALUE offset. Any
                        // exception from the read or from getValue goes to the catch below.
                        var Bytes = new Byte[Status.ValueLength];
                        CmdMemory.Seek((int)KsApiConstants.KSOFF_R_VALUE, global::System.IO.SeekOrigin.Begin);
                        CmdMemory.Read(Bytes, 0, Status.ValueLength);

                        Status.Value = getValue(Bytes);
                    }

                    CmdMutex.ReleaseMutex();
                }
                catch (Exception e)
                {
                    // The mutex is released before anything else, and the message and stack trace
                    // are written to the console. The caller then gets a new errFailed status, not
                    // the partly updated one.
                    CmdMutex.ReleaseMutex();
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                    return createStatus(KsError.errFailed);
                }
            }
            return Status;
        }

        /// <summary>
        /// Uses the same lock and mutex sequence as GetCommandStatusInternal, but decodes no value.
        /// Every failure is recorded on the status object passed in, through Failed. Unlike the
        /// generic path, it calls GetCommandStatusBase even when Status is not busy, and that
        /// method then returns without an exchange.
        /// </summary>
        public KsCommandStatus GetCommandStatus(KsCommandStatus Status)
        {
            if (!SubsystemIsRunningInt(false).Value) return Status.Failed(KsError.errSubsystemNotRunning);

            // Read action and wait for reply.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return Status.Failed(KsError.errLinkBusy);

                try
                {
                    if (Status == null)
                    {
                        CmdMutex.ReleaseMutex();
                        return Status.Failed(KsError.errNullParameter);
                    }

                    this.GetCommandStatusBase(Status);
                    CmdMutex.ReleaseMutex();
                }
                catch
                {
                    // Any exception from the exchange releases the mutex and marks the status
                    // errFailed, with nothing logged.
                    CmdMutex.ReleaseMutex();
                    return Status.Failed(KsError.errFailed);
                }
            }

            return Status;
        }

        /// <summary>
        /// Delegates to GetCommandStatusInternal, turning error codes into a failed status on the
        /// same object cast to KsCommandStatus&lt;Byte&gt;.
        /// </summary>
        public KsCommandStatus<Byte> GetCommandStatus(KsCommandStatus<Byte> Status)
        {
            // The decoder keeps only the first reply byte, even when ValueLength is greater than
            // 1.
            return GetCommandStatusInternal(
                Status,
                e => Status.Failed(e) as KsCommandStatus<Byte>,
                e => e[0]
            );
        }
    }
}
