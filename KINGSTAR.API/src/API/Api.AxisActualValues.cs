/*
 * Reads an axis's description, alias and live feedback values, and writes its alias, by exchanging
 * fixed-layout commands with another party through the shared memory stream CmdMemory. Every
 * method follows one handshake: check SubsystemIsRunningInt, take the in-process lock on CmdMemory
 * and then CmdMutex, zero the region, write a function code at offset 0 and the axis index at
 * offset 8, reset CmdAckEvt, set CmdReqEvt, and wait up to ten seconds for the acknowledgement.
 * The status code is read back from offset 4, and single-value reads take their value from offset
 * 12, before CmdMutex is released. Failures before a reply map to errSubsystemNotRunning,
 * errLinkBusy, errTimeout or errFailed.
 */
using System;
using System.IO;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Api : IApi
    {
        /// <summary>
        /// Returns the full description of the axis at Index: its slave status block, its
        /// resolution and which process-data items are mapped. The AxisDetails comes back with
        /// whatever status code the other side wrote at offset 4, so a caller must check that code
        /// before trusting the fields. Only the early-exit paths return no details.
        /// </summary>
        public KsReturn<AxisDetails> GetAxisByIndex(int Index)
        {
            // Checked before any locking, so a stopped subsystem fails fast without touching the
            // shared memory or its mutex.
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<AxisDetails>(KsError.errSubsystemNotRunning);
            // The monitor serializes threads of this process, and CmdMutex is taken inside it.
            // Every method here takes them in the same order: lock first, then mutex.
            lock (CmdMemory)
            {
                // Gives up after one second and returns errLinkBusy. Nothing has been written yet,
                // so there is nothing to undo. The mutex is not released because it was never
                // acquired.
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<AxisDetails>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    // Buffer of APISMemSize zeros used to wipe the whole region, so argument and
                    // reply slots left over from an earlier command read as zero rather than as
                    // stale data.
                    byte[] Reset = new byte[APISMemSize];
                    // The function code goes in the first four bytes as an unsigned 32-bit value
                    // in machine byte order and names the request.
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctGetAxisByIndex);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    // Offsets 4 to 7 are skipped because that slot carries the status code in the
                    // reply. The axis index goes at offset 8.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The acknowledgement is cleared before the request is raised. In the reverse
                    // order, an acknowledgement arriving in between could be wiped, or a stale one
                    // from an earlier exchange could be taken as this reply.
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // Ten-second wait for the reply. On timeout the mutex is released here because
                    // the catch block only runs on exceptions. The shared region is left holding
                    // the request.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<AxisDetails>(KsError.errTimeout);
                    }

                    // Reply layout: a 64-byte ASCII name at 24, 32-bit fields from 88 to 111,
                    // three 16-bit fields at 112, 114 and 116, 32-bit fields from 120 to 139 and a
                    // 16-bit field at 140. Bytes 118 and 119 are not read. Resolution and the two
                    // assignment masks sit at 12, 16 and 20.
                    CmdMemory.Seek(24, SeekOrigin.Begin);
                    // One 64-byte scratch buffer serves all reads. Each later read of 2 or 4 bytes
                    // overwrites its start, and the conversions only look at offset 0, so leftover
                    // name bytes further along do not affect them.
                    Command = new byte[64];
                    AxisDetails ad = new AxisDetails();

                    ad.Status = new SlaveStatus();
                    CmdMemory.Read(Command, 0, 64);
                    // Trim removes NUL padding from both ends; for example, a name of 6 characters
                    // followed by 58 zero bytes becomes a 6-character string. ASCII decoding turns
                    // any byte above 127 into '?'.
                    ad.Status.Name = new string(System.Text.Encoding.ASCII.GetChars(Command)).Trim('\0');
                    CmdMemory.Seek(88, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.VendorId = BitConverter.ToUInt32(Command, 0);
                    CmdMemory.Seek(92, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.ProductCode = BitConverter.ToUInt32(Command, 0);
                    CmdMemory.Seek(96, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.RevisionNumber = BitConverter.ToUInt32(Command, 0);
                    CmdMemory.Seek(100, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.SerialNumber = BitConverter.ToUInt32(Command, 0);
                    CmdMemory.Seek(104, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.SlaveId = BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(108, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.SlotId = BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(112, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 2);
                    // Each 16-bit field reads only two bytes, converted in machine byte order.
                    ad.Status.PhysAddress = BitConverter.ToUInt16(Command, 0);
                    CmdMemory.Seek(114, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 2);
                    ad.Status.AliasAddress = BitConverter.ToUInt16(Command, 0);
                    CmdMemory.Seek(116, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 2);
                    ad.Status.ExplicitId = BitConverter.ToUInt16(Command, 0);
                    CmdMemory.Seek(120, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // The integer is cast to EthercatState without checking, so a value outside
                    // the enum is kept as an unnamed number.
                    ad.Status.State = (EthercatState)BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(124, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.RequestedState = (EthercatState)BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(128, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.InputLength = BitConverter.ToUInt32(Command, 0);
                    CmdMemory.Seek(132, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.OutputLength = BitConverter.ToUInt32(Command, 0);
                    CmdMemory.Seek(136, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Status.CycleTime = BitConverter.ToUInt32(Command, 0);
                    CmdMemory.Seek(140, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 2);
                    ad.Status.VariableIndexOffset = BitConverter.ToUInt16(Command, 0);
                    // Resolution is read from the argument area at offset 12, after the slave
                    // block, using the same scratch buffer.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    ad.Resolution = BitConverter.ToInt32(Command, 0);

                    CmdMemory.Seek(16, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // Bit mask at offset 16 selecting which feedback items are mapped for this
                    // axis: status word, actual position, velocity and torque, second encoder,
                    // touch probe status, mode display and inputs.
                    UInt32 outputs = BitConverter.ToUInt32(Command, 0);

                    // Each flag is set only when all bits of its enum value are present. Flags
                    // whose bits are absent stay as the AxisDetails constructor left them.
                    // Example: with outputs equal to StatusWordEnable | ActualPositionEnable, only
                    // StatusWord and ActualPosition are set to true.
                    if ((outputs & (UInt32)APIAxisAssignant.StatusWordEnable) == (UInt32)APIAxisAssignant.StatusWordEnable) ad.StatusWord = true;
                    if ((outputs & (UInt32)APIAxisAssignant.ActualPositionEnable) == (UInt32)APIAxisAssignant.ActualPositionEnable) ad.ActualPosition = true;
                    if ((outputs & (UInt32)APIAxisAssignant.SecondEncoderEnable) == (UInt32)APIAxisAssignant.SecondEncoderEnable) ad.SecondEncoder = true;
                    if ((outputs & (UInt32)APIAxisAssignant.ActualVelocityEnable) == (UInt32)APIAxisAssignant.ActualVelocityEnable) ad.ActualVelocity = true;
                    if ((outputs & (UInt32)APIAxisAssignant.ActualTorqueEnable) == (UInt32)APIAxisAssignant.ActualTorqueEnable) ad.ActualTorque = true;
                    if ((outputs & (UInt32)APIAxisAssignant.TouchProbeStatusEnable) == (UInt32)APIAxisAssignant.TouchProbeStatusEnable) ad.TouchProbeStatus = true;
                    if ((outputs & (UInt32)APIAxisAssignant.MopDisplayEnable) == (UInt32)APIAxisAssignant.MopDisplayEnable) ad.MopDisplay = true;
                    if ((outputs & (UInt32)APIAxisAssignant.AxisInputsEnable) == (UInt32)APIAxisAssignant.AxisInputsEnable) ad.AxisInputs = true;
                    
                    CmdMemory.Seek(20, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // Bit mask at offset 20 selecting the command-side items: control word, target
                    // position, velocity and torque, torque offset, touch probe control, mode and
                    // outputs. It is tested flag by flag in the same all-bits way.
                    UInt32 inputs = BitConverter.ToUInt32(Command, 0);

                    if ((inputs & (UInt32)APIAxisAssignant.ControlWordEnable) == (UInt32)APIAxisAssignant.ControlWordEnable) ad.ControlWord = true;
                    if ((inputs & (UInt32)APIAxisAssignant.TargetPositionEnable) == (UInt32)APIAxisAssignant.TargetPositionEnable) ad.TargetPosition = true;
                    if ((inputs & (UInt32)APIAxisAssignant.TargetVelocityEnable) == (UInt32)APIAxisAssignant.TargetVelocityEnable) ad.TargetVelocity = true;
                    if ((inputs & (UInt32)APIAxisAssignant.TargetTorqueEnable) == (UInt32)APIAxisAssignant.TargetTorqueEnable) ad.TargetTorque = true;
                    if ((inputs & (UInt32)APIAxisAssignant.TorqueOffsetEnable) == (UInt32)APIAxisAssignant.TorqueOffsetEnable) ad.TorqueOffset = true;
                    if ((inputs & (UInt32)APIAxisAssignant.TouchProbeControlEnable) == (UInt32)APIAxisAssignant.TouchProbeControlEnable) ad.TouchProbeControl = true;
                    if ((inputs & (UInt32)APIAxisAssignant.MopEnable) == (UInt32)APIAxisAssignant.MopEnable) ad.Mop = true;
                    if ((inputs & (UInt32)APIAxisAssignant.AxisOutputsEnable) == (UInt32)APIAxisAssignant.AxisOutputsEnable) ad.AxisOutputs = true;

                    // The status code written by the other side at offset 4 is read last, after
                    // all detail fields.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // The position is returned to the start before releasing the mutex, so the
                    // stream is left where every method expects to begin.
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The status code is cast without validation and paired with the details, even
                    // when it reports an error.
                    return new KsReturn<AxisDetails>((KsError)BitConverter.ToInt32(Command, 0), ad);
                }
                catch (System.Exception ex)
                {
                    // The exception text and stack trace go to the console; only errFailed reaches
                    // the caller.
                    System.Console.WriteLine(ex.Message);
                    System.Console.WriteLine(ex.StackTrace);
                    // Releases CmdMutex on any exception after acquisition. The lock statement
                    // frees the monitor on its own.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<AxisDetails>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads the alias of the axis at Index as a 32-bit signed value from offset 12, paired
        /// with the status at offset 4. The value is returned even when the status is an error, so
        /// callers must check the code first.
        /// </summary>
        public KsReturn<int> ReadAxisAlias(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<int>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                // Same one-second acquisition limit as GetAxisByIndex: a busy link returns before
                // any write.
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<int>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    // Zeroing the region before writing the command means a reply slot the other
                    // side leaves unfilled reads as zero.
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctReadAxisAlias);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<int>(KsError.errTimeout);
                    }

                    // Command still holds the four bytes of the index from the request, so it is
                    // reused as a 4-byte receive buffer.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    int value = BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Separate four-byte buffer for the status code at offset 4.
                    byte[] Res = new byte[4];
                    CmdMemory.Read(Res, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>((KsError)BitConverter.ToInt32(Res, 0), value);
                }
                catch
                {
                    // A bare catch: the exception is dropped without logging, unlike in
                    // GetAxisByIndex, and reported only as errFailed.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Writes Alias for the axis at Index and returns only the status code. Unlike the reads,
        /// it sends a second argument in the slot at offset 12, which the reads use for their
        /// replies.
        /// </summary>
        public KsError WriteAxisAlias(int Index, int Alias)
        {
            if (!SubsystemIsRunningInt(false).Value) return KsError.errSubsystemNotRunning;
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return KsError.errLinkBusy;

                try
                {
                    byte[] Command = null;
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctWriteAxisAlias);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    // The alias goes in the second argument slot, right after the index. Both are
                    // 32-bit signed values in machine byte order.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Alias);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // On timeout the request was raised but no reply arrived within ten seconds,
                    // so this side cannot tell whether the alias was written.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Command is the 4-byte array from the alias conversion, reused here to
                    // receive the status.
                    CmdMemory.Read(Command, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The status code is the whole result; no value is read back.
                    return (KsError)BitConverter.ToInt32(Command, 0);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
        
        /// <summary>
        /// Reads the axis status word. The reply slot at offset 12 is read as four bytes, but only
        /// the first two are converted.
        /// </summary>
        public KsReturn<UInt16> ReadAxisStatusWord(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<UInt16>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<UInt16>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctReadAxisStatusWord);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt16>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // ToUInt16 takes bytes 12 and 13 in machine byte order. On a little-endian
                    // machine, slot bytes 0x37 0x06 0x00 0x00 give 0x0637 (1591); the upper two
                    // bytes are ignored.
                    UInt16 value = BitConverter.ToUInt16(Command, 0);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] Res = new byte[4];
                    CmdMemory.Read(Res, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    // The status at offset 4 is paired with the 16-bit word, whatever its value.
                    return new KsReturn<UInt16>((KsError)BitConverter.ToInt32(Res, 0), value);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads the actual position of the axis at Index as a 32-bit signed value from offset 12.
        /// The value is passed through as the other side reports it, with no scaling here.
        /// </summary>
        public KsReturn<int> ReadAxisActualPosition(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<int>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<int>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctReadAxisActualPosition);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // Same ten-second limit as the other reads. On timeout no position is
                    // returned, only errTimeout.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<int>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // All 32 bits are used, so negative positions keep their sign: bytes 0xFF 0xFF
                    // 0xFF 0xFF give -1.
                    int value = BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] Res = new byte[4];
                    CmdMemory.Read(Res, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>((KsError)BitConverter.ToInt32(Res, 0), value);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads the actual velocity as a 32-bit signed value from offset 12, with the same
        /// handshake and result pairing as the position read.
        /// </summary>
        public KsReturn<int> ReadAxisActualVelocity(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<int>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<int>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctReadAxisActualVelocity);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<int>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // The sign is kept as for position, and no conversion to other units is done
                    // here.
                    int value = BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] Res = new byte[4];
                    CmdMemory.Read(Res, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>((KsError)BitConverter.ToInt32(Res, 0), value);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads the actual torque as a 16-bit signed value. Four bytes come from offset 12, but
        /// only the first two are converted.
        /// </summary>
        public KsReturn<Int16> ReadAxisActualTorque(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<Int16>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<Int16>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctReadAxisActualTorque);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int16>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // ToInt16 uses the low two bytes. On a little-endian machine, 0x18 0xFC gives
                    // -1000, and bytes 14 and 15 are ignored.
                    Int16 value = BitConverter.ToInt16(Command, 0);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] Res = new byte[4];
                    CmdMemory.Read(Res, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int16>((KsError)BitConverter.ToInt32(Res, 0), value);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads the actual current as a 16-bit signed value, with the same reply handling as the
        /// torque read.
        /// </summary>
        public KsReturn<Int16> ReadAxisActualCurrent(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<Int16>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<Int16>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctReadAxisActualCurrent);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int16>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // Same two-byte conversion as for torque: bytes 12 and 13 form the signed
                    // result.
                    Int16 value = BitConverter.ToInt16(Command, 0);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] Res = new byte[4];
                    CmdMemory.Read(Res, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int16>((KsError)BitConverter.ToInt32(Res, 0), value);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads the second encoder value of the axis as a 32-bit signed value from offset 12.
        /// </summary>
        public KsReturn<int> ReadAxisSecondEncoder(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<int>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<int>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctReadAxisSecondEncoder);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    // There is no retry on timeout. The caller receives errTimeout and may issue
                    // the request again.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<int>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    int value = BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] Res = new byte[4];
                    CmdMemory.Read(Res, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>((KsError)BitConverter.ToInt32(Res, 0), value);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Reads the following error of the axis as a 32-bit signed value from offset 12. This side
        /// only transports the value and does not compute it from positions.
        /// </summary>
        public KsReturn<int> ReadAxisFollowingError(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value) return new KsReturn<int>(KsError.errSubsystemNotRunning);
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000)) return new KsReturn<int>(KsError.errLinkBusy);

                try
                {
                    byte[] Command = null;
                    byte[] Reset = new byte[APISMemSize];
                    Command = BitConverter.GetBytes((UInt32)KsFunctions.fctReadAxisFollowingError);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Reset, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    Command = BitConverter.GetBytes(Index);
                    CmdMemory.Write(Command, 0, Command.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdAckEvt.Reset();
                    CmdReqEvt.Set();

                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<int>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(Command, 0, 4);
                    // A negative value comes back as is, with its sign kept.
                    int value = BitConverter.ToInt32(Command, 0);
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] Res = new byte[4];
                    CmdMemory.Read(Res, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>((KsError)BitConverter.ToInt32(Res, 0), value);
                }
                catch
                {
                    // A bare catch, as in the other reads: any failure after acquiring CmdMutex
                    // becomes errFailed once the mutex is released.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<int>(KsError.errFailed);
                }
            }
        }
    }
}
