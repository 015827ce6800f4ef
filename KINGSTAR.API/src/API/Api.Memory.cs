using System;
using System.IO;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api : IApi
    {
        /// <summary>
        /// Sends command 0x0001007D with this request layout: Index at 8, ObIndex at 12, ObSubIndex
        /// at 16, the CompleteAccess flag at 20, the length of Value at 24, and the bytes of Value
        /// from 84. The reply is decoded by KsCommandStatus starting at offset 28.
        /// </summary>
        public KsCommandStatus WriteAxisSdoObject(Int32 Index, Int32 ObIndex, Int32 ObSubIndex, Boolean CompleteAccess, Byte[] Value)
        {
            // Returns before touching shared memory unless SubsystemIsRunningInt reports a running
            // subsystem; a null Value is refused before any lock is taken.
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            if (Value == null)
                return new KsCommandStatus(KsError.errNullParameter);

            // The lock on CmdMemory orders threads of this process that share the block. CmdMutex
            // additionally guards the block for every holder of that mutex while a request is
            // built, sent and answered.
            lock (CmdMemory)
            {
                // Gives up after one second with errLinkBusy instead of blocking while another
                // command holds the block.
                if (!CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Zeroing all APISMemSize bytes first means any field this command does not
                    // write reads as zero on the other side, rather than as a leftover from the
                    // previous command.
                    Byte[] cmd = BitConverter.GetBytes((Int32)0x0001007D);
                    Byte[] zero = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zero, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Index);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(ObIndex);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(ObSubIndex);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    // The flag crosses the block as a four-byte Int32, 1 for true and 0 for false.
                    Int32 iValue = 0;
                    if (CompleteAccess)
                        iValue = 1;
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(iValue);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    // The length at 24 tells the receiver how many of the bytes from offset 84
                    // belong to Value. For example, a 4-byte Value writes 4 here and fills offsets
                    // 84 to 87.
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Value.Length);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(84, SeekOrigin.Begin);
                    CmdMemory.Write(Value, 0, Value.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The acknowledgement is reset before the request is raised, so an
                    // acknowledgement left over from an earlier command cannot satisfy the wait
                    // below.
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    // Waits up to ten seconds for the reply. On timeout the mutex is released so
                    // later commands are not locked out, and errTimeout is returned without
                    // reading the block.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status is built from the reply in the block, read from offset 28 on.
                    KsCommandStatus Status = new KsCommandStatus(CmdMemory, 28);

                    CmdMutex.ReleaseMutex();

                    return Status;
                }
                catch
                {
                    // Any exception while building or reading the block still releases the mutex,
                    // and the caller gets errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Hands out the KsMemory stream object itself with errNoError, without checking it. Its
        /// position is shared with the methods below, which seek before every access; a caller that
        /// locks on the returned object is ordered with them.
        /// </summary>
        public KsReturn<Stream> GetMemoryPointer()
        {
            return new KsReturn<Stream>(KsError.errNoError, KsMemory);
        }

        /// <summary>
        /// Sets or clears one bit by reading the target byte, changing it and writing it back.
        /// BitOffset may run past one byte: the byte index moves by whole groups of eight.
        /// </summary>
        public KsError WriteMemoryBit(Int32 Offset, Int32 BitOffset, Boolean Value)
        {
            // Lock cannot take a null object, so the stream is checked before locking and again
            // once the lock is held.
            if (KsMemory == null)
                return KsError.errWrongEnvironment;
            lock(KsMemory)
            {
                if (KsMemory == null)
                    return KsError.errWrongEnvironment;
                Byte[] D = new Byte[1];
                // Example: Offset 10 with BitOffset 13 gives byte 10 + 1 = 11 and bit 5. BitOffset
                // -3 gives floor(-0.375) = -1, so byte 9, and the line below maps the bit to 5.
                // Only the resulting byte index is checked against the memory size.
                Int32 IOffset = Offset + (Int32)Math.Floor((double)BitOffset / 8);
                if (IOffset < 0 || IOffset >= Local.Api.Api.KsMemorySize)
                    return KsError.errWrongParameter;
                KsMemory.Seek(IOffset, SeekOrigin.Begin);
                KsMemory.Read(D, 0, 1);
                // The C# remainder keeps the sign of the dividend, so the result is brought into
                // 0..7 here to match the rounded-down byte step above.
                Int32 iBitOffset = ((BitOffset % 8) + 8) % 8;
                // Setting ORs in the single bit; clearing ANDs with 255 minus that bit. For bit 5
                // the mask is 255 - 32 = 223, which keeps every other bit.
                if (Value == true)
                    D[0] |= (Byte)(1 << iBitOffset);
                else
                    D[0] &= (Byte)((255) - ((1 << iBitOffset)));
                // The read moved the position one byte on, so the stream is sought back to the
                // same byte before writing.
                KsMemory.Seek(IOffset, SeekOrigin.Begin);
                KsMemory.Write(D, 0, 1);
                return KsError.errNoError;
            }
        }

        /// <summary>
        /// Writes a single byte at Offset, which must lie in 0 to KsMemorySize - 1.
        /// </summary>
        public KsError WriteMemoryByte(Int32 Offset, Byte Value)
        {
            if (KsMemory == null)
                return KsError.errWrongEnvironment;
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return KsError.errWrongEnvironment;
                if (Offset < 0 || Offset >= Local.Api.Api.KsMemorySize)
                    return KsError.errWrongParameter;
                // The value is converted as a two-byte UInt16, but only the first byte of that
                // array is written.
                Byte[] D = BitConverter.GetBytes((UInt16)Value);
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Write(D, 0, sizeof(Byte));
                return KsError.errNoError;
            }
        }

        /// <summary>
        /// Writes two bytes from BitConverter, in this machine's byte order. The last byte must fit
        /// too: with a size of 100, Offset 98 is accepted and Offset 99 returns errWrongParameter.
        /// </summary>
        public KsError WriteMemoryWord(Int32 Offset, UInt16 Value)
        {
            if (KsMemory == null)
                return KsError.errWrongEnvironment;
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return KsError.errWrongEnvironment;
                if (Offset < 0 || (Offset + sizeof(UInt16) - 1) >= Local.Api.Api.KsMemorySize)
                    return KsError.errWrongParameter;
                Byte[] D = BitConverter.GetBytes(Value);
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Write(D, 0, sizeof(UInt16));
                return KsError.errNoError;
            }
        }

        /// <summary>
        /// Same pattern as WriteMemoryWord with four bytes, so the highest accepted Offset is
        /// KsMemorySize - 4.
        /// </summary>
        public KsError WriteMemoryDWord(Int32 Offset, UInt32 Value)
        {
            if (KsMemory == null)
                return KsError.errWrongEnvironment;
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return KsError.errWrongEnvironment;
                if (Offset < 0 || (Offset + sizeof(UInt32) - 1) >= Local.Api.Api.KsMemorySize)
                    return KsError.errWrongParameter;
                Byte[] D = BitConverter.GetBytes(Value);
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Write(D, 0, sizeof(UInt32));
                return KsError.errNoError;
            }
        }

        /// <summary>
        /// Same pattern with eight bytes, so the highest accepted Offset is KsMemorySize - 8.
        /// </summary>
        public KsError WriteMemoryLWord(Int32 Offset, UInt64 Value)
        {
            if (KsMemory == null)
                return KsError.errWrongEnvironment;
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return KsError.errWrongEnvironment;
                if (Offset < 0 || (Offset + sizeof(UInt64) - 1) >= Local.Api.Api.KsMemorySize)
                    return KsError.errWrongParameter;
                Byte[] D = BitConverter.GetBytes(Value);
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Write(D, 0, sizeof(UInt64));
                return KsError.errNoError;
            }
        }

        /// <summary>
        /// Reads one bit using the same byte and bit arithmetic as WriteMemoryBit, so a bit written
        /// there with a given Offset and BitOffset is read back here with the same pair.
        /// </summary>
        public KsReturn<Boolean> ReadMemoryBit(Int32 Offset, Int32 BitOffset)
        {
            if (KsMemory == null)
                return new KsReturn<Boolean>(KsError.errWrongEnvironment);
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return new KsReturn<Boolean>(KsError.errWrongEnvironment);
                Byte[] D = new Byte[1];
                Int32 IOffset = Offset + (Int32)Math.Floor((double)BitOffset / 8);
                if (IOffset < 0 || IOffset >= Local.Api.Api.KsMemorySize)
                    return new KsReturn<Boolean>(KsError.errWrongParameter);
                KsMemory.Seek(IOffset, SeekOrigin.Begin);
                KsMemory.Read(D, 0, 1);
                Int32 iBitOffset = ((BitOffset % 8) + 8) % 8;
                // Shifting the bit down to position 0 and masking with 1 isolates it. For byte
                // 0x20 and bit 5, the result is 1, which gives true.
                if(((D[0] >> iBitOffset) & 1) == 1)
                    return new KsReturn<Boolean>(KsError.errNoError, true);
                return new KsReturn<Boolean>(KsError.errNoError, false);
            }
        }

        /// <summary>
        /// Reads one byte. The buffer is eight bytes long, but only its first byte is filled and
        /// returned.
        /// </summary>
        public KsReturn<Byte> ReadMemoryByte(Int32 Offset)
        {
            if (KsMemory == null)
                return new KsReturn<Byte>(KsError.errWrongEnvironment);
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return new KsReturn<Byte>(KsError.errWrongEnvironment);
                if (Offset < 0 || Offset >= Local.Api.Api.KsMemorySize)
                    return new KsReturn<Byte>(KsError.errWrongParameter);
                Byte[] D = new Byte[sizeof(UInt64)];
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Read(D, 0, sizeof(Byte));
                return new KsReturn<Byte>(KsError.errNoError, D[0]);
            }
        }

        /// <summary>
        /// Reads two bytes into the front of an eight-byte buffer, and ToUInt16 uses only those
        /// two. The bounds rule matches WriteMemoryWord.
        /// </summary>
        public KsReturn<UInt16> ReadMemoryWord(Int32 Offset)
        {
            if (KsMemory == null)
                return new KsReturn<UInt16>(KsError.errWrongEnvironment);
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return new KsReturn<UInt16>(KsError.errWrongEnvironment);
                if (Offset < 0 || (Offset + sizeof(UInt16) - 1) >= Local.Api.Api.KsMemorySize)
                    return new KsReturn<UInt16>(KsError.errWrongParameter);
                Byte[] D = new Byte[sizeof(UInt64)];
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Read(D, 0, sizeof(UInt16));
                return new KsReturn<UInt16>(KsError.errNoError, BitConverter.ToUInt16(D, 0));
            }
        }

        /// <summary>
        /// Four-byte read with the same bounds rule as WriteMemoryDWord.
        /// </summary>
        public KsReturn<UInt32> ReadMemoryDWord(Int32 Offset)
        {
            if (KsMemory == null)
                return new KsReturn<UInt32>(KsError.errWrongEnvironment);
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return new KsReturn<UInt32>(KsError.errWrongEnvironment);
                if (Offset < 0 || (Offset + sizeof(UInt32) - 1) >= Local.Api.Api.KsMemorySize)
                    return new KsReturn<UInt32>(KsError.errWrongParameter);
                Byte[] D = new Byte[8];
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Read(D, 0, sizeof(UInt32));
                return new KsReturn<UInt32>(KsError.errNoError, BitConverter.ToUInt32(D, 0));
            }
        }

        /// <summary>
        /// Eight-byte read with the same bounds rule as WriteMemoryLWord.
        /// </summary>
        public KsReturn<UInt64> ReadMemoryLWord(Int32 Offset)
        {
            if (KsMemory == null)
                return new KsReturn<UInt64>(KsError.errWrongEnvironment);
            lock (KsMemory)
            {
                if (KsMemory == null)
                    return new KsReturn<UInt64>(KsError.errWrongEnvironment);
                if (Offset < 0 || (Offset + sizeof(UInt64) - 1) >= Local.Api.Api.KsMemorySize)
                    return new KsReturn<UInt64>(KsError.errWrongParameter);
                Byte[] D = new Byte[8];
                KsMemory.Seek(Offset, SeekOrigin.Begin);
                KsMemory.Read(D, 0, sizeof(Int64));
                return new KsReturn<UInt64>(KsError.errNoError, BitConverter.ToUInt64(D, 0));
            }
        }

        /// <summary>
        /// Sends command 0x00010080 with Category at 8, Severity at 12, the AppendValues flag at
        /// 16, and Value0, Value1, Value2 and Value3 as eight-byte fields at 20, 28, 36 and 44. The
        /// message text starts at 52. The reply status is read from offset 4.
        /// </summary>
        public KsError DebugMessage(Int32 Category, KsLogSeverity Severity, String Message, Boolean AppendValues, Int64 Value0 = 0, Int64 Value1 = 0, Double Value2 = 0, Double Value3 = 0)
        {
            Int32 Temp;
            if (SubsystemIsRunningInt(false).Value == false)
                return KsError.errSubsystemNotRunning;
            if (Message == null)
                return KsError.errNullParameter;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;
                try
                {
                    Byte[] cmd = BitConverter.GetBytes((Int32)0x00010080);
                    Byte[] zero = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zero, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Category);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes((Int32)Severity);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    // AppendValues is sent as an Int32, 1 or 0. The four values are written
                    // whatever the flag is, and the defaults send zeros.
                    Temp = 0;
                    if (AppendValues)
                        Temp = 1;
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Temp);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Value0);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(28, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Value1);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(36, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Value2);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(44, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Value3);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    // The message is UTF-16 and is cut to 128 bytes, which is 64 code units. A
                    // 100-character message keeps its first 64 characters; a shorter one ends at
                    // the zeroed bytes already in the block.
                    CmdMemory.Seek(52, SeekOrigin.Begin);
                    cmd = Encoding.Unicode.GetBytes(Message);
                    CmdMemory.Write(cmd, 0, Math.Min(cmd.Length, 128));

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // The reply status is read from offset 4 and returned as the KsError of this
                    // call.
                    cmd = new Byte[4];
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(cmd, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(cmd, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends command 0x00010081 with Category at 8 and the name at 12, cut to 64 bytes, which
        /// is 32 UTF-16 code units. A null Name throws in Encoding.GetBytes, and the catch turns
        /// that into errFailed.
        /// </summary>
        public KsError SetCategoryName(Int32 Category, String Name)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;
                try
                {
                    Byte[] cmd = BitConverter.GetBytes((Int32)0x00010081);
                    Byte[] zero = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zero, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Category);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    cmd = Encoding.Unicode.GetBytes(Name);
                    CmdMemory.Write(cmd, 0, Math.Min(cmd.Length, 64));

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    cmd = new Byte[4];
                    CmdMemory.Read(cmd, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return (KsError)BitConverter.ToInt32(cmd, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }

        /// <summary>
        /// Sends command 0x00010082 with Category at 8, then reads the name and the status from the
        /// reply. The name is returned together with the status, whatever that status is.
        /// </summary>
        public KsReturn<String> GetCategoryName(Int32 Category)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsReturn<String>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {

                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<String>(KsError.errLinkBusy);
                try
                {
                    Byte[] cmd = BitConverter.GetBytes((Int32)0x00010082);
                    Byte[] zero = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zero, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes(Category);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<String>(KsError.errTimeout);
                    }

                    // Decodes the 64-byte name field at 12 as UTF-16 and trims '\0' from both
                    // ends, so a short name padded with zeros comes back without padding.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    cmd = new Byte[64];
                    CmdMemory.Read(cmd, 0, 64);
                    String Result = new string(Encoding.Unicode.GetChars(cmd)).Trim('\0');

                    // The 64-byte buffer is reused: only its first four bytes are overwritten with
                    // the status from offset 4, and ToInt32 reads just those four.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(cmd, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return new KsReturn<String>((KsError)BitConverter.ToInt32(cmd, 0), Result);
                }
                catch(Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<String>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Registers a user variable on the real-time side. The name is cut to 128 bytes (64 UTF-16
        /// characters); the reply holds the new id at 8 and the variable's offset at 156. A null
        /// Name ends in errFailed through the catch. This protocol has only the root level: the parent
        /// slot at 160 stays zero, so Parent and FolderSize (IApi's folders) are not sent.
        /// </summary>
        public KsReturn<UserVariable> AddVariable(String Name, KsLogDataType Type, UserVariable Parent = null, long FolderSize = 0)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsReturn<UserVariable>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<UserVariable>(KsError.errLinkBusy);

                try
                {
                    // Sends command 0x00010083. The name goes at 16, the data type at 152 and a
                    // zero parent value at 160.
                    Byte[] cmd = BitConverter.GetBytes((Int32)0x00010083);
                    Byte[] zero = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zero, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    cmd = Encoding.Unicode.GetBytes(Name);
                    CmdMemory.Write(cmd, 0, Math.Min(cmd.Length, 128));

                    CmdMemory.Seek(152, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes((Int32)Type);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(160, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes((UInt64)0);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UserVariable>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    cmd = new Byte[4];
                    CmdMemory.Read(cmd, 0, 4);

                    // A nonzero status returns that error with no variable, and the id and offset
                    // fields are not read.
                    if (BitConverter.ToInt32(cmd, 0) != 0)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UserVariable>((KsError)BitConverter.ToInt32(cmd, 0));
                    }

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Byte[] rId = new Byte[8];
                    CmdMemory.Read(rId, 0, 8);

                    CmdMemory.Seek(156, SeekOrigin.Begin);
                    Byte[] rOffset = new Byte[4];
                    CmdMemory.Read(rOffset, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The returned variable carries the caller's full Name, not the possibly
                    // shortened copy sent in the block. Id and Offset come from the reply.
                    return new KsReturn<UserVariable>((KsError)BitConverter.ToInt32(cmd, 0), new UserVariable
                    {
                        Id = BitConverter.ToUInt64(rId, 0),
                        Name = Name,
                        Type = Type,
                        Offset = BitConverter.ToInt32(rOffset, 0),
                    });
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UserVariable>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Looks a variable up by name with command 0x00010084, using the same name slot at 16 and
        /// zero parent at 160 as AddVariable. Parent is not sent.
        /// </summary>
        public KsReturn<UserVariable> GetVariable(String Name, UserVariable Parent = null)
        {
            if (SubsystemIsRunningInt(false).Value == false)
                return new KsReturn<UserVariable>(KsError.errSubsystemNotRunning);

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<UserVariable>(KsError.errLinkBusy);

                try
                {
                    Byte[] cmd = BitConverter.GetBytes((Int32)0x00010084);
                    Byte[] zero = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zero, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    cmd = Encoding.Unicode.GetBytes(Name);
                    CmdMemory.Write(cmd, 0, Math.Min(cmd.Length, 128));

                    CmdMemory.Seek(160, SeekOrigin.Begin);
                    cmd = BitConverter.GetBytes((UInt64)0);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UserVariable>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    cmd = new Byte[4];
                    CmdMemory.Read(cmd, 0, 4);

                    KsError e = (KsError)BitConverter.ToInt32(cmd, 0);
                    if ((Int32)e != 0)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UserVariable>(e);
                    }

                    // The data type comes back in the reply at 152, the slot AddVariable uses for
                    // its request. The id is read from 8 and the offset from 156.
                    CmdMemory.Seek(152, SeekOrigin.Begin);
                    CmdMemory.Read(cmd, 0, 4);
                    KsLogDataType Type = (KsLogDataType)BitConverter.ToInt32(cmd, 0);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Byte[] rId = new Byte[8];
                    CmdMemory.Read(rId, 0, 8);

                    CmdMemory.Seek(156, SeekOrigin.Begin);
                    Byte[] rOffset = new Byte[4];
                    CmdMemory.Read(rOffset, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UserVariable>(e, new UserVariable
                    {
                        Id = BitConverter.ToUInt64(rId, 0),
                        Type = Type,
                        Name = Name,
                        Offset = BitConverter.ToInt32(rOffset, 0),
                    });
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UserVariable>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Variable is checked for null before the subsystem check, so a null argument returns
        /// errNullParameter even while the subsystem is stopped.
        /// </summary>
        public KsError RemoveVariable(UserVariable Variable)
        {
            if (Variable == null)
                return KsError.errNullParameter;
            if (SubsystemIsRunningInt(false).Value == false)
                return KsError.errSubsystemNotRunning;

            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;
                try
                {
                    Byte[] cmd = BitConverter.GetBytes((Int32)0x00010085);
                    Byte[] zero = new Byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(zero, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Only the variable's Id is sent, at offset 8; the name, type and offset held
                    // by the object play no part in removal.
                    cmd = BitConverter.GetBytes(Variable.Id);
                    CmdMemory.Write(cmd, 0, cmd.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    cmd = new Byte[4];
                    CmdMemory.Read(cmd, 0, 4);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The status read from offset 4 is returned after the mutex is released.
                    return (KsError)BitConverter.ToInt32(cmd, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
    }
}
