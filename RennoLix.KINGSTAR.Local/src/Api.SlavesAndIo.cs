/*
 * Runs each slave, alias and output operation as one request and reply exchange through the shared
 * command memory CmdMemory. Each call that uses the memory first checks that the subsystem is
 * running, takes the CmdMemory lock and then CmdMutex, and zeroes APISMemSize bytes. It then
 * writes the function code at offset 0 and int arguments from offset 8 (text at 68), signals
 * CmdReqEvt and waits up to ten seconds for CmdAckEvt. The reply is read while the mutex is still
 * held: a KsCommandStatus for the EEPROM calls, otherwise the error code at offset 4 and any
 * payload from offset 12. Once the mutex is taken it is released on every return path, and most
 * calls leave the stream at offset 0.
 */
using System;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : RennoLix.KINGSTAR.Base.Api.IApi, RennoLix.KINGSTAR.Base.Api.IApiInternal, IAction, System.IDisposable
    {
        /// <summary>
        /// Read slave EEPROM content
        /// </summary>
        public RennoLix.KINGSTAR.Base.Api.KsCommandStatus ReadAllSlaveEEprom(System.Int32 SlaveId, System.String File)
        {
            // A null File is rejected before the subsystem check or any locking, so nothing is
            // written to the shared memory for it.
            if (File == null)
            {
                return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errNullParameter);
            }
            // This check runs before locking, so a stopped subsystem fails at once without waiting
            // on the lock or the mutex.
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning);
            }
            // The lock keeps other threads of this object out of the shared memory. The mutex
            // below is a second gate, and waiting on it for at most 1000 ms turns a holder that
            // does not let go into errLinkBusy instead of a hang.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errLinkBusy);
                }
                // From here on the mutex is held, so each return path, including the catch, has to
                // release it exactly once.
                try
                {
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctReadAllSlaveEEprom);
                    // Zeroing the whole APISMemSize area clears arguments left by the previous
                    // command, so every field this command does not write reads as zero. The
                    // function code is written at offset 0 afterwards.
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    // Offset 8 carries the first int argument. Bytes 4..7 stay zero, and the other
                    // calls read the reply error code from there.
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    // The file name is written as ASCII bytes at offset 68, with no length prefix
                    // and no terminator; the zero fill ends it. For example, "a.bin" fills bytes
                    // 68..72 and byte 73 stays 0. The ASCII encoder turns non-ASCII characters
                    // into '?'.
                    CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    Cmd = System.Text.Encoding.ASCII.GetBytes(File);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // A zero-timeout wait takes away any ack still signaled from an earlier
                    // command (for an event that resets when a wait succeeds), so only the reply
                    // to this request can end the wait below.
                    CmdAckEvt.WaitOne(0);
                    // Setting the request event hands the filled memory to whatever serves
                    // CmdReqEvt, so every argument must be written before this line.
                    CmdReqEvt.Set();

                    // The reply gets ten seconds. On timeout errTimeout is returned and nothing is
                    // read from the memory.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errTimeout);
                    }

                    // The status is built from CmdMemory and the value 12 before the mutex is
                    // released, so no other command can overwrite the reply first.
                    RennoLix.KINGSTAR.Base.Api.KsCommandStatus Ret = new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(CmdMemory, 12);
                    CmdMutex.ReleaseMutex();
                    return Ret;
                }
                catch 
                {
                    // Any exception from the stream work ends here. The mutex is released and the
                    // cause is reduced to errFailed.
                    CmdMutex.ReleaseMutex();
                    return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Write slave EEPROM content
        /// </summary>
        public RennoLix.KINGSTAR.Base.Api.KsCommandStatus WriteAllSlaveEEprom(System.Int32 SlaveId, System.String File)
        {
            // The request layout and reply handling match ReadAllSlaveEEprom; only the function
            // code differs. A layout change has to be made in both methods.
            if (File == null)
            {
                return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errNullParameter);
            }
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errLinkBusy);
                }
                try
                {
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctWriteAllSlaveEEprom);
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(68, System.IO.SeekOrigin.Begin);
                    // Same encoding as the read call: ASCII at offset 68, ended by the zeroed
                    // bytes that follow it.
                    Cmd = System.Text.Encoding.ASCII.GetBytes(File);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errTimeout);
                    }

                    // The status comes from the same memory and value 12 as in the read call,
                    // while the mutex is still held.
                    RennoLix.KINGSTAR.Base.Api.KsCommandStatus Ret = new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(CmdMemory, 12);
                    CmdMutex.ReleaseMutex();
                    return Ret;
                }
                catch 
                {
                    CmdMutex.ReleaseMutex();
                    return new RennoLix.KINGSTAR.Base.Api.KsCommandStatus(RennoLix.KINGSTAR.Base.KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Override slave PDO configuration
        /// </summary>
        public RennoLix.KINGSTAR.Base.KsError OverrideSlavePdoConfiguration(System.Int32 SlaveId, System.Int32 InputLength, System.Int32 OutputLength)
        {
            // This method returns a bare KsError instead of a status object. The code is the int
            // the reply leaves at offset 4.
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning;
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return RennoLix.KINGSTAR.Base.KsError.errLinkBusy;
                }
                try
                {
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctOverrideSlavePdoConfiguration);
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(SlaveId);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    // Arguments are SlaveId at 8, InputLength at 12 and OutputLength at 16. Each
                    // is four bytes in the machine byte order that BitConverter uses.
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(InputLength);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(OutputLength);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return RennoLix.KINGSTAR.Base.KsError.errTimeout;
                    }

                    // Cmd still holds the four-byte OutputLength array, so it is reused as the
                    // buffer for the four-byte error code at offset 4.
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The int is cast straight to KsError. A value with no named member still
                    // casts without error and reaches the caller as it is.
                    return (RennoLix.KINGSTAR.Base.KsError)BitConverter.ToInt32(Cmd, 0);
                }
                catch 
                {
                    CmdMutex.ReleaseMutex();
                    return RennoLix.KINGSTAR.Base.KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Get I/O slave status using slave index
        /// </summary>
        public RennoLix.KINGSTAR.Base.Api.KsReturn<RennoLix.KINGSTAR.Base.Api.SlaveStatus> GetIOByIndex(System.Int32 Index)
        {
            // This call returns both an error code and a SlaveStatus filled from the reply
            // payload.
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return new RennoLix.KINGSTAR.Base.Api.KsReturn<RennoLix.KINGSTAR.Base.Api.SlaveStatus>(RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new RennoLix.KINGSTAR.Base.Api.KsReturn<RennoLix.KINGSTAR.Base.Api.SlaveStatus>(RennoLix.KINGSTAR.Base.KsError.errLinkBusy);
                }
                try
                {
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctGetIOByIndex);
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    // Index at offset 8 selects the slave. No other argument is sent.
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new RennoLix.KINGSTAR.Base.Api.KsReturn<RennoLix.KINGSTAR.Base.Api.SlaveStatus>(RennoLix.KINGSTAR.Base.KsError.errTimeout);
                    }

                    // The payload starts at 12 with a 64-byte name field (bytes 12..75), followed
                    // by fixed-size fields from 76 to 129.
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // One 64-byte buffer serves every read. The 2- and 4-byte reads fill only its
                    // front, and BitConverter converts from index 0, so stale bytes further in
                    // have no effect.
                    Cmd = new Byte[64];
                    RennoLix.KINGSTAR.Base.Api.SlaveStatus RetValue = new RennoLix.KINGSTAR.Base.Api.SlaveStatus();
                    if (RetValue.Name == null)
                        RetValue.Name = "";
                    CmdMemory.Read(Cmd, 0, 64);
                    // Zero bytes are trimmed from both ends of the name. For example, "IO1"
                    // followed by 61 zero bytes gives "IO1", and an all-zero field gives "".
                    RetValue.Name = new string(System.Text.Encoding.ASCII.GetChars(Cmd)).Trim('\0');
                    CmdMemory.Seek(76, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.VendorId = BitConverter.ToUInt32(Cmd, 0);
                    CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.ProductCode = BitConverter.ToUInt32(Cmd, 0);
                    CmdMemory.Seek(84, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.RevisionNumber = BitConverter.ToUInt32(Cmd, 0);
                    CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.SerialNumber = BitConverter.ToUInt32(Cmd, 0);
                    CmdMemory.Seek(92, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.SlaveId = BitConverter.ToInt32(Cmd, 0);
                    CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.SlotId = BitConverter.ToInt32(Cmd, 0);
                    CmdMemory.Seek(100, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 2);
                    // PhysAddress, AliasAddress and ExplicitId are 16-bit fields at 100, 102 and
                    // 104. The next field starts at 108, so bytes 106..107 are not read.
                    RetValue.PhysAddress = BitConverter.ToUInt16(Cmd, 0);
                    CmdMemory.Seek(102, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 2);
                    RetValue.AliasAddress = BitConverter.ToUInt16(Cmd, 0);
                    CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 2);
                    RetValue.ExplicitId = BitConverter.ToUInt16(Cmd, 0);
                    CmdMemory.Seek(108, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    // State and RequestedState are cast from raw ints with no range check.
                    RetValue.State = (RennoLix.KINGSTAR.Base.EthercatState)BitConverter.ToInt32(Cmd, 0);
                    CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.RequestedState = (RennoLix.KINGSTAR.Base.EthercatState)BitConverter.ToInt32(Cmd, 0);
                    CmdMemory.Seek(116, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.InputLength = BitConverter.ToUInt32(Cmd, 0);
                    CmdMemory.Seek(120, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.OutputLength = BitConverter.ToUInt32(Cmd, 0);
                    CmdMemory.Seek(124, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    RetValue.CycleTime = BitConverter.ToUInt32(Cmd, 0);
                    CmdMemory.Seek(128, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 2);
                    RetValue.VariableIndexOffset = BitConverter.ToUInt16(Cmd, 0);
                    // The error code at offset 4 is read after the payload. The filled SlaveStatus
                    // is returned whatever that code is, so callers should check the code before
                    // using the fields.
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new RennoLix.KINGSTAR.Base.Api.KsReturn<RennoLix.KINGSTAR.Base.Api.SlaveStatus>((RennoLix.KINGSTAR.Base.KsError)BitConverter.ToInt32(Cmd, 0), RetValue);
                }
                catch 
                {
                    CmdMutex.ReleaseMutex();
                    return new RennoLix.KINGSTAR.Base.Api.KsReturn<RennoLix.KINGSTAR.Base.Api.SlaveStatus>(RennoLix.KINGSTAR.Base.KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Read the slave alias value
        /// </summary>
        public RennoLix.KINGSTAR.Base.Api.KsReturn<System.Int32> ReadIOAlias(System.Int32 Index)
        {
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return new RennoLix.KINGSTAR.Base.Api.KsReturn<System.Int32>(RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new RennoLix.KINGSTAR.Base.Api.KsReturn<System.Int32>(RennoLix.KINGSTAR.Base.KsError.errLinkBusy);
                }
                try
                {
                    // The request is only the function code and Index at 8. The alias comes back
                    // in the reply.
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctReadIOAlias);
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new RennoLix.KINGSTAR.Base.Api.KsReturn<System.Int32>(RennoLix.KINGSTAR.Base.KsError.errTimeout);
                    }

                    // The alias is read from offset 12, the same slot WriteIOAlias sends it in.
                    // Cmd is still the four-byte Index array and serves as the read buffer.
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);
                    Int32 RetValue = BitConverter.ToInt32(Cmd, 0);
                    // The error code is read second, after the value it qualifies. Both go to the
                    // caller together.
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new RennoLix.KINGSTAR.Base.Api.KsReturn<System.Int32>((RennoLix.KINGSTAR.Base.KsError)BitConverter.ToInt32(Cmd, 0), RetValue);
                }
                catch 
                {
                    CmdMutex.ReleaseMutex();
                    return new RennoLix.KINGSTAR.Base.Api.KsReturn<System.Int32>(RennoLix.KINGSTAR.Base.KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Write the slave alias value
        /// </summary>
        public RennoLix.KINGSTAR.Base.KsError WriteIOAlias(System.Int32 Index, System.Int32 Alias)
        {
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning;
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return RennoLix.KINGSTAR.Base.KsError.errLinkBusy;
                }
                try
                {
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctWriteIOAlias);
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    // Index goes at 8 and Alias at 12. Both are four-byte ints, and neither is
                    // checked before it is sent.
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Alias);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return RennoLix.KINGSTAR.Base.KsError.errTimeout;
                    }

                    // Cmd is the four-byte Alias array here, which is large enough for the error
                    // code.
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (RennoLix.KINGSTAR.Base.KsError)BitConverter.ToInt32(Cmd, 0);
                }
                catch 
                {
                    CmdMutex.ReleaseMutex();
                    return RennoLix.KINGSTAR.Base.KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Get I/O buffer using slave index (do not use this for EtherCAT)
        /// </summary>
        public RennoLix.KINGSTAR.Base.KsError GetIOBuffers(System.Int32 Index)
        {
            // Returns errFeatureUnavailable at once. It runs no subsystem check and never takes
            // the lock, the mutex or the shared memory.
            return RennoLix.KINGSTAR.Base.KsError.errFeatureUnavailable;
        }

        /// <summary>
        /// Write digital bit to output buffer
        /// </summary>
        public RennoLix.KINGSTAR.Base.KsError WriteOutputBit(System.Int32 Index, System.Int32 BitOffset, System.Boolean Value)
        {
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning;
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return RennoLix.KINGSTAR.Base.KsError.errLinkBusy;
                }
                try
                {
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctWriteOutputBit);
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    // The bool is sent as a four-byte int, 1 for true and 0 for false, at offset
                    // 16.
                    Int32 VBit = 0;
                    if (Value == true)
                        VBit = 1;
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    // BitOffset goes at 12 unchanged. No range check is made here.
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(BitOffset);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(VBit);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return RennoLix.KINGSTAR.Base.KsError.errTimeout;
                    }

                    // Cmd is the four-byte VBit array at this point, so it can hold the error code
                    // without reallocation.
                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    CmdMemory.Read(Cmd, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (RennoLix.KINGSTAR.Base.KsError)BitConverter.ToInt32(Cmd, 0);
                }
                catch 
                {
                    CmdMutex.ReleaseMutex();
                    return RennoLix.KINGSTAR.Base.KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Write digital byte to output buffer
        /// </summary>
        public RennoLix.KINGSTAR.Base.KsError WriteOutputByte(System.Int32 Index, System.Int32 ByteOffset, System.Byte Value)
        {
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning;
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return RennoLix.KINGSTAR.Base.KsError.errLinkBusy;
                }
                try
                {
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctWriteOutputByte);
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // ByteOffset goes at 12 as a four-byte int, after Index at 8.
                    Cmd = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // BitConverter has no Byte overload, so this call resolves to the Int16
                    // overload and writes two bytes at 16..17. Bytes 18..19 stay zero from the
                    // fill.
                    Cmd = BitConverter.GetBytes(Value);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);
                    
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return RennoLix.KINGSTAR.Base.KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Cmd holds only two bytes after the value write. Reading four bytes into it
                    // would throw and end as errFailed, so a fresh four-byte buffer is allocated.
                    Cmd = new Byte[4];
                    CmdMemory.Read(Cmd, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (RennoLix.KINGSTAR.Base.KsError)BitConverter.ToInt32(Cmd, 0);
                }
                catch 
                {
                    CmdMutex.ReleaseMutex();
                    return RennoLix.KINGSTAR.Base.KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Write digital word to output buffer
        /// </summary>
        public RennoLix.KINGSTAR.Base.KsError WriteOutputWord(System.Int32 Index, System.Int32 ByteOffset, System.UInt16 Value)
        {
            if (SubsystemIsRunningInt(false).Value == false)
            {
                return RennoLix.KINGSTAR.Base.KsError.errSubsystemNotRunning;
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return RennoLix.KINGSTAR.Base.KsError.errLinkBusy;
                }
                try
                {
                    Byte[] Cmd = BitConverter.GetBytes((int)RennoLix.KINGSTAR.Base.KsFunctions.fctWriteOutputWord);
                    Byte[] ZeroCmd = new Byte[APISMemSize];
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(ZeroCmd, 0, APISMemSize);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Cmd = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // Index at 8 and ByteOffset at 12 use the same layout as WriteOutputByte.
                    Cmd = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // The UInt16 value gives two bytes at 16..17. The rest of the slot stays zero
                    // from the fill.
                    Cmd = BitConverter.GetBytes(Value);
                    CmdMemory.Write(Cmd, 0, Cmd.Length);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return RennoLix.KINGSTAR.Base.KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // As in WriteOutputByte, the two-byte Cmd is too short for the four-byte error
                    // code, so a new buffer is allocated.
                    Cmd = new Byte[4];
                    CmdMemory.Read(Cmd, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The code at offset 4 is cast to KsError and returned after the mutex is
                    // released and the stream is rewound.
                    return (RennoLix.KINGSTAR.Base.KsError)BitConverter.ToInt32(Cmd, 0);
                }
                catch 
                {
                    CmdMutex.ReleaseMutex();
                    return RennoLix.KINGSTAR.Base.KsError.errFailed;
                }
            }
        }
    }
}
