using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using System.IO;
using System.Text;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal, IAction, IDisposable
    {
        #region events
        #endregion
        #region extended SDO access
        /// <summary>
        /// Writes `Value` to object `ObIndex`:`ObSubIndex` of IO module `Index`. It returns
        /// not-running or internal-error without touching the command block when the subsystem is
        /// stopped or `Value` is null.
        /// </summary>
        public KsCommandStatus WriteIOSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            if (!SubsystemIsRunningInt(skipdestroy: false).Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            if (Value == null)
                return new KsCommandStatus(KsError.errFailed);
            // Lock order is always the process-local lock first and then the cross-process mutex.
            // If `WaitOne` fails the mutex is not owned, so nothing is released.
            lock (CmdMemory)
            {
                //First, take ownership of the shared memory
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                //issue the command
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctWriteIOSdoObject);
                    // Clearing the block means any byte between the fixed fields and the payload
                    // is 0 when the subsystem reads it.
                    byte[] emptyBufer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(emptyBufer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    //parameters:
                    //
                    //(int)		IoIndex 		:	specify the IO number in the system
                    //(int) 	ObIndex			:	the index in hex (4 digits)
                    //(int) 	ObSubIndex		:	the sub index in hex (2 digits)
                    //(int) 	CompleteAccess	:	1 a complete access is made, 0: only the object i saccessed.

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    int doCompleteAccess = 0;
                    if (CompleteAccess)
                        doCompleteAccess = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(doCompleteAccess);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // The payload length goes at offset 24 and the bytes themselves at offset 84.
                    // An empty array sends length 0 and writes no payload.
                    buffer = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The stream is rewound before signalling so the next access starts from a
                    // known position. `CmdReqEvt` hands the filled block to the subsystem, and
                    // `CmdAckEvt` means it has finished with it.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        //Release the shared memory
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The result is taken from the block while the mutex is still held, because
                    // once it is released another command may overwrite the block.
                    KsCommandStatus res = new KsCommandStatus(CmdMemory, 28);
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return res;
                }
                catch
                {
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Reads `Length` bytes from object `ObIndex`:`ObSubIndex` of axis `Index`. The requested
        /// length is sent at offset 24 where the writes send the payload length.
        /// </summary>
        public KsCommandStatus<byte[]> ReadAxisSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
        {
            if (!SubsystemIsRunningInt(skipdestroy: false).Value)
                return new KsCommandStatus<byte[]>(KsError.errSubsystemNotRunning);
            // Zero or negative lengths are rejected before any shared state is touched, so `new
            // byte[Length]` below always gets a positive size.
            if (Length <= 0)
                return new KsCommandStatus<byte[]>(KsError.errWrongParameter);
            // The `lock` keeps threads of this process from interleaving inside the command block.
            // `CmdMutex` does the same across processes that share the block. Both must be held
            // before anything is written.
            lock (CmdMemory)
            {
                //First, take ownership of the shared memory
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus<byte[]>(KsError.errLinkBusy);
                //issue the command
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctReadAxisSdoObject);
                    // The whole command block is zeroed first, so a field this command does not
                    // write reads as 0 instead of a leftover from an earlier command.
                    byte[] emptyBufer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(emptyBufer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    //parameters:
                    //
                    //(int)		Index 			:	specify the axis number in the system
                    //(int) 	ObIndex			:	the index in hex (4 digits)
                    //(int) 	ObSubIndex		:	the sub index in hex (2 digits)
                    //(int) 	CompleteAccess	:	1 a complete access is made, 0: only the object i saccessed.

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    int doCompleteAccess = 0;
                    if (CompleteAccess)
                        doCompleteAccess = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(doCompleteAccess);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Length);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // The subsystem gets 10 s to acknowledge. On timeout the mutex is released
                    // before returning, so later commands are not blocked for good.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        //Release the shared memory
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus<byte[]>(KsError.errTimeout);
                    }
                    // The status is decoded from the command block starting at offset 28. Only
                    // after `Done` is the data at offset 84 read as the reply.
                    KsCommandStatus<byte[]> res = new KsCommandStatus<byte[]>(CmdMemory, 28);
                    // On success, `Length` bytes are copied from the payload area at offset 84,
                    // the same offset the write commands use for their outgoing data.
                    if (res.Done)
                    {
                        CmdMemory.Seek(84, SeekOrigin.Begin);
                        res.Value = new byte[Length];
                        CmdMemory.Read(res.Value, 0, Length);
                    }
                    else
                        res.Value = new byte[Length];
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return res;
                }
                catch
                {
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus<byte[]>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Same layout as the IO write, but addressed to an axis. The payload starts at offset 84
        /// and its length is at offset 24.
        /// </summary>
        public KsCommandStatus WriteAxisSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            if (!SubsystemIsRunningInt(skipdestroy: false).Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            if (Value == null)
                return new KsCommandStatus(KsError.errFailed);
            lock (CmdMemory)
            {
                //First, take ownership of the shared memory
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                //issue the command
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctWriteAxisSdoObject);
                    byte[] emptyBufer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(emptyBufer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    //parameters:
                    //
                    //(int)		IoIndex 		:	specify the Axis number in the system
                    //(int) 	ObIndex			:	the index in hex (4 digits)
                    //(int) 	ObSubIndex		:	the sub index in hex (2 digits)
                    //(int) 	CompleteAccess	:	1 a complete access is made, 0: only the object i saccessed.

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Index);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    int doCompleteAccess = 0;
                    if (CompleteAccess)
                        doCompleteAccess = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(doCompleteAccess);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    CmdMemory.Write(Value, 0, Value.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        //Release the shared memory
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    KsCommandStatus res = new KsCommandStatus(CmdMemory, 28);
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return res;
                }
                catch
                {
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        #endregion
        #region direct memory access
        /// <summary>
        /// Retrieve the shared memory so it can be accessed by the application
        /// </summary>
        /// <returns>returns the memory stream</returns>
        public KsReturn<Stream> GetMemoryPointer()
        {

            // The returned stream is the same object the methods below lock on. A caller using it
            // directly bypasses that lock.
            return new KsReturn<Stream>(KsError.errNoError, KsMemory);
        }
        /// <summary>
        /// Write a bit at a specific memory location
        /// </summary>
        /// <param name="Offset">address in memory where to write</param>
        /// <param name="BitOffset">bit to read (0-7)</param>
        /// <param name="Value">desired bit value</param>
        /// <returns></returns>
        public KsError WriteMemoryBit(int Offset, int BitOffset, bool Value)
        {
            if (KsMemory == null)
                return KsError.errSubsystemNotRunning;
            // Every direct-memory method locks `KsMemory`, so a read-modify-write of one byte
            // cannot interleave with another writer in this process.
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return KsError.errSubsystemNotRunning;
                byte[] buff = new byte[1];
                //Get the address where to start reading
                int ReadFromAddress = Offset + (int)Math.Floor(BitOffset / 8.0);
                //check target address
                if ((ReadFromAddress < 0) || (ReadFromAddress >= KsMemorySize))
                    return KsError.errWrongParameter;
                //Get the byte where the bit is
                KsMemory.Seek(ReadFromAddress, SeekOrigin.Begin);
                KsMemory.Read(buff, 0, 1);
                // With `BitOffset` 13, `BitNo` is 5. Setting ORs in 0x20, and clearing ANDs with
                // 0xFF − 0x20 = 0xDF, which leaves the other seven bits as read.
                int BitNo = ((BitOffset % 8) + 8) % 8;
                //set or reset the bit of interest
                if (Value)
                    buff[0] |= (byte)(1 << BitNo);
                else
                    buff[0] &= (byte)(0xFF - (1 << BitNo));
                //write back the byte
                KsMemory.Seek(ReadFromAddress, SeekOrigin.Begin);
                // The whole byte is written back, so only the chosen bit changes compared with
                // what was just read.
                KsMemory.Write(buff, 0, 1);
                return KsError.errNoError;
            }
        }
        /// <summary>
        /// Write a byte (8 bits value) to shared memory
        /// </summary>
        /// <param name="Offset">address in memory where to write</param>
        /// <param name="Value">byte value to write</param>
        /// <returns></returns>
        public KsError WriteMemoryByte(int Offset, byte Value)
        {
            if (KsMemory == null)
                return KsError.errSubsystemNotRunning;
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return KsError.errSubsystemNotRunning;
                //check target address
                if ((Offset < 0) || (Offset >= KsMemorySize))
                    return KsError.errWrongParameter;
                // `GetBytes` on a `short` yields two little-endian bytes. Writing only the first
                // one stores exactly `Value`.
                byte[] buff = BitConverter.GetBytes(Value);
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Write(buff, 0, 1);
                return KsError.errNoError;
            }
        }
        /// <summary>
        /// Write 2 bytes (16 bits value) to shared memory 
        /// </summary>
        /// <param name="Offset">address in memory where to write</param>
        /// <param name="Value">byte value to write</param>
        /// <returns></returns>
        public KsError WriteMemoryWord(int Offset, ushort Value)
        {
            if (KsMemory == null)
                return KsError.errSubsystemNotRunning;
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return KsError.errSubsystemNotRunning;
                //check target address
                if ((Offset < 0) || (Offset + 1 >= KsMemorySize))
                    return KsError.errWrongParameter;
                byte[] buff = BitConverter.GetBytes(Value);
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Write(buff, 0, 2);
                return KsError.errNoError;
            }
        }
        /// <summary>
        /// Write 4 bytes (32 bits value) to shared memory 
        /// </summary>
        /// <param name="Offset">address in memory where to write</param>
        /// <param name="Value">byte value to write</param>
        /// <returns></returns>
        public KsError WriteMemoryDWord(int Offset, uint Value)
        {
            if (KsMemory == null)
                return KsError.errSubsystemNotRunning;
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return KsError.errSubsystemNotRunning;
                //check target address
                if ((Offset < 0) || (Offset + 3 >= KsMemorySize))
                    return KsError.errWrongParameter;
                byte[] buff = BitConverter.GetBytes(Value);
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Write(buff, 0, 4);
                return KsError.errNoError;
            }
        }
        /// <summary>
        /// Write 8 bytes (64 bits value) to shared memory 
        /// </summary>
        /// <param name="Offset">address in memory where to write</param>
        /// <param name="Value">byte value to write</param>
        /// <returns></returns>
        public KsError WriteMemoryLWord(int Offset, ulong Value)
        {
            if (KsMemory == null)
                return KsError.errSubsystemNotRunning;
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return KsError.errSubsystemNotRunning;
                //check target address
                if ((Offset < 0) || (Offset + 7 >= KsMemorySize))
                    return KsError.errWrongParameter;
                byte[] buff = BitConverter.GetBytes(Value);
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Write(buff, 0, 8);
                return KsError.errNoError;
            }
        }
        /// <summary>
        /// Read a bit at a specific memory location
        /// </summary>
        /// <param name="Offset">address in memory where to read</param>
        /// <param name="BitOffset">bit to read (0-7)</param>
        /// <returns>returns a KsReturn that will contain a bool value if error = KsError.errNoError</returns>
        public KsReturn<bool> ReadMemoryBit(int Offset, int BitOffset)
        {
            if (KsMemory == null)
                return new KsReturn<bool>(KsError.errSubsystemNotRunning);
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return new KsReturn<bool>(KsError.errSubsystemNotRunning);
                byte[] buff = new byte[1];
                //Get the address where to start reading
                int ReadFromAddress = Offset + (int)Math.Floor(BitOffset / 8.0);
                //check target address
                if ((ReadFromAddress < 0) || (ReadFromAddress >= KsMemorySize))
                    return new KsReturn<bool>(KsError.errWrongParameter);
                //Get the byte where the bit is
                KsMemory.Seek(ReadFromAddress, SeekOrigin.Begin);
                KsMemory.Read(buff, 0, 1);
                //is the bit of interest set or reset?
                int BitNo = ((BitOffset % 8) + 8) % 8;
                // The byte is shifted right so the bit of interest lands in position 0. For
                // example, 0x20 >> 5 is 1.
                if (((buff[0] >> BitNo) & 1) == 1)
                    return new KsReturn<bool>(KsError.errNoError,true);
                return new KsReturn<bool>(KsError.errNoError,false);
            }
        }
        /// <summary>
        /// Read a byte (8 bits value) from shared memory
        /// </summary>
        /// <param name="Offset">address in memory where to read</param>
        /// <returns>returns a KsReturn that will contain the byte value read if error = IO_CMD_OK</returns>
        public KsReturn<byte> ReadMemoryByte(int Offset)
        {
            if (KsMemory == null)
                return new KsReturn<byte>(KsError.errSubsystemNotRunning);
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return new KsReturn<byte>(KsError.errSubsystemNotRunning);
                //check target address
                if ((Offset < 0) || (Offset >= KsMemorySize))
                    return new KsReturn<byte>(KsError.errWrongParameter);
                byte[] buff = new byte[8];
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Read(buff, 0, 1);
                return new KsReturn<byte>(KsError.errNoError,buff[0]);
            }
        }
        /// <summary>
        /// Read 2 bytes (16 bits value) from shared memory 
        /// </summary>
        /// <param name="Offset">address in memory where to read</param>
        /// <returns>returns a KsReturn that will contain the byte value read if error = IO_CMD_OK</returns>
        public KsReturn<ushort> ReadMemoryWord(int Offset)
        {
            if (KsMemory == null)
                return new KsReturn<ushort>(KsError.errSubsystemNotRunning);
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return new KsReturn<ushort>(KsError.errSubsystemNotRunning);
                //check target address
                if ((Offset < 0) || (Offset + 1 >= KsMemorySize))
                    return new KsReturn<ushort>(KsError.errWrongParameter);
                // The buffer is larger than the two bytes read. `ToUInt16` only uses the first
                // two, in little-endian order.
                byte[] buff = new byte[8];
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Read(buff, 0, 2);
                return new KsReturn<ushort>(KsError.errNoError,BitConverter.ToUInt16(buff, 0));
            }
        }
        /// <summary>
        /// Read 4 bytes (32 bits value) from shared memory 
        /// </summary>
        /// <param name="Offset">address in memory where to read</param>
        /// <returns>returns a KsReturn that will contain the byte value read if error = IO_CMD_OK</returns>
        public KsReturn<uint> ReadMemoryDWord(int Offset)
        {
            if (KsMemory == null)
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return new KsReturn<uint>(KsError.errSubsystemNotRunning);
                //check target address
                if ((Offset < 0) || (Offset + 3 >= KsMemorySize))
                    return new KsReturn<uint>(KsError.errWrongParameter);
                byte[] buff = new byte[8];
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Read(buff, 0, 4);
                return new KsReturn<uint>(KsError.errNoError,BitConverter.ToUInt32(buff, 0));
            }
        }
        /// <summary>
        /// Read 8 bytes (64 bits value) from shared memory 
        /// </summary>
        /// <param name="Offset">address in memory where to read</param>
        /// <returns>returns a KsReturn that will contain the byte value read if error = IO_CMD_OK</returns>
        public KsReturn<ulong> ReadMemoryLWord(int Offset)
        {
            if (KsMemory == null)
                return new KsReturn<ulong>(KsError.errSubsystemNotRunning);
            lock (KsMemory)
            {
                //check that we are still running
                if (KsMemory == null)
                    return new KsReturn<ulong>(KsError.errSubsystemNotRunning);
                //check target address
                if ((Offset < 0) || (Offset + 7 >= KsMemorySize))
                    return new KsReturn<ulong>(KsError.errWrongParameter);
                byte[] buff = new byte[8];
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Read(buff, 0, 8);
                return new KsReturn<ulong>(KsError.errNoError,BitConverter.ToUInt64(buff, 0));
            }
        }
        #endregion
        #region diag
        /// <summary>
        /// Sends a log line. Layout: category at 8, severity at 12, append flag at 16, two `long`s
        /// at 20 and 28, two `double`s at 36 and 44, text at 52.
        /// </summary>
        public KsError DebugMessage(int Category, KsLogSeverity Severity, string Message, bool AppendValues, long Value0 = 0, long Value1 = 0, double Value2 = 0, double Value3 = 0)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            if (Message == null)
                return KsError.errFailed;
            lock (CmdMemory)
            {
                //First, take ownership of the shared memory
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;
                //issue the command
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctDebugMessage);
                    byte[] emptyBufer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(emptyBufer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    //parameters:
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = System.BitConverter.GetBytes(Category);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes((int)Severity);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    // The append flag is sent as a 4-byte 0 or 1 so it fills the slot between
                    // offset 16 and the 8-byte value at offset 20.
                    uint append;
                    if (AppendValues)
                        append = 1;
                    else
                        append = 0;
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(append);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Value0);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Value1);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    CmdMemory.Seek(36, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Value2);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    CmdMemory.Seek(44, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Value3);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    CmdMemory.Seek(52, SeekOrigin.Begin);
                    // Text is UTF-16, so the 128-byte cap keeps at most 64 characters. Longer
                    // messages are cut silently, and the zeroed block supplies the terminator for
                    // shorter ones.
                    buffer = Encoding.Unicode.GetBytes(Message);
                    CmdMemory.Write(buffer, 0, Math.Min(buffer.Length, 128));

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        //Release the shared memory
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // These commands return only an error code, read as an `int` from offset 4 of
                    // the block.
                    buffer = new byte[4];
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(buffer, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return (KsError)(BitConverter.ToInt32(buffer, 0));
                }
                catch
                {
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Names a log category. The name is UTF-16 at offset 12, capped at 64 bytes, which is 32
        /// characters.
        /// </summary>
        public KsError SetCategoryName(int Category, string Name)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                //First, take ownership of the shared memory
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;
                //issue the command
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctSetCategoryName);
                    byte[] emptyBufer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(emptyBufer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    //parameters:
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Category);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = Encoding.Unicode.GetBytes(Name);
                    CmdMemory.Write(buffer, 0, Math.Min(buffer.Length, 64));

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        //Release the shared memory
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    buffer = new byte[4];
                    CmdMemory.Read(buffer, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return (KsError)(BitConverter.ToInt32(buffer, 0));
                }
                catch
                {
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Reads a category name back from offset 12, using the same 64-byte UTF-16 area that
        /// `SetCategoryName` fills.
        /// </summary>
        public KsReturn<string> GetCategoryName(int Category)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<string>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                //First, take ownership of the shared memory
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<string>(KsError.errLinkBusy);
                //issue the command
                try
                {
                    byte[] buffer = BitConverter.GetBytes((int)KsFunctions.fctGetCategoryName);
                    byte[] emptyBufer = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(emptyBufer, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(buffer, 0, buffer.Length);
                    //parameters:
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    buffer = BitConverter.GetBytes(Category);
                    CmdMemory.Write(buffer, 0, buffer.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        //Release the shared memory
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<string>(KsError.errTimeout);
                    }
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    buffer = new byte[64];
                    CmdMemory.Read(buffer, 0, 64);
                    // Unused tail bytes are 0 because the block was cleared, so trimming `'\0'`
                    // leaves only the stored name.
                    string res = new string(Encoding.Unicode.GetChars(buffer)).Trim('\0');
                    // The same buffer is reused for the status code. Only its first four bytes are
                    // converted, after the name has already been decoded.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(buffer, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<string>((KsError)(BitConverter.ToInt32(buffer, 0)),res);
                }
                catch(Exception e)
                {
                    // Unlike the other commands, this one writes the exception to the console
                    // before reporting a communication error.
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                    //Release the shared memory
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<string>(KsError.errFailed);
                }
            }
        }
    }
    #endregion
}
