/*
 * Sends AoE requests and motion commands (abort, power, home) to a peer process through a shared
 * memory block at APIOffset, and reads that peer's reply back from the same block. Every method
 * runs the same handshake. It takes MemoryLock, then waits up to 1000 ms for hAPIMutex and checks
 * the link. It zeroes the block, writes a command code at offset 0 and parameters from offset 8,
 * resets the ack event and raises the command event. It then waits up to 10000 ms for the ack,
 * reads the results and releases the mutex. SdoObject methods return a ReturnCode read from offset
 * 4, while PLCopen methods report through ref flags decoded from 4-byte reply slots.
 */
using System;
using System.IO;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class SdoObject : ISdoObject
        {
            /// <summary>
            /// Sends one AoE write with the first Length bytes of Value and returns the peer's
            /// result code from offset 4. The block layout is +0 command, +8 SlaveID, +12 Port, +16
            /// IndexGroup, +20 IndexOffset, +24 Length and +28 data. Local failures give LinkBusy
            /// when the mutex is not taken within 1000 ms, WrongEnv when the link check fails, and
            /// Failed when no ack arrives within 10000 ms or anything in the try throws.
            /// </summary>
            public ReturnCode AoeWrite(int SlaveID, int Port, uint IndexGroup, uint IndexOffset, byte[] Value, int Length)
            {
                // Temp is reused for every field. Its last assignment is the 4-byte Length, and
                // that is what lets it serve as the 4-byte buffer when the result code is read
                // back.
                byte[] Temp;
                // Zero buffer the size of the block. It is written over the block before each
                // command, so slots this command never writes read as zero rather than as
                // leftovers from the previous command.
                byte[] btClear = new byte[APISMemSize];

                // MemoryLock serializes callers in this process. hAPIMutex is then awaited for at
                // most 1000 ms, and on timeout the method returns without touching the block.
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        // The link check runs only after the mutex is held, so this path must
                        // release the mutex itself before returning.
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        Temp = System.BitConverter.GetBytes((int)KSFunctions.eAoeWriteCommand);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Clearing must come before the command code is written, because clearing
                        // afterwards would wipe the code.
                        KSMSharedMem.Write(btClear, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        // Bytes +4..+7 stay zero here. That slot is where the reply's result code
                        // is read from after the ack.
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(Port);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(IndexGroup);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(IndexOffset);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        // Length serves both as the count stored at +24 and as the number of bytes
                        // copied. Any exception from this write lands in the catch and returns
                        // Failed.
                        KSMSharedMem.Write(Value, 0, Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // The ack is reset before the command event is raised, so the wait below
                        // can only end on an ack signalled after this command. A stale signal from
                        // an earlier call would otherwise end the wait before the reply is
                        // written.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // wait for KINGSTAR receives and processes the API command.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // The mutex is released and Failed is returned, while the block still
                            // holds this command's request.
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // The peer's 4-byte integer at +4 is cast straight to ReturnCode. For
                        // example, a stored 0 becomes (ReturnCode)0.
                        KSMSharedMem.Read(Temp, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        // The mutex is released before the decoded code is returned, so no exit
                        // path leaves it held.
                        return (ReturnCode)System.BitConverter.ToInt32(Temp, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        // Every exception in the try releases the mutex and becomes Failed, so
                        // callers never see an exception from this method.
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same handshake, layout and failure codes as AoeWrite, but with the write-control
            /// command code. Slots +16 and +20 carry AoeState and DeviceState instead of an index
            /// group and offset.
            /// </summary>
            public ReturnCode AoeWriteControl(int SlaveID, int Port, ushort AoeState, ushort DeviceState, byte[] Value, int Length)
            {
                byte[] Temp;
                byte[] btClear = new byte[APISMemSize];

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

                        Temp = System.BitConverter.GetBytes((int)KSFunctions.eAoeWriteControlCommand);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(btClear, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(Port);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // AoeState is a ushort, so GetBytes yields only 2 bytes and fills
                        // +16..+17. The bytes +18..+19 stay zero from the clear, so a 4-byte read
                        // of the slot sees the plain value: 0x0012 becomes 12 00 00 00 on a
                        // little-endian machine.
                        Temp = System.BitConverter.GetBytes(AoeState);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        // DeviceState fills +20..+21 in the same way, with +22..+23 left zero.
                        Temp = System.BitConverter.GetBytes(DeviceState);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        // Temp ends as 4 bytes here because Length is an int, and the result read
                        // at +4 relies on that.
                        Temp = System.BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Value, 0, Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // wait for KINGSTAR receives and processes the API command.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)System.BitConverter.ToInt32(Temp, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sends write data and receives read data in a single exchange. The counts sit at +24
            /// (ReadLength) and +28 (WriteLength), and outgoing data sits at +544. After the ack,
            /// ReadLength bytes are copied from +32 into ReadValue. ReadValue is filled in place,
            /// not replaced, so the caller must pass an array of at least ReadLength bytes. Status
            /// handling and return codes match AoeWrite.
            /// </summary>
            public ReturnCode AoeReadWrite(int SlaveID, int Port, uint IndexGroup, uint IndexOffset, ref byte[] ReadValue, int ReadLength, byte[] WriteValue, int WriteLength)
            {
                byte[] Temp;
                byte[] btClear = new byte[APISMemSize];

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

                        Temp = System.BitConverter.GetBytes((int)KSFunctions.eAoeReadWriteCommand);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(btClear, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(Port);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(IndexGroup);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(IndexOffset);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        Temp = System.BitConverter.GetBytes(ReadLength);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        // Temp ends as the 4-byte WriteLength, which is later reused as the buffer
                        // for the result code.
                        Temp = System.BitConverter.GetBytes(WriteLength);
                        KSMSharedMem.Write(Temp, 0, Temp.Length);

                        // The write data starts at +544, past the reply's read area that begins at
                        // +32. The two regions stay apart while ReadLength is at most 544 - 32 =
                        // 512.
                        KSMSharedMem.Seek(APIOffset + 544, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(WriteValue, 0, WriteLength);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // wait for KINGSTAR receives and processes the API command.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        // Read data is copied only after a successful ack, so it belongs to this
                        // command. On an ack timeout ReadValue is left untouched.
                        KSMSharedMem.Read(ReadValue, 0, ReadLength);

                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // The result code is read after the data but from its own slot at +4, so
                        // the order of the two reads does not affect either value.
                        KSMSharedMem.Read(Temp, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)System.BitConverter.ToInt32(Temp, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
        }

        public partial class PLCopen : IPLCopen
        {
            /// <summary>
            /// Asks the peer to abort, sending Index at +8 and QueueIndex at +12, then reads Done
            /// (+16), Error (+20) and ErrorID (+24). Unlike the SdoObject methods, the link check
            /// runs before the mutex is taken. Failures are reported through Error and ErrorID: 3
            /// when the link check fails, 4 when the mutex times out or an exception occurs, and 10
            /// when no ack arrives within 10000 ms. Done is set false on entry, so every failure
            /// path reports Done false. Error is not cleared on entry; only a successful reply
            /// overwrites it.
            /// </summary>
            public void AbortCommand(int Index, int QueueIndex, ref bool Done, ref bool Error, ref UInt16 ErrorID)
            {
                // Temp1 is replaced by 4-byte GetBytes results for every field. It therefore stays
                // exactly 4 bytes for the reply reads.
                byte[] Temp1 = new byte[4];
                byte[] btClear = new byte[APISMemSize];
                Done = false;

                lock (MemoryLock)
                {
                    // This check runs before the mutex is taken, so this return has no mutex to
                    // release.
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    // A mutex timeout reports ErrorID 4 with Done still false.
                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    try
                    {
                        Temp1 = System.BitConverter.GetBytes((int)KSFunctions.eMC_AbortCommand);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(btClear, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Temp1 = System.BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Temp1 = System.BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // wait for KINGSTAR receives and processes the API command.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            // Ack timeout reports ErrorID 10. The mutex is released here because
                            // this path exits before the normal release.
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        // Only the exact value 1 maps to true. A stored 0, or any other value such
                        // as 2, gives false.
                        Done = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        Error = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        // The cast keeps only the low 16 bits, so a stored 0x00010005 gives
                        // ErrorID 5.
                        ErrorID = (ushort)(System.BitConverter.ToInt32(Temp1, 0));

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        Error = true;
                        // An exception reports the same ErrorID 4 as a mutex timeout.
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// Sends Index at +8 and the three enable flags at +12, +16 and +20, each as a 4-byte 1
            /// or 0. It then reads Status (+24), Valid (+28), Error (+32) and ErrorID (+36). Valid
            /// is forced false on entry, so every failure reports Valid false. Status is written
            /// only after a successful ack and otherwise keeps the caller's value. The error codes
            /// 3, 4 and 10 match AbortCommand.
            /// </summary>
            public void Power(int Index, bool Enable, bool EnablePositive, bool EnableNegative, ref bool Status, ref bool Valid, ref bool Error, ref UInt16 ErrorID)
            {
                byte[] Temp1 = new byte[4];
                byte[] btClear = new byte[APISMemSize];
                Valid = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    try
                    {
                        Temp1 = System.BitConverter.GetBytes((int)KSFunctions.eMC_Power);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(btClear, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Temp1 = System.BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        // Each bool is turned into an int first so the slot gets a full 4-byte 1
                        // or 0. GetBytes on a bool would produce a single byte.
                        Temp1 = System.BitConverter.GetBytes(Enable ? 1 : 0);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        Temp1 = System.BitConverter.GetBytes(EnablePositive ? 1 : 0);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        Temp1 = System.BitConverter.GetBytes(EnableNegative ? 1 : 0);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // wait for KINGSTAR receives and processes the API command.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        // Like every flag here, Status is true only when the slot holds exactly 1.
                        Status = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        Valid = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        Error = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 36, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        // The ushort cast truncates to the low 16 bits, as in AbortCommand.
                        ErrorID = (ushort)(System.BitConverter.ToInt32(Temp1, 0));

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        Error = true;
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }

            /// <summary>
            /// QueueIndex is both input and output. It is written at +12 and read back from the
            /// same slot after the ack, so the reply replaces the caller's value. Position takes 8
            /// bytes at +16..+23 and BufferMode goes at +24. The outputs run in 4-byte slots from
            /// +28 (Done) to +48 (ErrorID). Done is forced false on entry. Busy, Active and
            /// CommandAborted are written only on success and otherwise keep the caller's values.
            /// </summary>
            public void Home(int Index, ref int QueueIndex, double Position, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref UInt16 ErrorID)
            {
                byte[] Temp1 = new byte[4];
                // Temp2 is the 8-byte buffer for the double, while Temp1 carries every 4-byte
                // field and every reply read.
                byte[] Temp2 = new byte[8];
                byte[] btClear = new byte[APISMemSize];
                Done = false;

                lock (MemoryLock)
                {
                    if (!CheckLinkStatus())
                    {
                        Error = true;
                        ErrorID = 3;
                        return;
                    }

                    if (!hAPIMutex.WaitOne(1000))
                    {
                        Error = true;
                        ErrorID = 4;
                        return;
                    }

                    try
                    {
                        Temp1 = System.BitConverter.GetBytes((int)KSFunctions.eMC_Home);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(btClear, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Temp1 = System.BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Temp1 = System.BitConverter.GetBytes(QueueIndex);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        // The double fills +16..+23 exactly, which is why BufferMode starts at
                        // +24.
                        Temp2 = System.BitConverter.GetBytes(Position);
                        KSMSharedMem.Write(Temp2, 0, Temp2.Length);

                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        // The enum is cast to int so the slot holds a 4-byte value.
                        Temp1 = System.BitConverter.GetBytes((int)BufferMode);
                        KSMSharedMem.Write(Temp1, 0, Temp1.Length);

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // wait for KINGSTAR receives and processes the API command.
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            Error = true;
                            ErrorID = 10;
                            hAPIMutex.ReleaseMutex();
                            return;
                        }

                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        // The reply's queue index overwrites the caller's QueueIndex, even when it
                        // equals the value sent.
                        QueueIndex = System.BitConverter.ToInt32(Temp1, 0);

                        KSMSharedMem.Seek(APIOffset + 28, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        Done = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 32, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        Busy = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 36, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        // Each status slot is decoded the same way: 1 gives true and anything else
                        // gives false.
                        Active = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 40, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        CommandAborted = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 44, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        Error = System.BitConverter.ToInt32(Temp1, 0) == 1 ? true : false;

                        KSMSharedMem.Seek(APIOffset + 48, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Temp1, 0, 4);
                        // ErrorID keeps the low 16 bits of the reply slot at +48.
                        ErrorID = (ushort)(System.BitConverter.ToInt32(Temp1, 0));

                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        Error = true;
                        // As in the other PLCopen methods, an exception reports ErrorID 4 and
                        // releases the mutex.
                        ErrorID = 4;
                        hAPIMutex.ReleaseMutex();
                        return;
                    }
                }
            }
        }
    }
}
