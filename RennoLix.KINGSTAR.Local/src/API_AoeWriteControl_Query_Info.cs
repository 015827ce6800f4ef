/*
 * Two AoE commands are passed to a device service through a shared command memory block and a pair
 * of request and acknowledge events. Each method first checks that the subsystem is running and
 * validates its arguments. Then, holding the lock on CmdMemory and CmdMutex, it clears the block,
 * writes the function code and parameters at fixed byte offsets, signals CmdReqEvt and waits up to
 * 10 s on CmdAckEvt. The reply status is then taken from a fixed offset in the same block, along
 * with the read data for the read-write call, and the mutex is released. Every exit after the
 * mutex is taken releases it.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;
using System.ServiceModel;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal, IAction
    {

        /// <summary>
        /// Requests an AoE write-control with AoeState, DeviceState and a payload. The request
        /// holds the function code at 0, SlaveId at 8, Port at 12, AoeState at 16, DeviceState at
        /// 20, the payload length at 24 and the payload itself from 84.
        /// </summary>
        public KsCommandStatus AoeWriteControlCommand(int SlaveId, int Port, ushort AoeState, ushort DeviceState, byte[] Value)
        {
            // Goes on only when the running check's Value is true; otherwise the shared memory is
            // not touched.
            if (!SubsystemIsRunningInt(false).Value == true)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);    //-------OUT
            }
            // Only null is refused; an empty array is sent with length 0 and no payload bytes.
            if (Value == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);                     //-------OUT
            }
            // The lock orders callers within this process, and the mutex below is taken as well,
            // with its own 1 s limit.
            lock (CmdMemory)    // Force serialization
            {
                // Waits at most 1000 ms for the mutex; on timeout it returns errLinkBusy with
                // nothing written.
                if (CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);                         //-------OUT
                }
                try
                {
                    //Prepare command parameters
                    //--------Prepare common part comman header
                    byte[] bcmd = BitConverter.GetBytes((int)KsFunctions.fctAoeWriteControlCommand); //Prepare command identity                    
                    byte[] zeros = new byte[APISMemSize];     //Command common part size
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Zeroing the whole APISMemSize area first means any byte not set below, such
                    // as bytes 4 to 7, reads as zero.
                    CmdMemory.Write(zeros, 0, APISMemSize); //Clear common memory area
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(Port);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    //----------Fill specific part of command
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // A ushort converts to 2 bytes, so bytes 18 and 19 keep the zero from the
                    // clearing step, as do 22 and 23 after DeviceState.
                    bcmd = BitConverter.GetBytes(AoeState);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(DeviceState);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    // The count written at 24 equals the number of bytes placed here.
                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Zero-timeout wait before raising the request; on an auto-reset event this
                    // drops a leftover acknowledgement, so only a new one can end the wait below.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();          //Give order to RT Device Service
                    // Allows 10 s for the acknowledgement; on timeout the mutex is released and
                    // errTimeout returned, leaving the block as written.
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);     //-------OUT
                    }

                    // The status is built from the block starting at offset 28, just past the
                    // request fields.
                    KsCommandStatus ksCommandStatus = new KsCommandStatus(CmdMemory, 28); //Status should be filled

                    CmdMutex.ReleaseMutex();
                    return ksCommandStatus;             //-------OUT
                }
                catch
                {
                    // Any exception while writing or reading the block releases the mutex and maps
                    // to errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);           //-------OUT
                }
            }
        }

        /// <summary>
        /// Sends a write payload and asks for ReadLength bytes back. The request holds the code at
        /// 0, SlaveId at 8, Port at 12, IndexGroup at 16, IndexOffset at 20, ReadLength at 24, the
        /// write length at 28 and the write data from 152. The status comes from 32 and the read
        /// data from 88.
        /// </summary>
        public KsCommandStatus<byte[]> AoeReadWriteCommand(int SlaveId, int Port, int IndexGroup, int IndexOffset, int ReadLength, byte[] WriteValue)
        {
            if (!SubsystemIsRunningInt(false).Value == true)
            {
                return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);    //-------OUT
            }
            if (WriteValue == null)
            {
                return new KsCommandStatus<byte[]>(KsError.errNullParameter);                     //-------OUT
            }
            // A zero or negative read size is refused before the lock, since it sizes the result
            // array.
            if (ReadLength <= 0)
            {
                return new KsCommandStatus<byte[]>(KsError.errWrongParameter);                     //-------OUT
            }

            lock (CmdMemory)    // Force serialization
            {
                if (CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus<byte[]>(KsError.errLinkBusy);                         //-------OUT
                }
                try
                {
                    //Prepare command parameters
                    //--------Prepare common part comman header
                    byte[] bcmd = BitConverter.GetBytes((int)KsFunctions.fctAoeReadWriteCommand); //Prepare command identity                    
                    byte[] zeros = new byte[APISMemSize];     //Command common part size
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeros, 0, APISMemSize); //Clear common memory area
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(Port);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    //----------Fill specific part of command
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(IndexGroup);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(IndexOffset);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(ReadLength);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(WriteValue.Length);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    // Write data is placed at 152, while results are read back from 88.
                    CmdMemory.Seek(152, SeekOrigin.Begin);
                    CmdMemory.Write(WriteValue, 0, WriteValue.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();          //Give order to RTDeviceService
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);     //-------OUT
                    }

                    // The status offset is 32 here, one field later than in the write-control
                    // command, because of the extra length field at 28.
                    KsCommandStatus<byte[]> ksCommandStatus = new KsCommandStatus<byte[]>(CmdMemory, 32);

                    // For example, ReadLength 4 with Done copies bytes 88 to 91 into a new 4-byte
                    // Value.
                    if (ksCommandStatus.Done == true)   //Only if function was completed
                    {
                        CmdMemory.Seek(88, SeekOrigin.Begin);
                        ksCommandStatus.Value = new byte[ReadLength];
                        CmdMemory.Read(ksCommandStatus.Value, 0, ReadLength);
                    }
                    else
                    {
                        // When the command is not done, the caller still gets a zero-filled array
                        // of ReadLength bytes, with ValueLength set to match.
                        ksCommandStatus.Value = new byte[ReadLength];
                        ksCommandStatus.ValueLength = ReadLength;
                    }

                    CmdMutex.ReleaseMutex();
                    return ksCommandStatus;             //-------OUT
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);           //-------OUT
                }
            }
        }
    }
}
