/*
 * Sends servo configuration commands to another party through a shared memory block and waits for
 * each one to be acknowledged. Each public method follows the same sequence: take the in-process
 * MemoryLock, then hAPIMutex, and check the link. It then zeroes the command block at APIOffset,
 * writes a 4-byte command code at the start of the block, and writes the servo index and arguments
 * starting at APICmdParaOffset. It then signals hAPICmdEvt, waits for hAPIAckEvt, and reads a
 * 4-byte result from APIOffset + 4 back as a ReturnCode. Every exit path after the mutex is
 * acquired releases it.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using RennoLix.RTX64.RTAPI.Threading;


namespace RennoLix.KINGSTAR.API {
    public partial class Subsystem : IApiSubsystem {

        public partial class ServoAmplifier : IServoAmplifier {

            /// <summary>
            /// Asks for a servo's motion profile type to be set. The parameter area holds two
            /// 4-byte integers: the servo index at APICmdParaOffset and the enum value of Type at
            /// APICmdParaOffset + 4. The other side's result code is returned as is.
            /// </summary>
            public ReturnCode SetMotionProfileType(int Index, MotionProfileType Type) {
                // MemoryLock serialises callers within this process, and hAPIMutex is acquired
                // inside it. Both must be held because the methods share one command block and one
                // pair of events. An interleaved caller could overwrite the arguments or consume
                // another call's acknowledgment.
                lock (MemoryLock) {

                    // Get exlusive access.
                    if (!hAPIMutex.WaitOne(1000)) {
                        // The mutex was not acquired within one second, so nothing has been
                        // written and there is nothing to release. The caller gets LinkBusy and
                        // may retry.
                        return ReturnCode.LinkBusy;
                    }

                    // From here on the mutex is held. Each return below, including the one in the
                    // catch block, releases it first, so an exception part way through a write
                    // still frees the link for other callers.
                    try {
                        // Check usage.
                        if (!CheckLinkStatus()) {
                            // The link check fails after the mutex is taken. The mutex is released
                            // before returning WrongEnv, and no shared memory has been touched
                            // yet.
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Write command to the shared memory.
                        var CmdBuf = BitConverter.GetBytes((int)KSFunctions.eSetServoMotionUseMs);
                        // The whole APISMemSize block is zeroed before anything is written. Any
                        // parameter slot a command does not set then reads as zero instead of
                        // bytes left over from the previous command. For example, SetPitch writes
                        // only up to offset +12, so the +16 slot written by SetMaxSensor is
                        // cleared.
                        var zeroBuf = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroBuf, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The command code takes the first 4 bytes of the block, in the machine's
                        // byte order as produced by BitConverter. The bytes at APIOffset + 4 are
                        // later read back as the result.
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the servo no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset, SeekOrigin.Begin);
                        // The servo index is always the first 4-byte parameter at APICmdParaOffset
                        // in every method of this class. Method-specific arguments start at
                        // APICmdParaOffset + 4.
                        CmdBuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the profile type.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 4, SeekOrigin.Begin);
                        // The enum is cast to int, so exactly 4 bytes are written regardless of
                        // the enum's declared underlying type.
                        CmdBuf = BitConverter.GetBytes((int)Type);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Send the event CMD.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The acknowledgment event is reset before the command event is set. A
                        // stale acknowledgment left over from an earlier exchange therefore cannot
                        // satisfy the wait below. Reversing these two calls could let the other
                        // side acknowledge before the reset, and the wait would then time out.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // The wait for the acknowledgment lasts up to ten seconds. On timeout the
                        // result slot is never read and Failed is returned, even though the other
                        // side may still act on the command later.
                        if (!hAPIAckEvt.WaitOne(10000)) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Gets the return code.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // The result is read from APIOffset + 4 into CmdBuf, which here is the
                        // 4-byte buffer that held Type. Reading 4 bytes fills it completely.
                        KSMSharedMem.Read(CmdBuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        // The raw integer is cast to ReturnCode without range checking, so a value
                        // with no named member is still returned as that number. For example,
                        // bytes 0,0,0,0 at APIOffset + 4 give (ReturnCode)0.
                        return (ReturnCode)BitConverter.ToInt32(CmdBuf, 0);

                    }
                    catch {
                        // Any exception thrown while writing, signalling or reading ends here. The
                        // mutex is released and the specific exception is replaced by Failed.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Writes seven motion profile values for one servo. After the 4-byte index, each value
            /// occupies an 8-byte slot. The slot offsets from APICmdParaOffset are +4, +12, +20,
            /// +28, +36, +44 and +52, covering minimum velocity, maximum velocity, acceleration,
            /// deceleration, the two jerks and jolt, in that order.
            /// </summary>
            public ReturnCode ConfigMotion(int Index, ProfileSettings Settings) {
                lock (MemoryLock) {

                    // Get exlusive access.
                    if (!hAPIMutex.WaitOne(1000)) {
                        return ReturnCode.LinkBusy;
                    }

                    try {
                        // Check usage.
                        if (!CheckLinkStatus()) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Write command to the shared memory.
                        var CmdBuf = BitConverter.GetBytes((int)KSFunctions.eServoMoveCfg);
                        var zeroBuf = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroBuf, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the servo no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write profile settings.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 4, SeekOrigin.Begin);
                        // Every seek is recomputed from APIOffset rather than relying on the
                        // stream position after the previous write. The slot layout therefore
                        // stays fixed at 4 + 8 × n even if a value's byte length differs. With
                        // APICmdParaOffset = P, MaximumVelocity goes at APIOffset + P + 12.
                        CmdBuf = BitConverter.GetBytes(Settings.MinimumVelocity);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Settings.MaximumVelocity);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 * 2 + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Settings.Acceleration);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 * 3 + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Settings.Deceleration);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 * 4 + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Settings.AccelerationJerk);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 * 5 + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Settings.DecelerationJerk);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 * 6 + 4, SeekOrigin.Begin);
                        // Jolt is the last field, at APICmdParaOffset + 8 × 6 + 4 =
                        // APICmdParaOffset + 52. Adding a field would place it at + 60, and the
                        // block must be large enough to hold it within APISMemSize.
                        CmdBuf = BitConverter.GetBytes(Settings.Jolt);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Send the event CMD.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000)) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Gets the return code.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // CmdBuf here still holds the bytes of Settings.Jolt. Only its first 4
                        // bytes are overwritten by the read, and ToInt32 at index 0 looks at just
                        // those 4, so any remaining bytes of the old value do not affect the
                        // result.
                        KSMSharedMem.Read(CmdBuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(CmdBuf, 0);

                    }
                    catch {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Writes homing parameters for one servo as four doubles after the 4-byte index. Their
            /// order is Acc at +4, Dec at +12, MinVel at +20 and MaxVel at +28. This places
            /// acceleration and deceleration ahead of the velocities, the reverse of the
            /// ConfigMotion layout, so the two must not be mixed up when either is changed.
            /// </summary>
            public ReturnCode ConfigHoming(int Index, double Acc, double Dec, double MinVel, double MaxVel) {
                lock (MemoryLock) {

                    // Get exlusive access.
                    if (!hAPIMutex.WaitOne(1000)) {
                        return ReturnCode.LinkBusy;
                    }

                    try {
                        // Check usage.
                        if (!CheckLinkStatus()) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Write command to the shared memory.
                        var CmdBuf = BitConverter.GetBytes((int)KSFunctions.eServoHomeCfg);
                        var zeroBuf = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroBuf, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the servo no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write profile settings.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 4, SeekOrigin.Begin);
                        // Each argument is a double, so BitConverter produces 8 bytes and the
                        // slots are packed back to back after the index. For example, the slot for
                        // Dec starts at APICmdParaOffset + 12, immediately after Acc's 8 bytes at
                        // + 4 to + 11.
                        CmdBuf = BitConverter.GetBytes(Acc);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Dec);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 * 2 + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(MinVel);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8 * 3 + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(MaxVel);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Send the event CMD.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000)) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Gets the return code.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(CmdBuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(CmdBuf, 0);

                    }
                    catch {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Selects the input that serves as a servo's home signal. Five 4-byte integers are
            /// written: the command code at the block start, then at the parameter offsets the
            /// servo index (+0), the sensor type (+4), the module index (+8) and the bit offset
            /// (+12).
            /// </summary>
            public ReturnCode SetHomeInput(int Index, bool ServoSensor, int ModuleIndex, int BitOffset) {
                lock (MemoryLock) {

                    // Get exlusive access.
                    if (!hAPIMutex.WaitOne(1000)) {
                        return ReturnCode.LinkBusy;
                    }

                    try {
                        // Check usage.
                        if (!CheckLinkStatus()) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Convert from enum to int.
                        int CmdCode = (int)KSFunctions.eServoSetHomeInput;
                        // Convert from boolean to int.
                        int SenserType = 0;
                        // The boolean is sent as an integer, 1 when ServoSensor is true and 0
                        // otherwise, because the parameter slot is a 4-byte field.
                        if (ServoSensor)
                            SenserType = 1;

                        // Write command to the shared memory.
                        var CmdBuf = BitConverter.GetBytes(CmdCode);
                        var zeroBuf = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroBuf, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the servo no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the sensor type.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(SenserType);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write module no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8, SeekOrigin.Begin);
                        // With ServoSensor false, ModuleIndex 2 and BitOffset 5, the parameter
                        // area reads index, 0, 2, 5 at offsets +0, +4, +8 and +12. ModuleIndex and
                        // BitOffset are written whatever the sensor type is.
                        CmdBuf = BitConverter.GetBytes(ModuleIndex);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write bit index.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 12, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(BitOffset);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Send the event CMD.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000)) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Gets the return code.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(CmdBuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(CmdBuf, 0);

                    }
                    catch {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Configures the maximum-direction sensor input. It uses the same first four parameter
            /// slots as SetHomeInput, plus a fifth 4-byte slot at +16 carrying the invert flag.
            /// </summary>
            public ReturnCode SetMaxSensor(int Index, bool ServoSensor, int ModuleIndex, int BitOffset, bool Invert) {
                lock (MemoryLock) {

                    // Get exlusive access.
                    if (!hAPIMutex.WaitOne(1000)) {
                        return ReturnCode.LinkBusy;
                    }

                    try {
                        // Check usage.
                        if (!CheckLinkStatus()) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Convert from enum to int.
                        int CmdCode = (int)KSFunctions.eServoSetMaxSensor;
                        // Convert from boolean to int.
                        int SenserType = 0;
                        if (ServoSensor)
                            SenserType = 1;
                        int intInvert = 0;
                        // Invert is encoded the same way as the sensor type: 1 for true, 0 for
                        // false.
                        if (Invert)
                            intInvert = 1;
                        // Write command to the shared memory.
                        var CmdBuf = BitConverter.GetBytes(CmdCode);
                        var zeroBuf = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroBuf, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the servo no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the sensor type.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(SenserType);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write module no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(ModuleIndex);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write bit index.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 12, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(BitOffset);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the invert flag.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 16, SeekOrigin.Begin);
                        // The invert flag takes the fifth integer slot. The highest byte written
                        // in the parameter area is therefore APICmdParaOffset + 19.
                        CmdBuf = BitConverter.GetBytes(intInvert);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Send the event CMD.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000)) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Gets the return code.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(CmdBuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(CmdBuf, 0);

                    }
                    catch {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Configures the minimum-direction sensor input. The parameter layout and encoding are
            /// identical to SetMaxSensor, and only the command code written at the start of the
            /// block differs. Any layout change made to one of the two likely needs to be mirrored
            /// in the other.
            /// </summary>
            public ReturnCode SetMinSensor(int Index, bool ServoSensor, int ModuleIndex, int BitOffset, bool Invert) {
                lock (MemoryLock) {

                    // Get exlusive access.
                    if (!hAPIMutex.WaitOne(1000)) {
                        return ReturnCode.LinkBusy;
                    }

                    try {
                        // Check usage.
                        if (!CheckLinkStatus()) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Convert from enum to int.
                        int CmdCode = (int)KSFunctions.eServoSetMinSensor;
                        // Convert from boolean to int.
                        int SenserType = 0;
                        if (ServoSensor)
                            SenserType = 1;
                        int intInvert = 0;
                        if (Invert)
                            intInvert = 1;

                        // Write command to the shared memory.
                        var CmdBuf = BitConverter.GetBytes(CmdCode);
                        var zeroBuf = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroBuf, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the servo no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the sensor type.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 4, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(SenserType);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write module no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 8, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(ModuleIndex);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // The bit offset goes at +12 and the invert flag at +16, matching the
                        // SetMaxSensor layout slot for slot.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 12, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(BitOffset);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 16, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(intInvert);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);


                        // Send the event CMD.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000)) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Gets the return code.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(CmdBuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(CmdBuf, 0);

                    }
                    catch {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sends the encoder resolution for one servo as a single 8-byte double placed directly
            /// after the 4-byte index. The rest of the sequence, including the timeouts and the
            /// result read, matches the other methods.
            /// </summary>
            public ReturnCode SetEncoderResolution(int Index, double Resolution) {
                lock (MemoryLock) {

                    // Get exlusive access.
                    if (!hAPIMutex.WaitOne(1000)) {
                        return ReturnCode.LinkBusy;
                    }

                    try {
                        // Check usage.
                        if (!CheckLinkStatus()) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Write encoder setup to the shared memory.
                        var CmdBuf = BitConverter.GetBytes((int)KSFunctions.eServoSetEncRes);
                        var zeroBuf = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroBuf, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the servo no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the value.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 4, SeekOrigin.Begin);
                        // The double occupies APICmdParaOffset + 4 to + 11. Everything after it in
                        // the block stays zero from the clearing step.
                        CmdBuf = BitConverter.GetBytes(Resolution);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Send the event CMD.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000)) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Gets the return code.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(CmdBuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(CmdBuf, 0);

                    }
                    catch {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sends the pitch for one servo, using the same layout as SetEncoderResolution: the
            /// index at +0 and an 8-byte double at +4. Only the command code distinguishes the two
            /// requests.
            /// </summary>
            public ReturnCode SetPitch(int Index, double Pitch) {
                lock (MemoryLock) {

                    // Get exlusive access.
                    if (!hAPIMutex.WaitOne(1000)) {
                        return ReturnCode.LinkBusy;
                    }

                    try {
                        // Check usage.
                        if (!CheckLinkStatus()) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Write command to the shared memory.
                        var CmdBuf = BitConverter.GetBytes((int)KSFunctions.eServoSetPitch);
                        var zeroBuf = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zeroBuf, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write the servo no.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset, SeekOrigin.Begin);
                        CmdBuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Write pitch value.
                        KSMSharedMem.Seek(APIOffset + APicmdPara.APICmdParaOffset + 4, SeekOrigin.Begin);
                        // Pitch is written as a double at + 4, so CmdBuf becomes an 8-byte buffer.
                        // The result read below overwrites only its first 4 bytes.
                        CmdBuf = BitConverter.GetBytes(Pitch);
                        KSMSharedMem.Write(CmdBuf, 0, CmdBuf.Length);

                        // Send the event CMD.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000)) {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Gets the return code.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // The result comes from the same 4 bytes at APIOffset + 4 as in every
                        // other method here. The stream is then moved back to the block start.
                        KSMSharedMem.Read(CmdBuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // The mutex is released before the result is decoded and returned.
                        // Decoding only touches the local buffer, so no further shared memory
                        // access happens after release.
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(CmdBuf, 0);

                    }
                    catch {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
        }
    }
}
