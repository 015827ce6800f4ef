#region Using Directives

using System;
using System.IO;

using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

#endregion

namespace RennoLix.KINGSTAR.Local.Api
{
    partial class Api
    {
	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus AbortCommand(KsCommandStatus Status)
	    {
            // Tests if the API has been attached to the subsystem.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // The lock keeps threads in this process from sharing the command block, and the named
            // mutex does the same across processes. The lock is taken first, then the mutex, and
            // every exit path below releases the mutex.
            lock (CmdMemory)
            {
                // If the mutex is not acquired within 1 second, API_BUSY is returned and shared
                // memory is left untouched.
                if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // The null check sits inside the mutex, so the mutex has to be released before
                    // returning.
                    if (Status == null)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errNullParameter);
                    }

                    AbortCommandBase(Status);
                    CmdMutex.ReleaseMutex();
                    return Status;
                }
                catch
                {
                    // Any exception becomes KsError.errFailed, and the mutex is released so later
                    // commands are not blocked.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<byte> AbortCommand(KsCommandStatus<byte> Status)
	    {
            // Each typed overload passes two things to the shared helper: a factory that builds a
            // failed status of its own type, and a decoder that turns the raw reply bytes into the
            // value. For byte, the decoder takes only the first reply byte.
            return AbortCommandInternal<byte>
                   (
                       Status,                                                       // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<byte>,     // Return command status failed.
                       (byte[] e) => e[0]                                            // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<ushort> AbortCommand(KsCommandStatus<ushort> Status)
	    {
            // BitConverter reads in the machine's byte order, which is little-endian on x86/x64.
            // For example, reply bytes 0x34 0x12 decode to 0x1234.
            return AbortCommandInternal<ushort>
                   (
                       Status,                                                         // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<ushort>,     // Return command status failed.
                       (byte[] e) => BitConverter.ToUInt16(e, 0)                       // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<short> AbortCommand(KsCommandStatus<short> Status)
	    {
            return AbortCommandInternal<short>
                   (
                       Status,                                                        // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<short>,     // Return command status failed.
                       (byte[] e) => BitConverter.ToInt16(e, 0)                       // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<uint> AbortCommand(KsCommandStatus<uint> Status)
	    {
            return AbortCommandInternal<uint>
                   (
                       Status,                                                         // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<uint>,       // Return command status failed.
                       (byte[] e) => BitConverter.ToUInt32(e, 0)                       // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<int> AbortCommand(KsCommandStatus<int> Status)
	    {
            return AbortCommandInternal<int>
                   (
                       Status,                                                        // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<int>,       // Return command status failed.
                       (byte[] e) => BitConverter.ToInt32(e, 0)                       // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<ulong> AbortCommand(KsCommandStatus<ulong> Status)
	    {
            return AbortCommandInternal<ulong>
                   (
                       Status,                                                          // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<ulong>,       // Return command status failed.
                       (byte[] e) => BitConverter.ToUInt64(e, 0)                        // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<long> AbortCommand(KsCommandStatus<long> Status)
	    {
            return AbortCommandInternal<long>
                   (
                       Status,                                                         // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<long>,       // Return command status failed.
                       (byte[] e) => BitConverter.ToInt64(e, 0)                        // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<double> AbortCommand(KsCommandStatus<double> Status)
	    {
            return AbortCommandInternal<double>
                   (
                       Status,                                                          // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<double>,      // Return command status failed.
                       (byte[] e) => (double)(BitConverter.ToDouble(e, 0))              // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<byte[]> AbortCommand(KsCommandStatus<byte[]> Status)
	    {
            // The raw reply array is returned as is, with no copy and no length trim.
            return AbortCommandInternal<byte[]>
                   (
                       Status,                                                          // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<byte[]>,      // Return command status failed.
                       (byte[] e) => e                                                  // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<ushort[]> AbortCommand(KsCommandStatus<ushort[]> Status)
	    {
            // The element count comes from Status.ValueLength and not from the reply array length.
            return AbortCommandInternal<ushort[]>
                   (
                       Status,                                                             // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<ushort[]>,       // Return command status failed.
                       (byte[] e) => { var r = new ushort[Status.ValueLength / 2];         // Get returned value.
                                       // Each element takes two bytes at offset i * 2. With
                                       // ValueLength 6 this gives 3 elements from offsets 0, 2 and
                                       // 4. With an odd ValueLength such as 5, the integer
                                       // division drops the last byte.
                                       for (var i = 0; (i < (Status.ValueLength / 2)); ++i) r[i] = BitConverter.ToUInt16(e, i * 2);
                                       return r; }
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<SdoObjectDescription> AbortCommand(KsCommandStatus<SdoObjectDescription> Status)
	    {
            // Parsing of the reply bytes is left entirely to the SdoObjectDescription constructor.
            return AbortCommandInternal<SdoObjectDescription>
                   (
                       Status,                                                                   // Command parameters.
                       (KsError e) => Status.Failed(e) as KsCommandStatus<SdoObjectDescription>, // Return command status failed.
                       (byte[] e) => new SdoObjectDescription(e)                                 // Get returned value.
                   );
	    }

	    /// <summary>
        /// Aborts an executing command on the specified property or object.
	    /// </summary>
	    /// <param name = "Status">Status for the command.</param>
	    public KsCommandStatus<SdoEntryDescription> AbortCommand(KsCommandStatus<SdoEntryDescription> Status)
	    {
            // Parsing of the reply bytes is left entirely to the SdoEntryDescription constructor.
            return AbortCommandInternal<SdoEntryDescription>
                   (
                        Status,                                                                    // Command parameters.
                        (KsError e) => Status.Failed(e) as KsCommandStatus<SdoEntryDescription>,   // Return command status failed.
                        (byte[] e) => new SdoEntryDescription(e)                                   // Get returned value.
                   );
	    }

    	/// <summary>
    	/// Registers a MailboxCallback function for the API. This callback is invoked when a mailbox message is received for the specifed slave.
    	/// </summary>
    	/// <param name = "callback">Predefined MailboxCallback to be invoked when the event occurs.</param>
    	/// <returns>Error or KsError.errNoError</returns>
	    public KsError RegisterMailboxCallback(MailboxCallback callback)
	    {
            // Tests if the API has been attached to the subsystem.
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;

            // Tests if the callback parameter is invalid.
            if (callback == null) return KsError.errNullParameter;

            // Tests if the subsystem in the requested state is not DISABLED.
            var status = new SubsystemStatus();
            // The current subsystem status is fetched only to check the requested EtherCAT state.
            GetStatus(status, null);
            // While the requested state is Disabled, no handler is created and MASTER_NOT_ENABLED
            // is returned.
            if (status.RequestedState == EthercatState.ecatOffline) return KsError.errWrongSubsystemState;

            // Creates the callback handler.
            new MailboxCallbackHandler(this, instance, callback);

            // The handler object is not kept here, and SUCCESS is returned once it has been
            // constructed.
            return KsError.errNoError;
	    }

        /// <summary>
        /// Reads a slave's SDO object.
        /// </summary>
        /// <param name="SlaveId">Target slave address.</param>
        /// <param name="Port">AMS port number.</param>
        /// <param name="ObIndex">SDO index.</param>
        /// <param name="ObSubIndex">SDO sub-index.</param>
        /// <param name="CompleteAccess">TRUE for complete SDO access or FALSE to access a single sub-index.</param>
        /// <param name="Length">Number of bytes to read.</param>
        public KsCommandStatus<byte[]> AoeReadSdoObject
                (                
                    int SlaveId, 
                    int Port, 
                    int ObIndex, 
                    int ObSubIndex,
                    bool CompleteAccess,
                    int Length
                )
        {
            // Test if the API has been attached to the subsystem.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);

            // Tests if the Length parameter is zero or negative.
            if (Length <= 0) return new KsCommandStatus<byte[]>(KsError.errWrongParameter);

            // The same lock-then-mutex order as the other commands applies, so only one request
            // occupies the block at a time.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus<byte[]>(KsError.errLinkBusy);

                try
                {
                    // This code is written at offset 0 and tells the subsystem which request
                    // follows. Each AoE method uses its own code, and the field layout below must
                    // match it.
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctAoeReadSdoObject);

                    // Clear the shared memory
                    var temporaryBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The whole block is zeroed first, so bytes left by an earlier request, such
                    // as value data past offset 88, are not taken as part of this one.
                    CmdMemory.Write(temporaryBuffer, 0, APISMemSize);

                    // Puts the instruction into shared memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    // Populate with instruction parameters.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Port);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    // The flag is sent as an int, 0 or 1, so the field keeps the 4-byte width of
                    // its neighbours.
                    int iCompleteAccess = 0;
                    if (CompleteAccess) iCompleteAccess = 1;
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(iCompleteAccess);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Length);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    // The stream position is returned to 0 before the request is signalled.
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The request event is set only after every field is written. Setting it
                    // earlier could let the subsystem read a half-written request.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // The wait for the acknowledge is 10 seconds. On timeout, nothing is read back
                    // from shared memory.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);
                    }

                    // The reply status is parsed at offset 32, directly after the last parameter
                    // field (28 + 4).
                    var status = new KsCommandStatus<byte[]>(CmdMemory, 32);
                    if (status.Done)
                    {
                        // Reply data starts at offset 88, and exactly Length bytes are copied,
                        // whatever number of bytes the device actually returned.
                        CmdMemory.Seek(88, SeekOrigin.Begin);
                        status.Value = new byte[Length];
                        CmdMemory.Read(status.Value, 0, Length);
                    }
                    else
                    {
                        // When the command is not done, a zero-filled array of Length bytes is
                        // still returned, so Value is not null.
                        status.Value = new byte[Length];
                        status.ValueLength = Length;
                    }

                    CmdMutex.ReleaseMutex();

                    return status;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Writes to a slave's SDO object.
        /// </summary>
        /// <param name="SlaveId">Target slave address.</param>
        /// <param name="Port">AMS port number.</param>
        /// <param name="ObIndex">SDO index.</param>
        /// <param name="ObSubIndex">SDO sub-index.</param>
        /// <param name="CompleteAccess">TRUE for complete SDO access or FALSE to access a single sub-index.</param>
		/// <param name="Value">Value to be sent to the slave's SDO object.</param>
        public KsCommandStatus AoeWriteSdoObject
                (
                    int SlaveId, 
                    int Port, 
                    int ObIndex,
                    int ObSubIndex,
                    bool CompleteAccess,
			        byte[] Value
                )
        {
            // Test if the API has been attached to the subsystem.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Checks if the Value parameter is null.
            if (Value == null) return new KsCommandStatus(KsError.errNullParameter);

            // The same lock-then-mutex order as the other commands applies.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Prepares the instruction.
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctAoeWriteSdoObject);

                    // Clear the shared memory
                    var temporaryBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Zeroing first keeps stale value bytes from a longer earlier write out of
                    // this request.
                    CmdMemory.Write(temporaryBuffer, 0, APISMemSize);

                    // Puts the instruction into shared memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    // Populate with instruction parameters.
                    CmdMemory.Seek(8, SeekOrigin.Begin );
                    buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Port);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    int iCompleteAccess = 0;
                    if (CompleteAccess) iCompleteAccess = 1;
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(iCompleteAccess);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    // The byte count of Value goes at offset 28. An empty array is accepted and
                    // sends a count of 0 with no data.
                    buffer = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(88, SeekOrigin.Begin);
                    // Value bytes are placed at offset 88, the same offset where the SDO read
                    // takes its reply data.
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The request is signalled only after the value bytes are in place.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Read the returned value and release
                    var status = new KsCommandStatus(CmdMemory, 32);
                    CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends an AMS message with ADS header and data.
        /// </summary>
        /// <param name="SlaveId">Target slave address</param>
        /// <param name="Port">AMS port number.</param>
        /// <param name="IndexGroup">ADS Index Group.</param>
        /// <param name="IndexOffset">ADS Offset.</param>
        /// <param name="Length">Number of bytes to read.</param>
        public KsCommandStatus<byte[]> AoeReadCommand
                (
                    int SlaveId, 
                    int Port,
                    int IndexGroup,
                    int IndexOffset,
                    int Length
                )
        {
            // Test if the API has been attached to the subsystem.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);

            // Tests if the Length parameter is zero or negative.
            if (Length <= 0) return new KsCommandStatus<byte[]>(KsError.errWrongParameter);

            // The same lock-then-mutex order as the other commands applies.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus<byte[]>(KsError.errLinkBusy);

                try
                {
                    // This code selects the ADS read. Its layout has one parameter fewer than the
                    // SDO read.
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctAoeReadCommand);

                    // Clear the shared memory
                    var temporaryBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(temporaryBuffer, 0, APISMemSize);

                    // Puts the instruction into shared memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    //Populate with instruction parameters.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Port);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(IndexGroup);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(IndexOffset);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    // Length is the last parameter, at offset 24, because there is no
                    // complete-access field. Every later offset is therefore 4 lower than in the
                    // SDO read.
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Length);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    // The wait for the acknowledge is 10 seconds. On timeout, nothing is read back
                    // from shared memory.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);
                    }

                    // The reply status is parsed at offset 28, directly after the Length field (24
                    // + 4).
                    var status = new KsCommandStatus<byte[]>(CmdMemory, 28);
                    if (status.Done)
                    {
                        // Reply data starts at offset 84, which is the SDO offset 88 minus 4, and
                        // exactly Length bytes are copied.
                        CmdMemory.Seek(84, SeekOrigin.Begin);
                        status.Value = new byte[Length];
                        CmdMemory.Read(status.Value, 0, Length);
                    }
                    else
                    {
                        // When the command is not done, a zero-filled array of Length bytes is
                        // still returned, so Value is not null.
                        status.Value = new byte[Length];
                        status.ValueLength = Length;
                    }

                    CmdMutex.ReleaseMutex();

                    return status;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends an AMS message with ADS header and data.
        /// </summary>
        /// <param name="SlaveId">Target slave address</param>
        /// <param name="Port">AMS port number.</param>
        /// <param name="IndexGroup">ADS Index Group.</param>
        /// <param name="IndexOffset">ADS Offset.</param>
        /// <param name="Value">Value to be sent.</param>
        public KsCommandStatus AoeWriteCommand
                (
                    int SlaveId,
                    int Port,
                    int IndexGroup,
                    int IndexOffset,
                    byte[] Value
                )
        {
            // Test if the API has been attached to the subsystem.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // Checks if the Value parameter is null.
            if (Value == null) return new KsCommandStatus(KsError.errNullParameter);

            // The same lock-then-mutex order as the other commands applies.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // This code selects the ADS write. It uses the ADS layout, with 4 fewer bytes
                    // of parameters than the SDO layout.
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctAoeWriteCommand);

                    // Clear the shared memory
                    var temporaryBuffer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(temporaryBuffer, 0, APISMemSize);

                    // Puts the instruction into shared memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    // Populate with instruction parameters.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Port);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(IndexGroup);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(IndexOffset);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // The byte count of Value goes at offset 24. An empty array sends a count of
                    // 0.
                    buffer = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    // Value bytes are placed at offset 84, where the ADS read finds its reply
                    // data.
                    CmdMemory.Write(Value, 0, Value.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The request is signalled only after all fields and value bytes are written.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The reply status is read at offset 28 while the mutex is still held.
                    var status = new KsCommandStatus(CmdMemory, 28);
                    CmdMutex.ReleaseMutex();
                    return status;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }        
    }
}
