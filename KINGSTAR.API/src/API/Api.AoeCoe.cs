/*
 * Exchanges AoE and CoE requests with a running subsystem through one shared command memory
 * stream. Every method follows the same handshake. It checks that the subsystem is running and
 * validates arguments, locks CmdMemory, takes CmdMutex within 1000 ms and zeroes the whole block.
 * It then writes a message type at offset 0 and the request fields at fixed offsets, resets
 * CmdAckEvt, sets CmdReqEvt and waits up to 10000 ms for the acknowledge. The reply is read back
 * from the same memory into a KsCommandStatus, and CmdMutex is released explicitly on every path
 * out of the try block.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    ///<summary>CoE objects and fieldbus AoE commands are managed by this class</summary>
    public partial class Api : IApi
    {
        /// <inheritdoc/>
        public KsCommandStatus<byte[]> AoeReadCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, int Length)
        {
            // Checked before any locking, so a stopped subsystem fails fast with
            // errSubsystemNotRunning and the shared memory is never touched.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);
            // Length sizes both the returned array and the number of bytes copied back, so zero or
            // negative is refused with errWrongParameter; SlaveId, Port, IndexGroup and
            // IndexOffset are passed on unchecked.
            if (Length <= 0) return new KsCommandStatus<byte[]>(KsError.errWrongParameter);
            // The lock serialises callers in this process around the shared stream; CmdMutex below
            // is a second gate that must also be held before the memory is written.
            lock (CmdMemory!)
            {
                // If CmdMutex cannot be taken within 1000 ms the call gives up with errLinkBusy,
                // having written nothing to the command memory.
                if (!CmdMutex!.WaitOne(1000))
                    return new KsCommandStatus<byte[]>(KsError.errLinkBusy);
                try
                {
                    // Identifies the request as an AoE read; the methods here use consecutive
                    // values from 0x1006C up to 0x10074, one each.
                    int MessageType = 0x1006C;
                    // The local named Int32 is a scratch byte array reused for every field;
                    // BitConverter produces the bytes in the machine's byte order.
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    // An all-zero buffer covering the whole command area, used only to wipe it.
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Zeroing first means any offset this request leaves unset reads as zero
                    // instead of holding a field from the previous command.
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 12       // ai32Port
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(Port);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 16       // ai32IndexGroup
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(IndexGroup);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 20       // ai32IndexOffset
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(IndexOffset);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 24       // ai32Length
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // The requested byte count is sent to the other side; the same Length is used
                    // below for the copy-back.
                    Int32 = BitConverter.GetBytes(Length);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // Leaves the stream at its start before the request is signalled.
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    // Waits at most 10000 ms for the acknowledge; on timeout the mutex is released
                    // and errTimeout is returned with no data.
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus<byte[]> Response = new KsCommandStatus<byte[]>(CmdMemory, 28);
                    // 84 + 4 * ai32DataLength ai32WriteData
                    if (Response.Done)
                    {
                        // On success the payload starts at offset 84 and exactly Length bytes are
                        // copied, e.g. Length 4 reads offsets 84 to 87.
                        CmdMemory.Seek(84, SeekOrigin.Begin);
                        Response.Value = new byte[Length];
                        CmdMemory.Read(Response.Value, 0, Length);
                    }
                    else
                    {
                        // On failure the caller still gets an all-zero array of the requested size
                        // with ValueLength set to match, rather than a null Value.
                        Response.Value = new byte[Length];
                        Response.ValueLength = Length;
                    }

                    // Released explicitly on each exit path, because leaving the lock statement
                    // frees only the monitor, not CmdMutex.
                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    // Any exception while filling or reading the memory is reported as errFailed,
                    // after the mutex is released so later commands are not blocked.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);
                }
            }
        }

        /// <inheritdoc/>
        public KsCommandStatus AoeWriteCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, byte[] Value)
        {
            // Same running check as the reads; a null payload is rejected next, while an empty
            // array is accepted and sends a length of 0.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);
            if (Value == null) return new KsCommandStatus(KsError.errNullParameter);
            lock (CmdMemory!)
            {
                // Same 1000 ms gate as every other method; errLinkBusy is returned before anything
                // is written.
                if (!CmdMutex!.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // AoE write request type, the value after the AoE read.
                    int MessageType = 0x1006D;
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Wipe so unused offsets, including those past the payload, read as zero.
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 12       // ai32Port
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(Port);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 16       // ai32IndexGroup
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(IndexGroup);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 20       // ai32IndexOffset
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(IndexOffset);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 24       // ai32Length
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // The length field is taken from the payload itself, so it always agrees with
                    // the number of bytes copied at offset 84.
                    Int32 = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 84 + 4 * ai32DataLength ai32WriteData
                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    // Payload bytes go at offset 84, where a read returns its data; a 3-byte array
                    // occupies 84 to 86.
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    // Same 10000 ms acknowledge wait; a timeout returns errTimeout after releasing
                    // the mutex.
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus Response = new KsCommandStatus(CmdMemory, 28);
                    // A write returns only the status built with offset argument 28; no data is
                    // copied back.
                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    // Any exception becomes errFailed, with the mutex released first.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <inheritdoc/>
        public KsCommandStatus AoeWriteControlCommand(int SlaveId, int Port, ushort AoeState, ushort DeviceState, byte[] Value)
        {
            // Unlike the other methods, a stopped subsystem is reported here as
            // errWrongEnvironment.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus(KsError.errWrongEnvironment);
            if (Value == null) return new KsCommandStatus(KsError.errNullParameter);
            lock (CmdMemory!)
            {
                if (!CmdMutex!.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // AoE write-control request type; offsets 16 and 20 carry two states instead
                    // of an index group and offset.
                    int MessageType = 0x1006E;
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 12       // ai32Port
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(Port);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 16       // ai16AoeState
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // GetBytes on a ushort returns two bytes, so Int32.Length is 2 here and only
                    // offsets 16 and 17 are written; 18 and 19 remain zero from the wipe.
                    Int32 = BitConverter.GetBytes(AoeState);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 20       // ai16DeviceState
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    // Same two-byte write for the device state, at offsets 20 and 21, with 22 and
                    // 23 left zero.
                    Int32 = BitConverter.GetBytes(DeviceState);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 24       // ai32Length
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // Length is again derived from the payload, so an empty array sends 0 and
                    // copies nothing.
                    Int32 = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 84 + 4 * ai32DataLength ai32WriteData
                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    // Payload at 84, the same layout as AoeWriteCommand.
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus Response = new KsCommandStatus(CmdMemory, 28);
                    // Only a status comes back, built with offset argument 28 as for the plain
                    // write.
                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <inheritdoc/>
        public KsCommandStatus<byte[]> AoeReadWriteCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, int ReadLength, byte[] WriteValue)
        {
            // Both directions are validated below: the write payload must be non-null, though it
            // may be empty.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);
            if (WriteValue == null) return new KsCommandStatus<byte[]>(KsError.errNullParameter);
            // ReadLength sizes the returned array, so it must be positive; a zero-length read is
            // refused with errWrongParameter.
            if (ReadLength <= 0) return new KsCommandStatus<byte[]>(KsError.errWrongParameter);
            lock (CmdMemory!)
            {
                if (!CmdMutex!.WaitOne(1000)) return new KsCommandStatus<byte[]>(KsError.errLinkBusy);
                try
                {
                    // AoE read-write request type.
                    int MessageType = 0x1006F;
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 12       // ai32Port
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(Port);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 16       // ai32IndexGroup
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(IndexGroup);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 20       // ai32IndexOffset
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(IndexOffset);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 24       // ai32ReadLength
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // Offset 24 carries the read size and 28 the write size, one header field more
                    // than the single-direction AoE requests.
                    Int32 = BitConverter.GetBytes(ReadLength);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 28       // ai32WriteLength
                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(WriteValue.Length);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 152      // ai32WriteData
                    CmdMemory.Seek(152, SeekOrigin.Begin);
                    // Write data starts at 152, not 84 as in AoeWriteCommand; the read data comes
                    // back at 88.
                    CmdMemory.Write(WriteValue, 0, WriteValue.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus<byte[]> Response = new KsCommandStatus<byte[]>(CmdMemory, 32);
                    // The status here is taken with offset argument 32 instead of 28, the slot
                    // after the added write-length field.
                    if (Response.Done)
                    {
                        // 88       // ai32ReadData
                        CmdMemory.Seek(88, SeekOrigin.Begin);
                        // ReadLength bytes are copied from 88, e.g. ReadLength 8 reads offsets 88
                        // to 95.
                        Response.Value = new byte[ReadLength];
                        CmdMemory.Read(Response.Value, 0, ReadLength);
                    }
                    else
                    {
                        // On failure the caller gets ReadLength zero bytes and a matching
                        // ValueLength.
                        Response.Value = new byte[ReadLength];
                        Response.ValueLength = ReadLength;
                    }

                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    // Any exception is reported as errFailed after releasing the mutex.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);
                }
            }

        }

        /// <inheritdoc/>
        public KsCommandStatus<byte[]> CoeReadSdoObject(int SlaveId, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
        {
            // Same preconditions as AoeReadCommand: subsystem running and a positive Length.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);
            if (Length <= 0) return new KsCommandStatus<byte[]>(KsError.errWrongParameter);
            lock (CmdMemory!)
            {
                if (!CmdMutex!.WaitOne(1000)) return new KsCommandStatus<byte[]>(KsError.errLinkBusy);
                try
                {
                    // CoE SDO upload request type.
                    int MessageType = 0x10070;
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 12       // as32ObIndex
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // Index and subindex are each sent as full 4-byte integers, unchanged from the
                    // caller.
                    Int32 = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 16       // as32ObSubIndex
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 20       // as32CompleteAccess
                    int CompAccess = 0;
                    // The flag travels as a 4-byte integer, 1 for complete access and 0 otherwise.
                    if (CompleteAccess) CompAccess = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(CompAccess);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 24       // ai32Length
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // Length tells the other side how many bytes to return and sizes the copy-back
                    // below.
                    Int32 = BitConverter.GetBytes(Length);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus<byte[]> Response = new KsCommandStatus<byte[]>(CmdMemory, 28);
                    // 84 + 4 * ai32DataLength ai32WriteData
                    if (Response.Done)
                    {
                        // Same reply layout as the AoE read: status via offset argument 28 and
                        // Length bytes of data from offset 84.
                        CmdMemory.Seek(84, SeekOrigin.Begin);
                        Response.Value = new byte[Length];
                        CmdMemory.Read(Response.Value, 0, Length);
                    }
                    else
                    {
                        // On failure an all-zero array of Length bytes is returned with
                        // ValueLength set to Length.
                        Response.Value = new byte[Length];
                        Response.ValueLength = Length;
                    }

                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);
                }
            }
        }

        /// <inheritdoc/>
        public KsCommandStatus CoeWriteSdoObject(int SlaveId, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);
            // A null payload is refused; an empty array is accepted and sends a length of 0.
            if (Value == null) return new KsCommandStatus(KsError.errNullParameter);
            lock (CmdMemory!)
            {
                if (!CmdMutex!.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // CoE SDO download request type.
                    int MessageType = 0x10071;
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 12       // as32ObIndex
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 16       // as32ObSubIndex
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 20       // as32CompleteAccess
                    int CompAccess = 0;
                    // Complete access maps to 1, otherwise 0, as in the read.
                    if (CompleteAccess) CompAccess = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(CompAccess);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 24       // ai32Length
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // The length comes from the payload, keeping it equal to the bytes copied at
                    // 84.
                    Int32 = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 84 + 4 * ai32DataLength ai32WriteData
                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    // Payload bytes start at 84, where CoeReadSdoObject reads its data.
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus Response = new KsCommandStatus(CmdMemory, 28);
                    // Only the status built with offset argument 28 is returned; nothing is read
                    // back.
                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <inheritdoc/>
        public KsCommandStatus<ushort[]> CoeReadSdoODList(int SlaveId, int ListType)
        {
            // Only the running state is checked; SlaveId and ListType are passed on unchecked.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<ushort[]>(KsError.errSubsystemNotRunning);
            lock (CmdMemory!)
            {
                if (!CmdMutex!.WaitOne(1000)) return new KsCommandStatus<ushort[]>(KsError.errLinkBusy);
                try
                {
                    // Loop counter for the conversion below, declared up front.
                    int i;
                    // CoE object dictionary list request type.
                    int MessageType = 0x10072;
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 12       // ai32ListType
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(ListType);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 16       // ai32ObjectCount
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The object count is always sent as 10000; the caller cannot choose it.
                    Int32 = BitConverter.GetBytes(10000);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<ushort[]>(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus<ushort[]> Response = new KsCommandStatus<ushort[]>(CmdMemory, 24);
                    // The status is built with offset argument 24 for this reply.
                    if (Response.Done)
                    {
                        // On success the byte length of the list is read from offset 20 into the
                        // scratch array, overwriting it.
                        CmdMemory.Seek(20, SeekOrigin.Begin);
                        CmdMemory.Read(Int32, 0, 4);
                        int DataLength = BitConverter.ToInt32(Int32, 0);
                        // When DataLength is 0 or negative, Value is not assigned here and stays
                        // as the status constructor left it.
                        if (DataLength > 0)
                        {
                            // Each entry is two bytes, so the array holds DataLength / 2 items; an
                            // odd DataLength drops its last byte, e.g. 7 gives 3 entries.
                            Response.Value = new ushort[DataLength / 2];
                            byte[] Buffer = new byte[DataLength];
                            // List bytes start at offset 80; DataLength 6 reads offsets 80 to 85.
                            CmdMemory.Seek(80, SeekOrigin.Begin);
                            CmdMemory.Read(Buffer, 0, DataLength);
                            // Entry i is built from buffer bytes 2i and 2i+1, so DataLength 6
                            // yields entries from pairs 0-1, 2-3 and 4-5.
                            for (i = 0; i < DataLength / 2; i++)
                                Response.Value[i] = BitConverter.ToUInt16(Buffer, 2 * i);
                        }
                    }
                    else
                    {
                        // On failure an empty array is returned with ValueLength set to 10000, the
                        // same number sent as the object count.
                        Response.Value = new ushort[0];
                        Response.ValueLength = 10000;
                    }

                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    // Any exception is reported as errFailed after releasing the mutex.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<ushort[]>(KsError.errFailed);
                }
            }
        }

        /// <inheritdoc/>
        public KsCommandStatus<SdoObjectDescription> CoeReadSdoObjectDescription(int SlaveId, int ObIndex)
        {
            // Only the running state is checked before the lock.
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<SdoObjectDescription>(KsError.errSubsystemNotRunning);
            lock (CmdMemory!)
            {
                if (!CmdMutex!.WaitOne(1000)) return new KsCommandStatus<SdoObjectDescription>(KsError.errLinkBusy);
                try
                {
                    // CoE object description request type.
                    int MessageType = 0x10073;
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 68       // ai16ObIndex
                    CmdMemory.Seek(68, SeekOrigin.Begin);
                    // The index is cast to ushort, keeping only its low 16 bits, e.g. 0x11A00
                    // becomes 0x1A00, and two bytes are written at 68 and 69.
                    Int32 = BitConverter.GetBytes((ushort)ObIndex);
                    CmdMemory.Write(Int32!, 0, 2);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<SdoObjectDescription>(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus<SdoObjectDescription> Response = new KsCommandStatus<SdoObjectDescription>(CmdMemory, 12);
                    // The status is built with offset argument 12, far earlier than in the AoE
                    // replies.
                    if (Response.Done)
                    {
                        // The reply is read as one 70-byte block from 68 to 137, beginning where
                        // the index was written, and handed to the SdoObjectDescription
                        // constructor.
                        byte[] Buffer = new byte[70];
                        // 68       // ai16ObIndex
                        CmdMemory.Seek(68, SeekOrigin.Begin);
                        CmdMemory.Read(Buffer, 0, 70);
                        Response.Value = new SdoObjectDescription(Buffer);
                    }
                    else
                    {
                        // On failure a default SdoObjectDescription is returned rather than null.
                        Response.Value = new SdoObjectDescription();
                    }

                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    // Any exception is reported as errFailed after releasing the mutex.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<SdoObjectDescription>(KsError.errFailed);
                }
            }
        }

        /// <inheritdoc/>
        public KsCommandStatus<SdoEntryDescription> CoeReadSdoEntryDescription(int SlaveId, int ObIndex, int ObSubIndex)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsCommandStatus<SdoEntryDescription>(KsError.errSubsystemNotRunning);
            lock (CmdMemory!)
            {
                if (!CmdMutex!.WaitOne(1000)) return new KsCommandStatus<SdoEntryDescription>(KsError.errLinkBusy);
                try
                {
                    // CoE entry description request type.
                    int MessageType = 0x10074;
                    byte[] Int32 = BitConverter.GetBytes(MessageType);
                    byte[] Data = new byte[APISMemSize];
                    // Clear Command memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    // Write in Command Memory
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 8        // ai32SlaveId
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Int32 = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Int32, 0, Int32.Length);
                    // 68       // ai16ObIndex
                    CmdMemory.Seek(68, SeekOrigin.Begin);
                    // As in CoeReadSdoObjectDescription, only the low 16 bits of the index are
                    // sent, in two bytes at 68.
                    Int32 = BitConverter.GetBytes((ushort)ObIndex);
                    CmdMemory.Write(Int32!, 0, 2);
                    // 70       // ai16ObSubIndex
                    CmdMemory.Seek(70, SeekOrigin.Begin);
                    // The subindex is cut to a byte before widening to Int16, so only its low 8
                    // bits are sent, e.g. 300 becomes 44, and the byte at 71 is always zero.
                    Int32 = BitConverter.GetBytes((Int16)((byte)ObSubIndex));
                    CmdMemory.Write(Int32!, 0, 2);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Invoke command
                    CmdAckEvt!.Reset();
                    CmdReqEvt!.Set();
                    if (!CmdAckEvt!.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<SdoEntryDescription>(KsError.errTimeout);
                    }
                    // Read response
                    KsCommandStatus<SdoEntryDescription> Response = new KsCommandStatus<SdoEntryDescription>(CmdMemory, 12);
                    // The status is built with offset argument 12, as for the object description.
                    if (Response.Done)
                    {
                        // The block read back is 74 bytes, 68 to 141, four more than for the
                        // object description, and SdoEntryDescription is built from it.
                        byte[] Buffer = new byte[74];
                        // 68       // ai16ObIndex
                        CmdMemory.Seek(68, SeekOrigin.Begin);
                        CmdMemory.Read(Buffer, 0, 74);
                        Response.Value = new SdoEntryDescription(Buffer);
                    }
                    else
                    {
                        // On failure a default SdoEntryDescription is returned rather than null.
                        Response.Value = new SdoEntryDescription();
                    }

                    CmdMutex.ReleaseMutex();
                    return Response;
                }
                catch
                {
                    // Any exception is reported as errFailed after releasing the mutex.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<SdoEntryDescription>(KsError.errFailed);
                }
            }
        }
    }
}
