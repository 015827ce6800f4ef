using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    /// <summary> KINGSTAR.API subsystem </summary>
    public partial class Subsystem : IApiSubsystem
    {
        /// <summary>
        /// PLCopen - Class providing PLCopen method calls with which EtherCAT commands can be dispatched
        /// </summary>
        public partial class PLCopen : IPLCopen
        {
            #region IPLCopen Members

            /// <summary>
            /// EC_ReadDWordParameter(): This method reads a DWord 32-bit Access to an EtherCAT slave device
            /// using the invokation structure required by the Beckoff library.  It creates a request
            /// structure, writes it to shared memory, signals the KsmSvc that a request is pending, waits for
            /// the KsmSvc to dispatch the parameter read, to load the response structure, and notify the clients
            /// that a response is available.  This methods waits for the notification and reads the values
            /// returned by the KsmSvc and passes them back as the output parameters to the caller.
            ///
            /// This method implements the PLCopenXML [MC_ReadDWordParameter] function block.
            /// </summary>
            public void EC_ReadDWordParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, ref bool Done,
            ref bool Busy, ref bool Error, ref ushort ErrorID, ref uint Value)
            {
                //Initialize the outputs
                Done = false;

                //Use this block fo code for accessing the AXIS API
                lock (MemoryLock)
                {
                    //Check the link status between this client and the server; Back-up and report the error if not OK
                    if (!CheckLinkStatus())
                    {
                        // Error code 3 means the link check failed. This return happens before the
                        // API mutex is taken, so there is nothing to release on this path.
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    //Acquire the API mutex; Back-up and report an error if the mutex is not acquired in 1 second
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        // Error code 4 is set both when the mutex is not acquired within 1000 ms
                        // and when an exception occurs in the catch below. On this path the mutex
                        // is not held, so it must not be released.
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    //Initialize the API resource indexes in shared memory
                    try
                    {
                        //Instantiate the local variables
                        byte[] TempBytes = BitConverter.GetBytes((Int32)KSFunctions.eEC_ReadDWordParameter);
                        // This 4-byte array is reassigned by each BitConverter.GetBytes call and
                        // is then reused as the read buffer for the 4-byte reply fields.
                        byte[] Temp = new byte[4];

                        //Clear the shared memory buffer
                        byte[] dummy = new byte[APISMemSize];
                        // Zeroing the whole APISMemSize area first means every slot this request
                        // does not write, including bytes 4 to 7 and all reply slots, starts at 0.
                        // A stale Done, Error or Value from an earlier call therefore cannot be
                        // read back as this call's result.
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(dummy, 0, APISMemSize);

                        //Move the BLOCK number
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        // The API code takes the first 4 bytes at APIOffset and tells the service
                        // how to lay out and interpret the rest of the block. Parameters begin at
                        // +8, and every field is 4 bytes wide.
                        KSMSharedMem.Write(TempBytes, 0, TempBytes.Length);

                        //Move the [Axis] parameter
                        KSMSharedMem.Seek((int)APIOffset + 8, SeekOrigin.Begin);
                        // The bool goes over as a 32-bit 1 or 0, because the service reads every
                        // field as a 4-byte integer.
                        Temp = BitConverter.GetBytes((Axis == true) ? 1 : 0);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Index] parameter
                        KSMSharedMem.Seek((int)APIOffset + 12, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [QueueIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [ObjectIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 20, SeekOrigin.Begin);
                        // ObjectIndex is widened to a 4-byte int so that it fills its whole slot.
                        // Writing the 2-byte ushort directly would leave the upper half of the
                        // slot as whatever the clear left there and would change the byte count
                        // written.
                        Temp = BitConverter.GetBytes((int)ObjectIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [SubIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 24, SeekOrigin.Begin);
                        // SubIndex is widened from one byte to a full 4-byte slot, to match the
                        // fixed 4-byte field width.
                        Temp = BitConverter.GetBytes((int)SubIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Reset the offset back to the start of the buffer to signal the caller is ready
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Signal the command event
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait for the ack event
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            //Back up and report the error
                            Error = true;
                            // Error code 10 means the service gave no acknowledgement within 10000
                            // ms. The mutex is released here because the return skips the release
                            // at the end of the try block.
                            ErrorID = 10;

                            //Release the API mutex
                            hAPIMutex.ReleaseMutex();

                            //Return the error
                            return;
                        }

                        //Move the QueueIndex
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        // QueueIndex is both an input and an output. The value written at +16
                        // before signalling is read back from the same slot, so the service may
                        // replace it and the caller must pass the returned value on its next call.
                        KSMSharedMem.Read(Temp, 0, 4);
                        QueueIndex = BitConverter.ToInt32(Temp, 0);

                        //Move the [Done] response
                        KSMSharedMem.Seek((int)APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        // Only an exact 1 counts as true. Any other value, including the 0 left by
                        // the clear, gives false.
                        Done = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Busy] response
                        KSMSharedMem.Seek((int)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Busy = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Error] response
                        KSMSharedMem.Seek((int)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Error = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [ErrorID] response
                        KSMSharedMem.Seek((int)APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        // ErrorID is carried as a 32-bit int but returned as a ushort, so only the
                        // low 16 bits are kept. For example, 0x00010005 becomes 5.
                        ErrorID = (UInt16)BitConverter.ToInt32(Temp, 0);

                        //Move the buffer
                        KSMSharedMem.Seek((int)APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        // The 4 bytes are read as unsigned, so a value with the top bit set comes
                        // back as a large positive number rather than a negative one.
                        Value = (UInt32)BitConverter.ToUInt32(Temp, 0);

                        //Move the response buffer offset back to the start of the shared memory buffer
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Release the shared memory mutex
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        //Track the error and release the shared memory mutex
                        Error = true;
                        // The mutex is held whenever execution reaches this point, because it was
                        // acquired before the try block. Releasing it here keeps other clients
                        // from waiting until their 1000 ms timeout after an exception.
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// EC_ReadStringParameter(): This method reads a String from an EtherCAT slave device
            /// using the invokation structure required by the Beckoff library.  It creates a request
            /// structure, writes it to shared memory, signals the KsmSvc that a request is pending, waits for
            /// the KsmSvc to dispatch the parameter read, to load the response structure, and notify the clients
            /// that a response is available.  This methods waits for the notification and reads the values
            /// returned by the KsmSvc and passes them back as the output parameters to the caller.
            ///
            /// This method implements the PLCopenXML [MC_ReadStringParameter] function block.
            /// </summary>
            public void EC_ReadStringParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, int Length, ref bool Done, ref bool Busy,
            ref bool Error, ref ushort ErrorID, ref string Value)
            {
                //Initialize the outputs
                Done = false;

                //Use this block fo code for accessing the AXIS API
                lock (MemoryLock)
                {
                    //Check the link status between this client and the server; Back-up and report the error if not OK
                    if (!CheckLinkStatus())
                    {
                        // Link failure: error code 3 is returned before the mutex is acquired.
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    //Acquire the API mutex; Back-up and report an error if the mutex is not acquired in 1 second
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    //Initialize the API resource indexes in shared memory
                    try
                    {
                        //Instantiate the local variables
                        byte[] TempBytes = BitConverter.GetBytes((Int32)KSFunctions.eEC_ReadStringParameter);
                        byte[] Temp = new byte[4];
                        // Fixed 128-byte receive buffer. Its size is the cap applied to the
                        // reported length below.
                        byte[] Tbuffer = new byte[128];

                        //Clear the shared memory buffer
                        byte[] dummy = new byte[APISMemSize];
                        // Zeroing the area also clears the text left by an earlier string read, so
                        // a shorter reply cannot pick up old bytes.
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(dummy, 0, APISMemSize);

                        //Move the BLOCK number
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(TempBytes, 0, TempBytes.Length);

                        //Move the [Axis] parameter
                        KSMSharedMem.Seek((int)APIOffset + 8, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((Axis == true) ? 1 : 0);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Index] parameter
                        KSMSharedMem.Seek((int)APIOffset + 12, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [QueueIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [ObjectIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 20, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((int)ObjectIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [SubIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 24, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((int)SubIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Length] parameter
                        KSMSharedMem.Seek((int)APIOffset + 28, SeekOrigin.Begin);
                        // The requested Length takes the +28 slot, which is the slot the write
                        // calls use for Value.
                        Temp = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Reset the offset back to the start of the buffer to signal the caller is ready
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Signal the command event
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait for the ack event
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            //Back up and report the error
                            Error = true;
                            // Ack timeout, error code 10: the mutex is released before the early
                            // return.
                            ErrorID = 10;

                            //Release the API mutex
                            hAPIMutex.ReleaseMutex();

                            //Return the error
                            return;
                        }

                        //Move the QueueIndex
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        // QueueIndex is read back from the same +16 slot it was written to; the
                        // caller keeps the returned value for later calls.
                        KSMSharedMem.Read(Temp, 0, 4);
                        QueueIndex = BitConverter.ToInt32(Temp, 0);

                        //Move the [Done] response
                        KSMSharedMem.Seek((int)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Done = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Busy] response
                        KSMSharedMem.Seek((int)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Busy = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Error] response
                        KSMSharedMem.Seek((int)APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Error = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [ErrorID] response
                        KSMSharedMem.Seek((int)APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(Temp, 0);

                        //Move the length
                        KSMSharedMem.Seek((int)APIOffset + 48, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        // The service reports how many text bytes it placed at offset 52. This can
                        // differ from the Length that was requested at offset 28.
                        int BufLen = (int)BitConverter.ToInt32(Temp, 0);

                        //Check length overflow
                        if (BufLen > 128) BufLen = 128;

                        //Move the buffer
                        KSMSharedMem.Seek((int)APIOffset + 52, SeekOrigin.Begin);
                        // Only BufLen bytes are copied, and only those BufLen bytes are turned
                        // into the string. ASCII decoding maps each byte to one char, so the
                        // string is as long as the length the service reports, up to 128 chars.
                        KSMSharedMem.Read(Tbuffer, 0, BufLen);
                        // The text is decoded as ASCII, so any byte above 0x7F comes back as '?'
                        // rather than its original value.
                        Value = new string(Encoding.ASCII.GetChars(Tbuffer, 0, BufLen));

                        //Move the response buffer offset back to the start of the shared memory buffer
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Release the shared memory mutex
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        //Track the error and release the shared memory mutex
                        Error = true;
                        // An exception gives error code 4, and the mutex acquired before the try
                        // block is released.
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// EC_WriteByteParameter(): This method writes an Byte  to an EtherCAT slave device
            /// using the invokation structure required by the Beckoff library.  It creates a request
            /// structure, writes it to shared memory, signals the KsmSvc that a request is pending, waits for
            /// the KsmSvc to dispatch the parameter write, to load the response structure, and notify the clients
            /// that a response is available.  This methods waits for the notification and reads the values
            /// returned by the KsmSvc and passes them back as the output parameters to the caller.
            ///
            /// This method implements the PLCopenXML [MC_WriteByteParameter] function block.
            /// </summary>
            public void EC_WriteByteParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, byte Value, ref bool Done,
            ref bool Busy, ref bool Error, ref ushort ErrorID)
            {
                //Initialize the outputs
                Done = false;

                //Use this block fo code for accessing the AXIS API
                lock (MemoryLock)
                {
                    //Check the link status between this client and the server; Back-up and report the error if not OK
                    if (!CheckLinkStatus())
                    {
                        // Link failure: error code 3 is returned without holding the mutex.
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    //Acquire the API mutex; Back-up and report an error if the mutex is not acquired in 1 second
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    //Initialize the API resource indexes in shared memory
                    try
                    {
                        //Instantiate the local variables
                        byte[] TempBytes = BitConverter.GetBytes((Int32)KSFunctions.eEC_WriteByteParameter);
                        byte[] Temp = new byte[4];

                        //Clear the shared memory buffer
                        byte[] dummy = new byte[APISMemSize];
                        // Clears the area before writing so that stale reply flags from an earlier
                        // call read as 0.
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(dummy, 0, APISMemSize);

                        //Move the BLOCK number
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(TempBytes, 0, TempBytes.Length);

                        //Move the [Axis] parameter
                        KSMSharedMem.Seek((int)APIOffset + 8, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((Axis == true) ? 1 : 0);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Index] parameter
                        KSMSharedMem.Seek((int)APIOffset + 12, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [QueueIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [ObjectIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 20, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((int)ObjectIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [SubIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 24, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((int)SubIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Value] parameter
                        KSMSharedMem.Seek((int)APIOffset + 28, SeekOrigin.Begin);
                        // The byte value is widened to 4 bytes. For example, 0x7F is written as 7F
                        // 00 00 00, because BitConverter uses the machine's little-endian byte
                        // order.
                        Temp = BitConverter.GetBytes((int)Value);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Reset the offset back to the start of the buffer to signal the caller is ready
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Signal the command event
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait for the ack event
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            //Back up and report the error
                            Error = true;
                            // Ack timeout, error code 10: the mutex is released before the early
                            // return.
                            ErrorID = 10;

                            //Release the API mutex
                            hAPIMutex.ReleaseMutex();

                            //Return the error
                            return;
                        }

                        //Move the QueueIndex
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        // QueueIndex round-trips through slot +16 and may come back changed by the
                        // service.
                        KSMSharedMem.Read(Temp, 0, 4);
                        QueueIndex = BitConverter.ToInt32(Temp, 0);

                        //Move the [Done] response
                        KSMSharedMem.Seek((int)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Done = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Busy] response
                        KSMSharedMem.Seek((int)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Busy = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Error] response
                        KSMSharedMem.Seek((int)APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Error = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [ErrorID] response
                        KSMSharedMem.Seek((int)APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(Temp, 0);

                        //Move the response buffer offset back to the start of the shared memory buffer
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Release the shared memory mutex
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        //Track the error and release the shared memory mutex
                        Error = true;
                        // An exception gives error code 4, and the mutex acquired before the try
                        // block is released.
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// EC_WriteWordParameter(): This method writes an Word  to an EtherCAT slave device
            /// using the invokation structure required by the Beckoff library.  It creates a request
            /// structure, writes it to shared memory, signals the KsmSvc that a request is pending, waits for
            /// the KsmSvc to dispatch the parameter write, to load the response structure, and notify the clients
            /// that a response is available.  This methods waits for the notification and reads the values
            /// returned by the KsmSvc and passes them back as the output parameters to the caller.
            ///
            /// This method implements the PLCopenXML [MC_WriteWordParameter] function block.
            /// </summary>
            public void EC_WriteWordParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, ushort Value, ref bool Done,
            ref bool Busy, ref bool Error, ref ushort ErrorID)
            {
                //Initialize the outputs
                Done = false;

                //Use this block fo code for accessing the AXIS API
                lock (MemoryLock)
                {
                    //Check the link status between this client and the server; Back-up and report the error if not OK
                    if (!CheckLinkStatus())
                    {
                        // Link failure: error code 3 is returned without holding the mutex.
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    //Acquire the API mutex; Back-up and report an error if the mutex is not acquired in 1 second
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    //Initialize the API resource indexes in shared memory
                    try
                    {
                        //Instantiate the local variables
                        byte[] TempBytes = BitConverter.GetBytes((Int32)KSFunctions.eEC_WriteWordParameter);
                        byte[] Temp = new byte[4];

                        //Clear the shared memory buffer
                        byte[] dummy = new byte[APISMemSize];
                        // Clears the area before writing so that stale reply flags from an earlier
                        // call read as 0.
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(dummy, 0, APISMemSize);

                        //Move the BLOCK number
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(TempBytes, 0, TempBytes.Length);

                        //Move the [Axis] parameter
                        KSMSharedMem.Seek((int)APIOffset + 8, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((Axis == true) ? 1 : 0);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Index] parameter
                        KSMSharedMem.Seek((int)APIOffset + 12, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [QueueIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [ObjectIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 20, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((int)ObjectIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [SubIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 24, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((int)SubIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Value] parameter
                        KSMSharedMem.Seek((int)APIOffset + 28, SeekOrigin.Begin);
                        // The ushort value is widened to a 4-byte int, so 0xABCD is stored as CD
                        // AB 00 00.
                        Temp = BitConverter.GetBytes((int)Value);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Reset the offset back to the start of the buffer to signal the caller is ready
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Signal the command event
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait for the ack event
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            //Back up and report the error
                            Error = true;
                            // Ack timeout, error code 10: the mutex is released before the early
                            // return.
                            ErrorID = 10;

                            //Release the API mutex
                            hAPIMutex.ReleaseMutex();

                            //Return the error
                            return;
                        }

                        //Move the QueueIndex
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        // QueueIndex round-trips through slot +16.
                        KSMSharedMem.Read(Temp, 0, 4);
                        QueueIndex = BitConverter.ToInt32(Temp, 0);

                        //Move the [Done] response
                        KSMSharedMem.Seek((int)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Done = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Busy] response
                        KSMSharedMem.Seek((int)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Busy = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Error] response
                        KSMSharedMem.Seek((int)APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Error = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [ErrorID] response
                        KSMSharedMem.Seek((int)APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(Temp, 0);

                        //Move the response buffer offset back to the start of the shared memory buffer
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Release the shared memory mutex
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        //Track the error and release the shared memory mutex
                        Error = true;
                        // An exception gives error code 4, and the mutex acquired before the try
                        // block is released.
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// EC_WriteDWordParameter(): This method writes an DWord  to an EtherCAT slave device
            /// using the invokation structure required by the Beckoff library.  It creates a request
            /// structure, writes it to shared memory, signals the KsmSvc that a request is pending, waits for
            /// the KsmSvc to dispatch the parameter write, to load the response structure, and notify the clients
            /// that a response is available.  This methods waits for the notification and reads the values
            /// returned by the KsmSvc and passes them back as the output parameters to the caller.
            ///
            /// This method implements the PLCopenXML [MC_WriteDWordParameter] function block.
            /// </summary>
            public void EC_WriteDWordParameter(bool Axis, int Index, ref int QueueIndex, ushort ObjectIndex, byte SubIndex, uint Value, ref bool Done,
            ref bool Busy, ref bool Error, ref ushort ErrorID)
            {
                //Initialize the outputs
                Done = false;

                //Use this block fo code for accessing the AXIS API
                lock (MemoryLock)
                {
                    //Check the link status between this client and the server; Back-up and report the error if not OK
                    if (!CheckLinkStatus())
                    {
                        // Link failure: error code 3 is returned without holding the mutex.
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    //Acquire the API mutex; Back-up and report an error if the mutex is not acquired in 1 second
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    //Initialize the API resource indexes in shared memory
                    try
                    {
                        //Instantiate the local variables
                        byte[] TempBytes = BitConverter.GetBytes((Int32)KSFunctions.eEC_WriteDWordParameter);
                        byte[] Temp = new byte[4];

                        //Clear the shared memory buffer
                        byte[] dummy = new byte[APISMemSize];
                        // Clears the area before writing so that stale reply flags from an earlier
                        // call read as 0.
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(dummy, 0, APISMemSize);

                        //Move the BLOCK number
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(TempBytes, 0, TempBytes.Length);

                        //Move the [Axis] parameter
                        KSMSharedMem.Seek((int)APIOffset + 8, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((Axis == true) ? 1 : 0);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Index] parameter
                        KSMSharedMem.Seek((int)APIOffset + 12, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [QueueIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [ObjectIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 20, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((int)ObjectIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [SubIndex] parameter
                        KSMSharedMem.Seek((int)APIOffset + 24, SeekOrigin.Begin);
                        Temp = BitConverter.GetBytes((int)SubIndex);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Move the [Value] parameter
                        KSMSharedMem.Seek((int)APIOffset + 28, SeekOrigin.Begin);
                        // The uint already has 4 bytes, so no widening is done. Values above
                        // int.MaxValue keep their bit pattern.
                        Temp = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        //Reset the offset back to the start of the buffer to signal the caller is ready
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Signal the command event
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait for the ack event
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            //Back up and report the error
                            Error = true;
                            // Ack timeout, error code 10: the mutex is released before the early
                            // return.
                            ErrorID = 10;

                            //Release the API mutex
                            hAPIMutex.ReleaseMutex();

                            //Return the error
                            return;
                        }

                        //Move the QueueIndex
                        KSMSharedMem.Seek((int)APIOffset + 16, SeekOrigin.Begin);
                        // QueueIndex round-trips through slot +16.
                        KSMSharedMem.Read(Temp, 0, 4);
                        QueueIndex = BitConverter.ToInt32(Temp, 0);

                        //Move the [Done] response
                        KSMSharedMem.Seek((int)APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Done = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Busy] response
                        KSMSharedMem.Seek((int)APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Busy = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [Error] response
                        KSMSharedMem.Seek((int)APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        Error = (BitConverter.ToInt32(Temp, 0) == 1) ? true : false;

                        //Move the [ErrorID] response
                        KSMSharedMem.Seek((int)APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        ErrorID = (UInt16)BitConverter.ToInt32(Temp, 0);

                        //Move the response buffer offset back to the start of the shared memory buffer
                        KSMSharedMem.Seek((int)APIOffset, SeekOrigin.Begin);

                        //Release the shared memory mutex
                        hAPIMutex.ReleaseMutex();
                    }
                    catch
                    {
                        //Track the error and release the shared memory mutex
                        Error = true;
                        // An exception gives error code 4, and the mutex acquired before the try
                        // block is released.
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                    }
                }
            }

            #endregion
        }
    }
}
