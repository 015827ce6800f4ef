/*
 * Runs synchronous requests over a shared command buffer held by _api and decodes the replies.
 * Each request first checks that the subsystem is running. It then takes the in-process lock on
 * CmdMemory and CmdMutex, zeroes APISMemSize bytes, writes a function code at offset 0 and the
 * arguments at fixed byte offsets, sets CmdReqEvt and waits for CmdAckEvt. Getters then read
 * doubles from fixed offsets and a 32-bit KsError at offset 4; setters build a KsCommandStatus
 * from a method-specific offset. All methods share CmdMemory's contents and stream position, so
 * each write-signal-read sequence must stay inside both locks, and every path that holds the mutex
 * releases it.
 */
using System;
using System.Text;
using RennoLix.KINGSTAR.Base.Api;
using System.IO;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion: IMotion, IMotionInternal
    {
        // Implementation for IMotion

        /// <summary>
        /// Gets values of velocities.
        /// </summary>
        public KsReturn<McGroupValue> GetGroupVelocity(int Index, McCoordSystem CoordSystem, McSource Source)
        {
            McGroupValue retVal = new McGroupValue();
            byte[] data;
            int numAxis;
            byte[] states = new byte[_api.APISMemSize];


            // The running check comes before any lock or buffer access, so a stopped subsystem
            // returns errSubsystemNotRunning without waiting on the mutex.
            if( (_api.SubsystemIsRunning().Value) != true)
            {
                return new KsReturn<McGroupValue>(KsError.errSubsystemNotRunning);
            }

            // The monitor lock orders threads of this process on the stream. CmdMutex is a second
            // gate inside it, and waiting more than one second for it returns errLinkBusy before
            // anything has been written.
            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsReturn<McGroupValue>(KsError.errLinkBusy);
                }

                try
                {

                    // Clear RTX buffer
                    data = BitConverter.GetBytes((int)KsFunctions.fctGetGroupVelocity);
                    states = new byte[_api.APISMemSize];
                    
                    // Write zeros in requested memory space
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Zeroing the whole APISMemSize region first means that any field this request
                    // does not write, and any reply slot left unfilled, reads as zero rather than
                    // as bytes from an earlier command.
                    _api.CmdMemory.Write(states, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // The 4-byte function code goes at offset 0. Offset 4 stays zero here and is
                    // where the reply's error code is read from afterwards.
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // The request layout is four 4-byte ints: Index at 8, coordinate system at 12,
                    // source at 16 and axis count at 20.
                    data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Coord
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Source
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Axis number
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    // The axis count is 64 for mcAxisCoordSystem and 3 for any other system. The
                    // same numAxis later limits how many reply values the loop reads, so sender
                    // and reader agree on the count.
                    numAxis = 64;
                    if((int)CoordSystem != (int)McCoordSystem.mcAxisCoordSystem)
                    {
                        numAxis = 3;
                    }
                    
                    data = BitConverter.GetBytes(numAxis);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Request command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // This zero-timeout wait does not block and its result is ignored. If the ack
                    // event auto-resets, it consumes a signal left from an earlier exchange, so
                    // the 10-second wait below returns only for this request.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for command complete or timeout
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        // After 10 seconds without an ack, the mutex is released and errTimeout is
                        // returned. The buffer still holds this request and no reply is read.
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McGroupValue>(KsError.errTimeout);
                    }

                    // AxesValues always has 64 entries, whatever numAxis is, so callers can index
                    // it the same way for every coordinate system.
                    retVal.AxesValues = new double[64];

                    // Read values to send back to client
                    byte[] buf = new byte[8];

                    // The path value is a double at offset 24, just before the per-axis doubles.
                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    _api.CmdMemory.Read(buf, 0, 8);
                    retVal.PathValue = BitConverter.ToDouble(buf, 0);

                    for (int i = 0; i < 64; i++)
                    {
                        if( i < numAxis)
                        {
                            // The offset (8 + i*2)*4 equals 32 + 8i. For example, i=0 reads at 32,
                            // i=2 at 48 and i=63 at 536, so the axis doubles follow the path value
                            // at 24 with no gaps.
                            _api.CmdMemory.Seek( (8 + i*2)*4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(buf, 0, 8);
                            retVal.AxesValues[i] = BitConverter.ToDouble(buf, 0);
                        }
                        else
                        {
                            // Entries at or above numAxis are set to zero and not read. With a
                            // non-axis coordinate system, indices 3 to 63 are always 0.
                            retVal.AxesValues[i] = 0;
                        }
                    }

                    // Get error code
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // At this point data is still the 4-byte array from GetBytes(numAxis). It is
                    // reused to hold the error code read from offset 4.
                    _api.CmdMemory.Read(data, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // The values are returned together with whatever error code was read. A
                    // nonzero code does not clear them, so callers must check the error before
                    // using PathValue or AxesValues.
                    return new KsReturn<McGroupValue>((KsError)BitConverter.ToInt32(data, 0), retVal);
                }
                catch
                {
                    // Any exception from the stream or from a conversion releases the mutex and
                    // becomes errFailed. No partial values are returned.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McGroupValue>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Gets values of accelerations
        /// </summary>
        public KsReturn<McGroupValue> GetGroupAcceleration(int Index, McCoordSystem CoordSystem, McSource Source)
        {
            // Uses the same exchange, request layout and reply offsets as GetGroupVelocity; only
            // the function code at offset 0 differs. A layout change in one of the two must be
            // made in the other as well.
            McGroupValue retVal = new McGroupValue();
            byte[] data;
            int numAxis;
            byte[] states = new byte[_api.APISMemSize];

            if ((_api.SubsystemIsRunning().Value) != true)
            {
                return new KsReturn<McGroupValue>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsReturn<McGroupValue>(KsError.errLinkBusy);
                }

                try
                {

                    // Clear RTX buffer
                    data = BitConverter.GetBytes((int)KsFunctions.fctGetGroupAcceleration);
                    states = new byte[_api.APISMemSize];

                    // Write zeros in requested memory space
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(states, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Axis index
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Coord
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Source
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Axis number
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    // As in GetGroupVelocity, 64 values are requested for the axis coordinate
                    // system and 3 otherwise, and the count also limits the read loop below.
                    numAxis = 64;
                    if ((int)CoordSystem != (int)McCoordSystem.mcAxisCoordSystem)
                    {
                        numAxis = 3;
                    }

                    data = BitConverter.GetBytes(numAxis);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Request command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for command complete or timeout
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McGroupValue>(KsError.errTimeout);
                    }

                    retVal.AxesValues = new double[64];

                    // Read values to send back to client
                    byte[] buf = new byte[8];

                    _api.CmdMemory.Seek(24, SeekOrigin.Begin);
                    _api.CmdMemory.Read(buf, 0, 8);
                    retVal.PathValue = BitConverter.ToDouble(buf, 0);

                    for (int i = 0; i < 64; i++)
                    {
                        if (i < numAxis)
                        {
                            // Reads from 32 + 8i, the same offsets as the velocity reply.
                            _api.CmdMemory.Seek((8 + i * 2) * 4, SeekOrigin.Begin);
                            _api.CmdMemory.Read(buf, 0, 8);
                            retVal.AxesValues[i] = BitConverter.ToDouble(buf, 0);
                        }
                        else
                        {
                            retVal.AxesValues[i] = 0;
                        }
                    }

                    // Get error code
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    _api.CmdMemory.Read(data, 0, 4);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McGroupValue>((KsError)BitConverter.ToInt32(data, 0), retVal);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McGroupValue>(KsError.errFailed);
                }
            }
        }    
                
        /// <summary>
        /// Sends a kinematic transform for object Index and returns the status that the other side
        /// writes into the buffer. The request holds Index at 8, the execution mode at 12, the type
        /// at 72 and up to six double parameters from 76.
        /// </summary>
        public KsCommandStatus SetKinTransform(int Index, McKinRef KinTransform, McExecutionMode ExecutionMode)
        {
            byte[] data;
            byte[] states = new byte[_api.APISMemSize];

            if ((_api.SubsystemIsRunning().Value) != true)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            
            // Parameters are required for every type except kinNone. A non-kinNone transform with
            // null KinParameters returns errNullParameter before the lock is taken. A kinNone
            // transform with null parameters is accepted.
            if(KinTransform.KinType != McKinType.kinNone)
            {
                if (KinTransform.KinParameters == null)
                {
                    return new KsCommandStatus(KsError.errNullParameter);
                }
            }

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {

                    // Clear RTX buffer
                    data = BitConverter.GetBytes((int)KsFunctions.fctSetKinTransform);
                    states = new byte[_api.APISMemSize];

                    // Write zeros in requested memory space
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(states, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Admin stuff

                    // Object ID
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // The object index sits at offset 8, in the same slot the group getters use
                    // for their index.
                    data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Execution mode
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Variables

                    // Type
                    _api.CmdMemory.Seek(72, SeekOrigin.Begin);
                    // The type is a 4-byte int at 72, well past the admin fields.
                    data = BitConverter.GetBytes((int)KinTransform.KinType);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Parameters (it is an array of double
                    if(KinTransform.KinParameters != null)
                    { 
                        // At most six parameters are written, at (19 + 2i)*4 = 76 + 8i: parameter
                        // 0 at 76, right after the type, and parameter 5 at 116. Extra array
                        // entries are ignored, and missing ones stay zero from the clearing step.
                        for (int i = 0; i < KinTransform.KinParameters.Length && i < 6; i++)
                        {
                            _api.CmdMemory.Seek((19 + 2 * i) * 4, SeekOrigin.Begin);
                            data = BitConverter.GetBytes(KinTransform.KinParameters[i]);
                            _api.CmdMemory.Write(data, 0, data.Length);
                        }
                    }

                    // Request command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for command complete or timeout
                    if(_api.CmdAckEvt.WaitOne(10000) == false )
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    
                    // Get ObjId and Error returned
                    KsCommandStatus retVal = new KsCommandStatus(_api.CmdMemory,16);

                    // The status was read from offset 16 onward, which lies after the index at 8
                    // and the execution mode at 12.
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Requests the kinematic transform of object Index. The reply carries the type at offset
        /// 12, doubles from offset 16 and the error code at 4.
        /// </summary>
        public KsReturn<McKinRef> GetKinTransform(int Index)
        {
            McKinRef retVal = new McKinRef();
            byte[] data;
            byte[] states = new byte[_api.APISMemSize];

            if ((_api.SubsystemIsRunning().Value) != true)
            {
                return new KsReturn<McKinRef>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsReturn<McKinRef>(KsError.errLinkBusy);
                }

                try
                {

                    // Clear RTX buffer
                    data = BitConverter.GetBytes((int)KsFunctions.fctGetKinTransform);
                    states = new byte[_api.APISMemSize];

                    // Write zeros in requested memory space
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(states, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Admin stuff

                    // Object ID
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Index at offset 8 is the only argument that carries information.
                    data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Variables
                    // Place holder (nothing to send)
                    _api.CmdMemory.Seek(40, SeekOrigin.Begin);
                    // A zero double is written at offset 40. The region is already zero from the
                    // clearing step, so this leaves the request bytes unchanged.
                    data = BitConverter.GetBytes((double)0);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Request command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for command complete or timeout
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McKinRef>(KsError.errTimeout);
                    }

                    // Read values to send back to client
                    retVal.KinParameters = new double[3];
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(data, 0, 4);
                    // The type in the reply is a 4-byte int read from offset 12, not from 72 where
                    // SetKinTransform writes it in the request.
                    retVal.KinType = (McKinType)BitConverter.ToInt32(data, 0);

                    // The parameter count depends on the type: kinDelta3D1 gets 4, while
                    // kinSCARA4D1 and any other type keep the 3 allocated above. That count alone
                    // decides how many doubles are read.
                    if (retVal.KinType == McKinType.kinDelta3D1)
                    {
                        retVal.KinParameters = new double[4];
                    }

                    if (retVal.KinType == McKinType.kinSCARA4D1)
                    {
                        retVal.KinParameters = new double[3];
                    }

                    // data must be replaced with an 8-byte array first. It still holds the 4 bytes
                    // of GetBytes(Index), and reading 8 bytes into it would throw and return
                    // errFailed.
                    data = new byte[8];
                    for (int i = 0; i < retVal.KinParameters.Length && i < 6; i++)
                    {
                        // Parameters are read at (4 + 2i)*4 = 16 + 8i: offsets 16, 24 and 32, plus
                        // 40 for the fourth parameter of kinDelta3D1. The i < 6 bound is never
                        // reached, because at most 4 parameters are allocated.
                        _api.CmdMemory.Seek((4 + 2 * i) * 4, SeekOrigin.Begin);
                        _api.CmdMemory.Read(data, 0, 8);
                        retVal.KinParameters[i] = BitConverter.ToDouble(data, 0);
                    }

                    // Get error code
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Only 4 bytes are read into the 8-byte array, and ToInt32 decodes those first
                    // four as the error code.
                    _api.CmdMemory.Read(data, 0, 4);

                    // Return address to initial value
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McKinRef>((KsError)BitConverter.ToInt32(data, 0), retVal);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McKinRef>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Sends a translation and three rotation angles for object Index, as six doubles at
        /// offsets 12, 20, 28, 36, 44 and 52, with the execution mode as an int at 60. The status
        /// is then read from offset 64.
        /// </summary>
        public KsCommandStatus SetCartesianTransform(int Index, double TransX, double TransY, double TransZ, double RotAngle1, double RotAngle2, double RotAngle3, McExecutionMode ExecutionMode)
        {
            byte[] data;
            byte[] states = new byte[_api.APISMemSize];

            if ((_api.SubsystemIsRunning().Value) != true)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }

                try
                {

                    // Clear RTX buffer
                    data = BitConverter.GetBytes((int)KsFunctions.fctSetCartesianTransform);
                    states = new byte[_api.APISMemSize];

                    // Write zeros in requested memory space
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(states, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Admin stuff

                    // Object ID
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Variables

                    // Translation params
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The casts to double do not change the values; each field takes 8 bytes, so
                    // consecutive fields are 8 apart.
                    data = BitConverter.GetBytes((double)TransX);
                    _api.CmdMemory.Write(data, 0, data.Length);
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((double)TransY);
                    _api.CmdMemory.Write(data, 0, data.Length);
                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((double)TransZ);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Rotation Params
                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((double)RotAngle1);
                    _api.CmdMemory.Write(data, 0, data.Length);
                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((double)RotAngle2);
                    _api.CmdMemory.Write(data, 0, data.Length);
                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    data = BitConverter.GetBytes((double)RotAngle3);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Execution mode
                    _api.CmdMemory.Seek(60, SeekOrigin.Begin);
                    // The execution mode follows the last rotation angle, which occupies offsets
                    // 52 to 59. Here it comes after the variables, unlike in SetKinTransform,
                    // where it sits at 12.
                    data = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Request command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for command complete or timeout
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }

                    // Get ObjId and Error returned
                    KsCommandStatus retVal = new KsCommandStatus(_api.CmdMemory, 64);

                    // The status was read from offset 64, directly after the 4-byte execution mode
                    // at 60.
                    _api.CmdMutex.ReleaseMutex();
                    return retVal;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// Requests the Cartesian transform of object Index. Only the function code and Index are
        /// sent, and the six doubles come back at the same offsets that SetCartesianTransform
        /// writes them to.
        /// </summary>
        public KsReturn<McCartTransParams> GetCartesianTransform(int Index)
        {
            McCartTransParams retVal = new McCartTransParams();
            byte[] data;
            byte[] states = new byte[_api.APISMemSize];

            if ((_api.SubsystemIsRunning().Value) != true)
            {
                return new KsReturn<McCartTransParams>(KsError.errSubsystemNotRunning);
            }

            lock (_api.CmdMemory)
            {
                if (_api.CmdMutex.WaitOne(1000) == false)
                {
                    return new KsReturn<McCartTransParams>(KsError.errLinkBusy);
                }

                try
                {

                    // Clear RTX buffer
                    data = BitConverter.GetBytes((int)KsFunctions.fctGetCartesianTransform);
                    states = new byte[_api.APISMemSize];

                    // Write zeros in requested memory space
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(states, 0, _api.APISMemSize);

                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Object ID
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    // Index at offset 8 is the only argument.
                    data = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(data, 0, data.Length);

                    // Request command
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();

                    // Wait for command complete or timeout
                    if (_api.CmdAckEvt.WaitOne(10000) == false)
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsReturn<McCartTransParams>(KsError.errTimeout);
                    }

                    // A fresh 8-byte buffer is needed, because data still holds the 4 bytes from
                    // GetBytes(Index). Reading 8 bytes into that would throw and end in errFailed.
                    data = new byte[8];

                    // The translation is read from offsets 12, 20 and 28, and the rotations from
                    // 36, 44 and 52, each 8 bytes wide.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(data, 0, 8);
                    retVal.TransX = BitConverter.ToDouble(data, 0);

                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    _api.CmdMemory.Read(data, 0, 8);
                    retVal.TransY = BitConverter.ToDouble(data, 0);

                    _api.CmdMemory.Seek(28, SeekOrigin.Begin);
                    _api.CmdMemory.Read(data, 0, 8);
                    retVal.TransZ = BitConverter.ToDouble(data, 0);

                    _api.CmdMemory.Seek(36, SeekOrigin.Begin);
                    _api.CmdMemory.Read(data, 0, 8);
                    retVal.RotAngle1 = BitConverter.ToDouble(data, 0);

                    _api.CmdMemory.Seek(44, SeekOrigin.Begin);
                    _api.CmdMemory.Read(data, 0, 8);
                    retVal.RotAngle2 = BitConverter.ToDouble(data, 0);

                    _api.CmdMemory.Seek(52, SeekOrigin.Begin);
                    _api.CmdMemory.Read(data, 0, 8);
                    retVal.RotAngle3 = BitConverter.ToDouble(data, 0);

                    // Get error code
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // The error code is the first 4 bytes at offset 4, decoded from the start of
                    // the 8-byte array.
                    _api.CmdMemory.Read(data, 0, 4);

                    // Restore RTX position pointer
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdMutex.ReleaseMutex();
                    // As with the other getters, the transform values are returned alongside the
                    // error code even when that code is nonzero.
                    return new KsReturn<McCartTransParams>((KsError)BitConverter.ToInt32(data, 0), retVal);
                }
                catch
                {
                    // Any exception during the exchange releases the mutex and returns errFailed
                    // with no transform values.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsReturn<McCartTransParams>(KsError.errFailed);
                }
            }
        }
    } 
}
