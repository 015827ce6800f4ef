using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Client-side wrapper for the axis-configuration commands. Every method follows one protocol:
    /// take the in-process lock, take the cross-process CmdMutex, clear the shared block, write the
    /// command word at offset 0 and arguments from offset 8, reset CmdAckEvt (an earlier command's
    /// late acknowledgement), signal CmdReqEvt, wait on CmdAckEvt, then read the status at offset 4
    /// and any results after the arguments.
    /// </summary>
    public partial class Motion : IMotion
    {
        /// <summary>
        /// All state goes through this object: the shared memory stream, the mutex and the two
        /// events. It is set once in the constructor and never replaced.
        /// </summary>
        private Api _api;

        /// <summary>
        /// The instance keeps no state of its own. Thread safety comes from locking on
        /// _api.CmdMemory, so every caller sharing the same Api is serialized no matter which
        /// wrapper object it uses.
        /// </summary>
        public Motion(Api api)
        {
            _api = api;
        }

        /// <summary>
        /// Returns the control modes the axis reports as available, decoded from a 32-bit mask into
        /// an array. If no bit is set, the array is empty. The status read from offset 4 is
        /// returned alongside the array, so callers must check the error before trusting the list.
        /// </summary>
        public KsReturn<McControlMode[]> GetAxisAvailableControlModes(int Index)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                // The running check comes before any lock or mutex, so a stopped subsystem fails
                // at once and the shared block is left untouched.
                return new KsReturn<McControlMode[]>(KsError.errSubsystemNotRunning);
            }

            // The Monitor lock keeps threads of this process from interleaving their seeks and
            // writes on the shared stream position. The mutex that follows keeps other processes
            // out. Both are needed, and the lock is always taken first.
            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    // This path returns without calling ReleaseMutex because the mutex was never
                    // acquired. Releasing it here would throw.
                    return new KsReturn<McControlMode[]>(KsError.errLinkBusy);
                }

                // Every exit after this point must release the mutex exactly once. The timeout
                // path, the normal path and the catch each do so explicitly. That is why the
                // release calls are not in a finally block, and why adding a new return here
                // requires its own release.
                try
                {
                    // Result
                    byte[] result = new byte[4];

                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020000);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    // The whole block is zeroed so that argument slots this command does not use
                    // read as 0 rather than leftovers from an earlier command.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The command word is 4 bytes at offset 0. Offset 4 is the status word that
                    // comes back after the acknowledgement, and arguments start at offset 8.
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    // BitConverter writes in the host's byte order, so the other side must read
                    // the same order. Index is written as a 4-byte int at offset 8 and is not
                    // range-checked here.
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // On timeout the mutex is released, but the other side may still act on
                        // the request later and write results into the block while another caller
                        // holds it.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McControlMode[]>(KsError.errTimeout);
                    }

                    // Read the available modes
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The mode mask comes back in the first argument-result slot, at offset 12,
                    // directly after the axis index.
                    _api.CmdMemory.Read(result, 0, 4);

                    // Read the command status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errBuf = new byte[4];
                    // The status is read after the result but from the lower offset. Both reads
                    // are absolute seeks, so their order does not matter.
                    _api.CmdMemory.Read(errBuf, 0, 4);

                    // Go to beginning of shared Memory
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The mutex is released before decoding. Everything needed has already been
                    // copied into the local buffers, so decoding does not touch the shared memory.
                    _api.CmdMutex.ReleaseMutex();

                    // The list is built in bit order, from lowest to highest, which sets the order
                    // of the returned array. For example, a mask of 0x0000000B yields modeManual,
                    // modeDirectPos and modeDirectTor.
                    IList<McControlMode> list = new List<McControlMode>();

                    // The mask is read as unsigned. Only bits 0 to 9 are mapped below, and any
                    // higher bits are ignored without notice.
                    uint mode = BitConverter.ToUInt32(result, 0);

                    // Each test checks one independent bit. Several modes can be reported
                    // together, and the order of these checks is the order of the output.
                    if ((mode & 0x00000001) == 0x00000001)  // if bit is set
                    {
                        list.Add(McControlMode.modeManual);
                    }
                    if ((mode & 0x00000002) == 0x00000002)  // if bit is set
                    {
                        list.Add(McControlMode.modeDirectPos);
                    }
                    if ((mode & 0x00000004) == 0x00000004)  // if bit is set
                    {
                        list.Add(McControlMode.modeDirectVel);
                    }
                    if ((mode & 0x00000008) == 0x00000008)  // if bit is set
                    {
                        list.Add(McControlMode.modeDirectTor);
                    }
                    if ((mode & 0x00000010) == 0x00000010)  // if bit is set
                    {
                        list.Add(McControlMode.modePidVel);
                    }
                    if ((mode & 0x00000020) == 0x00000020)  // if bit is set
                    {
                        list.Add(McControlMode.modePidTor);
                    }
                    if ((mode & 0x00000040) == 0x00000040)  // if bit is set
                    {
                        list.Add(McControlMode.modeMasterIntPos);
                    }
                    if ((mode & 0x00000080) == 0x00000080)  // if bit is set
                    {
                        list.Add(McControlMode.modeMasterIntVel);
                    }
                    if ((mode & 0x00000100) == 0x00000100)  // if bit is set
                    {
                        list.Add(McControlMode.modeMasterIntTor);
                    }
                    if ((mode & 0x00000200) == 0x00000200)  // if bit is set
                    {
                        // Bit 9 (0x200) is the highest mode decoded. A new mode bit would need its
                        // own check added here.
                        list.Add(McControlMode.modeSlaveInt);
                    }

                    // The error code is cast to KsError without validation, so a value not in the
                    // enum passes through as a raw number.
                    return new KsReturn<McControlMode[]>((KsError)BitConverter.ToInt32(errBuf, 0), list.ToArray());
                }
                catch
                {
                    // This catch covers stream and conversion failures. If the failure happens
                    // after the release on the normal path, the mutex is released a second time.
                    // ReleaseMutex on a mutex this thread no longer owns throws, and that
                    // exception would escape this handler.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McControlMode[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Asks the subsystem to switch the axis to the given control mode. The mode is sent as the
        /// enum's integer value. A KsCommandStatus is built from the shared memory starting at
        /// offset 16, just past the two 4-byte arguments at 8 and 12.
        /// </summary>
        public KsCommandStatus SetAxisControlMode(int Index, McControlMode ControlMode)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020001);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SecondArg - control mode
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The enum is cast to int so that exactly 4 bytes are written, matching the
                    // slot width of the arguments that follow.
                    word = BitConverter.GetBytes((int)ControlMode);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return status
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 16);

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
        /// Maps an axis onto process-image locations. Twenty-five 4-byte arguments are written at
        /// offsets 8 through 104. Each signal is a module/offset pair plus an invert flag, or a
        /// length for encoder, position, velocity and torque. Only the status word is returned.
        /// </summary>
        public KsError SetVirtualAxis(int Index, McVirtualAxis Axis)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020002);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - Axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SecondArg - Power Status Modlue
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The module and offset values are written with BitConverter.GetBytes using
                    // their declared types. The next offset assumes each value is 4 bytes, so
                    // changing a field's type in McVirtualAxis would shift every later slot.
                    word = BitConverter.GetBytes(Axis.PowerStatusModule);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // ThirdArg - Power Status Offset
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.PowerStatusOffset);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // ForthArg - Power Status Invert
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    // Booleans are sent as a 4-byte int, 0 or 1, not as BitConverter's 1-byte
                    // bool, so that each flag fills a whole slot.
                    int invert = 0;
                    if (Axis.PowerStatusInvert == true) invert = 1;
                    word = BitConverter.GetBytes(invert);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FifthArg - Alarm Status Module
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.AlarmModule);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SixthArg - Alarm Status Offset
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.AlarmOffset);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SeventhArg - Alarm Status Invert
                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    // invert is reused for every flag. It is reset to 0 before each test, so a
                    // true flag earlier does not carry over to the next one.
                    invert = 0;
                    if (Axis.AlarmInvert == true) invert = 1;
                    word = BitConverter.GetBytes(invert);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // EigthArg - Power Control Module
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.PowerControlModule);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // NinthArg - Power Control Offset
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.PowerControlOffset);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // TenthArg - Power Control Invert
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    invert = 0;
                    if (Axis.PowerControlInvert == true) invert = 1;
                    word = BitConverter.GetBytes(invert);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // EleventhArg - Reset Module
                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.ResetModule);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // TwelvthArg - Reset Offset
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.ResetOffset);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // ThirteenthArg - Reset Invert
                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    invert = 0;
                    if (Axis.ResetInvert == true) invert = 1;
                    word = BitConverter.GetBytes(invert);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FourteenthArg - Encoder Module
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.EncoderModule);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FifteenthArg - Encoder Offset
                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.EncoderOffset);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SixteenthArg - Encoder Length
                    _api.CmdMemory.Seek(68, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.EncoderLength);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SeventeenthArg - Position Command Module
                    _api.CmdMemory.Seek(72, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetPositionModule);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // EightteenthArg - Position Command Offset
                    _api.CmdMemory.Seek(76, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetPositionOffset);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // NineteenthArg - Position Command Length
                    _api.CmdMemory.Seek(80, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetPositionLength);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // TwentiethArg - Velocity Command Module
                    _api.CmdMemory.Seek(84, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetVelocityModule);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // TwentyFirstArg - Velocity Command Offset
                    _api.CmdMemory.Seek(88, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetVelocityOffset);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // TwentySecondArg - Velocity Command Length
                    _api.CmdMemory.Seek(92, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetVelocityLength);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // TwentyThirdArg - Torque Command Module
                    _api.CmdMemory.Seek(96, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetTorqueModule);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // TwentyFourthArg - Torque Command Offset
                    _api.CmdMemory.Seek(100, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetTorqueOffset);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // TwentyFifthArg - Torque Command Length
                    _api.CmdMemory.Seek(104, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Axis.TargetTorqueLength);
                    // The last slot is at offset 104 and ends at 108. APISMemSize must be at least
                    // that large, or the writes fail and surface as errFailed.
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Return setting status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errBuf = new byte[4];
                    _api.CmdMemory.Read(errBuf, 0, 4);

                    // Go to beginning of shared Memory
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(errBuf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sets the axis interpolation cycle. Cycle is an 8-byte double at offsets 12 to 19, so the
        /// status structure starts at 20 rather than 16.
        /// </summary>
        public KsCommandStatus SetAxisInterpolation(int Index, double Cycle)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020003);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SecondArg - cycle
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // GetBytes(double) yields 8 bytes. The next field starts 8 bytes later, not 4.
                    word = BitConverter.GetBytes(Cycle);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Return status
                    KsCommandStatus status = new KsCommandStatus(_api.CmdMemory, 20);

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
        /// Sets the counts-per-unit ratio as two doubles and a direction flag. For example,
        /// Numerator 10000 with Denominator 1 sends 10000 counts per user unit. The division is
        /// done by the subsystem, so a zero denominator is not rejected here.
        /// </summary>
        public KsError SetAxisCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020004);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SecondArg - Numerator
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Numerator occupies offsets 12 to 19 and Denominator 20 to 27, each 8 bytes,
                    // so Reverse lands at 28.
                    word = BitConverter.GetBytes(Numerator);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // ThirdArg - Denominator
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Denominator);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FourthArg - Reverse
                    int reverse = 0;
                    // Reverse is sent as a 4-byte int, 0 or 1.
                    if (Reverse == true) reverse = 1;
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(reverse);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Return setting status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errBuf = new byte[4];
                    _api.CmdMemory.Read(errBuf, 0, 4);

                    // Go to beginning of shared Memory
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(errBuf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Same layout as SetAxisCountsPerUnit. Only the command word differs, and it selects the
        /// second encoder.
        /// </summary>
        public KsError SetAxisSecondEncoderCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020005);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SecondArg - Numerator
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Numerator);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // ThirdArg - Denominator
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Denominator);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FourthArg - Reverse
                    int reverse = 0;
                    if (Reverse == true) reverse = 1;
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(reverse);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Return setting status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errBuf = new byte[4];
                    _api.CmdMemory.Read(errBuf, 0, 4);

                    // Go to beginning of shared Memory
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(errBuf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends the torque polarity as its enum integer in the slot at offset 12.
        /// </summary>
        public KsError SetAxisTorquePolarity(int Index, McPolarity Polarity)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020006);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SecondArg - Polarity
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    word = BitConverter.GetBytes((int)Polarity);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Return setting status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errBuf = new byte[4];
                    _api.CmdMemory.Read(errBuf, 0, 4);

                    // Go to beginning of shared Memory
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(errBuf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends the axis direction using the same McPolarity type as torque polarity, but under a
        /// different command word. The two settings are independent.
        /// </summary>
        public KsError SetAxisDirection(int Index, McPolarity Direction)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020007);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SecondArg - Direction
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    word = BitConverter.GetBytes((int)Direction);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Return setting status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errBuf = new byte[4];
                    _api.CmdMemory.Read(errBuf, 0, 4);

                    // Go to beginning of shared Memory
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(errBuf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Selects the axis encoder. The McEncoder value is sent as its enum integer at offset 12.
        /// </summary>
        public KsError SetAxisEncoder(int Index, McEncoder Encoder)
        {
            // Check that the CTEStart command has been called and that the CTE is running
            if (!_api.SubsystemIsRunning().Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (_api.CmdMemory)
            {
                // Wait for CTE to become available by attaining the Mutex
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // Command
                    byte[] word = BitConverter.GetBytes(0x00020008);

                    // Set all arguments to zero
                    byte[] coh = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(coh, 0, _api.APISMemSize);

                    // Set command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // FirstArg - axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    word = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // SecondArg - Encoder
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    word = BitConverter.GetBytes((int)Encoder);
                    _api.CmdMemory.Write(word, 0, word.Length);

                    // Go back to the beginning
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Signal event to CTE that we are ready
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // Wait for CTE to signal back that command has executed 
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Return setting status
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] errBuf = new byte[4];
                    _api.CmdMemory.Read(errBuf, 0, 4);

                    // Go to beginning of shared Memory
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(errBuf, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

    }
}
