using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.Linq;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    public partial class Motion : IMotion
    {
        /// <summary>
        /// Request cartesion and joint velocity values of all axes in a group, if the group is not enabled, the values returned are equal to "zero".
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <param name="CoordSystem">Cartesian or Joint coordinate system.</param>
        /// <param name="Source">Feedback or Command source.</param>
        /// <returns>Path and axes velocities.</returns>
        public KsReturn<McGroupValue> GetGroupVelocity(int Index, McCoordSystem CoordSystem, McSource Source)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                // The subsystem check comes before any lock, so a stopped subsystem is reported at
                // once and neither the monitor nor the mutex is taken.
                return new KsReturn<McGroupValue>(KsError.errSubsystemNotRunning);
            }

            // The monitor on CmdMemory serializes callers inside this process. The named mutex
            // below also guards the same shared memory against other processes. Both are held for
            // the whole request and reply exchange.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    // The mutex was not acquired, so it must not be released on this path.
                    return new KsReturn<McGroupValue>(KsError.errLinkBusy);
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctGetGroupVelocity);
                    // This buffer covers the whole shared area. Clearing it means that fields left
                    // over from an earlier command read as zero. It also means that slots this
                    // request does not set reach the controller as zero.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The clear must come before the field writes. Otherwise it would wipe out the
                    // request.
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The layout uses 4-byte slots, and a field's byte offset is its slot number
                    // times 4. Slot 0 holds the command code and slot 1 holds the returned status.
                    // The request fields start at slot 2.
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // CoordSys (0 - Cartesian, 1 - Joint)
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // Source (0 - Feedback, 1 - Command)
                    _api.CmdMemory.Seek(4 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // # of axes to allowcate (kSize_t)
                    _api.CmdMemory.Seek(5 * 4, System.IO.SeekOrigin.Begin);
                    // This is the number of axis values requested. A Cartesian system (enum value
                    // 0) asks for 64. Any other system asks for 3. The same number later limits
                    // how many reply slots are read.
                    int AxesNum = 64;
                    if (CoordSystem != 0)
                    {
                        AxesNum = 3;
                    }
                    Buf = BitConverter.GetBytes(AxesNum);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound before the request is signalled, so the position is at
                    // the start when the other side runs. Setting the event hands the filled
                    // memory to the controller.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If no acknowledgement arrives within 10 s, the mutex is released here and
                    // the reply area is not read.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McGroupValue>(KsError.errTimeout);
                    }

                    // read reply
                    McGroupValue GroupValue = new McGroupValue
                    {
                        AxesValues = new double[64]
                    };

                    // Each reply value is an 8-byte double, so it spans two 4-byte slots.
                    byte[] OutBuf = new byte[8];

                    // Path Velocity value
                    _api.CmdMemory.Seek(6 * 4, System.IO.SeekOrigin.Begin);
                    // The path value starts at byte 24, in slots 6 and 7.
                    _api.CmdMemory.Read(OutBuf, 0, 8);
                    GroupValue.PathValue = BitConverter.ToDouble(OutBuf, 0);
                    for (int Axis = 0; Axis < 64; ++Axis)
                    {
                        if (Axis < AxesNum)
                        {
                            // Axis n starts at byte (8 + 2n) * 4 = 32 + 8n. For example, axis 0 is
                            // at byte 32, axis 2 at byte 48, and axis 63 at byte 536, which ends
                            // at byte 544.
                            _api.CmdMemory.Seek((8 + (Axis * 2)) * 4, System.IO.SeekOrigin.Begin);
                            _api.CmdMemory.Read(OutBuf, 0, 8);
                            GroupValue.AxesValues[Axis] = BitConverter.ToDouble(OutBuf, 0);
                        }
                        else
                        {
                            // Entries at or above AxesNum are filled with zero instead of being
                            // read. In the 3-axis case, this makes entries 3 to 63 equal to 0.
                            GroupValue.AxesValues[Axis] = 0.0f;
                        }
                    }

                    // return status
                    _api.CmdMemory.Seek(1 * 4, System.IO.SeekOrigin.Begin);
                    // Buf still holds the 4 bytes of AxesNum, so it is large enough for the 4-byte
                    // status read back from slot 1 (byte 4).
                    _api.CmdMemory.Read(Buf, 0, 4);

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound and the mutex is released before returning. The reply
                    // values are already copied out at this point.
                    _api.CmdMutex.ReleaseMutex();

                    // The value is returned together with whatever status the controller wrote. A
                    // caller must check the error as well as the data.
                    return new KsReturn<McGroupValue>((KsError)BitConverter.ToInt32(Buf, 0), GroupValue);
                }
                catch
                {
                    // Any exception after the mutex was taken ends up here. The mutex is released
                    // so that later requests are not blocked, and a general failure is reported.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McGroupValue>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Request cartesion and joint accelaration values of all axes in a group, if the group is not enabled, the values returned are equal to "zero".
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <param name="CoordSystem">Cartesian or Joint coordinate system.</param>
        /// <param name="Source">Feedback or Command source.</param>
        /// <returns>Path and axes accelaration.</returns>
        public KsReturn<McGroupValue> GetGroupAcceleration(int Index, McCoordSystem CoordSystem, McSource Source)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                // The subsystem check comes before any lock, so a stopped subsystem is reported at
                // once.
                return new KsReturn<McGroupValue>(KsError.errSubsystemNotRunning);
            }

            // The monitor serializes callers inside the process. The mutex guards the shared
            // memory across processes.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsReturn<McGroupValue>(KsError.errLinkBusy);
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctGetGroupAcceleration);
                    // The whole shared area is cleared first, so stale fields from earlier
                    // commands read as zero.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // CoordSys (0 - Cartesian, 1 - Joint)
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // Source (0 - Feedback, 1 - Command)
                    _api.CmdMemory.Seek(4 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // # of axes to allowcate (kSize_t)
                    _api.CmdMemory.Seek(5 * 4, System.IO.SeekOrigin.Begin);
                    // A Cartesian system (0) requests 64 axis values. Any other system requests 3.
                    // The reply loop below uses the same limit.
                    int AxesNum = 64;
                    if (CoordSystem != 0)
                    {
                        AxesNum = 3;
                    }
                    Buf = BitConverter.GetBytes(AxesNum);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound, then the controller is signalled that the request is
                    // ready.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If the request times out, the mutex is released and no reply is read.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McGroupValue>(KsError.errTimeout);
                    }

                    // read reply
                    McGroupValue GroupValue = new McGroupValue
                    {
                        AxesValues = new double[64]
                    };

                    byte[] OutBuf = new byte[8];

                    // Path Acceleration value
                    _api.CmdMemory.Seek(6 * 4, System.IO.SeekOrigin.Begin);
                    // The path acceleration is a double at byte 24, spanning slots 6 and 7.
                    _api.CmdMemory.Read(OutBuf, 0, 8);
                    GroupValue.PathValue = BitConverter.ToDouble(OutBuf, 0);
                    for (int Axis = 0; Axis < 64; ++Axis)
                    {
                        if (Axis < AxesNum)
                        {
                            // Axis n is read from byte 32 + 8n. For example, axis 1 is at byte 40.
                            _api.CmdMemory.Seek((8 + (Axis * 2)) * 4, System.IO.SeekOrigin.Begin);
                            _api.CmdMemory.Read(OutBuf, 0, 8);
                            GroupValue.AxesValues[Axis] = BitConverter.ToDouble(OutBuf, 0);
                        }
                        else
                        {
                            // Axes that were not requested are reported as zero.
                            GroupValue.AxesValues[Axis] = 0.0f;
                        }
                    }

                    // return status
                    _api.CmdMemory.Seek(1 * 4, System.IO.SeekOrigin.Begin);
                    // Buf still holds 4 bytes, which is enough for the status at byte 4.
                    _api.CmdMemory.Read(Buf, 0, 4);

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<McGroupValue>((KsError)BitConverter.ToInt32(Buf, 0), GroupValue);
                }
                catch
                {
                    // An exception after the mutex was taken releases it here, and a general
                    // failure is returned.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McGroupValue>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Set Kinematic transformation (forward and inverse) parameters for a group of axes
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <param name="KinTransform">Kinematic transformation type. Please, refer to related documentation for the details of this parameter.</param>
        /// <param name="ExecutionMode">Whether the function executed in a blocking or non-block manner.</param>
        /// <returns>Error code.</returns>
        public KsCommandStatus SetKinTransform(int Index, McKinRef KinTransform, McExecutionMode ExecutionMode)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            // Every transform type other than Cartesian needs a parameter array. A Cartesian
            // transform may pass null, and then only its type is written.
            if (KinTransform.KinType != McKinType.kinCartesian3D1 && KinTransform.KinParameters == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }

            // The monitor serializes callers in the process. The mutex guards the shared memory
            // across processes.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctSetKinTransform);
                    // The shared area is cleared first, so parameter slots not written below reach
                    // the controller as zero.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // ExecutionMode (0 - Blocking, 1 - Non-blocking)
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    // The execution mode goes in slot 3 (byte 12).
                    Buf = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // KinTransform
                    _api.CmdMemory.Seek(18 * 4, System.IO.SeekOrigin.Begin);
                    // The transform type goes in slot 18 (byte 72). The parameter doubles follow
                    // it.
                    Buf = BitConverter.GetBytes((int)KinTransform.KinType);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    if (KinTransform.KinParameters != null)
                    {
                        // At most 6 parameters are sent, and extra entries are ignored. A shorter
                        // array leaves the remaining slots zero from the clear above.
                        for (int Axis = 0; Axis < KinTransform.KinParameters.Length && Axis < 6; ++Axis)
                        {
                            // Parameter n goes at byte (19 + 2n) * 4 = 76 + 8n. For example,
                            // parameter 0 is at byte 76 and parameter 5 is at byte 116, which ends
                            // at byte 124.
                            _api.CmdMemory.Seek((19 + (Axis * 2)) * 4, System.IO.SeekOrigin.Begin);
                            Buf = BitConverter.GetBytes(KinTransform.KinParameters[Axis]);
                            _api.CmdMemory.Write(Buf, 0, Buf.Length);
                        }
                    }

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound and the controller is signalled to process the
                    // request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If the request times out, the mutex is released before returning.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status object is built from the shared memory while the mutex is still
                    // held, so the reply cannot be overwritten first.
                    KsCommandStatus CmdReturn = new KsCommandStatus(_api.CmdMemory, 16);

                    _api.CmdMutex.ReleaseMutex();
                    return CmdReturn;
                }
                catch
                {
                    // An exception after the mutex was taken releases it here, and a general
                    // failure is returned.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Get Kinematic transformation (forward and inverse) parameters for a group of axes
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <returns>Related group kinematic transform.</returns>
        public KsReturn<McKinRef> GetKinTransform(int Index)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                return new KsReturn<McKinRef>(KsError.errSubsystemNotRunning);
            }

            // The monitor serializes callers in the process. The mutex guards the shared memory
            // across processes.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsReturn<McKinRef>(KsError.errLinkBusy);
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctGetKinTransform);
                    // The whole shared area is cleared before the request fields are written.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // ReqId
                    _api.CmdMemory.Seek(10 * 4, System.IO.SeekOrigin.Begin);
                    // An 8-byte double zero is written at slot 10 (byte 40), which spans slots 10
                    // and 11.
                    Buf = BitConverter.GetBytes(0.0);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound and the controller is signalled to process the
                    // request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If the request times out, the mutex is released and no reply is read.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McKinRef>(KsError.errTimeout);
                    }

                    // read reply
                    McKinRef KinTransform = new McKinRef
                    {
                        KinParameters = new double[3]
                    };

                    // return KinTransform
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    // In the reply, the transform type is at slot 3 (byte 12). This is a different
                    // offset from the one used when setting the transform.
                    _api.CmdMemory.Read(Buf, 0, 4);
                    KinTransform.KinType = (McKinType)BitConverter.ToInt32(Buf, 0);
                    // The array size depends on the type. Delta3D1 gets 4 parameters, SCARA4D1
                    // gets 3, and any other type keeps the default of 3.
                    if (KinTransform.KinType == McKinType.kinDelta3D1)
                    {
                        KinTransform.KinParameters = new double[4];
                    }
                    if (KinTransform.KinType == McKinType.kinSCARA4D1)
                    {
                        KinTransform.KinParameters = new double[3];
                    }
                    // Buf is enlarged to 8 bytes because the parameters are doubles. It is reused
                    // below for the 4-byte status.
                    Buf = new byte[8];
                    for (int Axis = 0; Axis < KinTransform.KinParameters.Length && Axis < 6; ++Axis)
                    {
                        // Parameter n is read from byte (4 + 2n) * 4 = 16 + 8n. For example, the
                        // fourth Delta3D1 parameter (n = 3) is at byte 40.
                        _api.CmdMemory.Seek((4 + (Axis * 2)) * 4, System.IO.SeekOrigin.Begin);
                        _api.CmdMemory.Read(Buf, 0, 8);
                        KinTransform.KinParameters[Axis] = BitConverter.ToDouble(Buf, 0);
                    }

                    // return status
                    _api.CmdMemory.Seek(1 * 4, System.IO.SeekOrigin.Begin);
                    // Only the first 4 bytes of the 8-byte buffer are filled. ToInt32 reads only
                    // those 4 bytes.
                    _api.CmdMemory.Read(Buf, 0, 4);

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<McKinRef>((KsError)BitConverter.ToInt32(Buf, 0), KinTransform);
                }
                catch
                {
                    // An exception after the mutex was taken releases it here, and a general
                    // failure is returned.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McKinRef>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Set cartesian transformation parameters for a group of axes
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <param name="TransX">Cartesian translation along X-axis. WCS: X – coordinate in WCS. RCS: Translation from WCS to RCS along X-axis.</param>
        /// <param name="TransY">Cartesian translation along Y-axis. WCS: Y – coordinate in WCS. RCS: Translation from WCS to RCS along Y-axis.</param>
        /// <param name="TransZ">Cartesian translation along Z-axis.WCS: Z – coordinate in WCS.RCS: Translation from WCS to RCS along Z-axis.</param>
        /// <param name="RotAngle1">Positive rotation relative to X-axis. WCS: Measured from X axis towards Y axis.RCS: Measured between X-axis of WCS and X-axis of RCS.</param>
        /// <param name="RotAngle2">Positive rotation relative to Y-axis. WCS: Measured from Y axis towards Z axis.RCS: Measured between Y - axis of WCS and Y - axis of RCS.</param>
        /// <param name="RotAngle3">Positive rotation relative to Z-axis. WCS: Measured from Z axis towards X axis.RCS: Measured between Z - axis of WCS and Z - axis of RCS.</param>
        /// <param name="ExecutionMode">Whether the function executed in a blocking or non-block manner.</param>
        /// <returns>Error code.</returns>
        public KsCommandStatus SetCartesianTransform(int Index, double TransX, double TransY, double TransZ, double RotAngle1, double RotAngle2, double RotAngle3, McExecutionMode ExecutionMode)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            // The monitor serializes callers in the process. The mutex guards the shared memory
            // across processes.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctSetCartesianTransform);
                    // The whole shared area is cleared before the fields are written.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // TransX
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    // The six doubles take two slots each, starting at slot 3. TransX is at byte
                    // 12, TransY at 20, TransZ at 28, RotAngle1 at 36, RotAngle2 at 44 and
                    // RotAngle3 at 52.
                    Buf = BitConverter.GetBytes(TransX);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // TransY
                    _api.CmdMemory.Seek(5 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(TransY);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // TransZ
                    _api.CmdMemory.Seek(7 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(TransZ);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // RotAngle1
                    _api.CmdMemory.Seek(9 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(RotAngle1);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // RotAngle2
                    _api.CmdMemory.Seek(11 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(RotAngle2);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // RotAngle3
                    _api.CmdMemory.Seek(13 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(RotAngle3);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // ExecutionMode (0 - Blocking, 1 - Non-blocking)
                    _api.CmdMemory.Seek(15 * 4, System.IO.SeekOrigin.Begin);
                    // The execution mode follows the last double, at slot 15 (byte 60).
                    Buf = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound and the controller is signalled to process the
                    // request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If the request times out, the mutex is released before returning.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status object is read while the mutex is still held.
                    KsCommandStatus CmdReturn = new KsCommandStatus(_api.CmdMemory, 16 * 4);

                    _api.CmdMutex.ReleaseMutex();
                    return CmdReturn;
                }
                catch
                {
                    // An exception after the mutex was taken releases it here, and a general
                    // failure is returned.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Get cartesian transformation parameters for a group of axes
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <returns>Group cartesian transform parameters.</returns>
        public KsReturn<McCartTransParams> GetCartesianTransform(int Index)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                return new KsReturn<McCartTransParams>(KsError.errSubsystemNotRunning);
            }

            // The monitor serializes callers in the process. The mutex guards the shared memory
            // across processes.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsReturn<McCartTransParams>(KsError.errLinkBusy);
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctGetCartesianTransform);
                    // The whole shared area is cleared before the request is written.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound and the controller is signalled to process the
                    // request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If the request times out, the mutex is released and no reply is read.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McCartTransParams>(KsError.errTimeout);
                    }

                    // read reply
                    McCartTransParams CartTransParams = new McCartTransParams();

                    Buf = new byte[8];

                    // Cartesian transform
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    // The reply uses the same layout as the set request: doubles at bytes 12, 20,
                    // 28, 36, 44 and 52.
                    _api.CmdMemory.Read(Buf, 0, 8);
                    CartTransParams.TransX = BitConverter.ToDouble(Buf, 0);
                    _api.CmdMemory.Seek(5 * 4, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(Buf, 0, 8);
                    CartTransParams.TransY = BitConverter.ToDouble(Buf, 0);
                    _api.CmdMemory.Seek(7 * 4, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(Buf, 0, 8);
                    CartTransParams.TransZ = BitConverter.ToDouble(Buf, 0);
                    _api.CmdMemory.Seek(9 * 4, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(Buf, 0, 8);
                    CartTransParams.RotAngle1 = BitConverter.ToDouble(Buf, 0);
                    _api.CmdMemory.Seek(11 * 4, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(Buf, 0, 8);
                    CartTransParams.RotAngle2 = BitConverter.ToDouble(Buf, 0);
                    _api.CmdMemory.Seek(13 * 4, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Read(Buf, 0, 8);
                    CartTransParams.RotAngle3 = BitConverter.ToDouble(Buf, 0);

                    // return status
                    _api.CmdMemory.Seek(1 * 4, System.IO.SeekOrigin.Begin);
                    // The 4-byte status is read into the first half of the 8-byte buffer.
                    _api.CmdMemory.Read(Buf, 0, 4);

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<McCartTransParams>((KsError)BitConverter.ToInt32(Buf, 0), CartTransParams);
                }
                catch
                {
                    // An exception after the mutex was taken releases it here, and a general
                    // failure is returned.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McCartTransParams>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Set group parameter value
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <param name="ParameterNumber">Group parameter enumerator.</param>
        /// <param name="Value">Group parameter value. Please, refer to related documentation for the details of this parameter.</param>
        /// <param name="ExecutionMode">Whether the function executed in a blocking or non-block manner.</param>
        /// <returns>Error code.</returns>
        public KsCommandStatus SetGroupParameter(int Index, McGroupParameter ParameterNumber, double Value, McExecutionMode ExecutionMode)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            // The monitor serializes callers in the process. The mutex guards the shared memory
            // across processes.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctSetGroupParameter);
                    // The whole shared area is cleared before the fields are written.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // ParameterNumber
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)ParameterNumber);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // Value
                    _api.CmdMemory.Seek(4 * 4, System.IO.SeekOrigin.Begin);
                    // The value is a double at byte 16, spanning slots 4 and 5. That is why the
                    // execution mode comes next at slot 6 (byte 24).
                    Buf = BitConverter.GetBytes(Value);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // ExecutionMode (0 - Blocking, 1 - Non-blocking)
                    _api.CmdMemory.Seek(6 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound and the controller is signalled to process the
                    // request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If the request times out, the mutex is released before returning.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // The status object is read while the mutex is still held.
                    KsCommandStatus CmdReturn = new KsCommandStatus(_api.CmdMemory, 7 * 4);

                    _api.CmdMutex.ReleaseMutex();
                    return CmdReturn;
                }
                catch
                {
                    // An exception after the mutex was taken releases it here, and a general
                    // failure is returned.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Get group parameter value
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <param name="ParameterNumber">Group parameter enumerator.</param>
        /// <returns>Group parameter.</returns>
        public KsReturn<double> GetGroupParameter(int Index, McGroupParameter ParameterNumber)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                return new KsReturn<double>(KsError.errSubsystemNotRunning);
            }

            // The monitor serializes callers in the process. The mutex guards the shared memory
            // across processes.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsReturn<double>(KsError.errLinkBusy);
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctGetGroupParameter);
                    // The whole shared area is cleared before the fields are written.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // ParameterNumber
                    _api.CmdMemory.Seek(3 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes((int)ParameterNumber);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound and the controller is signalled to process the
                    // request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If the request times out, the mutex is released and no reply is read.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<double>(KsError.errTimeout);
                    }
                    // return parameter
                    _api.CmdMemory.Seek(4 * 4, System.IO.SeekOrigin.Begin);
                    // The parameter value comes back as a double at byte 16, in the slot that the
                    // set request uses for the value.
                    byte[] OutBuf = new byte[8];
                    _api.CmdMemory.Read(OutBuf, 0, 8);

                    // return status
                    _api.CmdMemory.Seek(1 * 4, System.IO.SeekOrigin.Begin);
                    // A new 4-byte buffer is needed because Buf still holds the parameter number.
                    Buf = new byte[4];
                    _api.CmdMemory.Read(Buf, 0, 4);

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // The value is returned together with the controller's status. The caller must
                    // check the error before using the value.
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(Buf, 0), BitConverter.ToDouble(OutBuf, 0));
                }
                catch
                {
                    // An exception after the mutex was taken releases it here, and a general
                    // failure is returned.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<double>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Enable group.
        /// </summary>
        /// <param name="Index">Group index.</param>
        /// <returns>Error code..</returns>
        public KsError EnableGroup(int Index)
        {
            // return if sub-system is not running
            if (_api.SubsystemIsRunning().Value == false)
            {
                return KsError.errSubsystemNotRunning;
            }

            // The monitor serializes callers in the process. The mutex guards the shared memory
            // across processes.
            lock (_api.CmdMemory)
            {
                // try to take a lock on the command mutex, wait for up to 1sec
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return KsError.errLinkBusy;
                }

                try
                {
                    // fill request parameters
                    byte[] Buf = BitConverter.GetBytes((int)KsFunctions.fctEnableGroup);
                    // The whole shared area is cleared, so only the command code and group index
                    // are non-zero.
                    byte[] ZeroBuf = new byte[_api.APISMemSize];

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(ZeroBuf, 0, _api.APISMemSize);

                    // command
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);
                    // group index
                    _api.CmdMemory.Seek(2 * 4, System.IO.SeekOrigin.Begin);
                    Buf = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(Buf, 0, Buf.Length);

                    // start command processing and wait for ack event, wait for up to 10sec
                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    // The stream is rewound and the controller is signalled to process the
                    // request.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set();

                    // If the request times out, the mutex is released and no status is read.
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // return status
                    _api.CmdMemory.Seek(1 * 4, System.IO.SeekOrigin.Begin);
                    Buf = new byte[4];
                    // The status is read from slot 1 (byte 4).
                    _api.CmdMemory.Read(Buf, 0, 4);

                    _api.CmdMemory.Seek(0, System.IO.SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    return (KsError)BitConverter.ToInt32(Buf, 0);
                }
                catch
                {
                    // An exception after the mutex was taken releases it here, and a general
                    // failure is returned.
                    _api.CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }
            }
        }
    }
}
