/*
 * Packs axis motion commands into a shared command memory block and hands them to the subsystem
 * through a pair of request and acknowledge events. Every method follows the same sequence. It
 * checks that the subsystem is running, takes the in-process lock and then CmdMutex, and zeroes
 * the block. It writes a function code at offset 0 and the arguments at fixed byte offsets from 8
 * onward, resets the acknowledge event, raises the request event and waits up to ten seconds for
 * the reply. The command-style methods build a KsCommandStatus from the offset just past their
 * last argument, while the two simulation methods read three timing doubles and an error code at
 * offset 4, releasing the mutex on every path after it is acquired.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RTWaitHandle = RennoLix.RTX64.RTAPI.Threading.RTWaitHandle;

namespace RennoLix.KINGSTAR.API
{
    public partial class Motion : IMotion
    {
        /// <summary>
        /// Block layout for this command: Index at 8..11, Distance at 12..19, Velocity at 20..27,
        /// Acceleration at 28..35, Deceleration at 36..43, Jerk at 44..51 and BufferMode at 52..55.
        /// The status is then built from offset 56, the first byte after the arguments. No argument
        /// is range-checked here; whatever values are passed are written as they are.
        /// </summary>
        public KsCommandStatus MoveAxisAdditive(Int32 Index, Double Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McBufferMode BufferMode)
        {
            // Checked before any locking, so a stopped subsystem fails at once without waiting on
            // the mutex or touching the block.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            // The stream position is shared state, so the lock stops threads of this process from
            // interleaving their Seek and Write pairs on the block.
            lock (_api.CmdMemory)
            {
                // Waits at most 1000 ms for CmdMutex; if it is not obtained, errLinkBusy is
                // returned and the block is left untouched.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // The function code occupies bytes 0..3; BitConverter encodes it, and every
                    // later field, in the machine's byte order.
                    Byte[] content = BitConverter.GetBytes((Int32)KsFunctions.fctMoveAxisAdditive);
                    var buffer = new Byte[_api.APISMemSize];

                    // Zeroing the whole APISMemSize block first means fields this command does not
                    // write, including bytes 4..7, hold zero rather than values left by an earlier
                    // command.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    // Bytes 4..7 are skipped: the simulation methods below read the returned error
                    // code from that slot after the acknowledgement.
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    // The enum is cast to Int32 so it takes exactly four bytes, 52..55.
                    content = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    // The acknowledge event is reset before the request is raised, so an
                    // acknowledgement still signalled from an earlier exchange cannot satisfy the
                    // wait below. The stream is rewound to the start of the block first.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Allows up to 10000 ms for the other side to acknowledge. On timeout the
                    // mutex is released and errTimeout is returned, and the request may still be
                    // sitting in the block.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 56 = 52 + 4, the byte just after BufferMode; the status is built
                    // while the mutex is still held, so no other command can overwrite the block
                    // first.
                    var status = new KsCommandStatus(_api.CmdMemory, 56);

                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    // Any exception while writing, signalling or reading becomes errFailed. The
                    // mutex is released here too, so a failed command does not leave later callers
                    // stuck at errLinkBusy.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// With no distance argument the doubles shift down by eight bytes: Velocity at 12..19,
        /// Acceleration at 20..27, Deceleration at 28..35 and Jerk at 36..43. Direction follows at
        /// 44..47 and BufferMode at 48..51, so the status offset is 52.
        /// </summary>
        public KsCommandStatus MoveAxisVelocity(Int32 Index, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction, McBufferMode BufferMode)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] content = BitConverter.GetBytes((Int32)KsFunctions.fctMoveAxisVelocity);
                    var buffer = new Byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    // Direction is written as a four-byte Int32 ahead of BufferMode, unlike the
                    // InchAxis layout, where it follows Jerk at 52.
                    content = BitConverter.GetBytes((Int32)Direction);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    content = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 52 = 48 + 4, just past BufferMode.
                    var status = new KsCommandStatus(_api.CmdMemory, 52);

                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same layout as MoveAxisVelocity up to Direction at 44..47, but with no BufferMode field,
        /// so the status starts at 48. The exchange and its timeouts are identical to the other
        /// commands.
        /// </summary>
        public KsCommandStatus JogAxis(Int32 Index, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] content = BitConverter.GetBytes((Int32)KsFunctions.fctJogAxis);
                    var buffer = new Byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    content = BitConverter.GetBytes((Int32)Direction);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 48 = 44 + 4, the byte after Direction.
                    var status = new KsCommandStatus(_api.CmdMemory, 48);

                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Distance comes before Velocity, so the layout matches MoveAxisAdditive through Jerk at
        /// 44..51. Direction takes the 52..55 slot that BufferMode uses there, and the status is
        /// again read from 56.
        /// </summary>
        public KsCommandStatus InchAxis(Int32 Index, Double Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] content = BitConverter.GetBytes((Int32)KsFunctions.fctInchAxis);
                    var buffer = new Byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    // Seeks to 52 because Jerk, written at 44, is eight bytes long.
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    content = BitConverter.GetBytes((Int32)Direction);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 56 = 52 + 4, just past Direction.
                    var status = new KsCommandStatus(_api.CmdMemory, 56);

                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends only Index at 8..11 and Amplitude as a double from 12; the status is built from
        /// offset 20.
        /// </summary>
        public KsCommandStatus TestAxis(Int32 Index, Double Amplitude)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] content = BitConverter.GetBytes((Int32)KsFunctions.fctTestAxis);
                    var buffer = new Byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Amplitude);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 20 = 12 + 8, the byte after the Amplitude double.
                    var status = new KsCommandStatus(_api.CmdMemory, 20);

                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Every argument is an Int32: Index at 8..11, TriggerIndex at 12..15 and BufferMode at
        /// 16..19, so the status starts at 20.
        /// </summary>
        public KsCommandStatus AxisWaitForTrigger(Int32 Index, Int32 TriggerIndex, McBufferMode BufferMode)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] content = BitConverter.GetBytes((Int32)KsFunctions.fctAxisWaitForTrigger);
                    var buffer = new Byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(TriggerIndex);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    content = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 20 = 16 + 4, just past BufferMode.
                    var status = new KsCommandStatus(_api.CmdMemory, 20);

                    _api.CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Uses the same argument layout as InchAxis, with Position in place of Distance and
        /// Direction at 52..55. Instead of a KsCommandStatus, it reads the results written back
        /// into the block after the acknowledgement and returns them as a McMoveDuration together
        /// with the error code from bytes 4..7.
        /// </summary>
        public KsReturn<McMoveDuration> SimulateAxisAbsolute(Int32 Index, Double Position, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                // Failures that happen before the exchange return a KsReturn that carries only an
                // error code and no McMoveDuration.
                return new KsReturn<McMoveDuration>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<McMoveDuration>(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] content = BitConverter.GetBytes((Int32)KsFunctions.fctSimulateAxisAbsolute);
                    var buffer = new Byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    content = BitConverter.GetBytes((Int32)Direction);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McMoveDuration>(KsError.errTimeout);
                    }

                    // The results are three doubles placed right after the arguments: acceleration
                    // time at 56..63, deceleration time at 64..71 and total duration at 72..79.
                    var moveDuration = new McMoveDuration();
                    // This eight-byte buffer is reused for every read; for the error code only its
                    // first four bytes are refilled and converted.
                    content = new Byte[8];

                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    _api.CmdMemory.Read(content, 0, 8);
                    moveDuration.AccelerationTime = BitConverter.ToDouble(content, 0);
                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);
                    _api.CmdMemory.Read(content, 0, 8);
                    moveDuration.DecelerationTime = BitConverter.ToDouble(content, 0);
                    _api.CmdMemory.Seek(72, SeekOrigin.Begin);
                    _api.CmdMemory.Read(content, 0, 8);
                    moveDuration.Duration = BitConverter.ToDouble(content, 0);

                    // The error code sits at 4..7 as an Int32 and is cast to KsError. The timing
                    // fields are filled and returned whatever code comes back, so a caller must
                    // check the error before trusting the duration.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(content, 0, 4);
                    // Rewinds the stream before releasing the mutex, leaving it at the start of
                    // the block for the next command.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McMoveDuration>((KsError)BitConverter.ToInt32(content, 0), moveDuration);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McMoveDuration>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Unlike the absolute variant, this command has no Direction field, so the argument block
        /// ends after Jerk at 51. Every result field therefore shifts four bytes earlier than in
        /// SimulateAxisAbsolute.
        /// </summary>
        public KsReturn<McMoveDuration> SimulateAxisRelative(Int32 Index, Double Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsReturn<McMoveDuration>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<McMoveDuration>(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] content = BitConverter.GetBytes((Int32)KsFunctions.fctSimulateAxisRelative);
                    var buffer = new Byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Distance is taken as a signed double, and its sign is passed through
                    // unchanged in the absence of a direction argument.
                    content = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(content, 0, content.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    content = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(content, 0, content.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McMoveDuration>(KsError.errTimeout);
                    }

                    var moveDuration = new McMoveDuration();
                    content = new Byte[8];

                    // Result layout for the relative form: acceleration time at 52..59,
                    // deceleration time at 60..67 and duration at 68..75, each read with the same
                    // eight-byte buffer.
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    _api.CmdMemory.Read(content, 0, 8);
                    moveDuration.AccelerationTime = BitConverter.ToDouble(content, 0);
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    _api.CmdMemory.Read(content, 0, 8);
                    moveDuration.DecelerationTime = BitConverter.ToDouble(content, 0);
                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);
                    _api.CmdMemory.Read(content, 0, 8);
                    moveDuration.Duration = BitConverter.ToDouble(content, 0);

                    // Reads the error code from the same 4..7 slot as every simulation reply; the
                    // zeroing done before the request means a code the other side never wrote
                    // reads back as zero.
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(content, 0, 4);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The error code and the move duration are returned together; as in the
                    // absolute form, the duration is present even when the code reports a failure.
                    return new KsReturn<McMoveDuration>((KsError)BitConverter.ToInt32(content, 0), moveDuration);
                }
                catch
                {
                    // On any exception the mutex is released and errFailed is returned without a
                    // McMoveDuration, matching the early-return cases above.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McMoveDuration>(KsError.errFailed);
                }
            }
        }
    }
}
