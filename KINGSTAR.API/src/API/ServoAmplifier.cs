using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;


namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem
    {
        /// <summary>
        /// Implements the IServoAmplifier interface for a Servo amplifier
        /// </summary>
        public partial class ServoAmplifier : IServoAmplifier
        {
            /// <summary>
            /// Reads the current torque of the axis at Index from the real-time host through the
            /// shared command area. It returns LinkBusy, WrongEnv or Failed on local errors, and
            /// otherwise the host's own return code.
            /// </summary>
            public ReturnCode GetTorque(int Index, ref double Torque)
            {
                // Two-level locking is used. MemoryLock serializes threads inside this process,
                // and hAPIMutex, which can be held across processes, serializes access to the
                // shared command area. The monitor is taken first so that threads of this process
                // queue on it rather than on the mutex wait.
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        // The mutex was not acquired, so it must not be released on this path. A
                        // ReleaseMutex here would throw, because this thread does not own the
                        // mutex.
                        return ReturnCode.LinkBusy;
                    }

                    // From here to the end of the try, the mutex is owned by this thread. Every
                    // return path, including the catch, calls ReleaseMutex exactly once. A new
                    // early return added inside this block must do the same, or later callers will
                    // time out with LinkBusy.
                    try
                    {
                        double dummy = 0;
                        byte[] cmd;
                        byte[] tmp;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            // The host is not running, so no command is written. The mutex is
                            // released before returning, because it is owned at this point.
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Get Torque" command
                        cmd = BitConverter.GetBytes((int)KSFunctions.eServoGetTor);
                        // Sizes tmp to 8 bytes, which is the width of the double read back from
                        // +12.
                        tmp = BitConverter.GetBytes(dummy);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        // The whole command area is zeroed before anything is written. Fields a
                        // command does not set, such as the value slot at +12 for get commands,
                        // then reach the host as zero rather than as data left over from the
                        // previous command.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Command area layout as used by every method here: +0 is the command word
                        // (int32), +4 is the return code written back by the host (int32), +8 is
                        // the axis Index (int32), and +12 is the value slot (double or int32). The
                        // two 4-byte words fill +0 to +8, so Index starts at +8.
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte pos offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // cmd is reused for the Index bytes. From here on it is exactly 4 bytes
                        // long, and the later 4-byte Read of the return code relies on that
                        // length.
                        cmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        // The stream is rewound to the start of the area before the host is
                        // signalled, so the stream position is APIOffset whenever no command is in
                        // flight.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // On an acknowledge timeout, the command area still holds this request
                            // and the host may still answer it later. The next caller's clear
                            // overwrites it, but a late acknowledge could satisfy that caller's
                            // wait early.
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }


                        //
                        // get torque value.
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // tmp was made from an 8-byte double, so this 8-byte read fits it exactly.
                        // The host places the result at +12, directly after the Index word.
                        KSMSharedMem.Read(tmp, 0, 8);
                        // This value is stored even when the return code read below reports
                        // failure. If the host did not write the slot, the earlier clear leaves it
                        // at 0.0.
                        Torque = System.BitConverter.ToDouble(tmp, 0);

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // The return code at +4 is read after the value. Both reads happen only
                        // after the acknowledge, so their order does not affect what is returned.
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The mutex is released only after every read, so another caller cannot
                        // clear the area while the result is still being copied out.
                        hAPIMutex.ReleaseMutex();

                        // Any int32 the host writes is cast unchecked, so a value outside the
                        // defined ReturnCode members still comes back as a ReturnCode.
                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        // Any exception after the mutex was acquired, for example from stream
                        // Seek, Read or Write, is reported as Failed. The mutex is released here,
                        // so ownership does not leak.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same exchange as GetTorque, with the target-torque command. The result is read from
            /// +12 as a double.
            /// </summary>
            public ReturnCode GetTargetTorque(int Index, ref double Torque)

            {
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    // The mutex is owned from here on. Every exit in this block must release it
                    // once.
                    try
                    {
                        double dummy = 0;
                        byte[] cmd;
                        byte[] tmp;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Get Torque Target value" command
                        cmd = BitConverter.GetBytes((int)KSFunctions.eServoGetTargetTor);
                        // Gives tmp its 8-byte size for the double read from +12.
                        tmp = BitConverter.GetBytes(dummy);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Clearing the whole area keeps the previous command's value slot from
                        // reaching the host.
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte pos offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        // cmd now holds the 4 Index bytes, and the later return-code read reuses
                        // it.
                        KSMSharedMem.Write(cmd, 0, cmd.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            // On an acknowledge timeout the area is left as written. The next
                            // caller clears it before use.
                            return ReturnCode.Failed;
                        }


                        //
                        // get torque value.
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(tmp, 0, 8);
                        // Stored even if the host reports failure. It is 0.0 if the host left the
                        // cleared slot untouched.
                        Torque = System.BitConverter.ToDouble(tmp, 0);

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Released only after both reads, so the result cannot be overwritten
                        // mid-copy.
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same exchange as GetTorque, with the torque-offset command. The result is read from
            /// +12 as a double.
            /// </summary>
            public ReturnCode GetTorqueOffset(int Index, ref double Torque)

            {
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        double dummy = 0;
                        byte[] cmd;
                        byte[] tmp;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Get Torque Offset value" command
                        cmd = BitConverter.GetBytes((int)KSFunctions.eServoGetTorOff);
                        // Gives tmp its 8-byte size for the double read from +12.
                        tmp = BitConverter.GetBytes(dummy);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte pos offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }


                        //
                        // get torque value.
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(tmp, 0, 8);
                        // Stored even if the host reports failure. It is 0.0 if the host left the
                        // cleared slot untouched.
                        Torque = System.BitConverter.ToDouble(tmp, 0);

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }



            /// <summary>
            /// Sends Index at +8 and Position at +12 (8-byte double). Only the return code is read
            /// back.
            /// </summary>
            public ReturnCode SetPosition(int Index, double Position)
            {
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // In the setter methods, cmd ends up holding the 8 bytes of the double
                        // value. The return-code read overwrites only its first 4 bytes, and
                        // ToInt32 reads only those 4, so the stale upper half is ignored.
                        byte[] cmd;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Set Position" with Index and Position
                        cmd = BitConverter.GetBytes((int)KSFunctions.eServoSetPos);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Zeroing first means that any bytes past the double at +20 are zero for
                        // the host.
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (12 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Position);
                        // The double occupies +12 through +19.
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //for reset
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // cmd is 8 bytes long at this point. Only bytes 0 to 3 are refreshed, and
                        // only those are converted.
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same exchange as SetPosition, with the internal-position command. Index goes at +8
            /// and Position at +12.
            /// </summary>
            public ReturnCode SetInternalPos(int Index, double Position)
            {
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        byte[] cmd;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Set Internal Position" with Index and Position
                        cmd = BitConverter.GetBytes((int)KSFunctions.eServoSetIntPos);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (12 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Position);
                        // The double occupies +12 through +19.
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //for reset
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // cmd is 8 bytes here, and only its first 4 bytes carry the return code.
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same exchange as SetPosition, with the feedback command. Feedback is written as a
            /// double at +12.
            /// </summary>
            private ReturnCode SetFeedback(int Index, double Feedback)
            {
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        byte[] cmd;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Set Feedback" with Index and Feedback
                        cmd = BitConverter.GetBytes((int)KSFunctions.eSetServoFeedback);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (12 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Feedback);
                        // The double occupies +12 through +19.
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //for reset
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // cmd is 8 bytes here, and only its first 4 bytes carry the return code.
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Aquire the current difference in the requested 
            /// and the actual position of the module..
            /// </summary>
            /// <param name="Index">Axis index in the configured servos</param>
            /// <param name="Error">Position difference</param>
            /// <returns>Zero for success, else non-zero</returns>
            public ReturnCode GetPositionError(int Index, ref double Error)
            {
                // Same locking order as the other methods: the in-process monitor first, then the
                // shared mutex with a one-second limit.
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        double dummy = 0;
                        byte[] cmd;
                        byte[] tmp;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Get Position Error" command
                        cmd = BitConverter.GetBytes((int)KSFunctions.eServoGetPosErr);
                        // Gives tmp its 8-byte size for the double read from +12.
                        tmp = BitConverter.GetBytes(dummy);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte pos offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }


                        //
                        // get position error value.
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(tmp, 0, 8);
                        // Stored even if the host reports failure. It is 0.0 if the host left the
                        // cleared slot untouched.
                        Error = System.BitConverter.ToDouble(tmp, 0);

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Released only after both reads, so the result cannot be overwritten
                        // mid-copy.
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same exchange as GetPositionError, with the gantry position-error command. The
            /// result is read from +12 as a double.
            /// </summary>
            private ReturnCode GetGantryPositionError(int Index, ref double Error)
            {
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        double dummy = 0;
                        byte[] cmd;
                        byte[] tmp;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Get Gantry Position Error" command
                        cmd = BitConverter.GetBytes((int)KSFunctions.eGantryGetPosErr);
                        // Gives tmp its 8-byte size for the double read from +12.
                        tmp = BitConverter.GetBytes(dummy);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte pos offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //
                        // get position error value.
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(tmp, 0, 8);
                        // Stored even if the host reports failure. It is 0.0 if the host left the
                        // cleared slot untouched.
                        Error = System.BitConverter.ToDouble(tmp, 0);

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Set the max value for the difference between the
            /// actual and the requested motor position.
            /// </summary>
            /// <param name="Index">Axis index in the configured servos</param>
            /// <param name="MaxError">Position difference</param>
            /// <returns>Zero for success, else non-zero</returns>
            private ReturnCode SetGantryMaxPositionError(int Index, double MaxError)
            {
                // Same locking order as the other methods. A timeout here returns LinkBusy without
                // releasing the mutex.
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        byte[] cmd;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Set Gantry MaxPositionError" with Index and MaxError
                        cmd = BitConverter.GetBytes((int)KSFunctions.eGantrySetMaxErr);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (12 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(MaxError);
                        // The double occupies +12 through +19.
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //for reset
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // cmd is 8 bytes here, and only its first 4 bytes carry the return code.
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Aquire the current motion status of the servo.
            /// </summary>
            /// <param name="Index">Axis index in the configured servos</param>
            /// <param name="Status">Status</param>
            /// <returns>Zero for success, else non-zero</returns>
            public ReturnCode GetMotionStatus(int Index, ref MotionStatus Status)
            {
                // Reads the status as a 4-byte int32 at +12, not as a double, so cmd (the 4 Index
                // bytes) is reused for both reads and no tmp buffer is needed.
                lock (MemoryLock)
                {
                    //
                    // Lock the shared memory so only on call at a time is allowed.
                    //
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        byte[] cmd;

                        //
                        // Check to see if the hosting application is up and running. If it is not up then return a "wrong environment
                        // error. Note that this assumes only 1 host app, if multiple hosts supported then the host must be identified first.
                        //
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Send "Servo Get Motion Status" command
                        cmd = BitConverter.GetBytes((int)KSFunctions.eServoGetMotionSts);

                        //
                        // Clear a command area.
                        //
                        byte[] buffer = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, APISMemSize);

                        //
                        // Write a command word into the shared memory.
                        //
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //
                        // Write the data word to the shared memory (8 byte offset)
                        //
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        cmd = BitConverter.GetBytes(Index);
                        // From here on cmd is exactly 4 bytes, which matches both the status read
                        // and the return-code read.
                        KSMSharedMem.Write(cmd, 0, cmd.Length);

                        //for reset
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        //
                        // 
                        // Trigger the command event.
                        //
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //
                        //
                        // End wait for the acknowlegde event.
                        //
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //
                        // Aquire the status code.
                        //
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // Only 4 bytes are read from the value slot. If the host did not write it,
                        // the clear leaves 0 there.
                        KSMSharedMem.Read(cmd, 0, 4);
                        // Cast unchecked, so any int32 from the host becomes a MotionStatus even
                        // if it is not a defined member.
                        Status = (MotionStatus)BitConverter.ToInt32(cmd, 0);

                        //
                        // Aquire the return code indicating success or failure.
                        //
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(cmd, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Released only after both the status and the return code have been copied
                        // out.
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(cmd, 0);
                    }

                    catch
                    {
                        // Any stream exception while the mutex is held ends here, with the mutex
                        // released and Failed returned.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
        }
    }
}
