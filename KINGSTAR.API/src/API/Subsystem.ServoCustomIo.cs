/*
 * Reads and writes per-servo custom input and output values through a request and acknowledge
 * exchange over a shared memory block. Each of the four methods takes MemoryLock and then
 * hAPIMutex, zeroes APISMemSize bytes at APIOffset, and writes an operation ID at offset 0 and
 * 32-bit arguments from offset 8. It then resets the acknowledge event, signals the command event
 * and waits up to ten seconds for the acknowledgement. After that it reads any output at offset 12
 * and the return code at offset 4. A mutex timeout gives LinkBusy, a failed CheckLinkStatus gives
 * WrongEnv, and an acknowledge timeout or an exception gives Failed.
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
            /// Gets the verify value associated with the Set Custom Output 1 API.
            /// </summary>
            /// <param name="Index">Index of Servomotor to set.</param>
            /// <param name="Value">Value currently set.</param>
            /// <returns>Operation return code</returns>
            public ReturnCode GetCustomInput1(int Index, ref int Value)
            {
                // MemoryLock is taken before the mutex, and both are held for the whole exchange,
                // because every method here moves the same KSMSharedMem position and overwrites
                // the same block.
                lock (MemoryLock)
                {
                    // Waits at most 1000 ms. On timeout it returns LinkBusy without touching the
                    // block, and it does not call ReleaseMutex because the mutex was never
                    // acquired.
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        // There is no finally block, so every exit inside the try, including this
                        // one, must release the mutex itself before returning.
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Operation ID
                        byte[] Data;
                        // The operation ID at offset 0 tells the processing side which request
                        // this is; it is the only field that differs from GetCustomInput2.
                        Data = BitConverter.GetBytes((int)KSFunctions.eGetServoCustomInput1);

                        //Clear 
                        byte[] Empty = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Zeroing the whole block means fields this call does not write, such as
                        // offset 12 here, start at zero rather than holding arguments or results
                        // from the previous call.
                        KSMSharedMem.Write(Empty, 0, APISMemSize);

                        //Write Operation ID
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        //Write Arguments
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        // Index is stored at offset 8 as four bytes in the machine's byte order,
                        // with no range check on this side.
                        Data = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Trigger Event to process API
                        hAPIAckEvt.Reset();
                        // The acknowledgement is reset before the command is signalled, so an
                        // acknowledgement left set by an earlier exchange cannot satisfy the wait
                        // below.
                        hAPICmdEvt.Set();

                        //Wait processing to complete
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            // After 10000 ms with no acknowledgement it returns Failed and leaves
                            // Value unchanged.
                            return ReturnCode.Failed;
                        }

                        //Out: Value
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        // Value is assigned from offset 12 before the return code is read, so it
                        // is overwritten even when the code returned below reports an error;
                        // callers should check the code first.
                        Value = BitConverter.ToInt32(Data, 0);

                        //Get Return code
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // Data still holds the four-byte array from GetBytes(Index), which makes
                        // it reusable as the read buffer for a 32-bit field.
                        KSMSharedMem.Read(Data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        // The int at offset 4 is cast straight to ReturnCode, so a value with no
                        // named member is passed back unchanged.
                        return (ReturnCode)BitConverter.ToInt32(Data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        // Any exception from the stream calls lands here. The mutex is released
                        // and Failed is returned, and Value may already have been assigned if the
                        // failure came after the out read.
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Gets the verify value associated with the Set Custom Output 2 API.
            /// </summary>
            /// <param name="Index">Index of Servomotor to set.</param>
            /// <param name="Value">Value currently set.</param>
            /// <returns>Operation return code</returns>
            public ReturnCode GetCustomInput2(int Index, ref int Value)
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
                        // The steps and layout are the same as in GetCustomInput1: Index at offset
                        // 8 and the result at offset 12. Only this operation ID differs.
                        Data = BitConverter.GetBytes((int)KSFunctions.eGetServoCustomInput2);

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
                            return ReturnCode.Failed;
                        }

                        //Out: Value
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        // As in GetCustomInput1, Value is set from offset 12 whatever return code
                        // follows.
                        Value = BitConverter.ToInt32(Data, 0);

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
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sets a value to be written into the Custom Output 1 register.
            /// </summary>
            /// <param name="Index">Index of Servomotor to set.</param>
            /// <param name="Value">Value to set.</param>
            /// <returns>Operation return code</returns>
            public ReturnCode SetCustomOutput1(int Index, int Value)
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
                        // This is a setter: it writes two arguments and reads back only the return
                        // code.
                        Data = BitConverter.GetBytes((int)KSFunctions.eSetServoCustomOutput1);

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
                        // Value goes at offset 12, the same slot the getters read their result
                        // from.
                        Data = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(Data, 0, Data.Length);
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

                        //Get Return code
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // Offset 12 is not read back, so a caller wanting to confirm the value has
                        // to call the matching getter.
                        KSMSharedMem.Read(Data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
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
            /// Sets a value to be written into the Custom Output 2 register.
            /// </summary>
            /// <param name="Index">Index of Servomotor to set.</param>
            /// <param name="Value">Value to set.</param>
            /// <returns>Operation return code</returns>
            public ReturnCode SetCustomOutput2(int Index, int Value)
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
                        // The layout matches SetCustomOutput1, with Index at offset 8 and Value at
                        // offset 12; only this operation ID differs.
                        Data = BitConverter.GetBytes((int)KSFunctions.eSetServoCustomOutput2);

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
                        // Value is written as a raw 32-bit int, with no range check on this side.
                        Data = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(Data, 0, Data.Length);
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

                        //Get Return code
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // Only the return code at offset 4 comes back from this operation.
                        KSMSharedMem.Read(Data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(Data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            #endregion
        }
    }
}
