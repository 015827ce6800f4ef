/*
 * Runs I/O module count requests against a command block in shared memory at APIOffset, which
 * another party reads after being signalled. Both methods follow the same handshake. They first
 * take MemoryLock and hAPIMutex and check CheckLinkStatus. They then zero the block, write a
 * 4-byte command code at offset 0 and any argument from offset 8. Finally they reset hAPIAckEvt,
 * set hAPICmdEvt, wait up to 10 seconds for the acknowledgment and read the 4-byte return code
 * from offset 4. Every exit path after the mutex is acquired releases it before returning.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using System.Security.Principal;
using System.IO;

using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.Control;

namespace RennoLix.KINGSTAR.API
{
    // Summary:
    //     Represents a Subsystem
    public partial class Subsystem : IApiSubsystem
    {
        // Summary:
        //     IOModule Interface of Subsystem
        public partial class IOModule : IIOModule
        {
            // Summary:
            //     Config the Count of IOModule
            //
            // Parameters:
            //   Count:
            //     Maximum Connected IOModules
            //
            // Returns:
            //     Return Code
            public ReturnCode ConfigureCount(int Count)
            {
                // MemoryLock keeps threads of this process apart, and hAPIMutex is then awaited
                // for up to 1000 ms. On timeout the method returns LinkBusy without touching
                // shared memory or holding the mutex.
                lock (MemoryLock)
                { 
                    //Lock the API mutex
                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    byte[] b = new byte[4];
                    try
                    {
                        // When the link check fails, the mutex already taken must be released
                        // here, or later calls would get LinkBusy.
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Command
                        b = BitConverter.GetBytes((int)KSFunctions.eConfigureIoCount);
                        //Clear Shared Memory
                        byte[] Zero = new byte[APISMemSize];
                        // The whole block is zeroed first so that values left by an earlier
                        // command cannot be read as arguments of this one.
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zero, 0, APISMemSize);

                        //Write command
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(b, 0, b.Length);
                        // The argument goes at offset 8, because offset 4 is kept for the return
                        // code written back by the other side.
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);
                        b = BitConverter.GetBytes(Count);
                        KSMSharedMem.Write(b, 0, b.Length);
                        // The stream is rewound to the block start, leaving the position where the
                        // other methods expect it.
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        
                        // The acknowledgment event is reset before the command is signalled, so a
                        // stale signal cannot end the wait early. If no acknowledgment arrives
                        // within 10000 ms, the result is Failed.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // b still holds the 4 bytes of Count, so it is reused as the buffer for
                        // the 4-byte return code at offset 4.
                        KSMSharedMem.Seek((long)APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex(); //Release the mutex for other API calls

                        // The int from offset 4 is cast directly to ReturnCode, so any value the
                        // other side writes there is passed through.
                        return (ReturnCode)BitConverter.ToInt32(b,0);
                    }
                    catch
                    {
                        // Any exception thrown after the mutex was taken ends here, and the mutex
                        // is released so the next API call can proceed.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            // Summary:
            //     Get the configured count of IOModule
            //
            // Parameters:
            //   Count:
            //     Configured
            //
            // Returns:
            //     Return Code
            public ReturnCode GetConfiguredCount(ref int Count)
            {
                // Same handshake as ConfigureCount, except that only the command code is written
                // and no argument is sent.
                lock (MemoryLock)
                {
                    //Lock the API mutex
                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    byte[] b = new byte[4];
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //Command
                        b = BitConverter.GetBytes((int)KSFunctions.eGetConfiguredIoCount);
                        
                        //Clear Shared Memory
                        byte[] Zero = new byte[APISMemSize];
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zero, 0, APISMemSize);

                        //Write command
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(b, 0, b.Length);

                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        
                        if ( hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The count is read from offset 8 and assigned to Count before the return
                        // code is examined, so Count is overwritten even when the returned code
                        // reports an error.
                        KSMSharedMem.Seek((long)APIOffset + 8, SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        Count = BitConverter.ToInt32(b, 0);

                        KSMSharedMem.Seek((long)APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(b, 0, 4);
                        KSMSharedMem.Seek((long)APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex(); //Release the mutex for other API calls

                        return (ReturnCode)BitConverter.ToInt32(b, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
        }
    }
}
