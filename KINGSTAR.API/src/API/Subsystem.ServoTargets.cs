/*
 * Sends per-axis servo settings and digital I/O requests through a shared-memory command block and
 * returns the reply. Each method follows the same steps. It takes the in-process MemoryLock, then
 * the shared hAPIMutex, and checks the link. It zeroes the block at APIOffset, writes a 4-byte
 * command code at offset 0, the axis index at offset 8 and an optional argument at offset 12. It
 * then signals hAPICmdEvt and waits for hAPIAckEvt. The reply code is read back from offset 4, and
 * the read methods also read a result from offset 12.
 */
using System;
using System.Text;

using RennoLix.RTX64.RTAPI.Threading;


namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        #region INCLASS

        public partial class ServoAmplifier : IServoAmplifier
        {
            /// <summary>
            /// Sends command 36 with the axis index and the Cycle integer, then returns whatever
            /// code the other side writes into the reply slot. Possible results are LinkBusy if the
            /// mutex is not free within one second, WrongEnv if the link check fails, and Failed on
            /// an acknowledge timeout or any exception.
            /// </summary>
            public ReturnCode SetInterpolation(int Index, int Cycle)
            {
                // MemoryLock lets only one thread of this process use the shared stream at a time,
                // because Seek and Write share one stream position. hAPIMutex is taken after it,
                // so the order is always lock first, then mutex.
                lock (MemoryLock)
                {
                    // If the mutex is not granted within 1000 ms the method returns without
                    // calling ReleaseMutex, since this thread never owned it.
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // Every early return after WaitOne succeeds must release the mutex by
                        // hand, because there is no finally block. The catch further down covers
                        // only the exception path.
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(36);
                        // Zeroing the whole block first removes bytes left by an earlier request.
                        // Examples are an 8-byte double at offsets 12 to 19, or an old reply code
                        // at offset 4.
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        // Offset 4 is skipped here because it is the reply slot that the other
                        // side fills in. It stays zero from the clear above until the acknowledge.
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // With Index 2 and Cycle 4, the block holds 36 at bytes 0 to 3, 2 at bytes
                        // 8 to 11 and 4 at bytes 12 to 15. BitConverter writes them in the
                        // machine's byte order.
                        bCmd = BitConverter.GetBytes(Cycle);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // Cycle
                        // The stream position is rewound to the block start before signalling, so
                        // the stream is left at a known place.
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        // The acknowledge event was reset just before this, so an earlier leftover
                        // signal cannot end the wait below before this request is handled.
                        hAPICmdEvt.Set();
                        // The wait for the acknowledge is up to 10 seconds. On timeout the block
                        // may still hold this request, and the method reports Failed without
                        // reading a reply.
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get Ack
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // bCmd still holds the 4-byte Cycle value, so it is large enough to
                        // receive the 4-byte reply code at offset 4.
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // The reply integer is cast straight to ReturnCode. A value with no
                        // matching enum member passes through as it is, not as an error.
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        // Any exception thrown while the mutex is held ends here. The mutex is
                        // released and Failed is returned, so the exception is not passed to the
                        // caller.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same exchange as SetInterpolation, but with command 37. The StepperFullStep enum
            /// value is carried as its underlying int in the argument slot at offset 12.
            /// </summary>
            public ReturnCode SetStepperFullStep(int Index, StepperFullStep FullStep)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(37);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);

                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // The cast to int makes this a 4-byte write, matching the layout of other
                        // integer arguments at bytes 12 to 15.
                        bCmd = BitConverter.GetBytes((int)FullStep);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // FullStep
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get Ack
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // bCmd is the 4-byte array holding the FullStep value, now reused to hold
                        // the reply code.
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Uses command 38. Position is a double, so the argument takes 8 bytes, from offset 12
            /// to 19, instead of the 4 used by integer arguments.
            /// </summary>
            public ReturnCode SetTargetPosition(int Index, double Position)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(38);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // For Position 1.5, BitConverter produces the 8 bytes of the IEEE 754
                        // double, which are written at bytes 12 to 19 of the block.
                        bCmd = BitConverter.GetBytes(Position);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // Position
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get Ack
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // bCmd is 8 bytes long here because it held the double. Only its first 4
                        // bytes receive the reply, and only those are decoded by ToInt32.
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same layout as SetTargetPosition with command 39: the index at offset 8 and Velocity
            /// as an 8-byte double at offset 12.
            /// </summary>
            public ReturnCode SetVelocity(int Index, double Velocity)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(39);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // The 8-byte velocity fills bytes 12 to 19. Those bytes were zeroed by the
                        // clear above, so no earlier data remains around it.
                        bCmd = BitConverter.GetBytes(Velocity);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // Velocity
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get Ack
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // The 8-byte bCmd receives the 4-byte reply in its first half.
                        // BitConverter.ToInt32 reads only index 0 to 3.
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Uses command 40 with Torque as an 8-byte double at offset 12. Apart from that, the
            /// call and reply steps match the other setters.
            /// </summary>
            public ReturnCode SetTorque(int Index, double Torque)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(40);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // Torque is converted as a double, so the argument covers bytes 12 to 19
                        // of the block.
                        bCmd = BitConverter.GetBytes(Torque);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // Torque
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }


                        // Get Ack
                        bCmd = new Byte[4];
                        // Here the reply is read into a new 4-byte array instead of the 8-byte
                        // argument buffer. The decoded result is the same, since only 4 bytes are
                        // read either way.
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // Returns the reply code. A timeout, link failure or exception has already
                        // returned a local code before this point.
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Has the same signature and layout as SetTorque, with the double at offset 12. Only
            /// the command code differs, 41, so the other side tells the two requests apart by that
            /// value.
            /// </summary>
            public ReturnCode SetTorqueOffset(int Index, double Torque)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(41);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // The Torque argument here is again an 8-byte double written at offset 12.
                        bCmd = BitConverter.GetBytes(Torque);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // Torque
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }


                        // Get Ack
                        bCmd = new Byte[4];
                        // A new 4-byte buffer receives the reply from offset 4.
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Uses command 42. The HomingMode enum is sent as its underlying int in the 4-byte
            /// argument slot at offset 12.
            /// </summary>
            public ReturnCode SetHomingMode(int Index, HomingMode HomingMode)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(42);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // Only the int value of HomingMode reaches shared memory. Any int,
                        // including one with no named member, is written as given.
                        bCmd = BitConverter.GetBytes((int)HomingMode);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // HomingMode
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get Ack
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // The 4-byte bCmd from the HomingMode write is reused for the reply code.
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Read request with command 43. Only the index is written, and after the acknowledge
            /// the result is taken from offset 12 and the reply code from offset 4.
            /// </summary>
            public ReturnCode ReadDI(int Index, ref uint Value)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(43);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        // Nothing is written at offset 12, so that slot stays zero from the clear
                        // until the other side fills it with the result.
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Return value
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // The result is read before the reply code and assigned to Value whatever
                        // that code is. A caller should check the returned code before trusting
                        // Value.
                        KSMSharedMem.Read(bCmd, 0, 4);
                        // The 4 bytes are decoded as unsigned, so a bit pattern with the top bit
                        // set becomes a large positive value rather than a negative one.
                        Value = BitConverter.ToUInt32(bCmd, 0);

                        // Get Ack
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // The same bCmd buffer is overwritten with the reply code once Value has
                        // been taken from it.
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        // When this path or any early return is taken, Value keeps whatever the
                        // caller passed in.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Uses command 238. Value is written as a 4-byte unsigned integer at offset 12, and
            /// only the reply code comes back.
            /// </summary>
            public ReturnCode ForceDI(int Index, uint Value)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(238);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // BitConverter.GetBytes(uint) yields 4 bytes, so the forced value fills
                        // bytes 12 to 15 exactly.
                        bCmd = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);   // Force Value
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get Ack
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // bCmd is the 4-byte array holding the forced value, reused here to hold
                        // the reply code.
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// The same exchange as ReadDI but with command 44. The result is again read from
            /// offset 12 into Value before the reply code is decoded.
            /// </summary>
            public ReturnCode ReadDO(int Index, ref uint Value)
            {
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Request
                        Byte[] bCmd = BitConverter.GetBytes(44);
                        Byte[] bClear = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bClear, 0, APISMemSize);  // clear all
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // command
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        
                        // Set Param
                        bCmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bCmd, 0, bCmd.Length);    // index
                        // Offset 12 is left zeroed for the other side to fill with the result.
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        // Call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Return value
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(bCmd, 0, 4);
                        // Value is set from offset 12 even when the reply code that follows
                        // reports an error.
                        Value = BitConverter.ToUInt32(bCmd, 0);

                        // Get Ack
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(bCmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // The reply at offset 4 decides the return value, apart from the timeout
                        // and exception paths.
                        return (ReturnCode)BitConverter.ToInt32(bCmd, 0);

                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
        }

        #endregion



    }
}
