/*
 * Sends axis motion commands (modal parameter update, homing, controlled stop, halt, absolute and
 * relative moves) to the motion subsystem through one shared command memory block held by _api.
 * Every method follows the same handshake. It checks that the subsystem is running, takes the lock
 * on CmdMemory and then CmdMutex, and zeroes the block. It writes a 4-byte function code at offset
 * 0 and the parameters from offset 8, resets the acknowledge event, raises the request event, and
 * waits up to 10 seconds for the acknowledgment before reading the result back from the same
 * block. Writing, signalling and reading must all happen while both locks are held, or another
 * caller could overwrite the block in the middle of a command.
 */
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.Text;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    ///  Contains symbols constants functions and structures to control axis motion from a real-time or non real-time application.
    /// </summary>
    public partial class Motion : IMotion
    {
        /// <summary>
        /// Updates MC modal axis parameters (requires rtMotion subsystem)
        /// </summary>
        /// <param name="Position">Modal axis position in user units</param>
        /// <param name="Velocity">Modal axis velocity in user units per second</param>
        /// <param name="EndVelocity">Modal axis end velocity in user units per second</param>
        /// <param name="Acceleration">Modal axis accleration in user units per second square</param>
        /// <param name="Deceleration">Modal axis deceleration in user units per second square</param>
        /// <param name="Jerk">Modal axis jerk in user units per second cube</param>
        /// <param name="Status">Command status structure (returned by this function)</param>
        /// <returns>KS_SMC_UPDATE_AXIS command request status (request handle only if called from non real-time)</returns>
        public KsCommandStatus UpdateCommand(double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, KsCommandStatus Status)
        {
            // This check runs before any lock is taken. A stopped subsystem therefore fails fast
            // with errSubsystemNotRunning and the shared block is never touched.
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            // The monitor lock on CmdMemory admits one thread of this process at a time. The mutex
            // is taken inside it, so a thread only ever waits on the mutex while it already holds
            // the lock.
            lock (_api.CmdMemory)
            {
                // Waits at most 1000 ms. On failure nothing has been written and the mutex is not
                // owned, so errLinkBusy is returned without any release.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Null is only checked after the mutex is owned, so this early exit must
                    // release the mutex itself. Otherwise the mutex would stay owned and other
                    // callers could not take it.
                    if (Status == null)
                    {
                        // Releases the mutex before the null error is returned.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errNullParameter);
                    }
                    // Prepare and issue command
                    byte[] _Buf = BitConverter.GetBytes((uint)KsFunctions.fctUpdateCommand);
                    // The block is zeroed across its full APISMemSize before anything is written.
                    // Fields this command does not write therefore read as zero rather than as
                    // leftovers from the previous command.
                    byte[] _Null = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Null, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The function code is a 4-byte uint at offset 0. Parameters start at 8, so
                    // bytes 4 to 7 keep the zeros from the clear.
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Fill parameters
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // Six doubles are laid out 8 bytes apart: Position at 8, Velocity 16,
                    // EndVelocity 24, Acceleration 32, Deceleration 40 and Jerk 48. The last one
                    // ends at byte 56, where the request copy of the status begins.
                    _Buf = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(16, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(24, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(EndVelocity);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(32, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(40, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(48, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Status structure
                    _api.CmdMemory.Seek(56, System.IO.SeekOrigin.Begin);
                    // The caller's status is copied into the request. The handle goes at 56 and
                    // ValueLength at 72, then seven flags and the error id follow at 4-byte steps
                    // from 76 to 104.
                    _Buf = BitConverter.GetBytes(Status.Handle);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Result value block length
                    _api.CmdMemory.Seek(72, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Status.ValueLength);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Status fields
                    _api.CmdMemory.Seek(76, System.IO.SeekOrigin.Begin);
                    // Flags travel as 4-byte ints, 1 for true and 0 for false. The variable is set
                    // back to 0 before each flag so that a true from the previous flag does not
                    // carry over.
                    int _Bool = 0;
                    if (Status.Done == true)
                        _Bool = 1;
                    _Buf = BitConverter.GetBytes(_Bool);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(80, System.IO.SeekOrigin.Begin);
                    _Bool = 0;
                    if (Status.InSync == true)
                        _Bool = 1;
                    _Buf = BitConverter.GetBytes(_Bool);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(84, System.IO.SeekOrigin.Begin);
                    _Bool = 0;
                    if (Status.InVelocity == true)
                        _Bool = 1;
                    _Buf = BitConverter.GetBytes(_Bool);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(88, System.IO.SeekOrigin.Begin);
                    _Bool = 0;
                    if (Status.Busy == true)
                        _Bool = 1;
                    _Buf = BitConverter.GetBytes(_Bool);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(92, System.IO.SeekOrigin.Begin);
                    _Bool = 0;
                    if (Status.Active == true)
                        _Bool = 1;
                    _Buf = BitConverter.GetBytes(_Bool);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(96, System.IO.SeekOrigin.Begin);
                    _Bool = 0;
                    if (Status.CommandAborted == true)
                        _Bool = 1;
                    _Buf = BitConverter.GetBytes(_Bool);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(100, System.IO.SeekOrigin.Begin);
                    _Bool = 0;
                    if (Status.Error == true)
                        _Bool = 1;
                    _Buf = BitConverter.GetBytes(_Bool);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(104, System.IO.SeekOrigin.Begin);
                    // ErrorId is written as a uint at 104, which makes the request status end at
                    // byte 108.
                    _Buf = BitConverter.GetBytes((uint)Status.ErrorId);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // New command is ready
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The acknowledge event is reset before the request is raised, so an
                    // acknowledgment left over from an earlier command cannot satisfy the wait
                    // below. Swapping these two lines could let a stale acknowledgment pass or
                    // lose the real one.
                    _api.CmdAckEvt.Reset();
                    // Raising the request event hands the filled block to the other side. From
                    // here until the acknowledgment, the block must not be touched.
                    _api.CmdReqEvt.Set();
                    // Wait for acknowledgment
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // No acknowledgment arrived within 10000 ms. The mutex is released and
                        // errTimeout is returned, and the caller's Status has not been modified
                        // yet, because read-back only starts below.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // One 8-byte scratch buffer serves every read below. The 4-byte reads fill
                    // only its first four bytes, and ToUInt32 looks at nothing else.
                    _Buf = new byte[8];
                    // Status structure
                    _api.CmdMemory.Seek(112, System.IO.SeekOrigin.Begin);
                    // The reply is read from a region separate from the request copy. The handle
                    // is at 112, ValueLength at 128, the seven flags at 132 to 156, ErrorId at
                    // 160, and the result value block starts at 168.
                    _api.CmdMemory.Read(_Buf, 0, 8);
                    Status.Handle = BitConverter.ToUInt64(_Buf, 0);
                    // Result value block length
                    _api.CmdMemory.Seek(128, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    Status.ValueLength = (int)BitConverter.ToUInt32(_Buf, 0);
                    // Status fields
                    _api.CmdMemory.Seek(132, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    // Only an exact 1 decodes as true; 0 and any other value give false. The same
                    // rule applies to every flag below.
                    Status.Done = (uint)BitConverter.ToUInt32(_Buf, 0) == 1 ? true : false;
                    _api.CmdMemory.Seek(136, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    Status.InSync = (uint)BitConverter.ToUInt32(_Buf, 0) == 1 ? true : false;
                    _api.CmdMemory.Seek(140, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    Status.InVelocity = (uint)BitConverter.ToUInt32(_Buf, 0) == 1 ? true : false;
                    _api.CmdMemory.Seek(144, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    Status.Busy = (uint)BitConverter.ToUInt32(_Buf, 0) == 1 ? true : false;
                    _api.CmdMemory.Seek(148, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    Status.Active = (uint)BitConverter.ToUInt32(_Buf, 0) == 1 ? true : false;
                    _api.CmdMemory.Seek(152, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    Status.CommandAborted = (uint)BitConverter.ToUInt32(_Buf, 0) == 1 ? true : false;
                    _api.CmdMemory.Seek(156, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    Status.Error = (uint)BitConverter.ToUInt32(_Buf, 0) == 1 ? true : false;
                    _api.CmdMemory.Seek(160, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(_Buf, 0, 4);
                    // The raw uint is cast straight to KsError, so a code with no matching enum
                    // member still ends up in ErrorId as a number.
                    Status.ErrorId = (KsError)BitConverter.ToUInt32(_Buf, 0);
                    // Result value block (if any)
                    if (Status.Done)
                    {
                        // The result value is only read when Done is set. Decoding is chosen by
                        // exact GetType comparison, so a subclass of these generic types matches
                        // none of the branches, and a plain KsCommandStatus gets no Value.
                        if (Status.GetType() == typeof(KsCommandStatus<byte[]>))
                        {
                            (Status as KsCommandStatus<byte[]>).Value = new byte[Status.ValueLength];
                            // For byte[], exactly ValueLength bytes are copied from offset 168
                            // into a freshly sized array.
                            _api.CmdMemory.Seek(168, System.IO.SeekOrigin.Begin);
                            _api.CmdMemory.Read((Status as KsCommandStatus<byte[]>).Value, 0, Status.ValueLength);
                        }
                        else if (Status.GetType() == typeof(KsCommandStatus<SdoObjectDescription>))
                        {
                            // The size is fixed and does not depend on ValueLength: 2+4+60+2+2 =
                            // 70 bytes are read from 168 and handed to the SdoObjectDescription
                            // constructor.
                            byte[] _Packed = new byte[2 + 4 + (60 * 1) + 2 + 2];
                            _api.CmdMemory.Seek(168, System.IO.SeekOrigin.Begin);
                            _api.CmdMemory.Read(_Packed, 0, 2 + 4 + (60 * 1) + 2 + 2);
                            (Status as KsCommandStatus<SdoObjectDescription>).Value = new SdoObjectDescription(_Packed);
                        }
                        else if (Status.GetType() == typeof(KsCommandStatus<SdoEntryDescription>))
                        {
                            // The size is fixed: 2+2+2+2+64+2 = 74 bytes are read from 168 and
                            // handed to the SdoEntryDescription constructor.
                            byte[] _Packed = new byte[2 + 2 + 2 + 2 + (64 * 1) + 2];
                            _api.CmdMemory.Seek(168, System.IO.SeekOrigin.Begin);
                            _api.CmdMemory.Read(_Packed, 0, 2 + 2 + 2 + 2 + (64 * 1) + 2);
                            (Status as KsCommandStatus<SdoEntryDescription>).Value = new SdoEntryDescription(_Packed);
                        }
                        else
                        {
                            // For scalars, string and ushort[], ValueLength bytes are read first
                            // and each decoder then starts at index 0. If ValueLength is shorter
                            // than the type, for example 2 bytes for a uint or 0 bytes for a byte,
                            // the conversion throws and the catch returns errFailed.
                            byte[] _Data = new byte[Status.ValueLength];
                            _api.CmdMemory.Seek(168, System.IO.SeekOrigin.Begin);
                            _api.CmdMemory.Read(_Data, 0, Status.ValueLength);

                            // These are independent ifs rather than else-ifs. At most one can
                            // match, because GetType returns a single exact type.
                            if (Status.GetType() == typeof(KsCommandStatus<byte>))
                                (Status as KsCommandStatus<byte>).Value = _Data[0];
                            if (Status.GetType() == typeof(KsCommandStatus<ushort>))
                                (Status as KsCommandStatus<ushort>).Value = BitConverter.ToUInt16(_Data, 0);
                            if (Status.GetType() == typeof(KsCommandStatus<short>))
                                (Status as KsCommandStatus<short>).Value = BitConverter.ToInt16(_Data, 0);
                            if (Status.GetType() == typeof(KsCommandStatus<uint>))
                                (Status as KsCommandStatus<uint>).Value = BitConverter.ToUInt32(_Data, 0);
                            if (Status.GetType() == typeof(KsCommandStatus<int>))
                                (Status as KsCommandStatus<int>).Value = BitConverter.ToInt32(_Data, 0);
                            if (Status.GetType() == typeof(KsCommandStatus<ulong>))
                                (Status as KsCommandStatus<ulong>).Value = BitConverter.ToUInt64(_Data, 0);
                            if (Status.GetType() == typeof(KsCommandStatus<long>))
                                (Status as KsCommandStatus<long>).Value = BitConverter.ToInt64(_Data, 0);

                            // All ValueLength bytes are decoded as ASCII, where bytes above 127
                            // become '?'. Trim('\0') strips nulls only at both ends, so bytes A,
                            // B, 0, 0 give "AB", while a null in the middle stays in the string.
                            if (Status.GetType() == typeof(KsCommandStatus<string>))
                                (Status as KsCommandStatus<string>).Value = new string(Encoding.ASCII.GetChars(_Data)).Trim('\0');

                            if (Status.GetType() == typeof(KsCommandStatus<ushort[]>))
                            {
                                (Status as KsCommandStatus<ushort[]>).Value = new ushort[Status.ValueLength / 2];
                                // The array gets ValueLength / 2 elements by integer division, so
                                // an odd trailing byte is dropped. For example, ValueLength 7
                                // yields 3 values taken from bytes 0 to 5.
                                for (int i = 0; i < Status.ValueLength / 2; i++)
                                    (Status as KsCommandStatus<ushort[]>).Value[i] = BitConverter.ToUInt16(_Data, i * 2);
                            }
                        }
                    }
                    // The success path releases the mutex while still inside the CmdMemory lock.
                    // Only then does control leave the lock and return the updated Status.
                    _api.CmdMutex.ReleaseMutex();
                }
                catch
                {
                    // Any exception in the try block, decoding errors included, releases the mutex
                    // and returns errFailed. By then the caller's Status may already be partly
                    // overwritten with reply fields.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
            // The caller's own object is returned, updated in place. The other methods in this
            // class instead build a new status from the block.
            return Status;
        }

        /// <summary>
        /// Homes axis using given parameters (requires rtMotion subsystem)
        /// </summary>
        /// <param name="Index">Logical axis order index</param>
        /// <param name="Position">Home position in user units (home offset)</param>
        /// <param name="Velocity">Velocity used in MC_MoveVelocity sequence in user units per second</param>
        /// <param name="EndVelocity">Velocity used for homing switch search operation in user units per second</param>
        /// <param name="Acceleration">Acceleration in user units per second square</param>
        /// <param name="Deceleration">Deceleration used in MC_Stop sequence in user units per second square</param>
        /// <param name="Jerk">Jerk in user units per second cube</param>
        /// <param name="Direction">Direction of movement</param>
        /// <param name="HomingMode">Homing mode</param>
        /// <returns>KS_SMC_HOME command request status (request handle only if called from non real-time)</returns>
        public KsCommandStatus HomeAxis(int Index, double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction, McHomingMode HomingMode)
        {
            // Same fail-fast check as the other commands: nothing is locked or written while the
            // subsystem is down.
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // Takes the shared mutex with a 1000 ms limit. If it is not obtained, errLinkBusy
                // comes back and the block is left untouched.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Prepare and issue command
                    byte[] _Buf = BitConverter.GetBytes((uint)KsFunctions.fctHomeAxis);
                    // The block is cleared before the homing request is written, so fields from a
                    // longer earlier request (UpdateCommand writes up to byte 108) cannot remain
                    // beyond byte 68.
                    byte[] _Null = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Null, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Fill parameters
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // Index is a 4-byte int at 8, so the doubles that follow start at 12 and are
                    // not 8-aligned. Position is at 12, Velocity 20, EndVelocity 28, Acceleration
                    // 36, Deceleration 44 and Jerk 52.
                    _Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(EndVelocity);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(60, System.IO.SeekOrigin.Begin);
                    // Both enums are cast to 4-byte uints: Direction at 60 and HomingMode at 64,
                    // so the parameters end at byte 68.
                    _Buf = BitConverter.GetBytes((uint)Direction);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(64, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes((uint)HomingMode);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // New command is ready
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The acknowledge event is reset before the request event is set, for the same
                    // reason as in UpdateCommand: a stale acknowledgment must not end the wait.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for acknowledgment
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // After 10 seconds with no acknowledgment, the mutex is released and
                        // errTimeout is returned.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // 68 is the first byte after HomingMode. In every method of this class, the
                    // offset passed here equals the length of that command's own parameter block.
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 68);
                    // The status is built from the block before the mutex is released, so no other
                    // command can overwrite the reply while it is still being read.
                    _api.CmdMutex.ReleaseMutex();
                    return _Status;
                }
                catch
                {
                    // Any exception releases the mutex and is reported as errFailed, with no
                    // detail about the cause.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Controlled motion stop (requires rtMotion subsystem)
        /// </summary>
        /// <param name="Index">Logical axis order index</param>
        /// <param name="Deceleration">Deceleration in user units per second square</param>
        /// <param name="Jerk">Jerk in user units per second cube</param>
        /// <returns>KS_SMC_STOP command request status (request handle only if called from non real-time)</returns>
        public KsCommandStatus StopAxis(int Index, double Deceleration, double Jerk)
        {
            // Returns errSubsystemNotRunning before any lock is taken.
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // A 1000 ms limit on the mutex; a timeout is reported as errLinkBusy.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Prepare and issue command
                    byte[] _Buf = BitConverter.GetBytes((uint)KsFunctions.fctStopAxis);
                    byte[] _Null = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Null, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Fill parameters
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // The stop request is the shortest block: Index at 8, Deceleration at 12 and
                    // Jerk at 20, ending at byte 28. There is no buffer mode field.
                    _Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // New command is ready
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The acknowledge event is reset and only then the request event set, so only
                    // an acknowledgment to this request ends the wait.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for acknowledgment
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // 28 is Jerk's offset of 20 plus its 8 bytes, which is just past the stop
                    // parameters.
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 28);
                    // Released only after the status has been read from the block.
                    _api.CmdMutex.ReleaseMutex();
                    return _Status;
                }
                catch
                {
                    // An exception is turned into errFailed after the mutex is released.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Stops axis motion (requires rtMotion subsystem)
        /// </summary>
        /// <param name="Index">Logical axis order index</param>
        /// <param name="Deceleration">Deceleration in user units per second square</param>
        /// <param name="Jerk">Jerk in user units per second cube</param>
        /// <param name="BufferMode">Buffer mode</param>
        /// <returns>KS_SMC_HALT command request status (request handle only if called from non real-time)</returns>
        public KsCommandStatus HaltAxis(int Index, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            // Fails fast when the subsystem is not running.
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // A 1000 ms limit on the mutex; a timeout is reported as errLinkBusy.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Prepare and issue command
                    byte[] _Buf = BitConverter.GetBytes((uint)KsFunctions.fctHaltAxis);
                    byte[] _Null = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Null, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Fill parameters
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // Same first three fields as StopAxis (Index 8, Deceleration 12, Jerk 20),
                    // plus BufferMode as a 4-byte uint at 28.
                    _Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes((uint)BufferMode);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // New command is ready
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The acknowledge event is reset before the request is signalled.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for acknowledgment
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // A 10-second acknowledgment timeout, reported as errTimeout after the
                        // mutex is released.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // 32 is BufferMode's offset of 28 plus its 4 bytes.
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 32);
                    _api.CmdMutex.ReleaseMutex();
                    return _Status;
                }
                catch
                {
                    // An exception releases the mutex and returns errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Moves axis to given absolute position (requires rtMotion subsystem)
        /// </summary>
        /// <param name="Index">Logical axis order index</param>
        /// <param name="Position">Target position in user units</param>
        /// <param name="Velocity">Target velocity in user units per second</param>
        /// <param name="Acceleration">Acceleration in user units per second square</param>
        /// <param name="Deceleration">Deceleration in user units per second square</param>
        /// <param name="Jerk">Jerk in user units per second cube</param>
        /// <param name="Direction">Direction of movement</param>
        /// <param name="BufferMode">Buffer mode</param>
        /// <returns>KS_SMC_MOVE_ABS command request status (request handle only if called from non real-time)</returns>
        public KsCommandStatus MoveAxisAbsolute(int Index, double Position, double Velocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction, McBufferMode BufferMode)
        {
            // Fails fast when the subsystem is not running.
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // A 1000 ms limit on the mutex; a timeout is reported as errLinkBusy.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Prepare and issue command
                    byte[] _Buf = BitConverter.GetBytes((uint)KsFunctions.fctMoveAxisAbsolute);
                    byte[] _Null = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Null, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Fill parameters
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    // The layout matches HomeAxis up to Jerk minus EndVelocity: Index 8, Position
                    // 12, Velocity 20, Acceleration 28, Deceleration 36, Jerk 44. Direction then
                    // sits at 52 and BufferMode at 56.
                    _Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes((uint)Direction);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(56, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes((uint)BufferMode);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // New command is ready
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The acknowledge event is reset before the request is signalled, so a stale
                    // acknowledgment is ignored.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for acknowledgment
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // A 10-second acknowledgment timeout, reported as errTimeout after the
                        // mutex is released.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // 60 is BufferMode's offset of 56 plus its 4 bytes, the end of the absolute
                    // move parameters.
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 60);
                    _api.CmdMutex.ReleaseMutex();
                    return _Status;
                }
                catch
                {
                    // An exception releases the mutex and returns errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Moves axis from current position by given distance (requires rtMotion subsystem)
        /// </summary>
        /// <param name="Index">Logical axis order index</param>
        /// <param name="Distance">Move distance in user units</param>
        /// <param name="Velocity">Target velocity in user units per second</param>
        /// <param name="Acceleration">Acceleration in user units per second square</param>
        /// <param name="Deceleration">Deceleration in user units per second square</param>
        /// <param name="Jerk">Jerk in user units per second cube</param>
        /// <param name="BufferMode">Buffer mode</param>
        /// <returns>KS_SMC_MOVE_REL command request status (request handle only if called from non real-time)</returns>
        public KsCommandStatus MoveAxisRelative(int Index, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            // Fails fast when the subsystem is not running.
            if (_api.SubsystemIsRunning().Value == false)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            lock (_api.CmdMemory)
            {
                // A 1000 ms limit on the mutex; a timeout is reported as errLinkBusy.
                if (_api.CmdMutex.WaitOne(1000) == false)
                    return new KsCommandStatus(KsError.errLinkBusy);
                try
                {
                    // Prepare and issue command
                    byte[] _Buf = BitConverter.GetBytes((uint)KsFunctions.fctMoveAxisRelative);
                    byte[] _Null = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Null, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // Fill parameters
                    _api.CmdMemory.Seek(8, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(12, System.IO.SeekOrigin.Begin);
                    // Distance is written as-is at 12. The layout matches MoveAxisAbsolute through
                    // Jerk at 44, but there is no Direction field, so BufferMode moves up to 52.
                    _Buf = BitConverter.GetBytes(Distance);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(20, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(28, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(36, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(44, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    _api.CmdMemory.Seek(52, System.IO.SeekOrigin.Begin);
                    _Buf = BitConverter.GetBytes((uint)BufferMode);
                    _api.CmdMemory.Write(_Buf, 0, _Buf.Length);
                    // New command is ready
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The acknowledge event is reset before the request is signalled.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();
                    // Wait for acknowledgment
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // A 10-second acknowledgment timeout, reported as errTimeout after the
                        // mutex is released.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // 56 is BufferMode's offset of 52 plus its 4 bytes, which is four bytes
                    // shorter than the absolute move because Direction is absent.
                    KsCommandStatus _Status = new KsCommandStatus(_api.CmdMemory, 56);
                    _api.CmdMutex.ReleaseMutex();
                    return _Status;
                }
                catch
                {
                    // An exception releases the mutex and returns errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
