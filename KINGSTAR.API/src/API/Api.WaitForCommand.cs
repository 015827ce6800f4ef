/*
 * Runs a request/acknowledge command channel over the shared memory block CmdMemory, which is
 * guarded by an in-process lock and by CmdMutex. Each exchange does the same steps in order: zero
 * the block, write a function code at offset 0 and its arguments after it, reset CmdAckEvt, signal
 * CmdReqEvt, then wait for the acknowledgement and read results from fixed offsets.
 * ReadAxisInputDWord performs one such exchange. The GetCommandStatus overloads refresh a
 * KsCommandStatus through GetCommandStatusBase and, for typed statuses, decode a payload. The
 * WaitForCommand overloads poll GetCommandStatus every 10 ms until the command stops being busy or
 * the timeout passes, and can abort it; the async overloads run these on the thread pool.
 */
using System;
using System.IO;
using System.Text;
using RTX = RennoLix.RTX64.RTAPI;
using KSAPI = RennoLix.KINGSTAR.API;
using System.Threading.Tasks;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api : IApi
    {
        /// <summary>
        /// Sends fctReadAxisInputDWord with Index at offset 8 and ByteOffset at offset 12. It
        /// returns the error code found at offset 4 together with the unsigned 32-bit value found
        /// at offset 16. Failures return errSubsystemNotRunning, errLinkBusy, errTimeout or
        /// errFailed, each without a value.
        /// </summary>
        public KsReturn<uint> ReadAxisInputDWord(int Index, int ByteOffset)
        {
            // The subsystem check comes before any shared memory access, so nothing is written
            // while the subsystem is not running.
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);

            // The lock serializes threads of this process on CmdMemory. CmdMutex is then taken as
            // well, and every path below releases it before returning.
            lock (CmdMemory)
            {
                // If CmdMutex cannot be obtained within 1000 ms, errLinkBusy is returned and the
                // block is left untouched.
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<uint>(KsError.errLinkBusy);
                try
                {
                    KsFunctions CmdCode = KsFunctions.fctReadAxisInputDWord;
                    byte[] cmdCode = BitConverter.GetBytes((int)CmdCode);
                    // Zeroing all APISMemSize bytes first means any field not written below reads
                    // as 0, and no bytes from an earlier command stay in the block.
                    byte[] data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The function code goes at offset 0 as a 4-byte integer. Offsets 4 to 7 stay
                    // zero in the request and carry the error code in the reply.
                    CmdMemory.Write(cmdCode, 0, cmdCode.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    byte[] cmdIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(cmdIndex, 0, cmdIndex.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    byte[] cmdByteOffset = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(cmdByteOffset, 0, cmdByteOffset.Length);
                    // The position is rewound to the start before the other side is signalled.
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The acknowledgement event is reset before the request is raised, so an
                    // acknowledgement left over from an earlier exchange cannot satisfy the wait
                    // below.
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    // The other side gets up to 10 seconds to acknowledge.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The mutex is released on timeout as well, so a lost acknowledgement does
                        // not leave later commands waiting for it.
                        this.CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }
                    // The result is read into the 4-byte cmdCode buffer. The buffer is reused
                    // because the function code is no longer needed.
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    CmdMemory.Read(cmdCode, 0, 4);

                    // The error code written back at offset 4 is returned as a KsError next to the
                    // value, whatever its value.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] error = new byte[4];
                    CmdMemory.Read(error, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    this.CmdMutex.ReleaseMutex();
                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(error, 0), BitConverter.ToUInt32(cmdCode, 0));
                }
                catch
                {
                    // Any exception during the exchange also releases the mutex and reports
                    // errFailed.
                    this.CmdMutex.ReleaseMutex();
                    return new KsReturn<uint>(KsError.errFailed);
                }
            }
        }

        #region Task WaitForCommandAsync
        /// <summary>
        /// Runs the matching synchronous overload on a thread-pool thread, so its 10 ms sleeps do
        /// not block the caller. ConfigureAwait(false) lets the continuation resume without the
        /// captured synchronization context. Every overload in this region does the same for its
        /// own status type.
        /// </summary>
        public async Task<KsCommandStatus> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<byte>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<UInt16>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<UInt16> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<Int16>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<Int16> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<UInt32>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<UInt32> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<Int32>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<Int32> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<UInt64>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<UInt64> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<Int64>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<Int64> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<double>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<double> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<byte[]>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte[]> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<UInt16[]>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<UInt16[]> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<SdoObjectDescription>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoObjectDescription> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        public async Task<KsCommandStatus<SdoEntryDescription>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoEntryDescription> Status)
        {
            return await Task.Run(() => WaitForCommand(Timeout, AbortOnTimeout, Status)).ConfigureAwait(false);
        }
        #endregion Task WaitForCommandAsync

        #region KsCommandStatus WaitForCommand
        /// <summary>
        /// Timeout is in seconds: it is compared with ms, a counter that grows by 10 per sleep. For
        /// example, Timeout 0.5 gives 500, which allows up to 50 polls. Only sleep time is counted,
        /// so time spent inside each GetCommandStatus exchange (up to 1 s for the mutex and 10 s
        /// for the acknowledgement) lengthens the real wait. With Timeout 0 or less the loop never
        /// runs. A status that is already not busy goes straight to the return.
        /// </summary>
        public KsCommandStatus WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // The null check follows the subsystem check, so a null status reports
            // errSubsystemNotRunning while the subsystem is down.
            if (Status == null)
                return new KsCommandStatus(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                // Status is replaced by each GetCommandStatus result, so the next loop test reads
                // the refreshed Busy flag.
                Status = GetCommandStatus(Status);
                // Unlike the typed overloads, this one stops early once both InVelocity and InSync
                // are set, or once Done is set, even if Busy is still true.
                if (Status.InVelocity && Status.InSync)
                    return Status;
                if (Status.Done == true)
                    return Status;
            }
            // A command that is still busy after the timeout is aborted only when AbortOnTimeout
            // is true. Otherwise the busy status is returned as it is.
            if ((Status.Busy == true) && (AbortOnTimeout == true))
            {
                Status = AbortCommand(Status);
                // After the abort, when the returned Handle is below 6, polling continues for up
                // to 1000 ms of sleep time (100 polls) until Busy clears. Any other handle is
                // returned right after AbortCommand.
                if (Status.Handle < 6)
                {
                    ms = 0;
                    while ((Status.Busy == true) && (ms < 1000))
                    {
                        System.Threading.Thread.Sleep((int)10);
                        ms += 10;
                        Status = GetCommandStatus(Status);
                    }
                }
            }
            return Status;
        }
        /// <summary>
        /// The typed overloads share one pattern: poll every 10 ms until Busy is false or Timeout
        /// seconds of sleep have passed, then abort if the command is still busy and AbortOnTimeout
        /// is set. They have no early exit on InVelocity, InSync or Done, and they do not poll
        /// after the abort. The overloads below differ only in the status type.
        /// </summary>
        public KsCommandStatus<byte> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<byte>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<byte>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<UInt16> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<UInt16> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<UInt16>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<UInt16>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<Int16> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<Int16> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<Int16>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<Int16>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<UInt32> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<UInt32> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<UInt32>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<UInt32>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<Int32> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<Int32> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<Int32>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<Int32>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<UInt64> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<UInt64> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<UInt64>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<UInt64>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<Int64> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<Int64> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<Int64>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<Int64>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<double> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<double> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<double>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<double>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<byte[]> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte[]> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<byte[]>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<UInt16[]> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<UInt16[]> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<UInt16[]>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<UInt16[]>(KsError.errNullParameter);

            var ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<SdoObjectDescription> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoObjectDescription> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<SdoObjectDescription>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<SdoObjectDescription>(KsError.errNullParameter);

            int ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        public KsCommandStatus<SdoEntryDescription> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoEntryDescription> Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus<SdoEntryDescription>(KsError.errSubsystemNotRunning);

            if (Status == null)
                return new KsCommandStatus<SdoEntryDescription>(KsError.errNullParameter);

            int ms = 0;
            while ((Status.Busy == true) && (ms < Timeout * 1000))
            {
                System.Threading.Thread.Sleep((int)10);
                ms += 10;
                Status = GetCommandStatus(Status);
            }
            if ((Status.Busy == true) && (AbortOnTimeout == true))
                Status = AbortCommand(Status);
            return Status;
        }
        #endregion KsCommandStatus WaitForCommand

        #region Private GetCommandStatusBase
        /// <summary>
        /// Performs one fctGetCommandStatus exchange and overwrites the fields of Status with the
        /// reply. It takes neither the lock nor CmdMutex, so callers must hold both. A status that
        /// is not busy is left untouched and no request is sent. The reply mirrors the request
        /// layout shifted by 56 bytes, from handle at 64 to ErrorId at 112.
        /// </summary>
        private void GetCommandStatusBase(KsCommandStatus Status)
        {
            if (Status.Busy == false)
                return;

            KsFunctions CmdCode = KsFunctions.fctGetCommandStatus;
            byte[] cmdCode = BitConverter.GetBytes((int)CmdCode);
            byte[] data = new byte[APISMemSize];
            CmdMemory.Seek(0, SeekOrigin.Begin);
            CmdMemory.Write(data, 0, APISMemSize);
            CmdMemory.Seek(0, SeekOrigin.Begin);
            CmdMemory.Write(cmdCode, 0, cmdCode.Length);

            // The caller's handle and current flags are sent with the request; bytes 16 to 23 stay
            // zero.
            CmdMemory.Seek(8, SeekOrigin.Begin);
            byte[] handle = BitConverter.GetBytes(Status.Handle);
            CmdMemory.Write(handle, 0, handle.Length);

            CmdMemory.Seek(24, SeekOrigin.Begin);
            byte[] valueLength = BitConverter.GetBytes(Status.ValueLength);
            CmdMemory.Write(valueLength, 0, valueLength.Length);

            // Each flag is sent as a 4-byte integer, 1 for true and 0 for false, at offsets 28 to
            // 52 in steps of 4. InSyncLatch at 32 is sent as its raw integer instead.
            CmdMemory.Seek(28, SeekOrigin.Begin);
            int tdone = 0;
            if (Status.Done == true)
                tdone = 1;
            byte[] Done = BitConverter.GetBytes(tdone);
            CmdMemory.Write(Done, 0, Done.Length);

            CmdMemory.Seek(32, SeekOrigin.Begin);
            byte[] InSyncLatch = BitConverter.GetBytes(Status.InSyncLatch);
            CmdMemory.Write(InSyncLatch, 0, InSyncLatch.Length);

            CmdMemory.Seek(36, SeekOrigin.Begin);
            int tinSync = 0;
            // tinSync carries InVelocity here, and it is written at offset 36.
            if (Status.InVelocity == true)
                tinSync = 1;
            byte[] InVelocity = BitConverter.GetBytes(tinSync);
            CmdMemory.Write(InVelocity, 0, InVelocity.Length);

            CmdMemory.Seek(40, SeekOrigin.Begin);
            int tbusy = 0;
            if (Status.Busy == true)
                tbusy = 1;
            byte[] Busy = BitConverter.GetBytes(tbusy);
            CmdMemory.Write(Busy, 0, Busy.Length);

            CmdMemory.Seek(44, SeekOrigin.Begin);
            int tactive = 0;
            if (Status.Active == true)
                tactive = 1;
            byte[] Active = BitConverter.GetBytes(tactive);
            CmdMemory.Write(Active, 0, Active.Length);

            CmdMemory.Seek(48, SeekOrigin.Begin);
            int tCommandAborted = 0;
            if (Status.CommandAborted == true)
                tCommandAborted = 1;
            byte[] CommandAborted = BitConverter.GetBytes(tCommandAborted);
            CmdMemory.Write(CommandAborted, 0, CommandAborted.Length);

            CmdMemory.Seek(52, SeekOrigin.Begin);
            int terror = 0;
            if (Status.Error == true)
                terror = 1;
            byte[] Error = BitConverter.GetBytes(terror);
            CmdMemory.Write(Error, 0, Error.Length);

            // ErrorId goes last, at offset 56, as its integer value.
            CmdMemory.Seek(56, SeekOrigin.Begin);
            byte[] ErrorId = BitConverter.GetBytes((int)Status.ErrorId);
            CmdMemory.Write(ErrorId, 0, ErrorId.Length);

            CmdMemory.Seek(0, SeekOrigin.Begin);
            CmdAckEvt.Reset();
            CmdReqEvt.Set();
            // On timeout Status is marked through Failed(errTimeout), and all other fields keep
            // their request-time values. The caller still owns the mutex and releases it.
            if (!CmdAckEvt.WaitOne(10000))
            {
                Status.Failed(KsError.errTimeout);
                return;
            }

            // One 8-byte buffer serves every read. The 4-byte fields fill only its first 4 bytes,
            // and ToInt32 reads just those, so leftover handle bytes do not affect them.
            data = new byte[8];
            CmdMemory.Seek(64, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 8);
            Status.Handle = BitConverter.ToUInt64(data, 0);

            CmdMemory.Seek(80, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            Status.ValueLength = BitConverter.ToInt32(data, 0);

            CmdMemory.Seek(84, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            // Only the value 1 maps to true; any other integer, such as 2 or -1, gives false.
            Status.Done = (BitConverter.ToInt32(data, 0) == 1) ? true : false;

            CmdMemory.Seek(88, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            // The same word feeds both InSyncLatch, kept as the raw integer, and InSync, which is
            // true only when that integer equals 1. GetCommandStatusInternal also uses the raw
            // value as a byte count for byte[] payloads.
            Status.InSyncLatch = BitConverter.ToInt32(data, 0);
            Status.InSync = (BitConverter.ToInt32(data, 0) == 1) ? true : false;

            CmdMemory.Seek(92, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            Status.InVelocity = (BitConverter.ToInt32(data, 0) == 1) ? true : false;

            CmdMemory.Seek(96, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            Status.Busy = (BitConverter.ToInt32(data, 0) == 1) ? true : false;

            CmdMemory.Seek(100, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            Status.Active = (BitConverter.ToInt32(data, 0) == 1) ? true : false;

            CmdMemory.Seek(104, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            Status.CommandAborted = (BitConverter.ToInt32(data, 0) == 1) ? true : false;

            CmdMemory.Seek(108, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            Status.Error = (BitConverter.ToInt32(data, 0) == 1) ? true : false;

            CmdMemory.Seek(112, SeekOrigin.Begin);
            CmdMemory.Read(data, 0, 4);
            // ErrorId is cast from the raw integer, so a code with no named KsError member still
            // comes through as its number.
            Status.ErrorId = (KsError)BitConverter.ToInt32(data, 0);
        }
        #endregion Private GetCommandStatusBase

        #region Private GetCommandStatusInternal
        /// <summary>
        /// Refreshes a typed status under the lock and CmdMutex, then fills Value. createStatus
        /// builds the result for each failure path, and getValue decodes the payload bytes into T.
        /// A status that is not busy is returned at once, with no subsystem check and no exchange.
        /// </summary>
        private KsCommandStatus<T> GetCommandStatusInternal<T>(KsCommandStatus<T> Status, Func<KsError, KsCommandStatus<T>> createStatus, Func<byte[], T> getValue)
        {
            if (Status.Busy == false)
                return Status;

            if (SubsystemIsRunningInt(false).Value == false)
                return createStatus(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                // If CmdMutex cannot be obtained within 1000 ms, errLinkBusy is returned through
                // createStatus and the block is left untouched.
                if (!CmdMutex.WaitOne(1000))
                    return createStatus(KsError.errLinkBusy);

                try
                {
                    if (Status == null)
                    {
                        this.CmdMutex.ReleaseMutex();
                        return createStatus(KsError.errNullParameter);
                    }

                    // GetCommandStatusBase runs under the mutex taken above. It cannot return
                    // early here, because Busy was already checked as true.
                    GetCommandStatusBase(Status);
                    // Handle 6 is handled apart. For byte[] statuses the 4 bytes of ValueLength
                    // become the value, for int statuses ValueLength itself does, and in both
                    // cases ValueLength is then set to 4. Other types get no value on this path.
                    if (Status.Handle == 6)
                    {
                        if (Status.GetType() == typeof(KsCommandStatus<byte[]>))
                        {
                            // Convert.ChangeType returns the new array as it is, because its type
                            // already equals T.
                            Status.Value = (T)Convert.ChangeType(BitConverter.GetBytes(Status.ValueLength), typeof(T));
                            Status.ValueLength = 4;
                        }
                        else if (Status.GetType() == typeof(KsCommandStatus<int>))
                        {
                            Status.Value = (T)Convert.ChangeType(Status.ValueLength, typeof(T));
                            Status.ValueLength = 4;
                        }
                    }
                    else if ((Status.Done == true) && (Status.Handle >> 56 != 0) && (Status.ValueLength > 0))
                    {
                        // A payload is read only when the command is done, the top byte of Handle
                        // is non-zero and ValueLength is positive. For example, 0x0100000000000002
                        // shifted right by 56 gives 1. For byte[], a non-zero InSyncLatch replaces
                        // ValueLength as the byte count.
                        if ((typeof(T) == typeof(byte[])) && (Status.InSyncLatch != 0))
                            Status.ValueLength = Status.InSyncLatch;
                        byte[] data = new byte[Status.ValueLength];
                        // The payload starts at offset 120, past the reply fields that end at 115.
                        // It is read while the mutex is still held, so no other exchange can
                        // overwrite it first.
                        CmdMemory.Seek(120, SeekOrigin.Begin);
                        CmdMemory.Read(data, 0, Status.ValueLength);
                        // getValue receives exactly the bytes read. A decoder that needs more
                        // bytes than ValueLength throws, and the catch below turns that into
                        // errFailed.
                        Status.Value = getValue(data);
                    }


                    // On success the mutex is released here, before the refreshed Status is
                    // returned after the lock.
                    this.CmdMutex.ReleaseMutex();
                }
                catch
                {
                    // Any exception releases the mutex and returns createStatus(errFailed) in
                    // place of the partly updated status.
                    this.CmdMutex.ReleaseMutex();
                    return createStatus(KsError.errFailed);
                }
            }
            return Status;
        }
        #endregion Private GetCommandStatusInternal

        #region KsCommandStatus GetCommandStatus
        /// <summary>
        /// Refreshes an untyped status with no payload. Unlike the typed path, it calls
        /// GetCommandStatusBase even when Busy is false, and that call then returns without an
        /// exchange. Failures are reported by returning Status.Failed with the error.
        /// </summary>
        public KsCommandStatus GetCommandStatus(KsCommandStatus Status)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return Status.Failed(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                // The same 1000 ms mutex limit as the typed path applies, giving errLinkBusy when
                // it is exceeded.
                if (!CmdMutex.WaitOne(1000))
                    return Status.Failed(KsError.errLinkBusy);

                try
                {
                    if (Status == null)
                    {
                        this.CmdMutex.ReleaseMutex();
                        return Status.Failed(KsError.errNullParameter);
                    }
                    // Any timeout inside the exchange is recorded on Status itself, and the normal
                    // release path below still runs.
                    GetCommandStatusBase(Status);
                    this.CmdMutex.ReleaseMutex();
                }
                catch
                {
                    this.CmdMutex.ReleaseMutex();
                    return Status.Failed(KsError.errFailed);
                }
            }
            return Status;
        }
        /// <summary>
        /// Each typed overload passes a failure builder that calls Status.Failed and casts the
        /// result to its own status type, and a decoder for the payload bytes. This one keeps only
        /// the first byte. The numeric overloads below use BitConverter at index 0 in machine byte
        /// order.
        /// </summary>
        public KsCommandStatus<byte> GetCommandStatus(KsCommandStatus<byte> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<byte>, e => e[0]);
        }
        public KsCommandStatus<UInt16> GetCommandStatus(KsCommandStatus<UInt16> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<UInt16>, e => BitConverter.ToUInt16(e, 0));
        }
        public KsCommandStatus<Int16> GetCommandStatus(KsCommandStatus<Int16> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<Int16>, e => BitConverter.ToInt16(e, 0));
        }
        public KsCommandStatus<UInt32> GetCommandStatus(KsCommandStatus<UInt32> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<UInt32>, e => BitConverter.ToUInt32(e, 0));
        }
        public KsCommandStatus<Int32> GetCommandStatus(KsCommandStatus<Int32> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<Int32>, e => BitConverter.ToInt32(e, 0));
        }
        public KsCommandStatus<UInt64> GetCommandStatus(KsCommandStatus<UInt64> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<UInt64>, e => BitConverter.ToUInt64(e, 0));
        }
        public KsCommandStatus<Int64> GetCommandStatus(KsCommandStatus<Int64> Status)
        {
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<Int64>, e => BitConverter.ToInt64(e, 0));
        }
        public KsCommandStatus<double> GetCommandStatus(KsCommandStatus<double> Status)
        {
            // The double overload reads 8 bytes as an IEEE 754 value, so ValueLength must be at
            // least 8 for the decode to succeed.
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<double>, e => BitConverter.ToDouble(e, 0));
        }
        public KsCommandStatus<byte[]> GetCommandStatus(KsCommandStatus<byte[]> Status)
        {
            // The byte[] decoder returns the read buffer itself. Its length is ValueLength, or
            // InSyncLatch when that is non-zero.
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<byte[]>, e => e);
        }
        public KsCommandStatus<UInt16[]> GetCommandStatus(KsCommandStatus<UInt16[]> Status)
        {
            // The decoder reads ValueLength from the captured Status, which GetCommandStatusBase
            // has already updated by the time the decoder runs, so it matches the buffer length.
            return GetCommandStatusInternal(Status, e => Status.Failed(e) as KsCommandStatus<UInt16[]>, e =>
            {
                // The array is sized from ValueLength, so every 16-bit word of the returned bytes
                // is kept. For example, ValueLength 6 gives 3 elements. Odd byte counts drop the
                // last byte.
                UInt16[] value = new UInt16[Status.ValueLength / 2];
                for (int n = 0; n < Status.ValueLength / 2; n++)
                    value[n] = BitConverter.ToUInt16(e, 2 * n);
                return value;
            });
        }
        #endregion KsCommandStatus GetCommandStatus
    }
}
