/*
 * Sends motion commands to a separate command server through a shared memory block (CmdMemory) and
 * a request/acknowledge event pair. Every method follows the same sequence: it checks that the
 * subsystem is running, locks CmdMemory, and takes CmdMutex within one second. It then zeroes the
 * whole block, writes a 4-byte opcode at offset 0 and the parameters at fixed byte offsets, sets
 * CmdReqEvt, and waits up to ten seconds for CmdAckEvt before reading the reply from further along
 * the same block. UpdateCommand decodes the reply into the caller's status object itself. The
 * other methods pass the block and the offset just past their request fields to a KsCommandStatus
 * constructor. CmdMutex is released on every exit taken after it was acquired.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using RennoLix.RTX64.RTAPI.Threading;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Local.Api
{
    /// <summary>
    /// This class provides Motion methods for the KINGSTAR API.
    /// </summary>
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Sends the fctUpdateCommand request with six doubles and a snapshot of the caller's
        /// Status, then copies the server's reply back into that same Status object. When Done is
        /// set, it also reads a typed Value whose decoding depends on the exact runtime type of
        /// Status. On success it returns the caller's own instance. Every failure returns a new
        /// KsCommandStatus carrying only an error code, and Status may already hold part of the
        /// reply if an exception interrupted the read-back.
        /// </summary>
        public KsCommandStatus UpdateCommand(double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, KsCommandStatus Status)
        {
            byte[] ts;
            // Checked before any lock is taken, so a stopped subsystem returns
            // errSubsystemNotRunning without touching the shared block.
            if(!_api.SubsystemIsRunning().Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            // The lock serializes callers inside this process on the shared stream, whose single
            // Seek position would otherwise be moved by concurrent threads. CmdMutex is a second,
            // separate gate acquired inside it.
            lock(_api.CmdMemory)
            {
                // Gives up after 1000 ms with errLinkBusy. No release is needed on this path
                // because the mutex was never acquired.
                if(!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // The null test runs after the mutex is held, so this path has to release the
                    // mutex itself before returning errWrongParameter.
                    if(Status == null)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errWrongParameter);
                    }

                    // Command opcode.
                    ts = BitConverter.GetBytes((int)KsFunctions.fctUpdateCommand);

                    // Set memory slice with zero.
                    byte[] zeroSlice = new Byte[_api.APISMemSize];
                    // Zeroing all APISMemSize bytes means any offset not written below, such as
                    // 4–7 after the opcode, reads as zero. It also clears reply bytes left over
                    // from a previous command, so a field the server leaves untouched reads as
                    // zero instead of stale data.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeroSlice, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Write opcode information.
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    // The six doubles occupy 8 bytes each at offsets 8, 16, 24, 32, 40 and 48,
                    // ending at byte 55. BitConverter writes them in the host's byte order.
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(EndVelocity);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(32, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(48, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    // Handle is written at offset 56. ValueLength follows at 72, so the bytes
                    // between the end of the Handle and offset 72 keep the zeros from the clear
                    // above.
                    ts = BitConverter.GetBytes(Status.Handle);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(72, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Status.ValueLength);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(76, SeekOrigin.Begin);
                    // Each boolean flag is sent as a 4-byte int, 1 for true and 0 for false. Done,
                    // InSync, InVelocity, Busy, Active, CommandAborted and Error sit at offsets
                    // 76, 80, 84, 88, 92, 96 and 100.
                    int bolAux = 0;
                    if(Status.Done) bolAux = 1;
                    ts = BitConverter.GetBytes(bolAux);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(80, SeekOrigin.Begin);
                    bolAux = 0;
                    if(Status.InSync) bolAux =1;
                    ts = BitConverter.GetBytes(bolAux);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(84, SeekOrigin.Begin);
                    bolAux = 0;
                    if(Status.InVelocity) bolAux = 1;
                    ts = BitConverter.GetBytes(bolAux);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(88, SeekOrigin.Begin);
                    bolAux = 0;
                    if(Status.Busy) bolAux = 1;
                    ts = BitConverter.GetBytes(bolAux);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(92, SeekOrigin.Begin);
                    bolAux = 0;
                    if(Status.Active) bolAux = 1;
                    ts = BitConverter.GetBytes(bolAux);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(96, SeekOrigin.Begin);
                    bolAux = 0;
                    if(Status.CommandAborted) bolAux = 1;
                    ts = BitConverter.GetBytes(bolAux);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(100, SeekOrigin.Begin);
                    bolAux = 0;
                    if(Status.Error) bolAux = 1;
                    ts = BitConverter.GetBytes(bolAux);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(104, SeekOrigin.Begin);
                    // ErrorId is cast to a 4-byte int at offset 104, which completes the request
                    // area at byte 107.
                    ts = BitConverter.GetBytes((Int32)Status.ErrorId);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Request command.
                    _api.CmdAckEvt.WaitOne(0);
                    // The zero-timeout WaitOne on CmdAckEvt just above takes any acknowledgement
                    // already pending before the request is raised. Setting CmdReqEvt then tells
                    // the server that the block holds a complete request, so all writes must be
                    // finished before this line.
                    _api.CmdReqEvt.Set();

                    // Wait for server response.
                    if(!_api.CmdAckEvt.WaitOne(10000))
                    {
                        // After ten seconds without an acknowledgement, the mutex is released and
                        // errTimeout is returned. Status is left exactly as the caller passed it.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // One 8-byte buffer is reused for every read below. The 4-byte reads overwrite
                    // only its first half, and ToInt32 looks only at bytes 0–3, so the leftover
                    // upper bytes from the Handle read have no effect.
                    ts = new Byte[8];	// Uses 64-bit data support.
				    
                    // The reply mirrors the request fields at higher offsets: Handle at 112,
                    // ValueLength at 128, the seven flags at 132 through 156 in steps of 4,
                    // ErrorId at 160, and any Value payload starting at 168.
                    _api.CmdMemory.Seek(112, SeekOrigin.Begin);	// Handle.
                    _api.CmdMemory.Read(ts, 0, 8);
                    Status.Handle = BitConverter.ToUInt64(ts, 0);

                    _api.CmdMemory.Seek(128, SeekOrigin.Begin);	// ValueLength.
                    _api.CmdMemory.Read(ts, 0, 4);
                    Status.ValueLength = BitConverter.ToInt32(ts, 0);

                    _api.CmdMemory.Seek(132, SeekOrigin.Begin);	// Done.
                    _api.CmdMemory.Read(ts, 0, 4);
                    // A flag counts as true only when the int is exactly 1. Any other nonzero
                    // value the server writes is read as false.
                    Status.Done = (BitConverter.ToInt32(ts, 0) == 1);

                    _api.CmdMemory.Seek(136, SeekOrigin.Begin);	// InSync.
                    _api.CmdMemory.Read(ts, 0, 4);
                    Status.InSync = (BitConverter.ToInt32(ts, 0) == 1);

                    _api.CmdMemory.Seek(140, SeekOrigin.Begin);	// InVelocity.
                    _api.CmdMemory.Read(ts, 0, 4);
                    Status.InVelocity = (BitConverter.ToInt32(ts, 0) == 1);

                    _api.CmdMemory.Seek(144, SeekOrigin.Begin);	// Busy.
                    _api.CmdMemory.Read(ts, 0, 4);
                    Status.Busy = (BitConverter.ToInt32(ts, 0) == 1);

                    _api.CmdMemory.Seek(148, SeekOrigin.Begin);	// Active.
                    _api.CmdMemory.Read(ts, 0, 4);
                    Status.Active = (BitConverter.ToInt32(ts, 0) == 1);

                    _api.CmdMemory.Seek(152, SeekOrigin.Begin);	// CommandAborted.
                    _api.CmdMemory.Read(ts, 0, 4);
                    Status.CommandAborted = (BitConverter.ToInt32(ts, 0) == 1);

                    _api.CmdMemory.Seek(156, SeekOrigin.Begin);	// Error.
                    _api.CmdMemory.Read(ts, 0, 4);
                    Status.Error = (BitConverter.ToInt32(ts, 0) == 1);

                    _api.CmdMemory.Seek(160, SeekOrigin.Begin);	// ErrorId.
                    _api.CmdMemory.Read(ts, 0, 4);
                    // The raw int is cast straight to KsError, so a number with no matching member
                    // still produces an enum value rather than an exception.
                    Status.ErrorId = (KsError)BitConverter.ToInt32(ts, 0);
				    
                    // The payload at 168 is read only when the reply says Done. Otherwise any
                    // existing Value on Status is left unchanged.
                    if(Status.Done)
                    {		
                        // Dispatch compares exact runtime types, so a class derived from one of
                        // these generic forms matches none of the specific branches and ends up in
                        // the final else. A plain KsCommandStatus has no Value and reads nothing.
                        if(Status.GetType() == typeof(KsCommandStatus)) { }
                        else if(Status.GetType() == typeof(KsCommandStatus<byte[]>))
                        {
                            (Status as KsCommandStatus<byte[]>).Value = new Byte[Status.ValueLength];
                            // The array is sized from the ValueLength just returned by the server.
                            // A negative length makes the allocation throw, which the catch turns
                            // into errFailed.
                            _api.CmdMemory.Seek(168, SeekOrigin.Begin);
                            _api.CmdMemory.Read((Status as KsCommandStatus<byte[]>).Value, 0, Status.ValueLength);
                        }
                        else if(Status.GetType() == typeof(KsCommandStatus<SdoObjectDescription>))
                        {
                            // Object descriptions are always read as a fixed 70 bytes, whatever
                            // ValueLength says, and handed whole to the SdoObjectDescription
                            // constructor.
                            Byte[] byteAux = new Byte[70];
                            _api.CmdMemory.Seek(168, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteAux, 0, 70);
                            (Status as KsCommandStatus<SdoObjectDescription>).Value = new SdoObjectDescription(byteAux);
                        }
                        else if(Status.GetType() == typeof(KsCommandStatus<SdoEntryDescription>))
                        {
                            // Entry descriptions use the same approach with a fixed 74 bytes
                            // passed to the SdoEntryDescription constructor.
                            Byte[] byteAux = new Byte[74];
                            _api.CmdMemory.Seek(168, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteAux, 0, 74);
                            (Status as KsCommandStatus<SdoEntryDescription>).Value = new SdoEntryDescription(byteAux);
                        }
                        else
                        {
                            // Every remaining type shares this buffer of ValueLength bytes. The
                            // checks below are independent ifs rather than else-ifs, but an exact
                            // type can match at most one of them, and a type matching none gets no
                            // Value at all.
                            Byte[] byteAux = new Byte[Status.ValueLength];
                            _api.CmdMemory.Seek(168, SeekOrigin.Begin);
                            _api.CmdMemory.Read(byteAux, 0, Status.ValueLength);
                            // A byte value is taken from byteAux[0]. If ValueLength is 0, the
                            // index throws and the caller receives errFailed.
                            if(Status.GetType() == typeof(KsCommandStatus<byte>))
                            {
                                (Status as KsCommandStatus<byte>).Value = byteAux[0];
                            }
                            // The numeric conversions read 2, 4 or 8 bytes from offset 0. If
                            // ValueLength is shorter than the type, BitConverter throws and the
                            // result becomes errFailed. Any extra bytes beyond the type's size are
                            // ignored.
                            if(Status.GetType() == typeof(KsCommandStatus<UInt16>))
                            {
                                (Status as KsCommandStatus<UInt16>).Value = BitConverter.ToUInt16(byteAux, 0);
                            }
                            if(Status.GetType() == typeof(KsCommandStatus<Int16>))
                            {
                                (Status as KsCommandStatus<Int16>).Value = BitConverter.ToInt16(byteAux, 0);
                            }
                            if(Status.GetType() == typeof(KsCommandStatus<UInt32>))
                            {
                                (Status as KsCommandStatus<UInt32>).Value = BitConverter.ToUInt32(byteAux, 0);
                            }
                            if(Status.GetType() == typeof(KsCommandStatus<Int32>))
                            {
                                (Status as KsCommandStatus<Int32>).Value = BitConverter.ToInt32(byteAux, 0);
                            }
                            if(Status.GetType() == typeof(KsCommandStatus<UInt64>))
                            {
                                (Status as KsCommandStatus<UInt64>).Value = BitConverter.ToUInt64(byteAux, 0);
                            }
                            if(Status.GetType() == typeof(KsCommandStatus<Int64>))
                            {
                                (Status as KsCommandStatus<Int64>).Value = BitConverter.ToInt64(byteAux, 0);
                            }
                            // The bytes are decoded as ASCII and then NUL characters are trimmed
                            // from both ends. For example, a 4-byte buffer of 'A', 'B', 0, 0
                            // yields "AB".
                            if(Status.GetType() == typeof(KsCommandStatus<string>))
                            {
                                (Status as KsCommandStatus<string>).Value = new String(Encoding.ASCII.GetChars(byteAux)).Trim('\0');
                            }
                            // The array holds ValueLength / 2 elements, so an odd length drops its
                            // last byte. For example, ValueLength 5 gives two values, taken from
                            // bytes 0–1 and 2–3.
                            if(Status.GetType() == typeof(KsCommandStatus<ushort[]>))
                            {
                                (Status as KsCommandStatus<ushort[]>).Value = new UInt16[Status.ValueLength / 2];
                                for(int i = 0; i < Status.ValueLength / 2; i++)
                                {
                                    (Status as KsCommandStatus<ushort[]>).Value[i] = BitConverter.ToUInt16(byteAux, i * 2);
                                }
                            }
                        }     
                    }
                    // This is the normal exit. The mutex is released here, and the lock on
                    // CmdMemory ends when the block closes just afterwards.
                    _api.CmdMutex.ReleaseMutex();
                }
                catch
                {
                    // Any exception after the mutex was acquired, including the decode failures
                    // noted above, releases the mutex here and turns into errFailed. The original
                    // exception is discarded.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
            // Reached only on success, and returns the instance the caller supplied, now updated
            // in place.
            return Status;
        }

        /// <summary>
        /// Homes an Axis.
        /// </summary>
        public KsCommandStatus HomeAxis(int Index, double Position, double Velocity, double EndVelocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction, McHomingMode HomingMode)
        {
            // HomeAxis follows the same protocol as the other commands. Index is a 4-byte int at
            // offset 8, and the six doubles follow without padding at 12, 20, 28, 36, 44 and 52.
            // Direction is at 60 and HomingMode at 64, so the request ends at byte 67.
            byte[] ts;
            if(!_api.SubsystemIsRunning().Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock(_api.CmdMemory)
            {
                if(!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Command opcode.
                    ts = BitConverter.GetBytes((int)KsFunctions.fctHomeAxis);

                    // Set memory slice with zero.
                    byte[] zeroSlice = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeroSlice, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Write opcode information.
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    // Because Index takes only 4 bytes, the doubles in this request begin at 12.
                    // That packing differs from UpdateCommand, whose doubles start at 8, so each
                    // opcode has its own layout, which the server must read the same way.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(EndVelocity);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    // Each enum is cast to Int32 before conversion, so it always takes exactly 4
                    // bytes in the block.
                    ts = BitConverter.GetBytes((Int32)Direction);
                    _api.CmdMemory.Write(ts, 0, ts.Length);
				    
                    _api.CmdMemory.Seek(64, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes((Int32)HomingMode);
                    _api.CmdMemory.Write(ts, 0, ts.Length);
				    
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Request command.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for server response.
                    if(!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 68 is the first byte after HomingMode. The KsCommandStatus
                    // constructor receives the stream and this offset to build the returned
                    // result, and the mutex is released only after that construction finishes.
                    KsCommandStatus cmdResult = new KsCommandStatus(_api.CmdMemory, 68);
                    _api.CmdMutex.ReleaseMutex();
                    return cmdResult;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Stops an Axis.
        /// </summary>
        public KsCommandStatus StopAxis(int Index, double Deceleration, double Jerk)
        {
            byte[] ts;
            // StopAxis writes Index at 8, Deceleration at 12 and Jerk at 20, so its request ends
            // at byte 27. The clear, request, timeout and release steps match HomeAxis.
            if(!_api.SubsystemIsRunning().Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock(_api.CmdMemory)
            {
                if(!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Command opcode.
                    ts = BitConverter.GetBytes((int)KsFunctions.fctStopAxis);

                    // Set memory slice with zero.
                    byte[] zeroSlice = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeroSlice, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Write opcode information.
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(ts, 0, ts.Length);
				    
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Request command.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for server response.
                    if(!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 28 is the first byte past Jerk (20 + 8), matching the convention that
                    // the result area follows directly after the request fields.
                    KsCommandStatus cmdResult = new KsCommandStatus(_api.CmdMemory, 28);
                    _api.CmdMutex.ReleaseMutex();
                    return cmdResult;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Halts an Axis.
        /// </summary>
        public KsCommandStatus HaltAxis(int Index, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            byte[] ts;
            // HaltAxis uses the StopAxis layout plus BufferMode as a 4-byte int at 28. Its result
            // offset is therefore 32.
            if(!_api.SubsystemIsRunning().Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock(_api.CmdMemory)
            {
                if(!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Command opcode.
                    ts = BitConverter.GetBytes((int)KsFunctions.fctHaltAxis);

                    // Set memory slice with zero.
                    byte[] zeroSlice = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeroSlice, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Write opcode information.
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    // BufferMode is cast to Int32, so it occupies exactly offsets 28–31.
                    ts = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Request command.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for server response.
                    if(!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 32 is 28 + 4, the first byte after BufferMode.
                    KsCommandStatus cmdResult = new KsCommandStatus(_api.CmdMemory, 32);
                    _api.CmdMutex.ReleaseMutex();
                    return cmdResult;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Moves an Axis to an absolute position.
        /// </summary>
        public KsCommandStatus MoveAxisAbsolute(int Index, double Position, double Velocity, double Acceleration, double Deceleration, double Jerk, McDirection Direction, McBufferMode BufferMode)
        {
            byte[] ts;
            // MoveAxisAbsolute writes Index at 8 and five doubles (Position, Velocity,
            // Acceleration, Deceleration, Jerk) at 12, 20, 28, 36 and 44. Unlike HomeAxis, it has
            // no EndVelocity, so Direction moves up to 52 and BufferMode to 56.
            if(!_api.SubsystemIsRunning().Value) return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock(_api.CmdMemory)
            {
                if(!_api.CmdMutex.WaitOne(1000)) return new KsCommandStatus(KsError.errLinkBusy);

                try
                {
                    // Command opcode.
                    ts = BitConverter.GetBytes((int)KsFunctions.fctMoveAxisAbsolute);

                    // Set memory slice with zero.
                    byte[] zeroSlice = new Byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(zeroSlice, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Write opcode information.
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Position);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    // Direction and BufferMode are each cast to Int32 and take 4 bytes, filling
                    // offsets 52–59.
                    ts = BitConverter.GetBytes((Int32)Direction);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(56, SeekOrigin.Begin);
                    ts = BitConverter.GetBytes((Int32)BufferMode);
                    _api.CmdMemory.Write(ts, 0, ts.Length);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // Request command.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for server response.
                    if(!_api.CmdAckEvt.WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Offset 60 is 56 + 4, the byte just past BufferMode, where the result area
                    // begins for this opcode.
                    KsCommandStatus cmdResult = new KsCommandStatus(_api.CmdMemory, 60);
                    _api.CmdMutex.ReleaseMutex();
                    return cmdResult;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
