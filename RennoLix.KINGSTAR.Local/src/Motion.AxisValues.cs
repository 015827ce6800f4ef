/*
 * Reads and writes per-axis values (velocity, torque, torque offset, following error and digital
 * I/O) by exchanging fixed-layout requests through the shared command block _api.CmdMemory. Each
 * method runs the same sequence: check that the subsystem runs, lock the stream, take CmdMutex
 * within one second, and zero the whole block. It then writes a function code at offset 0 and
 * parameters from offset 8, signals CmdReqEvt, and waits up to ten seconds for CmdAckEvt. After
 * the acknowledgement it reads the reply, either an error code at offset 4 plus any result or a
 * command status from offset 24, while still holding the mutex. The offsets written and read must
 * stay in step for each function code.
 */
using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Asks for the velocity of axis Index from the given source. The request puts Index at
        /// offset 8 and Source as an int at offset 12. The reply carries the error code at offset 4
        /// and the velocity as a double at offsets 16 to 23. The error code and the value come back
        /// together, so a caller must check the error before using the value.
        /// </summary>
        public KsReturn<double> GetAxisVelocity(int Index, McSource Source)
        {
            // Returns errSubsystemNotRunning before taking the lock or the mutex, so a stopped
            // subsystem never makes the caller wait.
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<double>(KsError.errSubsystemNotRunning);
            // The lock serialises threads in this process that share the stream, whose position is
            // shared state moved by every Seek. CmdMutex below guards the whole exchange against
            // its other holders.
            lock (_api.CmdMemory)
            {
                // If another holder keeps the mutex for more than one second, the call gives up
                // with errLinkBusy. Nothing has been written at that point, so the block is left
                // as it was.
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<double>(KsError.errLinkBusy);
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctGetAxisVelocity);
                    // Zeroing the whole block first clears the previous call's parameters and
                    // replies, so any slot this request does not write reads as zero. For example,
                    // offset 4, where the reply error is placed, starts at 0 rather than holding a
                    // stale code.
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    // Offsets 4 to 7 are skipped because they hold the error code in the reply.
                    // Index goes into offsets 8 to 11 in the machine's byte order, as BitConverter
                    // produces it.
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes((int) Source);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // A zero-timeout wait on the acknowledge event before the request is signalled
                    // consumes a leftover signal if the event resets on a successful wait. The
                    // wait below can then only be satisfied by the answer to this request.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    // On timeout the mutex is released and errTimeout is returned without reading
                    // the reply. The block keeps this request's contents until the next call
                    // zeroes it.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }
                    // The reply is read while the mutex is still held, so no other caller can
                    // overwrite the block between the acknowledgement and the read. The value sits
                    // at 16, after the two int parameters at 8 and 12.
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    buffer = new byte[8];
                    _api.CmdMemory.Read(buffer, 0, 8);
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] buf_err = new byte[4];
                    _api.CmdMemory.Read(buf_err, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    // Example: if the reply holds 0 at offsets 4 to 7 and the bytes of 12.5 at 16
                    // to 23, the result carries error code 0 and value 12.5. The raw int is cast
                    // to KsError without a range check.
                    return new KsReturn<double>((KsError) BitConverter.ToInt32(buf_err, 0),
                        BitConverter.ToDouble(buffer, 0));
                }
                catch
                {
                    // Any exception during the exchange releases the mutex and reports errFailed
                    // instead of propagating to the caller.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Sends a new velocity for axis Index: the function code at 0, Index at 8, and Velocity as
        /// an eight-byte double at offsets 12 to 19. The reply is only the error code at offset 4.
        /// </summary>
        public KsError SetAxisVelocity(int Index, double Velocity)
        {
            if (!_api.SubsystemIsRunning().Value) return KsError.errSubsystemNotRunning;
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctSetAxisVelocity);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // For a Velocity of 1.5, this writes the eight IEEE 754 bytes of 1.5 into
                    // offsets 12 to 19. From here on, buffer is eight bytes long.
                    buffer = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // buffer still holds the eight bytes of Velocity. Only its first four bytes
                    // are overwritten with the error code, and ToInt32 below decodes just those
                    // four.
                    _api.CmdMemory.Read(buffer, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(buffer, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Same exchange as GetAxisVelocity, but with the torque function code: Index at 8 and
        /// Source as an int at 12, with the error code returned at 4 and the torque as a double at
        /// 16.
        /// </summary>
        public KsReturn<double> GetAxisTorque(int Index, McSource Source)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<double>(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<double>(KsError.errLinkBusy);
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctGetAxisTorque);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    buffer = new byte[8];
                    _api.CmdMemory.Read(buffer, 0, 8);
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] buf_err = new byte[4];
                    _api.CmdMemory.Read(buf_err, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(buf_err, 0),
                        BitConverter.ToDouble(buffer, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same layout as SetAxisVelocity: Torque goes as a double at offsets 12 to 19. The reply
        /// error code at offset 4 is decoded from the first four bytes of the reused eight-byte
        /// buffer.
        /// </summary>
        public KsError SetAxisTorque(int Index, double Torque)
        {
            if (!_api.SubsystemIsRunning().Value) return KsError.errSubsystemNotRunning;
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctSetAxisTorque);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Torque);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(buffer, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Takes only Index as a parameter, so the request leaves slot 12 unwritten and it stays
        /// zero from the clearing step. The reply reuses that slot, placing the offset as a double
        /// at 12 to 19 and the error code at 4.
        /// </summary>
        public KsReturn<double> GetAxisTorqueOffset(int Index)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<double>(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<double>(KsError.errLinkBusy);
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctGetAxisTorqueOffset);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }
                    // Reads from 12, not from 16 as the source-based getters do, because this
                    // request has no second parameter.
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = new byte[8];
                    _api.CmdMemory.Read(buffer, 0, 8);
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] buf_err = new byte[4];
                    _api.CmdMemory.Read(buf_err, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(buf_err, 0),
                        BitConverter.ToDouble(buffer, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Writes Torque as a double at 12 to 19 after Index at 8, and returns only the error code
        /// from offset 4, as SetAxisTorque does.
        /// </summary>
        public KsError SetAxisTorqueOffset(int Index, double Torque)
        {
            if (!_api.SubsystemIsRunning().Value) return KsError.errSubsystemNotRunning;
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctSetAxisTorqueOffset);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Torque);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // The reused buffer here is the eight-byte array from Torque. Only its first
                    // four bytes receive the error code, which is decoded below.
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(buffer, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(buffer, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Follows the GetAxisVelocity layout with the following-error function code: Index at 8
        /// and Source at 12, with the reply error at 4 and the value as a double at 16.
        /// </summary>
        public KsReturn<double> GetAxisFollowingError(int Index, McSource Source)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<double>(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<double>(KsError.errLinkBusy);
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctGetAxisFollowingError);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes((int) Source);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    buffer = new byte[8];
                    _api.CmdMemory.Read(buffer, 0, 8);
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] buf_err = new byte[4];
                    _api.CmdMemory.Read(buf_err, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double>((KsError) BitConverter.ToInt32(buf_err, 0),
                        BitConverter.ToDouble(buffer, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Asks for one digital input of axis Index. Index goes at 8 and InputNumber at 12. The
        /// reply holds the input state as an int at 16 and the error code at 4.
        /// </summary>
        public KsReturn<bool> GetAxisDigitalInput(int Index, int InputNumber)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<bool>(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<bool>(KsError.errLinkBusy);
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctGetAxisDigitalInput);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(InputNumber);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<bool>(KsError.errTimeout);
                    }
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // buffer is the four-byte array made from InputNumber, which is exactly the
                    // size of the int reply, so it is reused without a new allocation.
                    _api.CmdMemory.Read(buffer, 0, 4);
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] buf_err = new byte[4];
                    _api.CmdMemory.Read(buf_err, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    // Only a reply of exactly 1 maps to true. A reply of 0 gives false, and so
                    // does any other value such as 2 or -1.
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(buf_err, 0),
                        BitConverter.ToInt32(buffer, 0) == 1);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Mirrors GetAxisDigitalInput for an output. OutputNumber goes at 12, and the state is
        /// read as an int from 16 and becomes true only when it equals 1.
        /// </summary>
        public KsReturn<bool> GetAxisDigitalOutput(int Index, int OutputNumber)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsReturn<bool>(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsReturn<bool>(KsError.errLinkBusy);
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctGetAxisDigitalOutput);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(OutputNumber);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<bool>(KsError.errTimeout);
                    }
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // The four-byte OutputNumber array is reused to receive the int state from
                    // offsets 16 to 19.
                    _api.CmdMemory.Read(buffer, 0, 4);
                    _api.CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    byte[] buf_err = new byte[4];
                    _api.CmdMemory.Read(buf_err, 0, 4);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(buf_err, 0),
                        BitConverter.ToInt32(buffer, 0) == 1);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Sets one digital output of axis Index. This is the longest request in the file: Index at
        /// 8, OutputNumber at 12, Value as an int at 16, and ExecutionMode as an int at 20. The
        /// reply is read as a command status starting at offset 24 rather than as a bare error
        /// code.
        /// </summary>
        public KsCommandStatus SetAxisDigitalOutput(int Index, int OutputNumber, bool Value, McExecutionMode ExecutionMode)
        {
            if (!_api.SubsystemIsRunning().Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctSetAxisDigitalOutput);
                    byte[] buf = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buf, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(OutputNumber);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // The bool is sent as a four-byte int, 1 for true and 0 for false. This
                    // matches the int encoding that the digital getters decode, where only 1 means
                    // true.
                    int val = 0;
                    if (Value)
                        val = 1;
                    buffer = BitConverter.GetBytes(val);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    // ExecutionMode is written as its underlying int value at offsets 20 to 23.
                    // The status that follows is read from 24, right after this last parameter.
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes((int) ExecutionMode);
                    _api.CmdMemory.Write(buffer, 0, buffer.Length);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // KsCommandStatus receives the stream and offset 24 and builds the status from
                    // the block. This happens before the mutex is released, so the block still
                    // holds this request's reply.
                    var ret = new KsCommandStatus(_api.CmdMemory, 24);
                    _api.CmdMutex.ReleaseMutex();
                    return ret;
                }
                catch
                {
                    // As in the other methods, the mutex taken earlier is released here and
                    // errFailed is returned in place of the exception.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
