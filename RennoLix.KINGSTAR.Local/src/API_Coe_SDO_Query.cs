/*
 * CoE SDO operations run over the same shared-memory handshake: reading and writing an object
 * entry, reading the object dictionary list, and reading object and entry descriptions. Each
 * method checks that the subsystem is running, takes the lock on CmdMemory and then CmdMutex (1 s
 * limit, else errLinkBusy), zeroes APISMemSize bytes, and writes the function code at 0 and
 * SlaveId at 8, then its own fields at fixed offsets. It then signals CmdReqEvt, waits up to 10 s
 * on CmdAckEvt and builds the status from an offset that differs per command. Methods that return
 * data read it only when the status reports Done; otherwise they return an empty or zero-filled
 * default.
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
        //*******************************
        //KSCMD_X_COE_READ_SDO_OBJ
        //*******************************
        public KsCommandStatus<byte[]> CoeReadSdoObject(int SlaveId, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
        {
            // Reads Length bytes of the object at ObIndex and ObSubIndex. The request holds
            // ObIndex at 12, ObSubIndex at 16, the complete-access flag at 20 and Length at 24;
            // the status comes from 28 and the data from 84. Goes on only when the running check's
            // Value is true.
            if (!SubsystemIsRunningInt(false).Value == true)
            {
                return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);    //-------OUT
            }
            // Length sizes both the result array and the copy, so zero or negative is refused
            // before any shared state is touched.
            if (Length <= 0)
            {
                return new KsCommandStatus<byte[]>(KsError.errWrongParameter);                     //-------OUT
            }

            lock (CmdMemory)    // Force serialization
            {
                // Waits up to 1000 ms for the mutex, else returns errLinkBusy with the block
                // untouched.
                if (CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus<byte[]>(KsError.errLinkBusy);                         //-------OUT
                }
                try
                {
                    //Prepare command parameters
                    //--------Prepare common part comman header
                    byte[] bcmd = BitConverter.GetBytes((int)KsFunctions.fctCoeReadSdoObject); //Prepare command identity                    
                    byte[] zeros = new byte[APISMemSize];     //Command common part size
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Clearing first keeps bytes left by an earlier command from being taken as
                    // fields of this one.
                    CmdMemory.Write(zeros, 0, APISMemSize); //Clear common memory area
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    // The bool travels as a 4-byte int: 1 for true, 0 for false.
                    int CompleteAccessInt = 0;
                    if (CompleteAccess == true)
                        CompleteAccessInt = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(CompleteAccessInt);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(Length);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);


                    // No payload is written for a read; the request ends at the length field.
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Zero-timeout wait that, for an auto-reset event, drops a leftover
                    // acknowledgement before the request is raised.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();          //Give order to Device Service
                    // Allows 10 s for the acknowledgement, then returns errTimeout with the mutex
                    // released.
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);     //-------OUT
                    }

                    KsCommandStatus<byte[]> ksCommandStatus = new KsCommandStatus<byte[]>(CmdMemory, 28);

                    // For example, Length 8 with Done copies bytes 84 to 91 into a new 8-byte
                    // Value.
                    if (ksCommandStatus.Done == true)   //Only if function was completed
                    {
                        CmdMemory.Seek(84, SeekOrigin.Begin);
                        ksCommandStatus.Value = new byte[Length];
                        CmdMemory.Read(ksCommandStatus.Value, 0, Length);
                    }
                    else           //Result is empty
                    {
                        // When not done, returns a zero-filled array of the requested size, with
                        // ValueLength equal to Length.
                        ksCommandStatus.Value = new byte[Length];
                        ksCommandStatus.ValueLength = Length;
                    }
                    CmdMutex.ReleaseMutex();
                    return ksCommandStatus;             //-------OUT
                }
                catch
                {
                    // Any exception in the exchange releases the mutex and becomes errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);           //-------OUT
                }
            }
        }


        //*******************************
        //KSCMD_X_COE_WRITE_SDO_OBJ
        //*******************************
        public KsCommandStatus CoeWriteSdoObject(int SlaveId, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            // Writes Value to the object at ObIndex and ObSubIndex. The layout matches the read,
            // except that offset 24 carries Value.Length and the data starts at 84; the status
            // comes from 28.
            if (!SubsystemIsRunningInt(false).Value == true)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);    //-------OUT
            }
            // Null is refused; an empty array is sent with length 0 and no data bytes.
            if (Value == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);                     //-------OUT
            }

            lock (CmdMemory)    // Force serialization
            {
                if (CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);                         //-------OUT
                }
                try
                {
                    //Prepare command parameters
                    //--------Prepare common part comman header
                    byte[] bcmd = BitConverter.GetBytes((int)KsFunctions.fctCoeWriteSdoObject); //Prepare command identity                    
                    byte[] zeros = new byte[APISMemSize];     //Command common part size
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeros, 0, APISMemSize); //Clear common memory area
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    // Same 0/1 int encoding of CompleteAccess as in the read.
                    int CompleteAccessInt = 0;
                    if (CompleteAccess == true)
                        CompleteAccessInt = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(CompleteAccessInt);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    //----------Fill specific part of command
                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    // The data goes in at 84, the same offset the read takes its result from.
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // A leftover acknowledgement is dropped first, as in the other commands.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();          //Give order to Device Service
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);     //-------OUT
                    }

                    // Only the status comes back; no data is read for a write.
                    KsCommandStatus ksCommandStatus = new KsCommandStatus(CmdMemory, 28); //Status should be filled
                    CmdMutex.ReleaseMutex();
                    return ksCommandStatus;             //-------OUT
                }
                catch
                {
                    // Any exception releases the mutex and maps to errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);           //-------OUT
                }
            }
        }

        //*******************************
        //KSCMD_X_COE_READ_SDO_OD_LIST
        //*******************************
        public KsCommandStatus<UInt16[]> CoeReadSdoODList(int SlaveId, int ListType)
        {
            // Fetches a list of 16-bit object indices for ListType. The request holds ListType at
            // 12 and a byte limit of 10000 at 16. The reply gives the status from 24, the copied
            // byte count from 20 and the list data from 80.
            if (!SubsystemIsRunningInt(false).Value == true)
            {
                return new KsCommandStatus<UInt16[]>(KsError.errSubsystemNotRunning);    //-------OUT
            }

            lock (CmdMemory)    // Force serialization
            {
                if (CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus<UInt16[]>(KsError.errLinkBusy);                         //-------OUT
                }
                try
                {
                    //Prepare command parameters
                    //--------Prepare common part comman header
                    byte[] bcmd = BitConverter.GetBytes((int)KsFunctions.fctCoeReadSdoODList); //Prepare command identity                    
                    byte[] zeros = new byte[APISMemSize];     //Command common part size
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeros, 0, APISMemSize); //Clear common memory area
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(ListType);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // 10000 is the byte limit handed to the receiver; the not-done branch reports
                    // the same figure as ValueLength.
                    bcmd = BitConverter.GetBytes(10000);  //Prepare max memory size
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Drops a leftover acknowledgement before raising the request, as in the other
                    // commands.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();          //Give order to Device Service
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<UInt16[]>(KsError.errTimeout);     //-------OUT
                    }

                    // The status offset is 24 here; the copied byte count sits just before it at
                    // 20.
                    KsCommandStatus<UInt16[]> ksCommandStatus = new KsCommandStatus<UInt16[]>(CmdMemory, 24);

                    if (ksCommandStatus.Done == true)   //Only if function was completed
                    {
                        //---------Get real copied length
                        CmdMemory.Seek(20, SeekOrigin.Begin);
                        // bcmd still holds the 4 bytes from converting 10000, so it fits the
                        // 4-byte count read here.
                        CmdMemory.Read(bcmd, 0, 4);
                        int copiedLength = BitConverter.ToInt32(bcmd, 0);
                        //---------Get array of idenities
                        if (copiedLength > 0)
                        {
                            // Reached only for a positive count; otherwise Value is not assigned
                            // in this method. Each entry is 2 bytes and an odd count drops the
                            // last byte; for example, copiedLength 6 gives 3 entries from bytes
                            // 80–81, 82–83 and 84–85.
                            ksCommandStatus.Value = new UInt16[copiedLength/2];
                            byte[] Value = new byte[copiedLength];
                            CmdMemory.Seek(80, SeekOrigin.Begin); //Rembember about response header
                            CmdMemory.Read(Value, 0, copiedLength);
                            for (int i = 0; i < copiedLength/2; i++)
                            {
                                // Each pair of bytes is decoded by BitConverter in platform byte
                                // order.
                                ksCommandStatus.Value[i] = BitConverter.ToUInt16(Value, i*2);
                            }
                        }
                    }
                    else
                    {
                        // When not done, returns an empty array with ValueLength 10000, the limit
                        // that was sent.
                        ksCommandStatus.Value = new UInt16[0];
                        ksCommandStatus.ValueLength = 10000;
                    }

                    CmdMutex.ReleaseMutex();
                    return ksCommandStatus;             //-------OUT
                }
                catch
                {
                    // Any exception releases the mutex and maps to errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<UInt16[]>(KsError.errFailed);           //-------OUT
                }
            }
        }

        //*******************************
        //KSCMD_X_COE_READ_SDO_OBJ_DESCR
        //*******************************
        public KsCommandStatus<SdoObjectDescription> CoeReadSdoObjectDescription(int SlaveId, int ObIndex)
        {
            // Reads the description of the object at ObIndex. Unlike the earlier commands, the
            // index goes at 68 (12 + 56) and the 70-byte reply is read from that same offset,
            // while the status comes from offset 12.
            if (!SubsystemIsRunningInt(false).Value == true)
            {
                return new KsCommandStatus<SdoObjectDescription>(KsError.errSubsystemNotRunning);    //-------OUT
            }

            lock (CmdMemory)    // Force serialization
            {
                if (CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus<SdoObjectDescription>(KsError.errLinkBusy);                         //-------OUT
                }
                try
                {
                    //Prepare command parameters
                    //--------Prepare common part comman header
                    byte[] bcmd = BitConverter.GetBytes((int)KsFunctions.fctCoeReadSdoObjectDescription); //Prepare command identity                    
                    byte[] zeros = new byte[APISMemSize];     //Command common part size
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeros, 0, APISMemSize); //Clear common memory area
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    // ObIndex is narrowed to UInt16, so only its low 16 bits are sent; 0x12345
                    // goes out as 0x2345.
                    bcmd = BitConverter.GetBytes((UInt16)ObIndex);
                    // The 70-byte reply read later also starts at offset 68, so the index sent
                    // lies inside the region returned.
                    CmdMemory.Seek(12 + 56, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();          //Give order to Device Service
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<SdoObjectDescription>(KsError.errTimeout);     //-------OUT
                    }

                    // The status is built from offset 12, directly after SlaveId.
                    KsCommandStatus<SdoObjectDescription> ksCommandStatus = new KsCommandStatus<SdoObjectDescription>(CmdMemory, 12);

                    if (ksCommandStatus.Done == true)   //Only if function was completed
                    {
                        // A fixed 70 bytes are handed to SdoObjectDescription, which is built from
                        // them.
                        byte[] Value = new byte[70];
                        CmdMemory.Seek(12 + 56, SeekOrigin.Begin); //Rembember about response header
                        CmdMemory.Read(Value, 0, 70);
                        ksCommandStatus.Value = new SdoObjectDescription(Value);
                    }
                    else
                    {
                        // When not done, returns a default SdoObjectDescription instead of reading
                        // the block.
                        ksCommandStatus.Value = new SdoObjectDescription();
                    }
                    CmdMutex.ReleaseMutex();
                    return ksCommandStatus;             //-------OUT
                }
                catch
                {
                    // Any exception releases the mutex and maps to errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<SdoObjectDescription>(KsError.errFailed);           //-------OUT
                }
            }
        }


        //*******************************
        //KSCMD_X_COE_READ_SDO_ENTRY_DESCR
        //*******************************
        public KsCommandStatus<SdoEntryDescription> CoeReadSdoEntryDescription(int SlaveId, int ObIndex, int ObSubIndex)
        {
            // Reads the description of the entry at ObIndex and ObSubIndex. The index goes at 68
            // as UInt16 with the sub-index right after it at 70; the reply is 74 bytes from 68 and
            // the status comes from 12.
            if (!SubsystemIsRunningInt(false).Value == true)
            {
                return new KsCommandStatus<SdoEntryDescription>(KsError.errSubsystemNotRunning);    //-------OUT
            }

            lock (CmdMemory)    // Force serialization
            {
                if (CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus<SdoEntryDescription>(KsError.errLinkBusy);                         //-------OUT
                }
                try
                {
                    //Prepare command parameters
                    //--------Prepare common part comman header
                    byte[] bcmd = BitConverter.GetBytes((int)KsFunctions.fctCoeReadSdoEntryDescription); //Prepare command identity                    
                    byte[] zeros = new byte[APISMemSize];     //Command common part size
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zeros, 0, APISMemSize); //Clear common memory area
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    bcmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    bcmd = BitConverter.GetBytes((UInt16)ObIndex);
                    CmdMemory.Seek(12 + 56, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);

                    // The sub-index is narrowed to a byte, so 300 becomes 44; it is written
                    // directly after the 2-byte index.
                    bcmd = BitConverter.GetBytes((Byte)ObSubIndex);
                    CmdMemory.Seek(12 + 56 + 2, SeekOrigin.Begin);
                    CmdMemory.Write(bcmd, 0, bcmd.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();          //Give order to Device Service
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<SdoEntryDescription>(KsError.errTimeout);     //-------OUT
                    }

                    // As for object descriptions, the status comes from offset 12.
                    KsCommandStatus<SdoEntryDescription> ksCommandStatus = new KsCommandStatus<SdoEntryDescription>(CmdMemory, 12);

                    if (ksCommandStatus.Done == true)   //Only if function was completed
                    {
                        // Takes 74 bytes, four more than the object description, from the same
                        // offset 68.
                        byte[] Value = new byte[74];
                        CmdMemory.Seek(12 + 56, SeekOrigin.Begin); //Rembember about response header
                        CmdMemory.Read(Value, 0, 74);
                        ksCommandStatus.Value = new SdoEntryDescription(Value);
                    }
                    else
                    {
                        // When not done, returns a default SdoEntryDescription.
                        ksCommandStatus.Value = new SdoEntryDescription();
                    }
                    CmdMutex.ReleaseMutex();
                    return ksCommandStatus;             //-------OUT
                }
                catch
                {
                    // Any exception releases the mutex and maps to errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<SdoEntryDescription>(KsError.errFailed);           //-------OUT
                }
            }
        }




    }
}
