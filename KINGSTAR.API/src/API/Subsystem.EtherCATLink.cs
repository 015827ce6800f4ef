using System;
using System.IO;
using System.Windows;
using Threading = RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem
    {
        /// <summary>
        /// Each member here runs one request/acknowledge exchange with the master in the same
        /// order: take MemoryLock for threads in this process, take the named hAPIMutex for other
        /// processes, check the link, clear the block, write the command, reset hAPIAckEvt (an
        /// earlier command's late acknowledgement), set hAPICmdEvt, wait on hAPIAckEvt, read the
        /// reply, release the mutex. Every exit after WaitOne succeeds
        /// releases the mutex itself, because there is no finally block.
        /// </summary>
        public partial class EtherCATLink : IEtherCATLink
        {
            #region IEtherCATLink

            /// <summary>
            /// Gets the EtherCAT communication status.
            /// </summary>
            /// <param name="Status">Stores the EtherCAT status information.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode GetStatus(ref MasterStatus Status)
            {
                // 2022/11/19 fix:
                // Although KSMSharedMem is created in a synchronized way (e.g. a filemap) between the master and API DLL, multiple threads in Net software 
                // will ends up with exceptions when the link to detached.
                if (Subsystem.hAPIMutex == null)
                {
                    // A null mutex means no link has been set up. The check comes before the lock
                    // because WaitOne on null would throw outside any try block.
                    return ReturnCode.WrongEnv;
                }

                // MemoryLock serialises threads in this process first, so only one of them at a
                // time waits on the named mutex and moves the shared stream's position.
                lock (Subsystem.MemoryLock)
                {
                    // A named Mutex is required for a Filemap in the application layer.
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        // The mutex wait is limited to 1000 ms, so a busy or stalled peer gives
                        // LinkBusy instead of blocking the caller.
                        return ReturnCode.LinkBusy;
                    }

                    // From this point the mutex is held, so every return path, the catch included,
                    // has to call ReleaseMutex exactly once.
                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            // The mutex is released before returning so other processes are not
                            // locked out of the link after it has dropped.
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(20);
                        // The request block is APISMemSize bytes starting at APIOffset; this
                        // all-zero array blanks the whole block so no field left by an earlier
                        // command is read by the master as an argument of this one.
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        // Writes the zeroed block from APIOffset before the command code is
                        // written on top of it.
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        // Every command uses one layout from APIOffset: bytes 0-3 hold the command
                        // code, bytes 4-7 the result written by the master, and arguments and
                        // reply values start at byte 8. The cursor is put back at APIOffset before
                        // signalling so the next caller starts from a known position.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        // The master gets 10000 ms to set the acknowledge event. On timeout the
                        // reply fields are left unread and Failed is returned, so a slow master
                        // reads the same as a rejected command.
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get the status
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        // Reply fields are little 4-byte integers at fixed offsets from APIOffset:
                        // 8 state, 12 slaves, 16 IO, 20 servos, 24 lost frames, 28 start code.
                        // Moving any offset breaks the match with the master.
                        Status.EcatState = (EcatState)BitConverter.ToInt32(data, 0);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 12), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        Status.SlaveCount = BitConverter.ToInt32(data, 0);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 16), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        Status.IOCount = BitConverter.ToInt32(data, 0);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 20), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        Status.ServoCount = BitConverter.ToInt32(data, 0);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 24), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        Status.LostFrameCount = BitConverter.ToInt32(data, 0);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 28), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        // StartReturnCode is a ReturnCode the master stored separately; it is
                        // different from the result of this call, which is read from offset 4.
                        Status.StartReturnCode = (ReturnCode)BitConverter.ToInt32(data, 0);

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        // The value at offset 4 is the master's result for this command and is
                        // what the method returns; the fields above are only filled in, not
                        // checked against it.
                        KSMSharedMem.Read(data, 0, 4);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        // Any exception while the mutex is held, such as a stream error, is turned
                        // into Failed after the mutex is released.
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Gets the EtherCAT master state.
            /// </summary>
            /// <returns>EtherCAT master state.</returns>
            public KSM_State GetState()
            {
                if (Subsystem.hAPIMutex == null)
                {
                    // This method has no ReturnCode, so ksmDisposed stands for every failure: no
                    // link, a busy mutex, a dropped link, an acknowledge timeout or an exception.
                    return KSM_State.ksmDisposed;
                }

                lock (Subsystem.MemoryLock)
                {
                    // A named Mutex is required for a Filemap.
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return KSM_State.ksmDisposed;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return KSM_State.ksmDisposed;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(210);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return KSM_State.ksmDisposed;
                        }

                        // Get the master state
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        // Here offset 4 holds the master state itself, not a ReturnCode as in the
                        // other commands.
                        KSMSharedMem.Read(data, 0, 4);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (KSM_State)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return KSM_State.ksmDisposed;
                    }
                }
            }

            /// <summary>
            /// Gets the cycle times used for Position interpolation by the master.
            /// </summary>
            /// <param name="Cycle">Stores the Cycle times.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode GetInterpolation(ref CycleTime Cycle)
            {
                // Like GetStatus and GetState, this method and those after it test hAPIMutex
                // for null, so calling them before the link exists does not throw.
                if (Subsystem.hAPIMutex == null)
                {
                    return ReturnCode.WrongEnv;
                }

                lock (Subsystem.MemoryLock)
                {
                    // A named Mutex is required for a Filemap.
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(22);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get configured cycle
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        // The cycle time comes back as an int at offset 8 and is cast straight to
                        // CycleTime; a value outside the enum is not checked.
                        Cycle = (CycleTime)BitConverter.ToInt32(data, 0);

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Gets the access mode of the master.
            /// </summary>
            /// <param name="Mode">Stores the access mode.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode GetAccessMode(ref AccessMode Mode)
            {
                if (Subsystem.hAPIMutex == null)
                {
                    return ReturnCode.WrongEnv;
                }

                lock (Subsystem.MemoryLock)
                {
                    // A named Mutex is required for a Filemap.
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(23);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get the mode
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        // The mode is cast from the int at offset 8 and is not validated against
                        // AccessMode.
                        Mode = (AccessMode)BitConverter.ToInt32(data, 0);

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Gets the verbosity status.
            /// </summary>
            /// <param name="Active">Stores the result.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode GetVerbosity(ref bool Active)
            {
                if (Subsystem.hAPIMutex == null)
                {
                    return ReturnCode.WrongEnv;
                }

                lock (Subsystem.MemoryLock)
                {
                    // A named Mutex is required for a Filemap.
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(24);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get the status
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        // Only exactly 1 counts as active; 0 and any other value give false.
                        if (BitConverter.ToInt32(data, 0) == 1)
                        {
                            Active = true;
                        }
                        else
                        {
                            Active = false;
                        }

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Gets the software features status.
            /// </summary>
            /// <param name="feature">Feature or tool.</param>
            /// <param name="Active">Stores the result.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode GetFeature(Feature feature, ref bool Active)
            {
                if (Subsystem.hAPIMutex == null)
                {
                    return ReturnCode.WrongEnv;
                }

                lock (Subsystem.MemoryLock)
                {
                    // A named Mutex is required for a Filemap.
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(25);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // The write follows the seek to APIOffset above, so the command code lands
                        // at byte 0.
                        KSMSharedMem.Write(data, 0, data.Length);

                        // Feature
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        // The feature number is the argument at offset 8, so the reply flag is
                        // read from offset 12 instead of 8.
                        data = BitConverter.GetBytes((int)feature);
                        KSMSharedMem.Write(data, 0, data.Length);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get the status
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 12), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        // Only the value 1 means the feature is active.
                        if (BitConverter.ToInt32(data, 0) == 1)
                        {
                            Active = true;
                        }
                        else
                        {
                            Active = false;
                        }

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Set "Use Alias" in the KSM Part Editor.
            /// </summary>
            /// <param name="Active">true to use alias; false to not use alias.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode UseAliases(bool Active)
            {
                if (Subsystem.hAPIMutex == null)
                {
                    return ReturnCode.WrongEnv;
                }

                // A named Mutex is required for a Filemap.
                lock (Subsystem.MemoryLock)
                {
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        int nValue = 0;
                        // The flag is sent to the master as a 4-byte int, 1 or 0, at offset 8.
                        if (Active)
                        {
                            nValue = 1;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(26);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        // The command buffer is reused here; after this the reply read at offset 4
                        // overwrites it with the result.
                        data = BitConverter.GetBytes(nValue);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Reports whether alias is used or not.
            /// </summary>
            /// <param name="Active">The last value configured through UseAliases.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode AliasUsed(ref bool Active)
            {
                if (Subsystem.hAPIMutex == null)
                {
                    return ReturnCode.WrongEnv;
                }

                // A named Mutex is required for a Filemap.
                lock (Subsystem.MemoryLock)
                {
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(27);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Get the status
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        // Only the value 1 means aliases are in use.
                        if (BitConverter.ToInt32(data, 0) == 1)
                        {
                            Active = true;
                        }
                        else
                        {
                            Active = false;
                        }

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Reads the system time for the DC master clock.
            /// </summary>
            /// <param name="Next">Controls whether to read the latest available DC master clock.</param>
            /// <param name="Time">Stores the DC master clock.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode GetDCSystemTime(bool Next, ref UInt64 Time)
            {
                if (Subsystem.hAPIMutex == null)
                {
                    return ReturnCode.WrongEnv;
                }

                lock (Subsystem.MemoryLock)
                {
                    // A named Mutex is required for a Filemap.
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        int nValue = 0;
                        // Next is sent as a 4-byte int at offset 8: 1 when set, otherwise 0.
                        if (Next)
                        {
                            nValue = 1;
                        }

                        byte[] data = BitConverter.GetBytes(222);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];
                        // The DC time is 8 bytes wide and read from offset 12, after the 4-byte
                        // argument at offset 8.
                        byte[] ULBuffer = new byte[8];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        data = BitConverter.GetBytes(nValue);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // DC master clock
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 12), SeekOrigin.Begin);
                        KSMSharedMem.Read(ULBuffer, 0, 8);
                        // The 8 bytes are read as an unsigned 64-bit value in the machine's byte
                        // order.
                        Time = BitConverter.ToUInt64(ULBuffer, 0);

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Configures the heartbeat mechanism.
            /// </summary>
            /// <param name="Enable">Activates or deactivates the heartbeat.</param>
            /// <param name="Timeout">If greater than zero, sets the maximum time between two heartbeat pulses.</param>
            /// <returns>Operation result.</returns>
            public ReturnCode ConfigHeartbeat(bool Enable, double Timeout)
            {
                if (Subsystem.hAPIMutex == null)
                {
                    return ReturnCode.WrongEnv;
                }

                // A named Mutex is required for a Filemap.
                lock (Subsystem.MemoryLock)
                {
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Command
                        int nValue = 0;
                        // Enable is sent as 1 or 0 at offset 8 and Timeout as an 8-byte double at
                        // offset 12, so the two fields together fill bytes 8-19.
                        if (Enable)
                        {
                            nValue = 1;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(223);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];
                        byte[] DBuffer = new byte[8];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 8), SeekOrigin.Begin);
                        data = BitConverter.GetBytes(nValue);
                        KSMSharedMem.Write(data, 0, data.Length);

                        // Time out
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 12), SeekOrigin.Begin);
                        // The timeout is passed to the master unchanged; this code does not check
                        // its sign or range.
                        DBuffer = BitConverter.GetBytes(Timeout);
                        KSMSharedMem.Write(DBuffer, 0, DBuffer.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Command result
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset + 4), SeekOrigin.Begin);
                        KSMSharedMem.Read(data, 0, 4);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(data, 0);
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }

            }

            /// <summary>
            /// Sends a heartbeat pulse.
            /// </summary>
            public void PulseHeartbeat()
            {
                if (Subsystem.hAPIMutex == null)
                {
                    return;
                }

                // A pulse returns nothing: a busy mutex, a dropped link, a timeout or an exception
                // are all ignored without any sign to the caller.
                lock (Subsystem.MemoryLock)
                {
                    // A named Mutex is required for a Filemap.
                    if (!Subsystem.hAPIMutex.WaitOne(1000))
                    {
                        return;
                    }

                    try
                    {
                        // If the master is disconnected for whatever reason (and we still have the Mutex), disconnect also the API.
                        if (!Subsystem.CheckLinkStatus())
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // Command
                        byte[] data = BitConverter.GetBytes(224);
                        byte[] SharedBuffer = new byte[Subsystem.APISMemSize];

                        // 2023/02/08 fix:
                        // We should always clear the buffer before writing to the KSMSharedMem.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(SharedBuffer, 0, Subsystem.APISMemSize);

                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        KSMSharedMem.Write(data, 0, data.Length);
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);

                        // Signal the master to handle the command and wait it is done.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();
                        if (!Subsystem.hAPIAckEvt.WaitOne(10000))
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return;
                        }

                        // The master writes a result at offset 4 but a pulse never reads it; only
                        // the acknowledge is waited for.
                        KSMSharedMem.Seek(Convert.ToInt64(Subsystem.APIOffset), SeekOrigin.Begin);
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
            #endregion
        }
    }
}
