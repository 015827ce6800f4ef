/*
 * Reads an axis's output and input data and forces its input data, one bit, byte, word or double
 * word at a time, by exchanging a fixed-layout command block through the shared stream CmdMemory
 * with the code that answers CmdReqEvt. Every method takes the same path. It returns early when
 * the subsystem is not running, then takes the CmdMemory lock and then CmdMutex. It zeroes the
 * block and writes a command code at offset 0, the axis Index at 8, the bit or byte offset at 12
 * and, for forces, the value at 16, then resets CmdAckEvt and sets CmdReqEvt. After the
 * acknowledgement it reads the status word from offset 4 and, for reads, the value from offset 16,
 * and it releases CmdMutex on every exit taken after acquiring it.
 */
using System;
using System.IO;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api: IApi
    {
        /// <summary>
        /// Reads one bit of an axis's output data. The result carries the status word from offset 4
        /// as its error, and a value that is true only when the 4-byte slot at offset 16 holds
        /// exactly 1; a slot holding 0, 2 or any other number reads as false.
        /// </summary>
        public KsReturn<bool> ReadAxisOutputBit(int Index, int BitOffset)   
        {
            // Checked before any lock or mutex is taken, so a stopped subsystem costs no wait and
            // leaves CmdMemory untouched.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<bool>(KsError.errSubsystemNotRunning);
            // The lock keeps threads of this process from interleaving Seek, Write and Read calls
            // on the one stream; CmdMutex below must also be held for the whole exchange.
            lock (CmdMemory)
            {
                // Gives up after 1000 ms with errLinkBusy; nothing has been written and the mutex
                // is not held on this path, so there is nothing to release.
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<bool>(KsError.errLinkBusy);
                try
                {
                    // Command code for this request, written as a 4-byte value at offset 0. Each
                    // method in this part of Api sends its own code, 0x100A0 through 0x100AA, so a
                    // copied method must get a new code or it sends another method's request.
                    byte[] tempBuf = BitConverter.GetBytes(0x100A0);
                    byte[] buf = new byte[APISMemSize];
                    // Writing APISMemSize zero bytes first clears every field left by the previous
                    // command, so any slot this command does not set, such as offset 16 here,
                    // reaches the responder as zero.
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    // Index goes to offset 8 and BitOffset to offset 12, each as a 4-byte integer
                    // in BitConverter's byte order.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(BitOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The acknowledgement is reset before the request is raised. Swapping the two
                    // could wipe out a reply that arrives at once, and skipping the reset could
                    // let a leftover signal from an earlier exchange pass as this reply.
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    // Waits up to 10000 ms. On timeout the mutex is released and errTimeout
                    // returned with the block left as written; the next command clears it anyway.
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<bool>(KsError.errTimeout);
                    }
                    // tempBuf still holds the 4 bytes of BitOffset, so it is reused for the 4-byte
                    // value slot at offset 16, while the status word at offset 4 goes into its own
                    // buffer, buf1.
                    CmdMemory.Seek(16, SeekOrigin.Begin); CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] buf1 = new byte[4]; CmdMemory.Read(buf1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The status is cast to KsError unchanged, and the value is returned alongside
                    // it whatever the status, so callers should test the error before using the
                    // value. Example: a slot holding 1 gives true and a slot holding 0 gives
                    // false.
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(buf1, 0), BitConverter.ToInt32(tempBuf, 0) == 1);
                }
                catch
                {
                    // Any exception from the stream calls inside try lands here. The mutex is
                    // released so later calls do not keep failing with errLinkBusy, and the caller
                    // sees only errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same handshake as ReadAxisOutputBit, with command 0x100A1 and a byte offset at 12; only
        /// the decoding of the returned value differs.
        /// </summary>
        public KsReturn<byte> ReadAxisOutputByte(int Index, int ByteOffset)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<byte>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<byte>(KsError.errLinkBusy);
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A1);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(ByteOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<byte>(KsError.errTimeout);
                    }
                    // Reads back the same two slots as the bit read: the value at 16 into the
                    // reused 4-byte tempBuf and the status at 4 into buf1.
                    CmdMemory.Seek(16, SeekOrigin.Begin); CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] buf1 = new byte[4]; CmdMemory.Read(buf1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // Only the first byte of the 4-byte slot at offset 16 is returned. On a
                    // little-endian machine this is the low byte, so a slot holding 0x1234 yields
                    // 0x34.
                    return new KsReturn<byte>((KsError)BitConverter.ToInt32(buf1, 0), (byte)tempBuf[0]);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<byte>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Word read of output data, command 0x100A2; it matches the byte read except for how the
        /// slot at offset 16 is decoded.
        /// </summary>
        public KsReturn<ushort> ReadAxisOutputWord(int Index, int ByteOffset)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<ushort>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<ushort>(KsError.errLinkBusy);
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A2);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(ByteOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<ushort>(KsError.errTimeout);
                    }
                    CmdMemory.Seek(16, SeekOrigin.Begin); CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] buf1 = new byte[4]; CmdMemory.Read(buf1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // ToUInt16 takes the first two bytes of the slot, so a slot holding 0x00012345
                    // yields 0x2345 on a little-endian machine.
                    return new KsReturn<ushort>((KsError)BitConverter.ToInt32(buf1, 0), (ushort)BitConverter.ToUInt16(tempBuf, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<ushort>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Double-word read of output data, command 0x100A3; the whole 4-byte slot at offset 16
        /// becomes the value, so no bits are dropped.
        /// </summary>
        public KsReturn<uint> ReadAxisOutputDWord(int Index, int ByteOffset)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<uint>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<uint>(KsError.errLinkBusy);
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A3);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(ByteOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<uint>(KsError.errTimeout);
                    }
                    CmdMemory.Seek(16, SeekOrigin.Begin); CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] buf1 = new byte[4]; CmdMemory.Read(buf1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<uint>((KsError)BitConverter.ToInt32(buf1, 0), (uint)BitConverter.ToUInt32(tempBuf, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<uint>(KsError.errFailed);
                }
            }
        }

        /**----
		@fn ForceAxisInputBit
		@brief 임의의 restored axis의 입력값 지정
		@param Index : axis index
		@param BitOffset : Bit offset
		@param Value : value
		----*/
		public KsError ForceAxisInputBit(int Index, int BitOffset, bool Value)
        {
            // Forcing differs from the reads in two ways: the value is written to offset 16 before
            // the request is raised, and only the status at offset 4 comes back, returned as a
            // bare KsError. The local failures are errSubsystemNotRunning, errLinkBusy, errTimeout
            // and errFailed.
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A4);
                    byte[] buf = new byte[APISMemSize];
                    // The bool is sent as a 4-byte integer, 1 for true and 0 for false, the same
                    // encoding the bit reads compare against 1.
                    int val = 0; if (Value) val = 1;
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(BitOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(val); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // tempBuf holds the 4 bytes of val at this point, so it is large enough to
                    // take the status word directly.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(tempBuf, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /**----
		@fn ForceAxisInputByte
		@brief 임의의 restored axis의 입력값 지정
		@param Index : axis index
		@param ByteOffset : Byte offset
		@param Value : value
		----*/
		public KsError ForceAxisInputByte(int Index, int ByteOffset, byte Value)
        {
            // Byte force of input data, command 0x100A5, using the same exchange as
            // ForceAxisInputBit.
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A5);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(ByteOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The byte is widened to a short, so two bytes are written at offset 16. On a
                    // little-endian machine offset 16 gets Value and offset 17 gets zero, and the
                    // rest of the slot stays zero from the clearing write.
                    tempBuf = BitConverter.GetBytes((short)Value); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // After the short was written, tempBuf is only 2 bytes long. A 4-byte Read
                    // into it would throw and end in errFailed, so a fresh 4-byte buffer takes the
                    // status.
                    tempBuf = new byte[4];
                    CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(tempBuf, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /**----
		@fn ForceAxisInputWord
		@brief 임의의 restored axis의 입력값 지정
		@param Index : axis index
		@param ByteOffset : Byte offset
		@param Value : value
		----*/
		public KsError ForceAxisInputWord(int Index, int ByteOffset, ushort Value)
		{
            // Word force of input data, command 0x100A6; Value is written as its two ushort bytes
            // starting at offset 16.
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A6);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(ByteOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Value); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // As in the byte force, tempBuf now holds only the 2 bytes of the ushort, so a
                    // new 4-byte buffer takes the status.
                    tempBuf = new byte[4];
                    CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(tempBuf, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /**----
		@fn ForceAxisInputDWord
		@brief 임의의 restored axis의 입력값 지정
		@param Index : axis index
		@param ByteOffset : Byte offset
		@param Value : value
		----*/
		public KsError ForceAxisInputDWord(int Index, int ByteOffset, uint Value)
		{
            // Double-word force of input data, command 0x100A7; the uint fills the whole 4-byte
            // slot at offset 16.
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return KsError.errLinkBusy;
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A7);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(ByteOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Value); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }
                    // tempBuf is the 4-byte encoding of Value here, so unlike the byte and word
                    // forces it can be reused for the status read.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(tempBuf, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /**----
		@fn ReadAxisInputBit
		@brief 지정한 restored axis의 입력값 읽기
		@param Index : axis index
		@param BitOffset : Bit offset
		----*/
		public KsReturn<bool> ReadAxisInputBit(int Index, int BitOffset)
        {
            // Same exchange as ReadAxisOutputBit but with command 0x100A8 for the axis's input
            // data; the value is true only when the slot at offset 16 is exactly 1.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<bool>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<bool>(KsError.errLinkBusy);
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A8);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(BitOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<bool>(KsError.errTimeout);
                    }
                    CmdMemory.Seek(16, SeekOrigin.Begin); CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] buf1 = new byte[4]; CmdMemory.Read(buf1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // As with the output bit read, the status from buf1 and the decoded bit are
                    // returned together even when the status is an error.
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(buf1, 0), BitConverter.ToInt32(tempBuf, 0) == 1);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }

        /**----
		@fn ReadAxisInputByte
		@brief 지정한 restored axis의 입력값 읽기
		@param Index : axis index
		@param ByteOffset : Byte offset
		----*/
		public KsReturn<byte> ReadAxisInputByte(int Index, int ByteOffset)
		{
            // Byte read of input data, command 0x100A9, returning the first byte of the slot at
            // offset 16 as ReadAxisOutputByte does.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<byte>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<byte>(KsError.errLinkBusy);
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100A9);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(ByteOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<byte>(KsError.errTimeout);
                    }
                    CmdMemory.Seek(16, SeekOrigin.Begin); CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] buf1 = new byte[4]; CmdMemory.Read(buf1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<byte>((KsError)BitConverter.ToInt32(buf1, 0), (byte)tempBuf[0]);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<byte>(KsError.errFailed);
                }
            }
        }

        /**----
		@fn ReadAxisInputWord
		@brief 지정한 restored axis의 입력값 읽기
		@param Index : axis index
		@param ByteOffset : Byte offset
		----*/
		public KsReturn<ushort> ReadAxisInputWord(int Index, int ByteOffset)
		{
            // Word read of input data, command 0x100AA; the value is the first two bytes of the
            // slot at offset 16 taken as a ushort.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<ushort>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (CmdMutex.WaitOne(1000) == false)
                    return new KsReturn<ushort>(KsError.errLinkBusy);
                try
                {
                    byte[] tempBuf = BitConverter.GetBytes(0x100AA);
                    byte[] buf = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(buf, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(Index); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    tempBuf = BitConverter.GetBytes(ByteOffset); CmdMemory.Write(tempBuf, 0, tempBuf.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (CmdAckEvt.WaitOne(10000) == false)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<ushort>(KsError.errTimeout);
                    }
                    CmdMemory.Seek(16, SeekOrigin.Begin); CmdMemory.Read(tempBuf, 0, 4);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] buf1 = new byte[4]; CmdMemory.Read(buf1, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The status from offset 4 and the value are returned together even when the
                    // status is an error; a timeout or exception instead returns only the error,
                    // with the value left at its default.
                    return new KsReturn<ushort>((KsError)BitConverter.ToInt32(buf1, 0), (ushort)BitConverter.ToUInt16(tempBuf, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<ushort>(KsError.errFailed);
                }
            }
        }
    }
}
