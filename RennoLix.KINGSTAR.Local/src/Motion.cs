/*
 * Configures motion axes by passing each call through a shared command memory block to the
 * real-time subsystem and reading its answer back. Every method follows the same handshake: check
 * that the subsystem is running, lock the memory stream in this process, take the command mutex,
 * zero the block, and write a function code and arguments at fixed byte offsets. It then signals
 * the request event, waits for the acknowledge event, and reads the result before releasing the
 * mutex. The memory, mutex, events and block size all come from the Api passed to the constructor,
 * so they are shared with anything else using that Api. Failures come back as KsError values
 * rather than as exceptions.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RennoLix.KINGSTAR.Local.Api
{

    public partial class Motion :

        IMotion, IMotionInternal

    {

            /// <summary>
            /// Holds the command memory stream, its size, the command mutex and the request and
            /// acknowledge events. Every method reaches the subsystem only through this object.
            /// </summary>
            private Api _api;

        /// <summary>
        /// Stores the given Api without checking it. A null Api surfaces at the first
        /// SubsystemIsRunning call, which sits outside the try blocks, so it is not turned into
        /// errFailed.
        /// </summary>
        public Motion(Api api)
        {
            this._api = api;
        }

        #region Axis Motion API

        /// <summary>
        /// Asks which control modes axis Index supports. Index is sent at Request, the subsystem's
        /// mode mask is read from Request+4, and the call status is read from ReturnValue. The mask
        /// is expanded bit by bit into the array, so mask 0x15 (bits 0, 2 and 4) gives modeManual,
        /// modeDirectVel and modePidVel. The array is built from the mask whatever the status says.
        /// </summary>
        public KsReturn<McControlMode[]> GetAxisAvailableControlModes(Int32 Index)
        {
        //  Check to see if the subsystem is running
            if (!_api.SubsystemIsRunning().Value) { return new KsReturn<McControlMode[]>(KsError.errSubsystemNotRunning); }

        //  Access the memory via a lock statement
            lock (_api.CmdMemory)
            {
        
        //  Check RTX Mutex
            if (!_api.CmdMutex.WaitOne(1000)) { return new KsReturn<McControlMode[]>(KsError.errLinkBusy); }

            // The lock above serializes threads in this process. The mutex, taken with a 1000 ms
            // limit that yields errLinkBusy, serializes against other users of the same memory.
            // From here on the mutex is held, and each exit below releases it.
            try {

        //  Clear Request memory area and write the API function code
                Byte[] APISFunctionCode = BitConverter.GetBytes((Int32)KsFunctions.fctGetAxisAvailableControlModes);
                // The buffer is zeroed and APISMemSize bytes long. Writing it from FunctionCode
                // wipes the previous call's code, arguments and results, so any slot this call
                // does not fill reads as zero.
                Byte[] APISMemRequest = new Byte[_api.APISMemSize];

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISMemRequest, 0, _api.APISMemSize);

                // The zeroing write moved the stream position, so the stream seeks back before the
                // function code is written over the start of the block.
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

        //  Write the query function arguments
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request, SeekOrigin.Begin);
                // The 4-byte array is reused: here it carries Index, and later it is the read
                // buffer for the mode mask.
                APISFunctionCode = BitConverter.GetBytes(Index);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                // The stream is returned to the start of the block before it is handed over. The
                // reads that follow use absolute seeks, so they do not depend on this position.
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

        //  Issue Request Event to RennoLix.KINGSTAR
                _api.CmdAckEvt.WaitOne(0);
                // The zero-timeout wait above returns at once and only takes up an acknowledge
                // still signalled from earlier, so a stale signal does not satisfy the 10000 ms
                // wait below. On timeout the mutex is released and errTimeout is returned without
                // reading any result.
                _api.CmdReqEvt.Set();
        //  Wait for Acknowledge event from RennoLix.KINGSTAR
                if (!_api.CmdAckEvt.WaitOne(10000)) { _api.CmdMutex.ReleaseMutex(); return new KsReturn<McControlMode[]>(KsError.errTimeout); }

        //  Read back ReturnValue and Return structure
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 4, SeekOrigin.Begin);
                // The supported-mode mask is read from the slot right after Index, into the same
                // 4-byte array.
                _api.CmdMemory.Read(APISFunctionCode, 0, 4);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.ReturnValue, SeekOrigin.Begin);

                Byte[] APISReturn = new Byte[4];
                // This reads the status of the call as a 4-byte KsError code, while the mutex is
                // still held so the value belongs to this request.
                _api.CmdMemory.Read(APISReturn, 0, 4);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

                //  Release Mutex
                _api.CmdMutex.ReleaseMutex();
                //  Populate Return Value
                IList<McControlMode> APISRetBitList = new List<McControlMode>();
                // BitConverter uses the machine byte order, which matches how the arguments were
                // encoded with GetBytes.
                UInt32 APISRetBitMask = BitConverter.ToUInt32(APISFunctionCode, 0);

                // Each bit maps to one mode, lowest bit first. The order of these checks fixes the
                // order of the returned array.
                if ((APISRetBitMask & 0x1U) == 0x1U) { APISRetBitList.Add(McControlMode.modeManual); }
                if ((APISRetBitMask & 0x2U) == 0x2U) { APISRetBitList.Add(McControlMode.modeDirectPos); }
                if ((APISRetBitMask & 0x4U) == 0x4U) { APISRetBitList.Add(McControlMode.modeDirectVel); }
                if ((APISRetBitMask & 0x8U) == 0x8U) { APISRetBitList.Add(McControlMode.modeDirectTor); }
                if ((APISRetBitMask & 0x10U) == 0x10U) { APISRetBitList.Add(McControlMode.modePidVel); }
                if ((APISRetBitMask & 0x20U) == 0x20U) { APISRetBitList.Add(McControlMode.modePidTor); }
                if ((APISRetBitMask & 0x40U) == 0x40U) { APISRetBitList.Add(McControlMode.modeMasterIntPos); }
                if ((APISRetBitMask & 0x80U) == 0x80U) { APISRetBitList.Add(McControlMode.modeMasterIntVel); }
                if ((APISRetBitMask & 0x100U) == 0x100U) { APISRetBitList.Add(McControlMode.modeMasterIntTor); }
                // 0x200 is the highest bit tested, so bits above it are ignored, and a mask with
                // only such bits gives an empty array.
                if ((APISRetBitMask & 0x200U) == 0x200U) { APISRetBitList.Add(McControlMode.modeSlaveInt); }

                // The Int32 is cast to KsError as it stands; C# does not check that the value
                // names a defined member.
                return new KsReturn<McControlMode[]>((KsError)BitConverter.ToInt32(APISReturn, 0), APISRetBitList.ToArray());
            }
            catch
                {
                // Any exception thrown after the mutex was taken lands here. The mutex is
                // released, and the exception detail is replaced by errFailed.
                _api.CmdMutex.ReleaseMutex();
                return new KsReturn<McControlMode[]>(KsError.errFailed);
                }

            }
        }

        /// <summary>
        /// Asks the subsystem to switch axis Index to ControlMode. Index goes at Request and the
        /// mode's Int32 value at Request+4. The KsCommandStatus is then parsed from Request+8, the
        /// first byte after the two arguments. This method does not read the ReturnValue slot
        /// itself.
        /// </summary>
        public KsCommandStatus SetAxisControlMode(Int32 Index, McControlMode ControlMode)
        {
        //  Check to see if the subsystem is running
            if (!_api.SubsystemIsRunning().Value) { return new KsCommandStatus(KsError.errSubsystemNotRunning); }
        
        //  Access the memory via a lock statement
            lock (_api.CmdMemory)
            {
        
        //  Check RTX Mutex
            if (!_api.CmdMutex.WaitOne(1000)) { return new KsCommandStatus(KsError.errLinkBusy); }

            // This is the same handshake as the other calls: the mutex is held from here and
            // released on every exit below.
            try {

        //  Clear Request memory area and write the API function code
                Byte[] APISFunctionCode = BitConverter.GetBytes((Int32)KsFunctions.fctSetAxisControlMode);
                Byte[] APISMemRequest = new Byte[_api.APISMemSize];

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISMemRequest, 0, _api.APISMemSize);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

        //  Write the query function arguments
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request, SeekOrigin.Begin);
                // Index always occupies the first 4 bytes of the request area, and every argument
                // offset below is counted from Request.
                APISFunctionCode = BitConverter.GetBytes(Index);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 4, SeekOrigin.Begin);
                // The enum's underlying Int32 is what crosses to the subsystem, so renumbering
                // McControlMode members changes what is sent.
                APISFunctionCode = BitConverter.GetBytes((Int32)ControlMode);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

        //  Issue Request Event to RennoLix.KINGSTAR
                _api.CmdAckEvt.WaitOne(0);
                // A stale acknowledge is cleared first, then the request is raised. After 10000 ms
                // without an answer the call returns errTimeout with the mutex released. The
                // status object is built before the mutex is released, so no other caller can
                // overwrite the block first.
                _api.CmdReqEvt.Set();
        //  Wait for Acknowledge event from RennoLix.KINGSTAR
                if (!_api.CmdAckEvt.WaitOne(10000)) { _api.CmdMutex.ReleaseMutex(); return new KsCommandStatus(KsError.errTimeout); }

                //  Read back ReturnValue and Return structure
                KsCommandStatus Ret = new KsCommandStatus(_api.CmdMemory, (Int32)ApiMemoryOffset.Request + 8);

                //  Release Mutex
                _api.CmdMutex.ReleaseMutex();
                //  Populate Return Value
                return Ret;
            }
            catch
                {
                // Exceptions raised while writing, waiting or parsing the status all become
                // errFailed after the mutex is released.
                _api.CmdMutex.ReleaseMutex();
                return new KsCommandStatus(KsError.errFailed);
                }

            }
        }

        /// <summary>
        /// Describes a virtual axis to the subsystem. After Index at Request, the McVirtualAxis
        /// fields follow in 4-byte steps in groups of three. Power status, alarm, power control and
        /// reset each hold module, offset and invert at +4 to +48. Encoder, target position, target
        /// velocity and target torque each hold module, offset and length at +52 to +96. Only the
        /// KsError from ReturnValue is returned.
        /// </summary>
        public KsError SetVirtualAxis(Int32 Index, McVirtualAxis Axis)
        {
        //  Check to see if the subsystem is running
            if (!_api.SubsystemIsRunning().Value) { return KsError.errSubsystemNotRunning; }
        
        //  Access the memory via a lock statement
            lock (_api.CmdMemory)
            {
        
        //  Check RTX Mutex
            if (!_api.CmdMutex.WaitOne(1000)) { return KsError.errLinkBusy; }

            // The mutex is held from here; every exit below releases it.
            try {

        //  Clear Request memory area and write the API function code
                Byte[] APISFunctionCode = BitConverter.GetBytes((Int32)KsFunctions.fctSetVirtualAxis);
                // Zeroing the whole block first means these fields are written into a clean area
                // and never merged with leftover contents.
                Byte[] APISMemRequest = new Byte[_api.APISMemSize];

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISMemRequest, 0, _api.APISMemSize);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

        //  Write the query function arguments
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Index);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 4, SeekOrigin.Begin);
                // Each group of three takes 12 bytes: power status starts at +4, alarm at +16,
                // power control at +28 and reset at +40.
                APISFunctionCode = BitConverter.GetBytes(Axis.PowerStatusModule);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 8, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.PowerStatusOffset);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 12, SeekOrigin.Begin);
                // Booleans are sent as Int32 values 1 or 0, each filling a full 4-byte slot.
                Int32 APISBool = Axis.PowerStatusInvert ? 1 : 0;
                APISFunctionCode = BitConverter.GetBytes(APISBool);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 16, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.AlarmModule);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 20, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.AlarmOffset);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 24, SeekOrigin.Begin);
                APISBool = Axis.AlarmInvert ? 1 : 0;
                APISFunctionCode = BitConverter.GetBytes(APISBool);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 28, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.PowerControlModule);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 32, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.PowerControlOffset);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 36, SeekOrigin.Begin);
                APISBool = Axis.PowerControlInvert ? 1 : 0;
                APISFunctionCode = BitConverter.GetBytes(APISBool);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 40, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.ResetModule);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 44, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.ResetOffset);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 48, SeekOrigin.Begin);
                APISBool = Axis.ResetInvert ? 1 : 0;
                APISFunctionCode = BitConverter.GetBytes(APISBool);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 52, SeekOrigin.Begin);
                // From the encoder group on, the third field is a length instead of an invert
                // flag. The groups start at +52 for encoder, +64 for target position, +76 for
                // velocity and +88 for torque, and the last field ends at Request+100.
                APISFunctionCode = BitConverter.GetBytes(Axis.EncoderModule);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 56, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.EncoderOffset);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 60, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.EncoderLength);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 64, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetPositionModule);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 68, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetPositionOffset);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 72, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetPositionLength);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 76, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetVelocityModule);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 80, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetVelocityOffset);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 84, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetVelocityLength);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 88, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetTorqueModule);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 92, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetTorqueOffset);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 96, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Axis.TargetTorqueLength);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                // The stream returns to the block start before the request is signalled, as in the
                // other calls.
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

        //  Issue Request Event to RennoLix.KINGSTAR
                _api.CmdAckEvt.WaitOne(0);
                // Any pending acknowledge is taken up first, then the request is raised, and up to
                // 10000 ms is allowed for the reply.
                _api.CmdReqEvt.Set();
        //  Wait for Acknowledge event from RennoLix.KINGSTAR
                if (!_api.CmdAckEvt.WaitOne(10000)) { _api.CmdMutex.ReleaseMutex(); return KsError.errTimeout; }

                //  Read back ReturnValue and Return structure
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.ReturnValue, SeekOrigin.Begin);
                // A new 4-byte buffer receives the status code from ReturnValue while the mutex is
                // still held.
                APISFunctionCode = new Byte[4];
                _api.CmdMemory.Read(APISFunctionCode, 0, 4);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

                //  Release Mutex
                _api.CmdMutex.ReleaseMutex();
                //  Populate Return Value
                return (KsError)BitConverter.ToInt32(APISFunctionCode, 0);
            }
            catch
                {
                // An exception anywhere in the many writes or in the read becomes errFailed after
                // the mutex is released.
                _api.CmdMutex.ReleaseMutex();
                return KsError.errFailed;
                }

            }
        }

        /// <summary>
        /// Sends an interpolation Cycle for axis Index. Cycle is a Double, so it fills 8 bytes at
        /// Request+4 to +11. The KsCommandStatus is parsed from Request+12, the first byte after
        /// the arguments. Cycle is passed on without any range check here.
        /// </summary>
        public KsCommandStatus SetAxisInterpolation(Int32 Index, Double Cycle)
        {
        //  Check to see if the subsystem is running
            if (!_api.SubsystemIsRunning().Value) { return new KsCommandStatus(KsError.errSubsystemNotRunning); }
        
        //  Access the memory via a lock statement
            lock (_api.CmdMemory)
            {
        
        //  Check RTX Mutex
            if (!_api.CmdMutex.WaitOne(1000)) { return new KsCommandStatus(KsError.errLinkBusy); }

            // The mutex is held from here and released on the normal, timeout and exception exits.
            try {

        //  Clear Request memory area and write the API function code
                Byte[] APISFunctionCode = BitConverter.GetBytes((Int32)KsFunctions.fctSetAxisInterpolation);
                Byte[] APISMemRequest = new Byte[_api.APISMemSize];

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISMemRequest, 0, _api.APISMemSize);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

        //  Write the query function arguments
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Index);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 4, SeekOrigin.Begin);
                // BitConverter.GetBytes(Double) gives 8 bytes in IEEE 754 form, in machine byte
                // order.
                APISFunctionCode = BitConverter.GetBytes(Cycle);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

        //  Issue Request Event to RennoLix.KINGSTAR
                _api.CmdAckEvt.WaitOne(0);
                // The handshake is the same as elsewhere: clear the stale acknowledge, signal,
                // wait up to 10000 ms, and on timeout release and return errTimeout.
                _api.CmdReqEvt.Set();
        //  Wait for Acknowledge event from RennoLix.KINGSTAR
                if (!_api.CmdAckEvt.WaitOne(10000)) { _api.CmdMutex.ReleaseMutex(); return new KsCommandStatus(KsError.errTimeout); }

                //  Read back ReturnValue and Return structure
                KsCommandStatus Ret = new KsCommandStatus(_api.CmdMemory, (Int32)ApiMemoryOffset.Request + 12);

                //  Release Mutex
                _api.CmdMutex.ReleaseMutex();
                //  Populate Return Value
                return Ret;
            }
            catch
                {
                // Any exception becomes a KsCommandStatus carrying errFailed once the mutex is
                // released.
                _api.CmdMutex.ReleaseMutex();
                return new KsCommandStatus(KsError.errFailed);
                }

            }
        }

        /// <summary>
        /// Sets the ratio between counts and units for axis Index, as Numerator over Denominator
        /// plus a direction flag. The layout is Index at +0, Numerator at +4 (8 bytes), Denominator
        /// at +12 (8 bytes) and Reverse as Int32 1 or 0 at +20. The values are sent unchanged, and
        /// the method returns the KsError that the subsystem leaves at ReturnValue.
        /// </summary>
        public KsError SetAxisCountsPerUnit(Int32 Index, Double Numerator, Double Denominator, Boolean Reverse)
        {
        //  Check to see if the subsystem is running
            if (!_api.SubsystemIsRunning().Value) { return KsError.errSubsystemNotRunning; }
        
        //  Access the memory via a lock statement
            lock (_api.CmdMemory)
            {
        
        //  Check RTX Mutex
            if (!_api.CmdMutex.WaitOne(1000)) { return KsError.errLinkBusy; }

            // The mutex is held from here and released on every exit below.
            try {

        //  Clear Request memory area and write the API function code
                Byte[] APISFunctionCode = BitConverter.GetBytes((Int32)KsFunctions.fctSetAxisCountsPerUnit);
                Byte[] APISMemRequest = new Byte[_api.APISMemSize];

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISMemRequest, 0, _api.APISMemSize);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

        //  Write the query function arguments
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Index);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 4, SeekOrigin.Begin);
                // Each Double takes 8 bytes, which is why Denominator starts at +12 and Reverse at
                // +20 rather than on plain 4-byte steps.
                APISFunctionCode = BitConverter.GetBytes(Numerator);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 12, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Denominator);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 20, SeekOrigin.Begin);
                // Reverse is sent as the Int32 1 for true and 0 for false.
                Int32 APISBool = Reverse ? 1 : 0;
                APISFunctionCode = BitConverter.GetBytes(APISBool);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

        //  Issue Request Event to RennoLix.KINGSTAR
                _api.CmdAckEvt.WaitOne(0);
                // The stale acknowledge is cleared, the request is signalled, and a reply has
                // 10000 ms to arrive before errTimeout.
                _api.CmdReqEvt.Set();
        //  Wait for Acknowledge event from RennoLix.KINGSTAR
                if (!_api.CmdAckEvt.WaitOne(10000)) { _api.CmdMutex.ReleaseMutex(); return KsError.errTimeout; }

                //  Read back ReturnValue and Return structure
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.ReturnValue, SeekOrigin.Begin);
                // The 4-byte status is read into a fresh buffer, since the old array was last 4
                // bytes long from the Int32 flag but is replaced for clarity of size.
                APISFunctionCode = new Byte[4];
                _api.CmdMemory.Read(APISFunctionCode, 0, 4);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

                //  Release Mutex
                _api.CmdMutex.ReleaseMutex();
                //  Populate Return Value
                return (KsError)BitConverter.ToInt32(APISFunctionCode, 0);
            }
            catch
                {
                // Exceptions become errFailed after the mutex is released.
                _api.CmdMutex.ReleaseMutex();
                return KsError.errFailed;
                }

            }
        }

        /// <summary>
        /// Uses the same argument layout and handshake as SetAxisCountsPerUnit and differs only in
        /// the function code written at FunctionCode. A change to one layout has to be made to the
        /// other as well.
        /// </summary>
        public KsError SetAxisSecondEncoderCountsPerUnit(Int32 Index, Double Numerator, Double Denominator, Boolean Reverse)
        {
        //  Check to see if the subsystem is running
            if (!_api.SubsystemIsRunning().Value) { return KsError.errSubsystemNotRunning; }
        
        //  Access the memory via a lock statement
            lock (_api.CmdMemory)
            {
        
        //  Check RTX Mutex
            if (!_api.CmdMutex.WaitOne(1000)) { return KsError.errLinkBusy; }

            // The mutex is held from here and released on every exit below.
            try {

        //  Clear Request memory area and write the API function code
                Byte[] APISFunctionCode = BitConverter.GetBytes((Int32)KsFunctions.fctSetAxisSecondEncoderCountsPerUnit);
                Byte[] APISMemRequest = new Byte[_api.APISMemSize];

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISMemRequest, 0, _api.APISMemSize);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

        //  Write the query function arguments
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Index);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 4, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Numerator);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 12, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Denominator);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 20, SeekOrigin.Begin);
                // The direction flag is sent as Int32 1 or 0 at +20, right after the two 8-byte
                // Doubles.
                Int32 APISBool = Reverse ? 1 : 0;
                APISFunctionCode = BitConverter.GetBytes(APISBool);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

        //  Issue Request Event to RennoLix.KINGSTAR
                _api.CmdAckEvt.WaitOne(0);
                // A stale acknowledge is cleared, then the request is signalled with a 10000 ms
                // limit on the reply.
                _api.CmdReqEvt.Set();
        //  Wait for Acknowledge event from RennoLix.KINGSTAR
                if (!_api.CmdAckEvt.WaitOne(10000)) { _api.CmdMutex.ReleaseMutex(); return KsError.errTimeout; }

                //  Read back ReturnValue and Return structure
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.ReturnValue, SeekOrigin.Begin);
                APISFunctionCode = new Byte[4];
                _api.CmdMemory.Read(APISFunctionCode, 0, 4);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

                //  Release Mutex
                _api.CmdMutex.ReleaseMutex();
                //  Populate Return Value
                return (KsError)BitConverter.ToInt32(APISFunctionCode, 0);
            }
            catch
                {
                // Exceptions become errFailed after the mutex is released.
                _api.CmdMutex.ReleaseMutex();
                return KsError.errFailed;
                }

            }
        }

        /// <summary>
        /// Sends Index and the Int32 value of Polarity at Request+4, then returns the KsError that
        /// the subsystem leaves at ReturnValue.
        /// </summary>
        public KsError SetAxisTorquePolarity(Int32 Index, McPolarity Polarity)
        {
        //  Check to see if the subsystem is running
            if (!_api.SubsystemIsRunning().Value) { return KsError.errSubsystemNotRunning; }
        
        //  Access the memory via a lock statement
            lock (_api.CmdMemory)
            {
        
        //  Check RTX Mutex
            if (!_api.CmdMutex.WaitOne(1000)) { return KsError.errLinkBusy; }

            // The mutex is held from here and released on every exit below.
            try {

        //  Clear Request memory area and write the API function code
                Byte[] APISFunctionCode = BitConverter.GetBytes((Int32)KsFunctions.fctSetAxisTorquePolarity);
                Byte[] APISMemRequest = new Byte[_api.APISMemSize];

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISMemRequest, 0, _api.APISMemSize);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

        //  Write the query function arguments
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request, SeekOrigin.Begin);
                APISFunctionCode = BitConverter.GetBytes(Index);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.Request + 4, SeekOrigin.Begin);
                // The enum's underlying Int32 is what is sent, so renumbering McPolarity members
                // changes the request.
                APISFunctionCode = BitConverter.GetBytes((Int32)Polarity);
                _api.CmdMemory.Write(APISFunctionCode, 0, APISFunctionCode.Length);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

        //  Issue Request Event to RennoLix.KINGSTAR
                _api.CmdAckEvt.WaitOne(0);
                // A stale acknowledge is cleared, then the request is signalled; a reply has 10000
                // ms before the call returns errTimeout.
                _api.CmdReqEvt.Set();
        //  Wait for Acknowledge event from RennoLix.KINGSTAR
                if (!_api.CmdAckEvt.WaitOne(10000)) { _api.CmdMutex.ReleaseMutex(); return KsError.errTimeout; }

                //  Read back ReturnValue and Return structure
                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.ReturnValue, SeekOrigin.Begin);
                APISFunctionCode = new Byte[4];
                // The status code is read while the mutex is still held, so it belongs to this
                // request.
                _api.CmdMemory.Read(APISFunctionCode, 0, 4);

                _api.CmdMemory.Seek((Int64)ApiMemoryOffset.FunctionCode, SeekOrigin.Begin);

                //  Release Mutex
                _api.CmdMutex.ReleaseMutex();
                //  Populate Return Value
                return (KsError)BitConverter.ToInt32(APISFunctionCode, 0);
            }
            catch
                {
                // Exceptions become errFailed after the mutex is released.
                _api.CmdMutex.ReleaseMutex();
                return KsError.errFailed;
                }

            }
        }

        #endregion

    }
}
