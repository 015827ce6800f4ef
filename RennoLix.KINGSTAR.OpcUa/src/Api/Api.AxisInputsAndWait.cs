/*
 * Forwards axis input reads and one forced input write to remote calls through LockExecute, and
 * offers blocking and Task-based waits on command status objects. Each I/O method packs its
 * arguments into an object array, hands LockExecute the method name and GetNodeId, and maps the
 * returned output arguments into a KsError or KsReturn. The last callback receives a KsError and
 * wraps it with no value. The WaitForCommand overloads poll GetCommandStatus until the command
 * stops being busy or the timeout runs out, and can call AbortCommand afterwards. The async
 * overloads run those same blocking waits on the thread pool.
 */
#pragma warning disable CS1591
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api
    {
        /// <summary>
        /// The whole result is output argument 0 read as a KsError; the last callback returns the
        /// KsError it is given unchanged.
        /// </summary>
        public KsError ForceAxisInputDWord(int Index, int ByteOffset, uint Value)
        {
            return LockExecute<KsError>(
                "ForceAxisInputDWord",
                GetNodeId,
                () => new object[] { Index, ByteOffset, Value },
                outputArguments =>
                {
                    // Unboxing needs the boxed type to match exactly, so output argument 0 must
                    // arrive as a KsError or this cast throws.
                    return (KsError)outputArguments[0];
                },
                ksErr =>
                {
                    return ksErr;
                });
        }

        /// <summary>
        /// The error code comes back in output argument 0 and the bit value in output argument 1,
        /// in that order.
        /// </summary>
        public KsReturn<bool> ReadAxisInputBit(int Index, int BitOffset)
        {
            return LockExecute<KsReturn<bool>>(
                "ReadAxisInputBit",
                GetNodeId,
                () => new object[] { Index, BitOffset },
                outputArguments =>
                {
                    return new KsReturn<bool>((KsError)outputArguments[0], (bool)outputArguments[1]);
                },
                ksErr =>
                {
                    // This path builds a KsReturn from the error alone, so it carries no bit
                    // value.
                    return new KsReturn<bool>(ksErr);
                });
        }

        /// <summary>
        /// ByteOffset addresses a byte; ReadAxisInputBit takes a BitOffset instead.
        /// </summary>
        public KsReturn<byte> ReadAxisInputByte(int Index, int ByteOffset)
        {
            return LockExecute<KsReturn<byte>>(
                "ReadAxisInputByte",
                GetNodeId,
                () => new object[] { Index, ByteOffset },
                outputArguments =>
                {
                    // The value is unboxed as byte, so output argument 1 must be boxed as exactly
                    // byte, not as another integer type.
                    return new KsReturn<byte>((KsError)outputArguments[0], (byte)outputArguments[1]);
                },
                ksErr =>
                {
                    return new KsReturn<byte>(ksErr);
                });
        }

        /// <summary>
        /// The same call pattern is used, but output argument 1 must be boxed as a ushort for the
        /// cast below.
        /// </summary>
        public KsReturn<ushort> ReadAxisInputWord(int Index, int ByteOffset)
        {
            return LockExecute<KsReturn<ushort>>(
                "ReadAxisInputWord",
                GetNodeId,
                () => new object[] { Index, ByteOffset },
                outputArguments =>
                {
                    return new KsReturn<ushort>((KsError)outputArguments[0], (ushort)outputArguments[1]);
                },
                ksErr =>
                {
                    return new KsReturn<ushort>(ksErr);
                });
        }

        /// <summary>
        /// The same call pattern is used, but output argument 1 must be boxed as a uint.
        /// </summary>
        public KsReturn<uint> ReadAxisInputDWord(int Index, int ByteOffset)
        {
            return LockExecute<KsReturn<uint>>(
                "ReadAxisInputDWord",
                GetNodeId,
                () => new object[] { Index, ByteOffset },
                outputArguments =>
                {
                    return new KsReturn<uint>((KsError)outputArguments[0], (uint)outputArguments[1]);
                },
                ksErr =>
                {
                    return new KsReturn<uint>(ksErr);
                });
        }

        /// <summary>
        /// Task.Run moves the blocking sleep-and-poll loop off the caller's thread.
        /// ConfigureAwait(false) means the await does not resume on a captured synchronization
        /// context.
        /// </summary>
        public async Task<KsCommandStatus> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// This and each later async overload differ only in the status type. Overload resolution
        /// on Status picks the matching synchronous WaitForCommand.
        /// </summary>
        public async Task<KsCommandStatus<byte>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<ushort>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<short>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<short> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<uint>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<uint> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<int>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<int> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<ulong>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<ulong> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<long>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<long> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<double>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<double> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<byte[]>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte[]> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<ushort[]>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort[]> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<SdoObjectDescription>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoObjectDescription> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        public async Task<KsCommandStatus<SdoEntryDescription>> WaitForCommandAsync(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoEntryDescription> Status)
        {
            return await Task.Run(() =>
            {
                return WaitForCommand(Timeout, AbortOnTimeout, Status);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared poller for the typed overloads. It sleeps 10 ms per step and refreshes through
        /// GetCommand. Unlike the non-generic overload, it has no early exit on InVelocity or
        /// InSync.
        /// </summary>
        private KsCommandStatus<T> WaitForCommand<T>(double Timeout, bool AbortOnTimeout, KsCommandStatus<T> Status, System.Func<KsCommandStatus<T>, KsCommandStatus<T>> GetCommand, System.Func<KsCommandStatus<T>, KsCommandStatus<T>> Abort)
        {
            // With a null Status it returns a new status holding errNullParameter, and no polling
            // or abort happens.
            if (Status == null)
            {
                KsCommandStatus<T> error = new KsCommandStatus<T>(KsError.errNullParameter);
                return error;
            }

            // Time counts milliseconds of sleep only, while Timeout is in seconds. For example,
            // Timeout 0.5 allows at most 50 sleeps (Time 0 to 490), each followed by a refresh
            // from the iterator clause. With Timeout 0 or less, or a Status that is not busy,
            // nothing is polled.
            for (int Time = 0; Status.Busy && (Time < (Timeout * 1000.0)); Time += 10, Status = GetCommand(Status))
            {
                Thread.Sleep(10);
            }

            // The abort runs only if the command is still busy when time runs out. Its result is
            // returned as is, with no follow-up polling.
            if (Status.Busy && AbortOnTimeout)
            {
                Status = Abort(Status);
            }

            return Status;
        }

        /// <summary>
        /// Polls every 100 ms. For example, Timeout 2.0 gives up to 20 refreshes. Time counts only
        /// the sleeps, so the wall-clock wait is longer by the time the refresh calls take.
        /// </summary>
        public KsCommandStatus WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus Status)
        {
            if (Status == null)
            {
                KsCommandStatus error = new KsCommandStatus(KsError.errNullParameter);
                return error;
            }

            // Time advances inside the body, so the refreshed Status is tested by the exits below
            // before the loop condition checks Busy again.
            for (int Time = 0; Status.Busy && (Time < (Timeout * 1000.0));)
            {
                Thread.Sleep(100);
                Time += 100;
                Status = GetCommandStatus(Status);

                // It returns as soon as both InVelocity and InSync are set, even if Busy is still
                // set.
                if (Status.InVelocity && Status.InSync)
                {
                    return Status;
                }

                // A Done status ends the wait at once, without rechecking the loop condition.
                if (Status.Done)
                {
                    return Status;
                }
            }

            // This point is reached only after the timeout ran out or Busy cleared without the
            // Done or InVelocity-and-InSync exits firing.
            if (Status.Busy && AbortOnTimeout)
            {
                Status = AbortCommand(Status);

                // Only when Handle is below 6 does it keep polling after the abort. For any other
                // handle, the abort result is returned directly.
                if (Status.Handle < 6)
                {
                    // It allows the abort at most 10 refreshes (about 1 s of sleep) to clear Busy,
                    // then returns whatever status it has.
                    for (int Time = 0; Status.Busy && Time < 1000; Time += 100, Status = GetCommandStatus(Status))
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            return Status;
        }

        /// <summary>
        /// The lambdas let the compiler bind the GetCommandStatus and AbortCommand overloads for
        /// byte. The polling itself is done by the generic helper.
        /// </summary>
        public KsCommandStatus<byte> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        public KsCommandStatus<ushort> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        public KsCommandStatus<short> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<short> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        public KsCommandStatus<uint> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<uint> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        public KsCommandStatus<int> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<int> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        public KsCommandStatus<ulong> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<ulong> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        public KsCommandStatus<long> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<long> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        public KsCommandStatus<double> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<double> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        /// <summary>
        /// Array-typed statuses take the same path. Only the refresh and abort overloads chosen for
        /// byte[] differ.
        /// </summary>
        public KsCommandStatus<byte[]> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<byte[]> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        public KsCommandStatus<ushort[]> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<ushort[]> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        /// <summary>
        /// SDO description statuses are polled the same way, at 10 ms steps, with no early exit.
        /// </summary>
        public KsCommandStatus<SdoObjectDescription> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoObjectDescription> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }

        /// <summary>
        /// This is the last typed overload. Each typed overload follows the same delegation, so a
        /// new status type needs both a sync and an async overload added here.
        /// </summary>
        public KsCommandStatus<SdoEntryDescription> WaitForCommand(double Timeout, bool AbortOnTimeout, KsCommandStatus<SdoEntryDescription> Status)
        {
            return WaitForCommand(Timeout, AbortOnTimeout, Status, (s) => { return GetCommandStatus(s); }, (s) => { return AbortCommand(s); });
        }
    }
}
