/*
 * Implements the IOModule requests that write output dwords, read output bits, words and dwords,
 * and force input bits and words, each by exchanging a fixed-layout request block through the
 * KSMSharedMem stream at APIOffset. Every method runs the same handshake: take MemoryLock and then
 * hAPIMutex, check the link, zero APISMemSize bytes, write the command code at +0, Index at +8,
 * the offset argument at +12 and, for writes and forces, the value at +16. It then resets
 * hAPIAckEvt, sets hAPICmdEvt and waits for the acknowledge before reading any result from +16 and
 * the status int from +4. The memory block, the stream position, the mutex and both events are
 * shared by all these methods, so the handshake order must be kept intact. Waiting more than 1 s
 * for the mutex gives LinkBusy; waiting more than 10 s for the acknowledge, or any exception,
 * gives Failed.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Resources;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        #region inputoutput

        public partial class IOModule : IIOModule
        {
            /// <summary>
            /// Sets a full output DWord.
            /// Index is the 0 based module index.
            /// DWordOffset is the dword offset.
            /// Value is a 32 bit dword with the output values set as they are to be written.
            /// </summary>
            public ReturnCode WriteOutputDWord(int Index, int DWordOffset, uint Value)
            {
                // MemoryLock serializes callers in this process before they contend for hAPIMutex,
                // so two threads never interleave seeks and writes on the same request block.
                lock (MemoryLock)
                {
                    // If the mutex is not obtained within 1000 ms, the method returns LinkBusy
                    // without touching shared memory; no release is needed on this path because
                    // the mutex was never acquired.
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    // There is no finally block, so every exit after the mutex is taken (WrongEnv,
                    // ack timeout, success and the catch) calls ReleaseMutex itself; a new early
                    // return must do the same or the mutex stays held.
                    try
                    {
                        // The link check runs only after the mutex is held, and a false result
                        // returns WrongEnv with nothing written to the request block.
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // The command code goes into the first four bytes at APIOffset as an int
                        // in the machine's byte order; each method in this file uses a different
                        // code and otherwise shares the same block layout.
                        byte[] bReq = BitConverter.GetBytes((int)(0x6F));
                        // A fresh all-zero buffer the size of the request area is written over the
                        // whole block so that fields left over from an earlier command, including
                        // the status at +4, cannot be mistaken for this request's data.
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        // Offset +4 is skipped when writing and keeps the zero from the clear; it
                        // is read back after the acknowledge as the status, and +8 holds the
                        // module Index.
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        // The offset argument goes at +12, interpreted here as a dword offset; for
                        // example DWordOffset 3 becomes the bytes 03 00 00 00 on a little-endian
                        // machine.
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(DWordOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        // The uint value fills +16 to +19; for example Value 0x000000FF is written
                        // as FF 00 00 00 on a little-endian machine.
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        // Returning the stream to APIOffset leaves its position at the start of
                        // the block for whatever next uses the stream.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // The acknowledge event is reset before the command event is set, so an
                        // acknowledge left signalled from an earlier request cannot satisfy the
                        // wait below before this request is handled.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // The wait allows up to 10000 ms; on timeout the method reports Failed and
                        // releases the mutex, leaving the request block as written.
                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // bReq still holds the 4-byte value buffer, so it can receive the 4-byte
                        // status from +4 without a new allocation.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        // Whatever int is found at +4 is cast straight to ReturnCode, so a status
                        // with no named member still comes back as that numeric value.
                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        // Any exception from the stream, events or conversions ends here; the
                        // mutex is released because every statement in the try runs after it was
                        // acquired.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sets a full output DWord using byte offsets.
            /// Index is the 0 based module index.
            /// ByteOffset is the byte offset.
            /// Value is a 32 bit dword with the output values set as they are to be written.
            /// </summary>
            public ReturnCode WriteOutputDWordB(int Index, int ByteOffset, uint Value)
            {
                // Follows the same handshake and block layout as WriteOutputDWord; only the
                // command code differs, and the offset at +12 is passed as a byte offset instead
                // of a dword offset.
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // This command code tells the handler to treat the +12 field as a byte
                        // offset; the value and status fields sit at the same positions as in the
                        // dword-offset variant.
                        byte[] bReq = BitConverter.GetBytes((int)(0x70));
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);
                        
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // For example ByteOffset 12 is stored as the int 12 at +12; no conversion
                        // to a dword index is done here, so any alignment rule is left to the
                        // receiving side.
                        bReq = BitConverter.GetBytes(ByteOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);
                        
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);
                        
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The status is read after the acknowledge, using the 4-byte buffer left
                        // from writing Value.
                        KSMSharedMem.Seek(APIOffset+4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);
                        
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Reads an output bit.
            /// Index is the 0 based module index.
            /// BitOffset is the bit offset.
            /// Value receives the value of the bit after the read operation.
            /// </summary>
            public ReturnCode ReadOutputBit(int Index, int BitOffset, ref bool Value)
            {
                // A read request writes no value field, so +16 stays zero from the clear until the
                // handler fills it with the bit state.
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Uses its own command code with Index at +8 and the bit offset at +12;
                        // the block is otherwise laid out as in the write methods.
                        byte[] bReq = BitConverter.GetBytes((int)(0x71));
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // BitOffset is stored as a plain int at +12, so a bit offset of 10 is sent
                        // as 10 and not split into byte and bit parts.
                        bReq = BitConverter.GetBytes(BitOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The bit state is read from +16 into the 4-byte buffer reused from the
                        // BitOffset write.
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);
                        // Value is set to false first and becomes true only when the int at +16 is
                        // exactly 1; for example 0 or 2 both yield false.
                        Value = false;
                        if (1 == BitConverter.ToInt32(bReq, 0))
                            Value = true;

                        // The status is read after the bit value, so Value is assigned even when
                        // the returned code reports an error.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        // The caller must check the returned code to know whether Value reflects
                        // the module's output.
                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Reads a full output Word.
            /// Index is the 0 based module index.
            /// WordOffset is the word offset.
            /// Value receives the word after the read operation.
            /// </summary>
            public ReturnCode ReadOutputWord(int Index, int WordOffset, ref ushort Value)
            {
                // Same handshake as ReadOutputBit, except that the result at +16 is a 16-bit word
                // read as two bytes.
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // The request carries only Index and WordOffset; the value field is left
                        // zero for the handler to fill.
                        byte[] bReq = BitConverter.GetBytes((int)(0x72));
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // WordOffset is sent as given at +12; for example word offset 2 is sent as
                        // 2, not as byte offset 4.
                        bReq = BitConverter.GetBytes(WordOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // A 2-byte buffer reads only the word, so bytes +18 and +19 are ignored.
                        bReq = new Byte[2];
                        KSMSharedMem.Read(bReq, 0, 2);
                        // For example the bytes 34 12 at +16 give Value 0x1234 on a little-endian
                        // machine.
                        Value = BitConverter.ToUInt16(bReq, 0);

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // A new 4-byte buffer is needed because the previous one holds only two
                        // bytes; reading four bytes into it would throw and end in the catch with
                        // Failed.
                        bReq = new Byte[4];
                        KSMSharedMem.Read(bReq, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }


            /// <summary>
            /// Reads a full output Word using byte offsets.
            /// Index is the 0 based module index.
            /// ByteOffset is the byte offset.
            /// Value receives the word after the read operation.
            /// </summary>
            public ReturnCode ReadOutputWordB(int Index, int ByteOffset, ref ushort Value)
            {
                // Identical to ReadOutputWord except for the command code and the use of a byte
                // offset at +12.
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // This command code selects the byte-offset form of the word read; the
                        // result still comes back as two bytes at +16.
                        byte[] bReq = BitConverter.GetBytes((int)(0x73));
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset +8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset +12, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(ByteOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // As in ReadOutputWord, only two bytes at +16 are read and converted with
                        // the machine's byte order.
                        bReq = new Byte[2];
                        KSMSharedMem.Read(bReq, 0, 2);
                        Value = BitConverter.ToUInt16(bReq, 0);

                        KSMSharedMem.Seek(APIOffset+4, SeekOrigin.Begin);
                        // A 4-byte buffer replaces the 2-byte one before the status is read, since
                        // the status field at +4 is a full int.
                        bReq = new Byte[4];
                        KSMSharedMem.Read(bReq, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Reads a full output DWord.
            /// Index is the 0 based module index.
            /// DWordOffset is the dword offset.
            /// Value receives the dword after the read operation.
            /// </summary>
            public ReturnCode ReadOutputDWord(int Index, int DWordOffset, ref uint Value)
            {
                // Reads a 32-bit output value through the same handshake; the result at +16 and
                // the status at +4 are both four bytes, so one buffer serves for both.
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // The request block holds this command code, Index at +8 and DWordOffset
                        // at +12, with +16 left zero for the result.
                        byte[] bReq = BitConverter.GetBytes((int)(0x74));
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(DWordOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The 4-byte buffer from the DWordOffset write is reused to read the dword
                        // at +16.
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);
                        // For example the bytes 78 56 34 12 give Value 0x12345678 on a
                        // little-endian machine.
                        Value = BitConverter.ToUInt32(bReq, 0);

                        // The same buffer is overwritten with the status, which is safe because
                        // Value has already been converted.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
            /// <summary>
            /// Reads a full output DWord using byte offsets.
            /// Index is the 0 based module index.
            /// ByteOffset is the byte offset.
            /// Value receives the dword after the read operation.
            /// </summary>
            public ReturnCode ReadOutputDWordB(int Index, int ByteOffset, ref uint Value)
            {
                // Byte-offset counterpart of ReadOutputDWord; only the command code and the
                // meaning of the +12 field differ.
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // This command code marks the +12 field as a byte offset for the dword
                        // read.
                        byte[] bReq = BitConverter.GetBytes((int)(0x75));
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset+8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(ByteOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);
                        // Value is assigned before the status is known, so on an error code it may
                        // hold whatever the handler left at +16, including the zero from the
                        // clear.
                        Value = BitConverter.ToUInt32(bReq, 0);

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
               }
            }

            
            /// <summary>
            /// Forces an input bit.
            /// Index is the 0 based module index.
            /// BitOffset is the bit offset.
            /// Value is the value the bit is forced to.
            /// </summary>
            public ReturnCode ForceInputBit(int Index, int BitOffset, bool Value)
            {
                // Writes a force request for a single input bit, carrying the bit state as an int
                // flag at +16 through the same handshake.
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // The command code is held in Cmd and then converted like the others; its
                        // value is placed at +0.
                        int Cmd = (int)(0x76);
                        byte[] bReq = BitConverter.GetBytes(Cmd);
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // BitOffset is passed unchanged at +12, as in ReadOutputBit.
                        bReq = BitConverter.GetBytes(BitOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // The bool is sent as an int: true becomes 1 and false becomes 0, written
                        // as four bytes at +16.
                        int Val = 0;
                        if (Value)
                            Val = 1;

                        bReq = BitConverter.GetBytes(Val);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The 4-byte buffer left from writing the flag receives the status from
                        // +4.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Forces an input word.
            /// Index is the 0 based module index.
            /// ByteOffset is the byte offset.
            /// Value is the word the input is forced to.
            /// </summary>
            public ReturnCode ForceInputWord(int Index, int ByteOffset, ushort Value)
            {
                // Forces a 16-bit input value at a byte offset; the handshake matches the other
                // methods, but the value field is only two bytes wide.
                lock (MemoryLock)
                {
                    if (false == hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (false == CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // The command code at +0 selects the word force; Index and ByteOffset
                        // follow at +8 and +12.
                        byte[] bReq = BitConverter.GetBytes((int)(0x77));
                        byte[] zero = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(zero, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        bReq = BitConverter.GetBytes(ByteOffset);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // GetBytes on a ushort yields two bytes, so only +16 and +17 are written
                        // and +18 and +19 keep the zero from the clear; for example 0xABCD is
                        // written as CD AB on a little-endian machine.
                        bReq = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(bReq, 0, bReq.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (false == hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // A new 4-byte buffer is required because bReq now holds only the two
                        // value bytes, and the status read needs four.
                        bReq = new Byte[4];
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(bReq, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        // The status is the only result of a force; no read-back of the forced
                        // value is done here.
                        return (ReturnCode)BitConverter.ToInt32(bReq, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
        }
        #endregion
    }
}
