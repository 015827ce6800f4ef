/*
 * Reads input bytes, words and double words, reads axis details, status word and actual position,
 * and reads or writes an axis alias, by exchanging fixed-layout commands with another party
 * through the shared stream CmdMemory. Each method runs the same handshake: check
 * SubsystemIsRunningInt, take the CmdMemory lock and then CmdMutex, zero APISMemSize bytes, write
 * the command code at offset 0 and arguments from offset 8, set CmdReqEvt, wait up to 10 s for
 * CmdAckEvt, then read the reply. The status code comes back at offset 4 and values at offset 12,
 * 16 or higher. Once CmdMutex is taken, each exit path releases it, and a new method must do the
 * same.
 */
using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System.Text;
using System.IO;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal, IAction, IDisposable
    {
        /// <summary>
        /// Sends fctReadInputByte with Index at offset 8 and ByteOffset at offset 12. The reply
        /// holds the status at offset 4 and the value in a 4-byte slot at offset 16, of which only
        /// the first byte is returned.
        /// </summary>
        public KsReturn<byte> ReadInputByte(Int32 Index, Int32 ByteOffset)
        {
            // Refuses at once when the subsystem is not running, before any lock or memory access,
            // so nothing is written for a stopped subsystem.
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<byte>(KsError.errSubsystemNotRunning);
            // The lock on CmdMemory orders the threads of this object. CmdMutex is a second gate
            // with a 1 s limit, and failing to get it returns errLinkBusy without writing
            // anything.
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<byte>(KsError.errLinkBusy);
                try
                {
                    // The KsFunctions value is written as a 4-byte integer at offset 0 and names
                    // the operation for the other side.
                    Int32 Command = (Int32)KsFunctions.fctReadInputByte;
                    byte[] MemCmdValue = BitConverter.GetBytes(Command);
                    // The whole command area is zeroed first. Fields the other side does not fill
                    // then read as zero, and no argument or result from an earlier command carries
                    // into this one.
                    byte[] BlankArray = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(BlankArray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    // Offset 8 holds the first argument (Index) and offset 12 the second. Offsets
                    // 4 to 7 stay zero until the other side writes the status there.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Index);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    // Each read and write seeks to its own offset first, so resetting to 0 only
                    // sets where the stream position is left.
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // A zero-timeout wait takes any ack still signalled from an earlier exchange
                    // (where the event resets on a successful wait). The 10 s wait after raising
                    // CmdReqEvt is then answered by this request.
                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    bool WaitResult = CmdAckEvt.WaitOne(10000);

                    // The return skips the release at the end of the try, so the mutex is released
                    // here on timeout. The lock is freed by leaving the lock block, and no partial
                    // value is returned.
                    if (!WaitResult)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<byte>(KsError.errTimeout);
                    }

                    // MemCmdValue is the 4-byte array from BitConverter.GetBytes, so it can be
                    // reused to hold the 4-byte result slot at offset 16.
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] ReturnValue = new byte[sizeof(Int32)];
                    CmdMemory.Read(ReturnValue, 0, sizeof(Int32));

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The status from offset 4 is passed on as reported, and the value is attached
                    // whatever that status is. For example, with bytes 34 12 00 00 at offset 16 on
                    // a little-endian machine, this returns 0x34.
                    return new KsReturn<byte>((KsError)BitConverter.ToInt32(ReturnValue, 0), MemCmdValue[0]);
                }
                catch
                {
                    // Any exception during the exchange, including stream errors, releases the
                    // mutex and reports errFailed. The exception itself is dropped.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<byte>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Same exchange as ReadInputByte but with fctReadInputWord. The slot at offset 16 is still
        /// read as four bytes, and only the first two are converted.
        /// </summary>
        public KsReturn<UInt16> ReadInputWord(Int32 Index, Int32 ByteOffset)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<UInt16>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<UInt16>(KsError.errLinkBusy);
                try
                {
                    Int32 Command = (Int32)KsFunctions.fctReadInputWord;
                    byte[] MemCmdValue = BitConverter.GetBytes(Command);
                    byte[] BlankArray = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(BlankArray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Index);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    bool WaitResult = CmdAckEvt.WaitOne(10000);

                    if (!WaitResult)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt16>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] ReturnValue = new byte[sizeof(Int32)];
                    CmdMemory.Read(ReturnValue, 0, sizeof(Int32));

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // With bytes 34 12 00 00 at offset 16 on a little-endian machine, the value is
                    // 0x1234 and the upper two bytes are ignored.
                    return new KsReturn<UInt16>((KsError)BitConverter.ToInt32(ReturnValue, 0), BitConverter.ToUInt16(MemCmdValue, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt16>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Same exchange as ReadInputByte but with fctReadInputDWord. All four bytes of the slot at
        /// offset 16 form the value.
        /// </summary>
        public KsReturn<UInt32> ReadInputDWord(Int32 Index, Int32 ByteOffset)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<UInt32>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<UInt32>(KsError.errLinkBusy);
                try
                {
                    Int32 Command = (Int32)KsFunctions.fctReadInputDWord;
                    byte[] MemCmdValue = BitConverter.GetBytes(Command);
                    byte[] BlankArray = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(BlankArray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Index);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(ByteOffset);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    bool WaitResult = CmdAckEvt.WaitOne(10000);

                    if (!WaitResult)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt32>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] ReturnValue = new byte[sizeof(Int32)];
                    CmdMemory.Read(ReturnValue, 0, sizeof(Int32));

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt32>((KsError)BitConverter.ToInt32(ReturnValue, 0), BitConverter.ToUInt32(MemCmdValue, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt32>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends fctGetAxisByIndex with only Index at offset 8, then rebuilds an AxisDetails from
        /// the reply. The reply carries slave identity and state from offset 24 to 141, the
        /// resolution at 12, bit masks of configured input and output objects at 16 and 20, and the
        /// status code at 4.
        /// </summary>
        public KsReturn<AxisDetails> GetAxisByIndex(Int32 Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<AxisDetails>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<AxisDetails>(KsError.errLinkBusy);
                try
                {
                    Int32 Command = (Int32)KsFunctions.fctGetAxisByIndex;

                    byte[] MemCmdValue = BitConverter.GetBytes(Command);
                    byte[] BlankArray = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(BlankArray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Index);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    bool WaitResult = CmdAckEvt.WaitOne(10000);

                    if (!WaitResult)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<AxisDetails>(KsError.errTimeout);
                    }

                    // A 64-byte buffer replaces the 4-byte one because the name field is 64 bytes.
                    // Later 2- and 4-byte reads reuse it and convert only from index 0, so
                    // leftover bytes past each read length do not affect the result.
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    MemCmdValue = new byte[64];
                    AxisDetails A = new AxisDetails();
                    A.Status = new SlaveStatus();
                    CmdMemory.Read(MemCmdValue, 0, 64);
                    // The 64 bytes are decoded as ASCII, and zero bytes at both ends are trimmed.
                    // This removes the padding zeros after a name shorter than 64 bytes.
                    A.Status.Name = new string(Encoding.ASCII.GetChars(MemCmdValue)).Trim('\0');
                    CmdMemory.Seek(88, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    A.Status.VendorId = BitConverter.ToUInt32(MemCmdValue, 0);
                    CmdMemory.Seek(92, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    A.Status.ProductCode = BitConverter.ToUInt32(MemCmdValue, 0);
                    CmdMemory.Seek(96, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    A.Status.RevisionNumber = BitConverter.ToUInt32(MemCmdValue, 0);
                    CmdMemory.Seek(100, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    A.Status.SerialNumber = BitConverter.ToUInt32(MemCmdValue, 0);
                    CmdMemory.Seek(104, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    A.Status.SlaveId = BitConverter.ToInt32(MemCmdValue, 0);
                    CmdMemory.Seek(108, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    A.Status.SlotId = BitConverter.ToInt32(MemCmdValue, 0);

                    // The 2-byte fields at 112, 114 and 116 are packed. Bytes 118 and 119 are not
                    // read, and State resumes at offset 120.
                    CmdMemory.Seek(112, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt16));

                    A.Status.PhysAddress = BitConverter.ToUInt16(MemCmdValue, 0);
                    CmdMemory.Seek(114, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt16));

                    A.Status.AliasAddress = BitConverter.ToUInt16(MemCmdValue, 0);
                    CmdMemory.Seek(116, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt16));

                    A.Status.ExplicitId = BitConverter.ToUInt16(MemCmdValue, 0);
                    CmdMemory.Seek(120, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    // The raw integer is cast to EthercatState without a range check, so an
                    // unknown code becomes an unnamed enum value rather than an error.
                    A.Status.State = (EthercatState)BitConverter.ToInt32(MemCmdValue, 0);
                    CmdMemory.Seek(124, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    A.Status.RequestedState = (EthercatState)BitConverter.ToInt32(MemCmdValue, 0);
                    CmdMemory.Seek(128, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    A.Status.InputLength = BitConverter.ToUInt32(MemCmdValue, 0);
                    CmdMemory.Seek(132, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    A.Status.OutputLength = BitConverter.ToUInt32(MemCmdValue, 0);
                    CmdMemory.Seek(136, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    A.Status.CycleTime = BitConverter.ToUInt32(MemCmdValue, 0);
                    CmdMemory.Seek(140, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt16));

                    A.Status.VariableIndexOffset = BitConverter.ToUInt16(MemCmdValue, 0);
                    // The fields before the name are read last. Resolution comes from offset 12,
                    // the slot that carries the second argument in the other commands here.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    A.Resolution = BitConverter.ToInt32(MemCmdValue, 0);
                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    UInt32 ConfigValue = BitConverter.ToUInt32(MemCmdValue, 0);

                    // Each bit of the input mask turns on one flag, and flags whose bit is clear
                    // keep whatever new AxisDetails() gave them. For example, a mask of 10 (binary
                    // 1010) sets ActualPosition and ActualVelocity only. Bits above 128 are
                    // ignored.
                    if ((ConfigValue & 1u) == 1u)
                        A.StatusWord = true;
                    if ((ConfigValue & 2u) == 2u)
                        A.ActualPosition = true;
                    if ((ConfigValue & 4u) == 4u)
                        A.SecondEncoder = true;
                    if ((ConfigValue & 8u) == 8u)
                        A.ActualVelocity = true;
                    if ((ConfigValue & 16u) == 16u)
                        A.ActualTorque = true;
                    if ((ConfigValue & 32u) == 32u)
                        A.TouchProbeStatus = true;
                    if ((ConfigValue & 64u) == 64u)
                        A.MopDisplay = true;
                    if ((ConfigValue & 128u) == 128u)
                        A.AxisInputs = true;

                    // The output mask at offset 20 uses the same bit positions for the output
                    // objects. For example, a mask of 3 sets ControlWord and TargetPosition.
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(UInt32));

                    ConfigValue = BitConverter.ToUInt32(MemCmdValue, 0);

                    if ((ConfigValue & 1u) == 1u)
                        A.ControlWord = true;
                    if ((ConfigValue & 2u) == 2u)
                        A.TargetPosition = true;
                    if ((ConfigValue & 4u) == 4u)
                        A.TargetVelocity = true;
                    if ((ConfigValue & 8u) == 8u)
                        A.TargetTorque = true;
                    if ((ConfigValue & 16u) == 16u)
                        A.TorqueOffset = true;
                    if ((ConfigValue & 32u) == 32u)
                        A.TouchProbeControl = true;
                    if ((ConfigValue & 64u) == 64u)
                        A.Mop = true;
                    if ((ConfigValue & 128u) == 128u)
                        A.AxisOutputs = true;

                    // The status code is read last and does not stop the fields above from being
                    // filled. A caller should check it before relying on the returned details.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<AxisDetails>((KsError)BitConverter.ToInt32(MemCmdValue, 0), A);
                }
                catch (Exception E)
                {
                    // Unlike the other methods here, this one writes the exception message and
                    // stack trace to the console before returning errFailed.
                    Console.WriteLine(E.Message);
                    Console.WriteLine(E.StackTrace);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<AxisDetails>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// Sends fctReadAxisAlias with Index at offset 8. The alias comes back at offset 12, which
        /// was zero in the request, and the status at offset 4.
        /// </summary>
        public KsReturn<Int32> ReadAxisAlias(Int32 Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<int>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<Int32>(KsError.errLinkBusy);
                try
                {
                    Int32 Command = (Int32)KsFunctions.fctReadAxisAlias;
                    byte[] MemCmdValue = BitConverter.GetBytes(Command);
                    byte[] BlankArray = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(BlankArray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Index);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    bool WaitResult = CmdAckEvt.WaitOne(10000);

                    if (!WaitResult)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int32>(KsError.errTimeout);
                    }

                    // Both values come from the same acknowledged reply, so reading the result
                    // slot before the status does not change either one.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] ReturnValue = new byte[sizeof(Int32)];
                    CmdMemory.Read(ReturnValue, 0, sizeof(Int32));

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int32>((KsError)BitConverter.ToInt32(ReturnValue, 0), BitConverter.ToInt32(MemCmdValue, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int32>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends fctWriteAxisAlias with Index at offset 8 and Alias at offset 12. Only the status
        /// code at offset 4 is read back, so the call does not confirm the stored alias.
        /// </summary>
        public KsError WriteAxisAlias(Int32 Index, Int32 Alias)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;
                try
                {
                    Int32 Command = (Int32)KsFunctions.fctWriteAxisAlias;
                    byte[] MemCmdValue = BitConverter.GetBytes(Command);
                    byte[] BlankArray = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(BlankArray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Index);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Alias);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    bool WaitResult = CmdAckEvt.WaitOne(10000);

                    if (!WaitResult)
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The status written by the other side is returned as the KsError unchanged,
                    // with no mapping.
                    return (KsError)BitConverter.ToInt32(MemCmdValue, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// Sends fctReadAxisStatusWord with Index. The reply at offset 12 is read as four bytes,
        /// and only the first two become the status word.
        /// </summary>
        public KsReturn<UInt16> ReadAxisStatusWord(Int32 Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<UInt16>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<UInt16>(KsError.errLinkBusy);
                try
                {
                    Int32 Command = (Int32)KsFunctions.fctReadAxisStatusWord;
                    byte[] MemCmdValue = BitConverter.GetBytes(Command);
                    byte[] BlankArray = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(BlankArray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Index);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    bool WaitResult = CmdAckEvt.WaitOne(10000);

                    if (!WaitResult)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt16>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] ReturnValue = new byte[sizeof(Int32)];
                    CmdMemory.Read(ReturnValue, 0, sizeof(Int32));

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt16>((KsError)BitConverter.ToInt32(ReturnValue, 0), BitConverter.ToUInt16(MemCmdValue, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends fctReadAxisActualPosition with Index. The signed 32-bit position comes back at
        /// offset 12 and the status at offset 4.
        /// </summary>
        public KsReturn<Int32> ReadAxisActualPosition(Int32 Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return new KsReturn<Int32>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                    return new KsReturn<Int32>(KsError.errLinkBusy);
                try
                {
                    Int32 Command = (Int32)KsFunctions.fctReadAxisActualPosition;
                    byte[] MemCmdValue = BitConverter.GetBytes(Command);
                    byte[] BlankArray = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(BlankArray, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);
                    
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    MemCmdValue = BitConverter.GetBytes(Index);
                    CmdMemory.Write(MemCmdValue, 0, MemCmdValue.Length);

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    bool WaitResult = CmdAckEvt.WaitOne(10000);

                    if (!WaitResult)
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int32>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(MemCmdValue, 0, sizeof(Int32));

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] ReturnValue = new byte[sizeof(Int32)];
                    CmdMemory.Read(ReturnValue, 0, sizeof(Int32));

                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdMutex.ReleaseMutex();
                    // The position is converted as a signed Int32, so a negative position is kept
                    // as read rather than wrapped to a large unsigned number.
                    return new KsReturn<Int32>((KsError)BitConverter.ToInt32(ReturnValue, 0), BitConverter.ToInt32(MemCmdValue, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int32>(KsError.errFailed);
                }
            }
        }

    }
}
