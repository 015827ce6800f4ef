/*
 * Sends process-image I/O commands through a shared command block, CmdMemory, and returns the
 * status that the command handler puts back. The commands write, read or force a bit, byte, word
 * or dword at an index and offset. Every method runs the same exchange: check the subsystem is
 * running, take the CmdMemory lock and then CmdMutex, zero the block, write a 4-byte function code
 * at offset 0 and 4-byte parameters at offsets 8, 12 and 16, then set CmdReqEvt and wait for
 * CmdAckEvt. After the acknowledgement, the status is read as an Int32 at offset 4, and read
 * commands also take their value from offset 16. CmdMutex is released on each return path after it
 * was acquired, and the stream is left positioned at offset 0.
 */
using System;
using System.Text;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base;
using RennoLix.RTX64.RTAPI.Threading;
using System.ServiceModel;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.IO;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal, IAction, IDisposable
    {
        /// <summary>
        /// Writes Value to four bytes at offset 16, after Index at 8 and ByteOffset at 12. The
        /// result is the handler's status from offset 4. The exchange itself can also end in
        /// errSubsystemNotRunning, errLinkBusy, errTimeout or errFailed.
        /// </summary>
        public KsError WriteOutputDWord(Int32 Index, Int32 ByteOffset, UInt32 Value)
        {
            // Checked before any lock is taken, so a stopped subsystem returns at once without
            // touching the shared block or the mutex.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            // The monitor lock serialises threads of this process on CmdMemory, and CmdMutex is
            // taken inside it. Every method here uses the same lock-then-mutex order.
            lock (CmdMemory)
            {

                // Waits at most 1000 ms. On failure nothing has been written yet, and leaving the
                // lock block releases the monitor.
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // The function code is converted as an Int32 in machine byte order, so it
                    // occupies exactly the four bytes at offset 0.
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctWriteOutputDWord);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // Zeroing all APISMemSize bytes stops parameters from an earlier command, such
                    // as a value left at offset 16, from reaching a command that writes fewer
                    // fields.
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // Offset 4 is skipped and stays zero from the clear; it is the slot read back
                    // as the status once the handler acknowledges.
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // A UInt32 converts to exactly four bytes, filling offsets 16 to 19; for
                    // example, 0x11223344 is stored as 44 33 22 11 on a little-endian host.
                    Interface = BitConverter.GetBytes(Value);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    // The stream is rewound so the handler and the next caller both start from
                    // offset 0.
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // This zero-timeout wait never blocks. For an auto-reset event, it consumes an
                    // acknowledgement left set by an earlier exchange, so the wait after the
                    // request only returns for this command.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // Gives the handler up to 10000 ms. On timeout the mutex is released before
                    // returning, so later calls can still acquire it.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Interface still holds the four bytes of Value, so it is reused as the buffer
                    // for the 4-byte status at offset 4.
                    CmdMemory.Read(Interface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The mutex is released only after both reads, so no other exchange can clear
                    // the block while the status is still being taken.
                    CmdMutex.ReleaseMutex();

                    // Cast to error
                    return (KsError)BitConverter.ToInt32(Interface, 0);
                }
                catch
                {
                    // Any exception while the mutex is held becomes errFailed, and the mutex is
                    // released first.
                    CmdMutex.ReleaseMutex();

                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends Index at 8 and BitOffset at 12 with the read-output-bit function code. It returns
        /// the status from offset 4 and the bit from offset 16 together in one KsReturn.
        /// </summary>
        public KsReturn<Boolean> ReadOutputBit(Int32 Index, Int32 BitOffset)
        {

            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<bool>(KsError.errSubsystemNotRunning);
            }

            lock (CmdMemory)
            {

                // Same 1000 ms limit as the write methods; a busy mutex yields errLinkBusy with no
                // value.
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<bool>(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctReadOutputBit);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(BitOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // As in the write methods, a stale acknowledgement is consumed before the
                    // request is raised.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<bool>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // The value is read before the status. Interface is four bytes long here, left
                    // over from BitOffset, so it can hold the Int32 at offset 16.
                    CmdMemory.Read(Interface, 0, 4);

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // A separate array keeps the status read from overwriting the value already in
                    // Interface.
                    Byte[] rInterface = new Byte[4];
                    CmdMemory.Read(rInterface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // The bit is true only when the Int32 at offset 16 equals 1: 1 gives true,
                    // while 0 or 2 gives false. The value is decoded even when the status reports
                    // an error.
                    CmdMutex.ReleaseMutex();

                    // Cast to return bool
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(rInterface, 0), (BitConverter.ToInt32(Interface, 0) == 1));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same exchange as ReadOutputBit with the read-output-byte function code; ByteOffset goes
        /// to offset 12 and the result comes from offset 16.
        /// </summary>
        public KsReturn<Byte> ReadOutputByte(Int32 Index, Int32 ByteOffset)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<byte>(KsError.errSubsystemNotRunning);
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<byte>(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctReadOutputByte);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<byte>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // All four bytes at offset 16 are read, but only the first is returned. On a
                    // little-endian host that is the low byte, so an Int32 of 0x000000AB yields
                    // 0xAB.
                    CmdMemory.Read(Interface, 0, 4);

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    Byte[] rInterface = new Byte[4];
                    CmdMemory.Read(rInterface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Releasing before building the result keeps the mutex hold as short as the
                    // shared-memory access.
                    CmdMutex.ReleaseMutex();

                    // Cast to byte
                    return new KsReturn<Byte>((KsError)BitConverter.ToInt32(rInterface, 0), Interface[0]);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<byte>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same exchange as ReadOutputByte with the read-output-word function code, returning
        /// sixteen bits from offset 16.
        /// </summary>
        public KsReturn<UInt16> ReadOutputWord(Int32 Index, Int32 ByteOffset)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UInt16>(KsError.errSubsystemNotRunning);
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<UInt16>(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctReadOutputWord);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<ushort>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // ToUInt16 below uses only the first two of these four bytes; for example,
                    // bytes 34 12 00 00 give 0x1234, and the upper two are ignored.
                    CmdMemory.Read(Interface, 0, 4);

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    Byte[] rInterface = new Byte[4];
                    CmdMemory.Read(rInterface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // Cast to UInt16
                    return new KsReturn<UInt16>((KsError)BitConverter.ToInt32(rInterface, 0), BitConverter.ToUInt16(Interface, 0));
                }
                catch
                {
                    // The catch only runs after CmdMutex.WaitOne succeeded, so the mutex is held
                    // when it is released here.
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<UInt16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Same exchange as ReadOutputWord with the read-output-dword function code, returning all
        /// 32 bits at offset 16.
        /// </summary>
        public KsReturn<UInt32> ReadOutputDWord(Int32 Index, Int32 ByteOffset)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UInt32>(KsError.errSubsystemNotRunning);
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<UInt32>(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctReadOutputDWord);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt32>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // All four bytes form the result, read as unsigned; FF FF FF FF gives
                    // 4294967295 rather than the -1 an Int32 read would give.
                    CmdMemory.Read(Interface, 0, 4);

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    Byte[] rInterface = new Byte[4];
                    CmdMemory.Read(rInterface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // Cast to UInt32
                    return new KsReturn<UInt32>((KsError)BitConverter.ToInt32(rInterface, 0), BitConverter.ToUInt32(Interface, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<UInt32>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends Index, BitOffset and the bit as an Int32 at offset 16 with the force-input-bit
        /// function code, and returns only the status from offset 4.
        /// </summary>
        public KsError ForceInputBit(Int32 Index, Int32 BitOffset, Boolean Value)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctForceInputBit);
                    Byte[] FillBuffer = new Byte[APISMemSize];
                    // The bool becomes an Int32 of 1 or 0, so it fills the same four-byte slot at
                    // offset 16 that the bit reads compare with 1.
                    Int32 IValue = 0;

                    if (Value)
                    {
                        IValue = 1;
                    }
                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(BitOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // IValue converts to four bytes, so Interface is four bytes long again when it
                    // receives the status below.
                    Interface = BitConverter.GetBytes(IValue);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // Zero-timeout wait that clears a leftover acknowledgement before the request,
                    // as in the other methods.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Reuses the four-byte Interface array for the status, which is safe because
                    // the last conversion was an Int32.
                    CmdMemory.Read(Interface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // Cast to error
                    return (KsError)BitConverter.ToInt32(Interface, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends Index at 8, ByteOffset at 12 and Value at 16 with the force-input-byte function
        /// code; the result is only the status.
        /// </summary>
        public KsError ForceInputByte(Int32 Index, Int32 ByteOffset, Byte Value)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctForceInputByte);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // BitConverter has no Byte overload, so overload resolution picks
                    // GetBytes(Int16) and two bytes are written. Value 0xAB becomes AB 00 at
                    // offsets 16 and 17 on a little-endian host, with 18 and 19 still zero from
                    // the clear.
                    Interface = BitConverter.GetBytes(Value);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Interface is only two bytes long at this point, and reading four bytes into
                    // it would throw, so a new four-byte array takes the status.
                    Byte[] rInterface = new Byte[4];
                    CmdMemory.Read(rInterface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // Cast to error
                    return (KsError)BitConverter.ToInt32(rInterface, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Same exchange as ForceInputByte with the force-input-word function code and a
        /// sixteen-bit Value at offset 16.
        /// </summary>
        public KsError ForceInputWord(Int32 Index, Int32 ByteOffset, UInt16 Value)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctForceInputWord);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // A UInt16 converts to two bytes at offsets 16 and 17. Because the clear keeps
                    // 18 and 19 at zero, the four bytes at offset 16 read as the zero-extended
                    // value; for example, 0x1234 becomes 0x00001234.
                    Interface = BitConverter.GetBytes(Value);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Interface holds only the two bytes of Value here, so the status needs its
                    // own four-byte array.
                    Byte[] rInterface = new Byte[4];
                    CmdMemory.Read(rInterface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // Cast to error
                    return (KsError)BitConverter.ToInt32(rInterface, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Same exchange as ForceInputWord with the force-input-dword function code and a full
        /// 32-bit Value at offset 16.
        /// </summary>
        public KsError ForceInputDWord(Int32 Index, Int32 ByteOffset, UInt32 Value)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctForceInputDWord);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Value);
                    // A UInt32 converts to four bytes, so offsets 16 to 19 all come from Value and
                    // none rely on the clear.
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    // Interface is four bytes long after the UInt32 conversion, so it can hold the
                    // status without a separate array.
                    CmdMemory.Read(Interface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();

                    // Cast to error
                    return (KsError)BitConverter.ToInt32(Interface, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();

                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Mirrors ReadOutputBit with the read-input-bit function code: Index at 8 and BitOffset at
        /// 12 go out, and the status from 4 and the bit from 16 come back.
        /// </summary>
        public KsReturn<Boolean> ReadInputBit(Int32 Index, Int32 BitOffset)
        {

            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<bool>(KsError.errSubsystemNotRunning);
            }

            lock (CmdMemory)
            {

                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<bool>(KsError.errLinkBusy);
                }

                try
                {
                    Byte[] Interface = BitConverter.GetBytes((int)KsFunctions.fctReadInputBit);
                    Byte[] FillBuffer = new Byte[APISMemSize];

                    // Clear the buffer
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(FillBuffer, 0, APISMemSize);

                    // Write the function code
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    CmdMemory.Write(Interface, 0, Interface.Length);

                    // Write the params
                    CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    Interface = BitConverter.GetBytes(BitOffset);
                    CmdMemory.Write(Interface, 0, Interface.Length);
                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // A handler that does not acknowledge within 10000 ms yields errTimeout with
                    // no bit value.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        // The command thread must be busy
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<bool>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    // Reads the value slot first into the four-byte Interface, then reads the
                    // status into its own array.
                    CmdMemory.Read(Interface, 0, 4);

                    CmdMemory.Seek(4, System.IO.SeekOrigin.Begin);
                    Byte[] rInterface = new Byte[4];
                    CmdMemory.Read(rInterface, 0, 4);

                    CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);

                    // After this release, the next exchange may clear the block, so both results
                    // are already copied into local arrays.
                    CmdMutex.ReleaseMutex();

                    // Cast to return bool
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(rInterface, 0), (BitConverter.ToInt32(Interface, 0) == 1));
                }
                catch
                {
                    // Any exception after the mutex was taken is reported as errFailed with no bit
                    // value.
                    CmdMutex.ReleaseMutex();

                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }
    }
}
