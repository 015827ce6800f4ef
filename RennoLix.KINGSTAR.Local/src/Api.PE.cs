/*
 * Each method sends one axis setting to the running subsystem through a shared command block and
 * returns the subsystem's reply as a KsError. All eight use the same handshake. Each checks that
 * the subsystem is running, then locks CmdMemory within the process and takes CmdMutex. It zeroes
 * the whole block, writes a 4-byte function code at offset 0, the axis index at offset 8 and its
 * arguments from offset 12 on, raises CmdReqEvt and waits up to ten seconds for CmdAckEvt. The
 * reply is the 4-byte code found at offset 4, and every return made while CmdMutex is held
 * releases it first.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Block layout for this command is four consecutive 4-byte fields: function code at 0,
        /// reply at 4, Index at 8 and the McPolarity value, cast to int, at 12.
        /// </summary>
        public KsError SetAxisDirection(int Index, McPolarity Direction)
        {
            // Checked before any locking, so a stopped subsystem gets errSubsystemNotRunning
            // without waiting and without touching the block.
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            // The monitor keeps threads of this process from interleaving their Seek and Write
            // sequences on the block's single shared position; CmdMutex is then taken as a second
            // gate.
            lock (_api.CmdMemory)
            {
                // If the gate is not free within 1000 ms the call returns errLinkBusy; nothing has
                // been written and the mutex is not held, so there is nothing to release.
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisDirection);
                    // Clear any acknowledgement still pending from an earlier timed-out command.
                    _api.CmdAckEvt.WaitOne(0);
                    // Zeroing the whole block first means slots this command does not write, and
                    // the reply slot at offset 4, read as 0 rather than as values left by an
                    // earlier command.
                    byte[] zeros = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The function code goes at offset 0; bytes 4 to 7 are skipped because they
                    // carry the reply.
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Offset 8 carries the axis index in every command in this class; command
                    // arguments start at 12.
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)Direction);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Rewinding before the request leaves the block position at its start for
                    // whichever side reads it next.
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The request is raised only after every field is written, so the block is
                    // complete when the request is seen.
                    _api.CmdReqEvt.Set();
                    // On a ten-second timeout the mutex is released and errTimeout returned; the
                    // acknowledgement may still arrive later, which the zero-wait drain at the top
                    // of the next call absorbs.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // The reply is read into the array last used for writing; only its first four
                    // bytes are overwritten and converted, which works because every buffer
                    // written here is at least four bytes long.
                    _api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    // The raw int is cast straight to KsError, so a code the enum does not name
                    // comes back unchanged.
                    return (KsError)BitConverter.ToInt32(bytes, 0);
                }
                catch
                {
                    // Any exception while the block is in use ends here: the mutex is released and
                    // the caller gets errFailed instead of the exception.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Same handshake and layout as SetAxisDirection, with fctSetAxisEncoder as the code and
        /// the McEncoder value cast to int at offset 12.
        /// </summary>
        public KsError SetAxisEncoder(int Index, McEncoder Encoder)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisEncoder);
                    // Drains a stale acknowledgement before the new request, for the same reason
                    // as in SetAxisDirection.
                    _api.CmdAckEvt.WaitOne(0);
                    // Zero fill keeps earlier, longer commands from leaving argument bytes behind
                    // in this one.
                    byte[] zeros = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)Encoder);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdReqEvt.Set();
                    // Timeout handling matches SetAxisDirection: release the mutex, report
                    // errTimeout.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // The reply at offset 4 is the subsystem's status for this command, not an
                    // echo of the encoder value.
                    _api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(bytes, 0);
                }
                catch
                {
                    // Failures inside the handshake are reported as errFailed after the mutex is
                    // released.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Sends one on/off flag for axis Index; the bool travels as a 4-byte int at offset 12.
        /// </summary>
        public KsError EnableAxisUnitConversion(int Index, bool Active)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Function code for this command; the rest of the layout matches the other
                    // single-argument commands.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctEnableAxisUnitConversion);
                    _api.CmdAckEvt.WaitOne(0);
                    byte[] zeros = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // Active true gives 1, written as bytes 01 00 00 00 on a little-endian machine
                    // because BitConverter uses machine byte order; false gives 0.
                    int value = 0;
                    if (Active)
                    {
                        value = 1;
                    }
                    bytes = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // Request is raised only after the flag is in place at offset 12.
                    _api.CmdReqEvt.Set();
                    // Same ten-second limit as the other commands; the mutex is released before
                    // errTimeout is returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    _api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    // bytes still holds the flag's four bytes, which the reply overwrites in full.
                    _api.CmdMemory.Read(bytes, 0, 4);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(bytes, 0);
                }
                catch
                {
                    // Exceptions become errFailed after the mutex is released.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Sends where the home switch for axis Index is read from; five 4-byte ints fill offsets 8
        /// to 27 with Index, the AxisSwitch flag, ModuleIndex, BitOffset and the Invert flag.
        /// </summary>
        public KsError SetAxisHomeSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Function code for the home-switch command at offset 0.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisHomeSwitch);
                    _api.CmdAckEvt.WaitOne(0);
                    byte[] zeros = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // AxisSwitch becomes 1 or 0; for example Index 2, AxisSwitch false,
                    // ModuleIndex 3, BitOffset 5, Invert true writes 2, 0, 3, 5, 1 at offsets 8,
                    // 12, 16, 20, 24.
                    int value = 0;
                    if (AxisSwitch)
                    {
                        value = 1;
                    }
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // ModuleIndex and BitOffset are passed through unchecked, so their ranges are
                    // whatever the subsystem accepts.
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(ModuleIndex);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(BitOffset);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Invert is converted the same way and lands at offset 24, the last field of
                    // this command.
                    int value2 = 0;
                    if (Invert)
                    {
                        value2 = 1;
                    }
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(value2);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The request is raised after all five arguments are written.
                    _api.CmdReqEvt.Set();
                    // Timeout path releases the mutex and reports errTimeout.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // The reply is read over the Invert buffer's four bytes and returned as the
                    // status.
                    _api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(bytes, 0);
                }
                catch
                {
                    // Any exception here yields errFailed after releasing the mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Same layout as SetAxisHomeSwitch with one more 4-byte flag, Enable, at offset 28, so the
        /// arguments occupy offsets 8 to 31.
        /// </summary>
        public KsError SetAxisPositiveLimitSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert, bool Enable)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Function code for the positive limit switch.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisPositiveLimitSwitch);
                    _api.CmdAckEvt.WaitOne(0);
                    byte[] zeros = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // AxisSwitch maps to 1 or 0 at offset 12, as in the home-switch command.
                    int value = 0;
                    if (AxisSwitch)
                    {
                        value = 1;
                    }
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(ModuleIndex);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(BitOffset);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Invert goes to offset 24 as 1 or 0.
                    int value2 = 0;
                    if (Invert)
                    {
                        value2 = 1;
                    }
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(value2);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Enable is the extra field; true writes 1 at offset 28 and false leaves 0.
                    int value3 = 0;
                    if (Enable)
                    {
                        value3 = 1;
                    }
                    _api.CmdMemory.Seek(28L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(value3);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The request is raised once all six argument fields are written.
                    _api.CmdReqEvt.Set();
                    // Timeout releases the mutex and returns errTimeout.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // Reply code read from offset 4.
                    _api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(bytes, 0);
                }
                catch
                {
                    // Exceptions are reported as errFailed after releasing the mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Identical layout to SetAxisPositiveLimitSwitch; only the function code at offset 0
        /// differs, so the two must change together if the layout changes.
        /// </summary>
        public KsError SetAxisNegativeLimitSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert, bool Enable)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Function code for the negative limit switch.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisNegativeLimitSwitch);
                    _api.CmdAckEvt.WaitOne(0);
                    byte[] zeros = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // AxisSwitch becomes 1 or 0 at offset 12.
                    int value = 0;
                    if (AxisSwitch)
                    {
                        value = 1;
                    }
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(ModuleIndex);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(BitOffset);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Invert is written as 1 or 0 at offset 24.
                    int value2 = 0;
                    if (Invert)
                    {
                        value2 = 1;
                    }
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(value2);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Enable is written as 1 or 0 at offset 28.
                    int value3 = 0;
                    if (Enable)
                    {
                        value3 = 1;
                    }
                    _api.CmdMemory.Seek(28L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(value3);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The request follows the last argument write.
                    _api.CmdReqEvt.Set();
                    // After a timeout the mutex is released and errTimeout returned.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // Reply code read from offset 4.
                    _api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(bytes, 0);
                }
                catch
                {
                    // Exceptions give errFailed after the mutex is released.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Sends a whole motion profile: ProfileType as a 4-byte int at 12, then seven 8-byte
        /// fields at 16, 24, 32, 40, 48, 56 and 64, so the writes reach byte 71 and APISMemSize
        /// must be at least 72.
        /// </summary>
        public KsError SetAxisMotionProfile(int Index, McProfileSettings Settings)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Function code for the profile command.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisMotionProfile);
                    _api.CmdAckEvt.WaitOne(0);
                    byte[] zeros = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // The profile type enum is cast to int and fills offsets 12 to 15, which puts
                    // the first 8-byte field at 16.
                    bytes = BitConverter.GetBytes((int)Settings.ProfileType);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    // From here each field is 8 bytes wide, so every offset is 8 more than the one
                    // before.
                    bytes = BitConverter.GetBytes(Settings.MinimumFollowingError);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Settings.MaximumFollowingError);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(32L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Settings.MaximumVelocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(40L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Settings.Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(48L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Settings.Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(56L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Settings.Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(64L, SeekOrigin.Begin);
                    // Jolt is the last field and ends at byte 71.
                    bytes = BitConverter.GetBytes(Settings.Jolt);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The request is raised after all eight fields are in place.
                    _api.CmdReqEvt.Set();
                    // Timeout releases the mutex and reports errTimeout.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // bytes now holds Jolt's 8 bytes; the read overwrites only the first four and
                    // ToInt32 uses just those, so the leftover upper bytes do not affect the
                    // result.
                    _api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(bytes, 0);
                }
                catch
                {
                    // Exceptions give errFailed after releasing the mutex.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Sends three override factors for axis Index as 8-byte values right after the 4-byte
        /// index, at offsets 12, 20 and 28, ending at byte 35.
        /// </summary>
        public KsError SetAxisMotionProfileOverride(int Index, double VelocityFactor, double AccelerationFactor, double JerkFactor)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            lock (_api.CmdMemory)
            {
                if (!_api.CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Function code for the override command.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctSetAxisMotionProfileOverride);
                    _api.CmdAckEvt.WaitOne(0);
                    byte[] zeros = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeros, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // VelocityFactor fills offsets 12 to 19 directly after the index, unlike the
                    // profile command, which starts its 8-byte fields at 16.
                    bytes = BitConverter.GetBytes(VelocityFactor);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(20L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(AccelerationFactor);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(28L, SeekOrigin.Begin);
                    // JerkFactor is the last field, at offsets 28 to 35.
                    bytes = BitConverter.GetBytes(JerkFactor);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The request is raised after the three factors are written.
                    _api.CmdReqEvt.Set();
                    // Timeout releases the mutex and reports errTimeout.
                    if (!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // The read reuses the 8-byte JerkFactor buffer; only its first four bytes
                    // become the reply.
                    _api.CmdMemory.Seek(4L, SeekOrigin.Begin);
                    _api.CmdMemory.Read(bytes, 0, 4);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(bytes, 0);
                }
                catch
                {
                    // Exceptions give errFailed after the mutex is released.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
    }
}
