/*
 * Exposes gearing, cam simulation, axis-group, kinematic and Cartesian transform operations by
 * forwarding each call through _api.LockExecute. Every method passes a name string, GetNodeId, a
 * lambda that packs its parameters into an object array (enums cast to int, arrays passed as they
 * are), and a lambda that reads the returned output array. In every parser, element 0 holds the
 * KsError and later elements hold the payload in a fixed order, so each cast must match the order
 * and boxed type the callee returns. A last lambda builds the return type from a bare KsError,
 * with no payload.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using System;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Sends the six cam inputs and rebuilds an McCamInfo from output elements 1 to 7, so a
        /// successful reply must carry eight elements. Each cast is an unboxing conversion, which
        /// needs the exact boxed type: a boxed long at index 3 would throw InvalidCastException on
        /// the (int) cast rather than convert.
        /// </summary>
        public KsReturn<McCamInfo> SimulateAxisCam(int Index, double MasterPosition, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling)
        {
            // The input array is built inside a lambda, so it is created only when LockExecute
            // invokes that lambda, not when SimulateAxisCam is entered.
            return _api.LockExecute("SimulateAxisCam",
                GetNodeId,
                () => new object[] { Index, MasterPosition, MasterOffset, SlaveOffset, MasterScaling, SlaveScaling },
                (outputArguments) =>
                {
                    // The payload is built before the error code is read, so all eight output
                    // elements must be present even when element 0 reports an error.
                    McCamInfo OutputValue = new McCamInfo(){
                        InSync = (bool)            outputArguments[1],
                        EndOfProfile = (bool)            outputArguments[2],
                        RepetitionCount = (int)            outputArguments[3],
                        RowIndex = (int)            outputArguments[4],
                        SlaveTargetPosition = (double)            outputArguments[5],
                        MinimumSlavePosition = (double)            outputArguments[6],
                        MaximumSlavePosition = (double)            outputArguments[7],
                    };

                    // Pairs the KsError from element 0 with the already filled McCamInfo; the
                    // payload is returned whatever that error value is.
                    return new KsReturn<McCamInfo>((KsError)outputArguments[0],
                      OutputValue);
                },
                ksErr => new KsReturn<McCamInfo>(ksErr));
        }

        /// <summary>
        /// The nine inputs must keep this order, with MasterValueSource and BufferMode sent as
        /// their int values. The reply is turned into a KsCommandStatus by _api.ParseCommandStatus,
        /// and the error lambda builds a KsCommandStatus from the KsError alone.
        /// </summary>
        public KsCommandStatus SetAxisGear(int Master, int Slave, bool Permanent, double Ratio, McSource MasterValueSource, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            return _api.LockExecute("SetAxisGear",
                GetNodeId,
                () => new object[] { Master, Slave, Permanent, Ratio, (int)MasterValueSource, Acceleration, Deceleration, Jerk, (int)BufferMode },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Extends the SetAxisGear argument list to fourteen entries, inserting sync positions,
        /// SyncMode as int, start distance and velocity between the source and the acceleration.
        /// Reordering any entry shifts every later one.
        /// </summary>
        public KsCommandStatus SetAxisGearInPos(int Master, int Slave, bool Permanent, double Ratio, McSource MasterValueSource, double MasterSyncPosition, double SlaveSyncPosition, McSyncMode SyncMode, double MasterStartDistance, double Velocity, double Acceleration, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            return _api.LockExecute("SetAxisGearInPos",
                GetNodeId,
                () => new object[] { Master, Slave, Permanent, Ratio, (int)MasterValueSource, MasterSyncPosition, SlaveSyncPosition, (int)SyncMode, MasterStartDistance, Velocity, Acceleration, Deceleration, Jerk, (int)BufferMode },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Returns only the KsError from output element 0. The error lambda passes the KsError
        /// through unchanged, so both paths yield the same type.
        /// </summary>
        public KsError AddAxisToGroup(int Index, int AxisIndex, int IndexInGroup)
        {
            return _api.LockExecute("AddAxisToGroup",
                GetNodeId,
                () => new object[] { Index, AxisIndex, IndexInGroup },
                (outputArguments) =>
                {
                    return (KsError)outputArguments[0];
                },
                ksErr => ksErr);
        }

        /// <summary>
        /// Identifies the member to remove by its slot IndexInGroup, not by axis index, and returns
        /// only element 0 as KsError.
        /// </summary>
        public KsError RemoveAxisFromGroup(int Index, int IndexInGroup)
        {
            return _api.LockExecute("RemoveAxisFromGroup",
                GetNodeId,
                () => new object[] { Index, IndexInGroup },
                (outputArguments) =>
                {
                    return (KsError)outputArguments[0];
                },
                ksErr => ksErr);
        }

        /// <summary>
        /// Takes just the group index and returns element 0 as KsError.
        /// </summary>
        public KsError UngroupAllAxes(int Index)
        {
            return _api.LockExecute("UngroupAllAxes",
                GetNodeId,
                () => new object[] { Index },
                (outputArguments) =>
                {
                    return (KsError)outputArguments[0];
                },
                ksErr => ksErr);
        }

        /// <summary>
        /// Sends CoordSystem as int and returns the int at output element 1 together with the
        /// KsError from element 0.
        /// </summary>
        public KsReturn<int> GetGroupConfiguration(int Index, int IndexInGroup, McCoordSystem CoordSystem)
        {
            return _api.LockExecute("GetGroupConfiguration",
                GetNodeId,
                () => new object[] { Index, IndexInGroup, (int)CoordSystem },
                (outputArguments) =>
                {
                    return new KsReturn<int>((KsError)outputArguments[0], (int)outputArguments[1]);
                },
                ksErr => new KsReturn<int>(ksErr));
        }

        /// <summary>
        /// The double[] at element 1 is cast by reference and returned without a length check, so
        /// its size is whatever the callee produced.
        /// </summary>
        public KsReturn<double[]> GetGroupPosition(int Index, McCoordSystem CoordSystem, McSource Source)
        {
            return _api.LockExecute("GetGroupPosition",
                GetNodeId,
                () => new object[] { Index, (int)CoordSystem, (int)Source },
                (outputArguments) =>
                {
                    return new KsReturn<double[]>((KsError)outputArguments[0], (double[])outputArguments[1]);
                },
                ksErr => new KsReturn<double[]>(ksErr));
        }

        /// <summary>
        /// Returns both the per-axis velocities (element 1) and a single path value (element 2) in
        /// an McGroupValue.
        /// </summary>
        public KsReturn<McGroupValue> GetGroupVelocity(int Index, McCoordSystem CoordSystem, McSource Source)
        {
            return _api.LockExecute("GetGroupVelocity",
                GetNodeId,
                () => new object[] { Index, (int)CoordSystem, (int)Source },
                (outputArguments) =>
                {
                    // AxesValues is the array reference from the output, not a copy made here.
                    var OutputValue = new McGroupValue()
                    {
                        AxesValues = (double[])outputArguments[1],
                        PathValue = (double)outputArguments[2],
                    };

                    return new KsReturn<McGroupValue>((KsError)outputArguments[0], OutputValue);
                },
                ksErr => new KsReturn<McGroupValue>(ksErr));
        }

        /// <summary>
        /// Uses the same three-element output layout as GetGroupVelocity: error, per-axis array,
        /// path value.
        /// </summary>
        public KsReturn<McGroupValue> GetGroupAcceleration(int Index, McCoordSystem CoordSystem, McSource Source)
        {
            return _api.LockExecute("GetGroupAcceleration",
                GetNodeId,
                () => new object[] { Index, (int)CoordSystem, (int)Source },
                (outputArguments) =>
                {
                    var OutputValue = new McGroupValue()
                    {
                        AxesValues = (double[])outputArguments[1],
                        PathValue = (double)outputArguments[2],
                    };

                    return new KsReturn<McGroupValue>((KsError)outputArguments[0], OutputValue);
                },
                ksErr => new KsReturn<McGroupValue>(ksErr));
        }

        /// <summary>
        /// Flattens the McKinRef into two entries, KinType as int followed by the KinParameters
        /// array, ahead of ExecutionMode as int.
        /// </summary>
        public KsCommandStatus SetKinTransform(int Index, McKinRef KinTransform, McExecutionMode ExecutionMode)
        {
            return _api.LockExecute("SetKinTransform",
                GetNodeId,
                () => new object[] { Index, (int)KinTransform.KinType, KinTransform.KinParameters, (int)ExecutionMode },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Reverses SetKinTransform's layout: element 1 becomes KinType and element 2 the parameter
        /// array.
        /// </summary>
        public KsReturn<McKinRef> GetKinTransform(int Index)
        {
            return _api.LockExecute("GetKinTransform",
                GetNodeId,
                () => new object[] { Index },
                (outputArguments) =>
                {
                    return new KsReturn<McKinRef>(
                        (KsError)outputArguments[0],
                        new McKinRef()
                        {
                            KinType = (McKinType)outputArguments[1],
                            KinParameters = (double[])outputArguments[2],
                        });
                },
                ksErr => new KsReturn<McKinRef>(ksErr));
        }

        /// <summary>
        /// Sends three translations then three rotation angles, in the same order
        /// GetCartesianTransform reads them back from elements 1 to 6.
        /// </summary>
        public KsCommandStatus SetCartesianTransform(int Index, double TransX, double TransY, double TransZ, double RotAngle1, double RotAngle2, double RotAngle3, McExecutionMode ExecutionMode)
        {
            return _api.LockExecute("SetCartesianTransform",
                GetNodeId,
                () => new object[] { Index, TransX, TransY, TransZ, RotAngle1, RotAngle2, RotAngle3, (int)ExecutionMode },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Reads six doubles from elements 1 to 6 into McCartTransParams; a reply with fewer
        /// elements would throw when indexed.
        /// </summary>
        public KsReturn<McCartTransParams> GetCartesianTransform(int Index)
        {
            return _api.LockExecute("GetCartesianTransform",
                GetNodeId,
                () => new object[] { Index },
                (outputArguments) =>
                {
                    return new KsReturn<McCartTransParams>(
                        (KsError)outputArguments[0], 
                        new McCartTransParams()
                        {
                            TransX = (double)outputArguments[1],
                            TransY = (double)outputArguments[2],
                            TransZ = (double)outputArguments[3],
                            RotAngle1 = (double)outputArguments[4],
                            RotAngle2 = (double)outputArguments[5],
                            RotAngle3 = (double)outputArguments[6],
                        });
                },
                ksErr => new KsReturn<McCartTransParams>(ksErr));
        }

        /// <summary>
        /// The parameter number goes out as int and the value returns as a double at element 1, so
        /// every parameter is read as double.
        /// </summary>
        public KsReturn<double> GetGroupParameter(int Index, McGroupParameter ParameterNumber)
        {
            return _api.LockExecute("GetGroupParameter",
                GetNodeId,
                () => new object[] { Index, (int)ParameterNumber },
                (outputArguments) =>
                {
                    return new KsReturn<double>((KsError)outputArguments[0], (double)outputArguments[1]);
                },
                ksErr => new KsReturn<double>(ksErr));
        }

        /// <summary>
        /// Mirrors GetGroupParameter but adds ExecutionMode and returns a KsCommandStatus built by
        /// _api.ParseCommandStatus.
        /// </summary>
        public KsCommandStatus SetGroupParameter(int Index, McGroupParameter ParameterNumber, double Value, McExecutionMode ExecutionMode)
        {
            return _api.LockExecute("SetGroupParameter",
                GetNodeId,
                () => new object[] { Index, (int)ParameterNumber, Value, (int)ExecutionMode },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Returns only the KsError in element 0; no command status is parsed.
        /// </summary>
        public KsError EnableGroup(int Index)
        {
            return _api.LockExecute("EnableGroup",
                GetNodeId,
                () => new object[] { Index },
                (outputArguments) =>
                {
                    return (KsError)outputArguments[0];
                },
                ksErr => ksErr);
        }

        /// <summary>
        /// Same shape as EnableGroup: group index in, KsError from element 0 out.
        /// </summary>
        public KsError DisableGroup(int Index)
        {
            return _api.LockExecute("DisableGroup",
                GetNodeId,
                () => new object[] { Index },
                (outputArguments) =>
                {
                    return (KsError)outputArguments[0];
                },
                ksErr => ksErr);
        }

        /// <summary>
        /// Position is placed in the input array as the same reference, not copied here, next to
        /// the Relative flag and two enums sent as int.
        /// </summary>
        public KsCommandStatus SetGroupPositionOffset(int Index, double[] Position, bool Relative, McCoordSystem CoordSystem, McExecutionMode ExecutionMode)
        {
            return _api.LockExecute("SetGroupPositionOffset",
                GetNodeId,
                () => new object[] { Index, Position, Relative, (int)CoordSystem, (int)ExecutionMode },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// The three factors go out in velocity, acceleration, jerk order. The result is a plain
        /// KsError, not a command status.
        /// </summary>
        public KsError SetGroupMotionProfileOverride(int Index, double VelocityFactor, double AccelerationFactor, double JerkFactor)
        {
            return _api.LockExecute("SetGroupMotionProfileOverride",
                GetNodeId,
                () => new object[] { Index, VelocityFactor, AccelerationFactor, JerkFactor },
                (outputArguments) =>
                {
                    return (KsError)outputArguments[0];
                },
                ksErr => ksErr);
        }

        /// <summary>
        /// Unlike EnableGroup and DisableGroup, the reply here is parsed into a KsCommandStatus
        /// rather than read as a bare KsError.
        /// </summary>
        public KsCommandStatus ResetGroup(int Index)
        {
            return _api.LockExecute("ResetGroup",
                GetNodeId,
                () => new object[] { Index },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                ksErr => new KsCommandStatus(ksErr));
        }
    }
}
