using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using RennoLix.RTX64.RTAPI.Threading;
using System.IO;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Subsystem API implementation class.
    /// </summary>
    public partial class Subsystem : IApiSubsystem
    {
        #region Sub-Interface
        /// <summary>
        /// Sub-interface to support PLCopen Motion Control APIs.
        /// </summary>
        public partial class PLCopen : IPLCopen
        {
            #region Read
            /// <summary>
            /// Reads the actual position of a position controlled axes group.
            /// </summary>
            /// <param name="Index">Index of the group.</param>
            /// <param name="Enable">Enable group position read.</param>
            /// <param name="CoordSystem">The coordinate system where the actual positions are read.</param>
            /// <param name="Valid">Data return valid.</param>
            /// <param name="Busy">Command in progress.</param>
            /// <param name="Error">Command error occurs.</param>
            /// <param name="ErrorID">Error code.</param>
            /// <param name="Length">Length of the array Position.</param>
            /// <param name="Position">(EtherCAT motor count)The actual positions of the axes in the position controlled axes group.</param>
            public void GroupReadActualPosition(int Index, bool Enable, MC_CoordSystem CoordSystem, ref Boolean Valid, ref Boolean Busy, ref Boolean Error, ref UInt16 ErrorID, int Length, ref double[] Position)
            {
                Valid = false;
                // Everything below runs under MemoryLock so threads in this process cannot
                // interleave Seek/Write/Read on the shared stream position. The named mutex then
                // serializes against other processes using the same region.
                lock (MemoryLock)
                {
                    // Check Kingstar APIs link status
                    if (!CheckLinkStatus())
                    {
                        // Returns before the mutex is taken, so nothing is released here. Valid
                        // stays false because it was cleared before the lock.
                        Error = true;
                        ErrorID = 3;// Kingstar APIs shared memory not ready
                        return;
                    }
                    // Get Kingstar API handshake mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        // After a 1 s wait the call gives up. The shared region was not touched,
                        // so a request from another holder is left intact.
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        return;
                    }
                    try
                    {
                        byte[] bFuncID = BitConverter.GetBytes(178);    // Function ID
                        byte[] bData = new Byte[4];
                        byte[] bData8 = new Byte[8];
                        // One zeroed buffer the size of the whole request area. It wipes outputs
                        // left by the previous call, so any field the controller leaves unwritten
                        // reads back as 0, which means false.
                        byte[] bFill = new byte[APISMemSize];
                        // INPUT Parameters
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The clear must come before the parameters are written, or it would erase
                        // them.
                        KSMSharedMem.Write(bFill, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The function ID takes bytes 0..3. Bytes 4..7 are not written here and
                        // stay zero from the fill.
                        KSMSharedMem.Write(bFuncID, 0, bFuncID.Length);     // Function ID
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Index
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Enable
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes((int)CoordSystem);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // CoordSystem
                        // The input fields sit at 8, 12 and 16. Bytes 20..35 are left zeroed
                        // because the controller fills them as outputs (Valid, Busy, Error,
                        // ErrorID). Length sits at 36..39, right before the first value slot at
                        // 40.
                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Length
                        // Rewinding to the start of the region leaves the stream in a known place
                        // once the controller takes over.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Signal Kingstar APIs function call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Wait for Kingstar APIs to return and timeout after 10s
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On timeout the mutex is released but nothing is read back. Valid
                            // stays false and Busy keeps the caller's value. The controller may
                            // still answer later into the same region.
                            Error = true;
                            ErrorID = 10;//Command timeout
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        //Out Parameters
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Valid
                        // Only an exact 1 counts as true. Any other nonzero word yields false.
                        Valid = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Busy
                        Busy = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Error
                        Error = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // ErrorID
                        // The cast is unchecked by default, so only the low 16 bits survive. For
                        // example, 65537 becomes 1.
                        ErrorID = (UInt16)BitConverter.ToInt32(bData, 0);
                        // The loop stops at the smaller of Length and the array size, so a short
                        // array is never overrun. A zero or negative Length reads nothing. A null
                        // array throws and ends in the catch below.
                        for (int i = 0; i < Length && i < Position.Length; ++i)
                        {
                            // Each double takes two 4-byte words starting at word 10. Slot i is at
                            // (10 + 2*i) * 4, so i=0 → 40 and i=1 → 48.
                            KSMSharedMem.Seek(APIOffset + (10 + 2 * i) * 4, SeekOrigin.Begin);
                            KSMSharedMem.Read(bData8, 0, 8);    // Position[i]
                            Position[i] = BitConverter.ToDouble(bData8, 0);
                        }
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The mutex is released only after every output has been copied out, so a
                        // later request cannot overwrite them mid-read.
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Any exception inside the exchange is reported with the same code as a
                        // busy mutex, so ErrorID 4 alone does not tell the two apart.
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                };
            }
            /// <summary>
            /// Reads the actual velocity of a position controlled axes group.
            /// </summary>
            /// <param name="Index">Index of the group.</param>
            /// <param name="Enable">Enable group velocity read.</param>
            /// <param name="CoordSystem">The coordinate system where the actual velocities are read.</param>
            /// <param name="Valid">Data return valid.</param>
            /// <param name="Busy">Command in progress.</param>
            /// <param name="Error">Command error occurs.</param>
            /// <param name="ErrorID">Error code.</param>
            /// <param name="Length">Length of the array Velocity.</param>
            /// <param name="Velocity">(EtherCAT motor count)The actual velocities of the axes in the position controlled axes group.</param>
            /// <param name="PathVelocity">(EtherCAT motor count)The actual velocity of the path determine by the positions of the axes in the position controlled axes group.</param>
            public void GroupReadActualVelocity(int Index, bool Enable, MC_CoordSystem CoordSystem, ref Boolean Valid, ref Boolean Busy, ref Boolean Error, ref UInt16 ErrorID, int Length, ref double[] Velocity, ref double PathVelocity)
            {
                // Cleared before the lock so every early return reports the data as not valid.
                Valid = false;
                lock (MemoryLock)
                {
                    // Check Kingstar APIs link status
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;// Kingstar APIs shared memory not ready
                        return;
                    }
                    // Get Kingstar API handshake mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        return;
                    }
                    try
                    {
                        // This call uses the same request layout as the position read. Only the
                        // function ID and the output meaning differ.
                        byte[] bFuncID = BitConverter.GetBytes(179);    // Function ID
                        byte[] bData = new Byte[4];
                        byte[] bData8 = new Byte[8];
                        // Zeroed so stale results from any earlier call cannot show up as this
                        // call's outputs.
                        byte[] bFill = new byte[APISMemSize];
                        // INPUT Parameters
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bFill, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bFuncID, 0, bFuncID.Length);     // Function ID
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Index
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Enable
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes((int)CoordSystem);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // CoordSystem
                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Length
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Signal Kingstar APIs function call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Wait for Kingstar APIs to return and timeout after 10s
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On timeout neither Velocity nor PathVelocity is touched. The
                            // caller's values remain.
                            Error = true;
                            ErrorID = 10;//Command timeout
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        //Out Parameters
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Valid
                        Valid = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Busy
                        Busy = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Error
                        Error = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // ErrorID
                        ErrorID = (UInt16)BitConverter.ToInt32(bData, 0);
                        // The bound is the smaller of Length and the array size. Velocity slot i
                        // is at (10 + 2*i) * 4 bytes.
                        for (int i = 0; i < Length && i < Velocity.Length; ++i)
                        {
                            KSMSharedMem.Seek(APIOffset + (10 + 2 * i) * 4, SeekOrigin.Begin);
                            KSMSharedMem.Read(bData8, 0, 8);    // Velocity[i]
                            Velocity[i] = BitConverter.ToDouble(bData8, 0);
                        }
                        // The path value sits at a fixed offset of 552. That equals slot i=64 of
                        // the per-axis formula ((10 + 128) * 4), so per-axis values fit without
                        // overlap only for indices 0..63.
                        KSMSharedMem.Seek(APIOffset + 552, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData8, 0, 8);        // PathVelocity
                        PathVelocity = BitConverter.ToDouble(bData8, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Exceptions, including a null Velocity array, are reported with ErrorID
                        // 4, the same code as a busy mutex.
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                };
            }

            /// <summary>
            /// Reads the actual acceleration of a position controlled axes group.
            /// </summary>
            /// <param name="Index">Index of the group.</param>
            /// <param name="Enable">Enable group acceleration read.</param>
            /// <param name="CoordSystem">The coordinate system where the actual acceleration are read.</param>
            /// <param name="Valid">Data return valid.</param>
            /// <param name="Busy">Command in progress.</param>
            /// <param name="Error">Command error occurs.</param>
            /// <param name="ErrorID">Error code.</param>
            /// <param name="Length">Length of the array Acceleration.</param>
            /// <param name="Acceleration">(EtherCAT motor count)The actual acceleration of the axes in the position controlled axes group.</param>
            /// <param name="PathAcceleration">(EtherCAT motor count)The actual acceleration of the path determine by the positions of the axes in the position controlled axes group.</param>
            public void GroupReadActualAcceleration(int Index, bool Enable, MC_CoordSystem CoordSystem, ref Boolean Valid, ref Boolean Busy, ref Boolean Error, ref UInt16 ErrorID, int Length, ref double[] Acceleration, ref double PathAcceleration)
            {
                // Cleared first so that early returns leave Valid false.
                Valid = false;
                lock (MemoryLock)
                {
                    // Check Kingstar APIs link status
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;// Kingstar APIs shared memory not ready
                        return;
                    }
                    // Get Kingstar API handshake mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        return;
                    }
                    try
                    {
                        // Same layout as the other group reads. The controller chooses the output
                        // meaning from the function ID.
                        byte[] bFuncID = BitConverter.GetBytes(180);    // Function ID
                        byte[] bData = new Byte[4];
                        byte[] bData8 = new Byte[8];
                        // The zero fill keeps results from a previous call out of this call's
                        // outputs.
                        byte[] bFill = new byte[APISMemSize];
                        // INPUT Parameters
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bFill, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bFuncID, 0, bFuncID.Length);     // Function ID
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Index
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Enable
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes((int)CoordSystem);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // CoordSystem
                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Length
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Signal Kingstar APIs function call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Wait for Kingstar APIs to return and timeout after 10s
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On timeout the Acceleration array and PathAcceleration keep their
                            // caller-supplied values.
                            Error = true;
                            ErrorID = 10;//Command timeout
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        //Out Parameters
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Valid
                        Valid = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Busy
                        Busy = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Error
                        Error = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // ErrorID
                        ErrorID = (UInt16)BitConverter.ToInt32(bData, 0);
                        // Only min(Length, array size) entries are read. Slot i is at (10 + 2*i) *
                        // 4, for example 40, 48, 56.
                        for (int i = 0; i < Length && i < Acceleration.Length; ++i)
                        {
                            KSMSharedMem.Seek(APIOffset + (10 + 2 * i) * 4, SeekOrigin.Begin);
                            KSMSharedMem.Read(bData8, 0, 8);    // Acceleration[i]
                            Acceleration[i] = BitConverter.ToDouble(bData8, 0);
                        }
                        // Fixed offset 552, the same as slot 64 of the per-axis formula. This
                        // limits per-axis entries to 64 before overlap.
                        KSMSharedMem.Seek(APIOffset + 552, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData8, 0, 8);        // PathAcceleration
                        PathAcceleration = BitConverter.ToDouble(bData8, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // ErrorID 4 also covers any exception here, not just a busy mutex.
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                };
            }
            #endregion

            #region Instruct
            /// <summary>
            /// Interrupts any motion of an axes group and transfers it to the "GroupStopping" state. The axes remain in closed loop.
            /// </summary>
            /// <param name="Index">Index of the group.</param>
            /// <param name="QueueIndex">Index of the instruction in the instruction queue.</param>
            /// <param name="Execute">A positive edge at Execute causes the block to start executing; a negative edge has no effect.</param>
            /// <param name="Deceleration">The value of the deceleration that shall be used by the block in case a motion is active when the block instance executes. The unit is [Position Unit]/ [Time Unit]. </param>
            /// <param name="Jerk">NC blocks with InOut = In_Out: The value of the jerk that shall be used by the block. Value 0 means “no jerk limitation”. The unit is [Position Unit]/[Time Unit]3.</param>
            /// <param name="Done">MC_ GroupStop has the status Stopping and has brought the axes group to a standstill ("GroupStop" state).</param>
            /// <param name="Busy">The command is in progress, the instance is active.</param>
            /// <param name="CommandAborted">The command was not executed to the end, but was aborted by another command.</param>
            /// <param name="Error">An error has occurred.</param>
            /// <param name="ErrorID">It gives the reason for the error.</param>
            public void GroupStop(int Index, ref int QueueIndex, bool Execute, double Deceleration, double Jerk, ref Boolean Done, ref Boolean Busy, ref Boolean CommandAborted, ref Boolean Error, ref UInt16 ErrorID)
            {
                // Done is cleared before the lock so that early returns never report completion.
                Done = false;
                lock (MemoryLock)
                {
                    // Check Kingstar APIs link status
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;// Kingstar APIs shared memory not ready
                        return;
                    }
                    // Get Kingstar API handshake mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        return;
                    }
                    try
                    {
                        // The stop request has its own layout. Input fields run from 8 to 35 and
                        // outputs start at 36.
                        byte[] bFuncID = BitConverter.GetBytes(181);    // Function ID
                        byte[] bData = new Byte[4];
                        byte[] bData8 = new Byte[8];
                        byte[] bFill = new byte[APISMemSize];
                        // INPUT Parameters
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bFill, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bFuncID, 0, bFuncID.Length);     // Function ID
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Index
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // QueueIndex is both input and output. It is written here and read back
                        // from the same offset after the acknowledge, so the controller's value
                        // replaces the caller's.
                        bData = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // QueueIndex
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // Execute is sent as a 0/1 word. Edge detection, per the parameter
                        // description, happens on the controller side, so repeated calls with true
                        // are expected to be level samples.
                        bData = BitConverter.GetBytes(Execute ? 1 : 0);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Execute
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        // The doubles are 8 bytes each and are not 8-byte aligned: Deceleration at
                        // 20..27 and Jerk at 28..35. The controller must read them at these exact
                        // offsets.
                        bData8 = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(bData8, 0, bData8.Length);       // Deceleration
                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        bData8 = BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(bData8, 0, bData8.Length);       // Jerk
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Signal Kingstar APIs function call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Wait for Kingstar APIs to return and timeout after 10s
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On timeout QueueIndex, Done and the other outputs are not updated,
                            // apart from Error and ErrorID.
                            Error = true;
                            ErrorID = 10;//Command timeout
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        //Out Parameters
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // QueueIndex
                        QueueIndex = BitConverter.ToInt32(bData, 0);
                        // Output flags run in 4-byte words: Done 36, Busy 40, CommandAborted 44,
                        // Error 48, ErrorID 52.
                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Done
                        Done = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Busy
                        Busy = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // CommandAborted
                        CommandAborted = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 48, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Error
                        Error = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 52, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // ErrorID
                        ErrorID = (UInt16)BitConverter.ToInt32(bData, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // ErrorID 4 is also used for any exception thrown during the exchange.
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                };
            }
            /// <summary>
            /// Interrupts any motion of an axes group and transfers it to the "GroupDisabled" state. The axes remain in closed loop. 
            /// </summary>
            /// <param name="Index">Index of the group.</param>
            /// <param name="QueueIndex">Index of the instruction in the instruction queue.</param>
            /// <param name="Deceleration">The value of the deceleration that shall be used by the block in case a motion is active when the block instance executes. The unit is [Position Unit]/ [Time Unit]. </param>
            /// <param name="Jerk">NC blocks with InOut = In_Out: The value of the jerk that shall be used by the block. Value 0 means “no jerk limitation”. The unit is [Position Unit]/[Time Unit]3.</param>
            /// <param name="BufferMode">Defines how the block will be executed relative to the other commands that have been added to the motion command buffer for the axes group.</param>
            /// <param name="Done">MC_GroupHalt has brought the axes group to a standstill. This block has to be aborted or a command that transfers it into a coordinated motion has to be started.</param>
            /// <param name="Busy">The command is in progress, the instance is active.</param>
            /// <param name="Active">This block has control of the motion.</param>
            /// <param name="CommandAborted">The command was not executed to the end, but was aborted by another command.</param>
            /// <param name="Error">An error has occurred.</param>
            /// <param name="ErrorID">It gives the reason for the error.</param>
            public void GroupHalt(int Index, ref int QueueIndex, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref Boolean Done, ref Boolean Busy, ref Boolean Active, ref Boolean CommandAborted, ref Boolean Error, ref UInt16 ErrorID)
            {
                // Cleared first so that returns before the exchange never report Done.
                Done = false;
                lock (MemoryLock)
                {
                    // Check Kingstar APIs link status
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;// Kingstar APIs shared memory not ready
                        return;
                    }
                    // Get Kingstar API handshake mutex
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        return;
                    }
                    try
                    {
                        // The halt layout differs from stop. There is no Execute field, so
                        // Deceleration starts at 16.
                        byte[] bFuncID = BitConverter.GetBytes(182);    // Function ID
                        byte[] bData = new Byte[4];
                        byte[] bData8 = new Byte[8];
                        byte[] bFill = new byte[APISMemSize];
                        // INPUT Parameters
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bFill, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bFuncID, 0, bFuncID.Length);     // Function ID
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // Index
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        bData = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // QueueIndex
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // Deceleration occupies 16..23 and Jerk 24..31. BufferMode follows as a
                        // 4-byte word at 32.
                        bData8 = BitConverter.GetBytes(Deceleration);
                        KSMSharedMem.Write(bData8, 0, bData8.Length);       // Deceleration
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        bData8 = BitConverter.GetBytes(Jerk);
                        KSMSharedMem.Write(bData8, 0, bData8.Length);       // Jerk
                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        // The enum is sent as its underlying int value, so the controller must use
                        // the same numbering for MC_BufferMode.
                        bData = BitConverter.GetBytes((int)BufferMode);
                        KSMSharedMem.Write(bData, 0, bData.Length);         // BufferMode
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Signal Kingstar APIs function call
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Wait for Kingstar APIs to return and timeout after 10s
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On timeout the outputs keep their previous values except Error and
                            // ErrorID. The mutex is still released.
                            Error = true;
                            ErrorID = 10;//Command timeout
                            hAPIMutex.ReleaseMutex();
                            return;
                        }
                        //Out Parameters
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // QueueIndex
                        QueueIndex = BitConverter.ToInt32(bData, 0);
                        // Output words: Done 36, Busy 40, Active 44, CommandAborted 48,
                        // Error 52, ErrorID 56.
                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Done
                        Done = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Busy
                        Busy = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Active
                        Active = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 48, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // CommandAborted
                        CommandAborted = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 52, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // Error
                        Error = BitConverter.ToInt32(bData, 0) == 1 ? true : false;
                        KSMSharedMem.Seek(APIOffset + 56, SeekOrigin.Begin);
                        KSMSharedMem.Read(bData, 0, 4);         // ErrorID
                        ErrorID = (UInt16)BitConverter.ToInt32(bData, 0);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        // Any exception in the exchange is reported as ErrorID 4, the same code
                        // used for a busy mutex.
                        Error = true;
                        ErrorID = 4;//Mutex busy
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                };
            }
            #endregion
        }
        #endregion
    }
}
