/*
 * Sends servo-axis commands to the KSM side through a shared memory block and waits for its reply.
 * Every method follows the same path: hold MemoryLock and hAPIMutex, check the link, zero the
 * block at APIOffset, write a 4-byte opcode at offset 0, the axis Index at offset 8 and any
 * arguments from offset 12, then reset hAPIAckEvt and set hAPICmdEvt. Once acknowledged, the
 * method reads the 4-byte return code at offset 4; GetTorquePid also reads its results from offset
 * 12 onward. The stream position, the block and both events are shared by all these methods, so
 * one exchange must finish before the next begins. Each path releases the mutex before returning
 * and leaves the stream at APIOffset.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using RennoLix.RTX64;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class ServoAmplifier : IServoAmplifier
        {
            /// <summary>
            /// Reads the PID settings for axis Index into the caller's Settings. Settings is
            /// written only after the acknowledgment arrives, so on LinkBusy, WrongEnv or an
            /// acknowledgment timeout it keeps its old values. Its fields are filled from the block
            /// even when the return code reports an error; a slot the KSM side did not fill still
            /// holds the zero written by the clear.
            /// </summary>
            public ReturnCode GetTorquePid(int Index, ref PidSettings Settings)
            {
                // The monitor on MemoryLock keeps threads in this process from interleaving Seek,
                // Write and Read calls on the one KSMSharedMem stream; hAPIMutex is a second gate,
                // taken inside it.
                lock (MemoryLock)
                {
                    // Get API Mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        // The mutex was not acquired within 1000 ms. The method returns before the
                        // try, so there is nothing to release, and no shared memory has been
                        // touched.
                        return (ReturnCode.LinkBusy);
                    }

                    // From here on every exit must call ReleaseMutex. Each return inside the try
                    // does so, and the catch covers any exception thrown by the stream or
                    // conversion calls.
                    try
                    {
                        // Check network status
                        if (!CheckLinkStatus())
                        {
                            // The link check failed, so the mutex is released by hand and the
                            // method returns without writing to the block.
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.WrongEnv);
                        }

                        // Get API opcode
                        Byte[] ByteData = BitConverter.GetBytes(249);

                        // Clear Memory and send command
                        byte[] ClearMemory = new byte[APISMemSize];
                        // Zeroes the whole APISMemSize-byte request block so that nothing from an
                        // earlier command survives. Any slot this command does not write,
                        // including the return code at offset 4, reads as zero.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // This is one of a set of methods that share the same layout: opcode at
                        // +0, return code at +4, Index at +8, and arguments or results from +12.
                        KSMSharedMem.Write(ClearMemory, 0, APISMemSize);
                        // Rewinds to the block start, because the Write call above moved the
                        // position past the end of the block.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Write command byte
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // Skips offset 4, the return-code slot the KSM side fills in. The clear
                        // leaves that slot zero until then.
                        KSMSharedMem.Seek((APIOffset + 8), SeekOrigin.Begin);

                        // Write Index
                        ByteData = BitConverter.GetBytes(Index);
                        // Index is written as 4 bytes at +8. This command sends no other argument,
                        // so +12 onward stays zero until the reply arrives.
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // Rewinds to the block start before signalling, which is the same state
                        // every method leaves the stream in.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Signal KSM to execute API
                        hAPIAckEvt.Reset();
                        // The acknowledgment event is reset before the command event is set.
                        // Without that order, an acknowledgment still signalled from an earlier
                        // exchange could satisfy the wait below before this command has run.
                        hAPICmdEvt.Set();

                        // Wait for acknowledgment
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            // No acknowledgment arrived within 10000 ms. The method reports Failed
                            // without reading the block, so Settings is left unchanged.
                            return (ReturnCode.Failed);
                        }

                        // copy Settings
                        KSMSharedMem.Seek((APIOffset + 12), SeekOrigin.Begin);
                        // An 8-byte buffer fits one double. It is reused below for each field,
                        // including the 4-byte flag reads.
                        ByteData = new byte[8];
                        KSMSharedMem.Read(ByteData, 0, 8);
                        // The reply holds eleven consecutive doubles, 8 bytes each, from +12 up to
                        // +92. For example, Kp sits at APIOffset + 20 and RgFactor at APIOffset +
                        // 92.
                        Settings.FbDelay = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 8), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        // Each field is read by seeking explicitly to its slot rather than relying
                        // on the stream advancing. This keeps every slot independent of the length
                        // of the read before it.
                        Settings.Kp = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 16), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        Settings.Ki = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 24), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        // This value is the fourth double, at +36.
                        Settings.KILimitPercent = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 32), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        Settings.Kd = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 40), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        Settings.Kv = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 48), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        Settings.Kaa = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 56), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        Settings.Kad = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 64), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        // This value is the ninth double, at +76.
                        Settings.Kj = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 72), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        Settings.RgDelay = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 80), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        // RgFactor is the last of the eleven doubles, occupying +92 through +99.
                        Settings.RgFactor = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 12 + 88), SeekOrigin.Begin);
                        // Reads a 4-byte flag at +100 (12 + 88), directly after the last double.
                        // Only the first 4 buffer bytes are replaced; the rest still hold part of
                        // RgFactor.
                        KSMSharedMem.Read(ByteData, 0, 4);

                        // BitConverter.ToUInt32 looks only at bytes 0 to 3, so the leftover bytes
                        // do not matter. Any nonzero value counts as true; for example, 1 or
                        // 0xFFFFFFFF both set KiRgOnly.
                        if (BitConverter.ToUInt32(ByteData, 0) == 0x0)
                        {
                            Settings.KiRgOnly = false;
                        }
                        else
                        {
                            Settings.KiRgOnly = true;
                        }

                        // The second 4-byte flag sits at +104 (16 + 88), directly after KiRgOnly.
                        // It is decoded the same way: zero means false and anything else means
                        // true.
                        KSMSharedMem.Seek((APIOffset + 16 + 88), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 4);

                        if (BitConverter.ToUInt32(ByteData, 0) == 0x0)
                        {
                            Settings.KdUseIntPos = false;
                        }
                        else
                        {
                            Settings.KdUseIntPos = true;
                        }

                        // Three more doubles follow the two flags, at +108, +116 and +124 (written
                        // as 20 + 88, 96 and 104). The reply therefore ends at +132.
                        KSMSharedMem.Seek((APIOffset + 20 + 88), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        Settings.MinError = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 20 + 96), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        Settings.MaxError = BitConverter.ToDouble(ByteData, 0);

                        KSMSharedMem.Seek((APIOffset + 20 + 104), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 8);
                        // MaxOutput is the last value read. If an exception was thrown partway
                        // through the fields above, the fields already assigned keep their new
                        // values.
                        Settings.MaxOutput = BitConverter.ToDouble(ByteData, 0);

                        // Read return code
                        KSMSharedMem.Seek((APIOffset + 4), SeekOrigin.Begin);
                        // Reads the 4-byte return code at +4 into the first bytes of the 8-byte
                        // buffer. ToInt32 uses only those 4 bytes, and the result is cast straight
                        // to ReturnCode without a range check.
                        KSMSharedMem.Read(ByteData, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The mutex is released before the return value is converted. That
                        // conversion works on a local buffer and touches nothing shared.
                        hAPIMutex.ReleaseMutex();
                        return ((ReturnCode)BitConverter.ToInt32(ByteData, 0));
                    }
                    catch
                    {
                        // Any exception is reported as Failed after the mutex is released. The
                        // block and stream position may be left mid-exchange for the next caller,
                        // which starts by clearing and rewinding anyway.
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }

            /// <summary>
            /// Sends opcode 74 with the axis Index and a double Velocity at +12. It returns the
            /// code the KSM side writes at +4, or LinkBusy, WrongEnv or Failed from the local
            /// checks.
            /// </summary>
            public ReturnCode MoveJog(int Index, double Velocity)
            {
                // This uses the same lock and mutex discipline as GetTorquePid, so a jog command
                // cannot overlap any other exchange on the block from this process.
                lock (MemoryLock)
                {
                    // Get API Mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return (ReturnCode.LinkBusy);
                    }

                    try
                    {
                        // Check network status
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.WrongEnv);
                        }

                        // Get API opcode
                        Byte[] ByteData = BitConverter.GetBytes(74);

                        // Clear Memory and send command
                        byte[] ClearMemory = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(ClearMemory, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Write command byte
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 8), SeekOrigin.Begin);

                        // Write Index
                        ByteData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // The payload starts at +12, right after the 4-byte Index at +8.
                        KSMSharedMem.Seek((APIOffset + 12), SeekOrigin.Begin);

                        // Write velocity
                        ByteData = BitConverter.GetBytes(Velocity);
                        // BitConverter.GetBytes(double) yields 8 bytes, so Velocity fills +12
                        // through +19. For example, MoveJog(1, 25.0) leaves 74 at +0, 1 at +8 and
                        // 25.0 at +12.
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // The stream is rewound before the events are signalled, so every method
                        // leaves it at APIOffset.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Signal KSM to execute API
                        hAPIAckEvt.Reset();
                        // The reset-then-set order matters here too: the wait below must only see
                        // an acknowledgment raised for this command.
                        hAPICmdEvt.Set();

                        // Wait for acknowledgment
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.Failed);
                        }

                        // Read return code
                        KSMSharedMem.Seek((APIOffset + 4), SeekOrigin.Begin);
                        // ByteData still holds the 8 Velocity bytes. Reading 4 bytes overwrites
                        // its first half, which is all that ToInt32 decodes.
                        KSMSharedMem.Read(ByteData, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return ((ReturnCode)BitConverter.ToInt32(ByteData, 0));
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }

            /// <summary>
            /// This method uses the same request layout as MoveJog, an Index plus a double at +12,
            /// but sends opcode 75. It is private, so only code inside this class can reach it.
            /// </summary>
            private ReturnCode MoveGantryTune(int Index, double Velocity)
            {
                lock (MemoryLock)
                {
                    // Get API Mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return (ReturnCode.LinkBusy);
                    }

                    try
                    {
                        // Check network status
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.WrongEnv);
                        }

                        // Get API opcode
                        Byte[] ByteData = BitConverter.GetBytes(75);

                        // Clear Memory and send command
                        byte[] ClearMemory = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(ClearMemory, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Write command byte
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 8), SeekOrigin.Begin);

                        // Write Index
                        ByteData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 12), SeekOrigin.Begin);

                        // Write velocity
                        ByteData = BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // After this write the block holds 75 at +0, the zero return slot at +4,
                        // Index at +8 and the 8-byte Velocity at +12.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Signal KSM to execute API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait for acknowledgment
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.Failed);
                        }

                        // Read return code
                        KSMSharedMem.Seek((APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return ((ReturnCode)BitConverter.ToInt32(ByteData, 0));
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }

            /// <summary>
            /// Sends opcode 76 with four 4-byte unsigned values packed right after Index: halfCycle
            /// at +12, stStart at +16, stEnd at +20 and mode at +24. Like MoveGantryTune, it is
            /// private.
            /// </summary>
            private ReturnCode SetGantryTuneCfg(int Index, uint halfCycle, uint stStart, uint stEnd, uint mode)
            {
                lock (MemoryLock)
                {
                    // Get API Mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return (ReturnCode.LinkBusy);
                    }

                    try
                    {
                        // Check network status
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.WrongEnv);
                        }

                        // Get API opcode
                        Byte[] ByteData = BitConverter.GetBytes(76);

                        // Clear Memory and send command
                        byte[] ClearMemory = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(ClearMemory, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Write command byte
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 8), SeekOrigin.Begin);

                        // Write Index
                        ByteData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // Each uint occupies 4 bytes, which is why the following seeks step by 4
                        // rather than the 8 used for doubles elsewhere.
                        KSMSharedMem.Seek((APIOffset + 12), SeekOrigin.Begin);

                        // Write halfCycle
                        ByteData = BitConverter.GetBytes(halfCycle);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // stStart goes at +16, directly after halfCycle.
                        KSMSharedMem.Seek((APIOffset + 12 + 4), SeekOrigin.Begin);

                        // Write stStart
                        ByteData = BitConverter.GetBytes(stStart);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // stEnd goes at +20. Worked example: SetGantryTuneCfg(0, 100, 5, 40, 1)
                        // puts 100 at +12, 5 at +16, 40 at +20 and 1 at +24.
                        KSMSharedMem.Seek((APIOffset + 12 + 8), SeekOrigin.Begin);

                        // Write stEnd
                        ByteData = BitConverter.GetBytes(stEnd);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // mode is the last field, at +24 through +27. Everything after it in the
                        // block stays zero from the clear.
                        KSMSharedMem.Seek((APIOffset + 12 + 12), SeekOrigin.Begin);

                        // Write mode
                        ByteData = BitConverter.GetBytes(mode);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // Rewinding here keeps the stream at the block start while the KSM side
                        // executes the command.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Signal KSM to execute API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait for acknowledgment
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.Failed);
                        }

                        // Read return code
                        KSMSharedMem.Seek((APIOffset + 4), SeekOrigin.Begin);
                        // ByteData is the 4-byte array from mode, so this read replaces it
                        // entirely with the return code.
                        KSMSharedMem.Read(ByteData, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return ((ReturnCode)BitConverter.ToInt32(ByteData, 0));
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }


            /// <summary>
            /// Sends opcode 77 with Index and a double Distance at +12, using the same layout as
            /// MoveJog. The KSM side's result comes back through the return code.
            /// </summary>
            public ReturnCode MoveRelative(int Index, double Distance)
            {
                lock (MemoryLock)
                {
                    // Get API Mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return (ReturnCode.LinkBusy);
                    }

                    try
                    {
                        // Check network status
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.WrongEnv);
                        }

                        // Get API opcode
                        Byte[] ByteData = BitConverter.GetBytes(77);

                        // Clear Memory and send command
                        byte[] ClearMemory = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(ClearMemory, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Write command byte
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 8), SeekOrigin.Begin);

                        // Write Index
                        ByteData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // For example, MoveRelative(2, -3.5) places 77 at +0, 2 at +8 and -3.5 as
                        // 8 bytes at +12.
                        KSMSharedMem.Seek((APIOffset + 12), SeekOrigin.Begin);

                        // Write distance
                        ByteData = BitConverter.GetBytes(Distance);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Signal KSM to execute API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait for acknowledgment
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.Failed);
                        }

                        // Read return code
                        KSMSharedMem.Seek((APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return ((ReturnCode)BitConverter.ToInt32(ByteData, 0));
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }

            /// <summary>
            /// Sends opcode 78 with Index and a double Target at +12. It has the same frame and
            /// timeouts as MoveRelative and differs only in the opcode.
            /// </summary>
            public ReturnCode MoveAbsolute(int Index, double Target)
            {
                lock (MemoryLock)
                {
                    // Get API Mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return (ReturnCode.LinkBusy);
                    }

                    try
                    {
                        // Check network status
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.WrongEnv);
                        }

                        // Get API opcode
                        Byte[] ByteData = BitConverter.GetBytes(78);

                        // Clear Memory and send command
                        byte[] ClearMemory = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(ClearMemory, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Write command byte
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 8), SeekOrigin.Begin);

                        // Write Index
                        ByteData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 12), SeekOrigin.Begin);

                        // Write Target
                        ByteData = BitConverter.GetBytes(Target);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // Only the request block is written. Target is not stored anywhere on this
                        // side.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Signal KSM to execute API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait for acknowledgment
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.Failed);
                        }

                        // Read return code
                        KSMSharedMem.Seek((APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return ((ReturnCode)BitConverter.ToInt32(ByteData, 0));
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }

            /// <summary>
            /// Sends opcode 79 with Index and a double Distance at +12. Its byte layout is
            /// identical to MoveRelative, so only the opcode tells the two requests apart.
            /// </summary>
            public ReturnCode DefineRelative(int Index, double Distance)
            {
                lock (MemoryLock)
                {
                    // Get API Mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return (ReturnCode.LinkBusy);
                    }

                    try
                    {
                        // Check network status
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.WrongEnv);
                        }

                        // Get API opcode
                        Byte[] ByteData = BitConverter.GetBytes(79);

                        // Clear Memory and send command
                        byte[] ClearMemory = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(ClearMemory, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Write command byte
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 8), SeekOrigin.Begin);

                        // Write Index
                        ByteData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 12), SeekOrigin.Begin);

                        // Write distance
                        ByteData = BitConverter.GetBytes(Distance);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // The block now holds 79 at +0, Index at +8 and Distance at +12. The
                        // return slot at +4 stays zero until the KSM side acknowledges.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Signal KSM to execute API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait for acknowledgment
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.Failed);
                        }

                        // Read return code
                        KSMSharedMem.Seek((APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return ((ReturnCode)BitConverter.ToInt32(ByteData, 0));
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode.Failed);
                    }
                }
            }

            /// <summary>
            /// Sends opcode 80 with Index and a double Target at +12. This is the last of the
            /// single-double commands and mirrors MoveAbsolute apart from the opcode.
            /// </summary>
            public ReturnCode DefineAbsolute(int Index, double Target)
            {
                lock (MemoryLock)
                {
                    // Get API Mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return (ReturnCode.LinkBusy);
                    }

                    try
                    {
                        // Check network status
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.WrongEnv);
                        }

                        // Get API opcode
                        Byte[] ByteData = BitConverter.GetBytes(80);

                        // Clear Memory and send command
                        byte[] ClearMemory = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(ClearMemory, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Write command byte
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 8), SeekOrigin.Begin);

                        // Write Index
                        ByteData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        KSMSharedMem.Seek((APIOffset + 12), SeekOrigin.Begin);

                        // Write Target
                        ByteData = BitConverter.GetBytes(Target);
                        KSMSharedMem.Write(ByteData, 0, ByteData.Length);
                        // Resetting to APIOffset before signalling matches every other method, so
                        // the stream is at the block start whichever command ran last.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Signal KSM to execute API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Wait for acknowledgment
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode.Failed);
                        }

                        // Read return code
                        KSMSharedMem.Seek((APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(ByteData, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // The return code the KSM side wrote at +4 is passed through unchanged. A
                        // zero left by the clear becomes whatever ReturnCode value 0 is.
                        return ((ReturnCode)BitConverter.ToInt32(ByteData, 0));
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        // The catch releases the mutex and returns Failed, the same value as an
                        // acknowledgment timeout. A caller cannot tell these two cases apart from
                        // the return code.
                        return (ReturnCode.Failed);
                    }
                }
            }
        }
    }
}
