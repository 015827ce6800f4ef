/*
 * Starts, aborts and queries servo homing through the same shared memory request and acknowledge
 * exchange that the other servo calls use. Each method holds MemoryLock and hAPIMutex for the
 * whole exchange and zeroes the block at APIOffset. It writes an operation ID at offset 0, the
 * servo Index at offset 8 and any second argument at offset 12. It then resets the acknowledge
 * event, signals the command event and waits up to ten seconds. GetHomingStatus reads its result
 * from offset 12, and all three methods return the code stored at offset 4.
 */
using System;
using System.Text;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class ServoAmplifier : IServoAmplifier
        {
            #region IServoAmplifier members

            /// <summary>
            /// Retreive homing status
            /// </summary>
            /// <returns>Operation return code</returns>
            public ReturnCode GetHomingStatus(int Index, ref HomingStatus Status)
            {
                lock (MemoryLock)
                {
                    // If the mutex is not obtained within 1000 ms, the method returns LinkBusy and
                    // leaves Status unchanged.
                    if(!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Operation ID
                        byte[] Data;
                        // This operation ID asks the processing side for the homing status of the
                        // servo whose Index follows at offset 8.
                        Data = BitConverter.GetBytes((int)KSFunctions.eHomeGetSts);

                        //Clear 
                        byte[] Empty = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Empty, 0, APISMemSize);

                        //Write Operation ID
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        //Write Arguments
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        // The stream is left at the start of the block before signalling, which is
                        // the same position every method here returns it to.
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Trigger Event to process API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait processing to complete
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //Out: Status
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        // The int is cast to HomingStatus without a check, so a value with no
                        // named member is kept as is. Status is set before the return code is
                        // read, even if that code reports an error.
                        Status = (HomingStatus)BitConverter.ToInt32(Data, 0);

                        //Get Return code
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(Data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        // Any exception in the exchange releases the mutex and returns Failed.
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Start homing
            /// </summary>
            /// <param name="Index">Index of Servomotor to home.</param>
            /// <param name="Direction">Homing direction.</param>
            /// <returns>Operation return code</returns>
            public ReturnCode StartHoming(int Index, Directon Direction)
            {
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Operation ID
                        byte[] Data;
                        // The start request sends two arguments and reads back no status.
                        Data = BitConverter.GetBytes((int)KSFunctions.eHomeStart);

                        //Clear 
                        byte[] Empty = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Empty, 0, APISMemSize);

                        //Write Operation ID
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        //Write Arguments
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // The Direction enum is sent as its underlying int at offset 12.
                        Data = BitConverter.GetBytes((int)Direction);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Trigger Event to process API
                        hAPIAckEvt.Reset();
                        // The acknowledgement is reset before the command is signalled, so a stale
                        // acknowledgement cannot end the wait early.
                        hAPICmdEvt.Set();

                        //Wait processing to complete
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //Get Return code
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        // Only the return code comes back; GetHomingStatus is the shown way to
                        // read homing status afterwards.
                        return (ReturnCode)BitConverter.ToInt32(Data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Abort homing
            /// </summary>
            /// <param name="Index">Index of Servomotor to stop homing.</param>
            /// <returns>Operation return code</returns>
            public ReturnCode AbortHoming(int Index)
            {
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Operation ID
                        byte[] Data;
                        // The abort request carries only the servo Index. Offset 12 stays zero
                        // from the clear, so no leftover Direction from an earlier StartHoming
                        // remains there.
                        Data = BitConverter.GetBytes((int)KSFunctions.eHomeAbort);

                        //Clear 
                        byte[] Empty = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Empty, 0, APISMemSize);

                        //Write Operation ID
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        //Write Arguments
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Trigger Event to process API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait processing to complete
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            // If the abort is not acknowledged within 10000 ms, Failed is
                            // returned; nothing here shows whether the processing side still acts
                            // on the request later.
                            return ReturnCode.Failed;
                        }

                        //Get Return code
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(Data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        // The mutex must be released here as well, or later calls from any thread
                        // would wait out the 1000 ms and return LinkBusy.
                        return ReturnCode.Failed;
                    }
                }
            }

            #endregion

        }
    }
}
