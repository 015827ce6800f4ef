/*
 * Exposes axis motion commands by packing each call's parameters into a positional object array
 * and handing it, with a method name and GetNodeId, to _api.LockExecute. Every method passes three
 * lambdas: one builds the input arguments, one turns the returned output arguments into a result,
 * and one wraps a KsError into the same result type. Most commands return KsCommandStatus through
 * _api.ParseCommandStatus, while the simulate and cam-query methods read the output array by index
 * themselves. Enum parameters are sent as Int32 values. SetCamTable is the only method that checks
 * its input locally before calling LockExecute.
 */
using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {

        /// <summary>
        /// Sends the six motion values followed by every field of Status, flattened into one array,
        /// so the caller's existing status travels along with the new targets.
        /// </summary>
        public KsCommandStatus UpdateCommand(Double Position, Double Velocity, Double EndVelocity, Double Acceleration, Double Deceleration, Double Jerk, KsCommandStatus Status)
        {
            // The string names the method being executed, and GetNodeId is passed as a delegate
            // rather than called here. The ksErr lambda gives callers a KsCommandStatus even when
            // only an error code is available.
            return _api.LockExecute("UpdateCommand", GetNodeId,
                () =>
                {
                    // The array is positional, with 17 elements: six doubles and then the eleven
                    // Status fields. ErrorId is cast to Int32 so it goes out as a plain integer
                    // like the other enums in this file.
                    return new Object[]
                    {
                        Position,
                        Velocity,
                        EndVelocity,
                        Acceleration,
                        Deceleration,
                        Jerk,
                        Status.Handle,
                        Status.ValueLength,
                        Status.InSyncLatch,
                        Status.Done,
                        Status.InSync,
                        Status.InVelocity,
                        Status.Busy,
                        Status.Active,
                        Status.CommandAborted,
                        Status.Error,
                        (Int32) Status.ErrorId
                    };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Unlike the Move methods, it takes an EndVelocity and a HomingMode and no BufferMode.
        /// </summary>
        public KsCommandStatus HomeAxis(Int32 Index, Double Position, Double Velocity, Double EndVelocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction, McHomingMode HomingMode)
        {
            return _api.LockExecute("HomeAxis", GetNodeId,
                () =>
                {
                    // Direction and HomingMode are cast to Int32. Swapping any two doubles here
                    // would silently send, for example, Velocity where Acceleration is expected.
                    return new Object[] { Index, Position, Velocity, EndVelocity, Acceleration, Deceleration, Jerk, (Int32) Direction, (Int32) HomingMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Takes only deceleration and jerk, with no BufferMode, in contrast to HaltAxis.
        /// </summary>
        public KsCommandStatus StopAxis(Int32 Index, Double Deceleration, Double Jerk)
        {
            return _api.LockExecute("StopAxis", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Deceleration, Jerk };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Has the same inputs as StopAxis plus a BufferMode, which is sent as its Int32 value
        /// last.
        /// </summary>
        public KsCommandStatus HaltAxis(Int32 Index, Double Deceleration, Double Jerk, McBufferMode BufferMode)
        {
            return _api.LockExecute("HaltAxis", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Deceleration, Jerk, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// The target is an absolute Position, and a Direction is sent ahead of BufferMode in the
        /// argument list.
        /// </summary>
        public KsCommandStatus MoveAxisAbsolute(Int32 Index, Double Position, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction, McBufferMode BufferMode)
        {
            return _api.LockExecute("MoveAxisAbsolute", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Position, Velocity, Acceleration, Deceleration, Jerk, (Int32)Direction, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Sends a Distance and has no Direction argument, so the sign of Distance is the only
        /// thing that can express direction here.
        /// </summary>
        public KsCommandStatus MoveAxisRelative(Int32 Index, Double Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McBufferMode BufferMode)
        {
            return _api.LockExecute("MoveAxisRelative", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Distance, Velocity, Acceleration, Deceleration, Jerk, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Has the same argument layout as MoveAxisRelative and differs only in the method name
        /// passed to LockExecute.
        /// </summary>
        public KsCommandStatus MoveAxisAdditive(Int32 Index, Double Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McBufferMode BufferMode)
        {
            return _api.LockExecute("MoveAxisAdditive", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Distance, Velocity, Acceleration, Deceleration, Jerk, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Has no position or distance, so the argument list starts with Velocity right after
        /// Index.
        /// </summary>
        public KsCommandStatus MoveAxisVelocity(Int32 Index, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction, McBufferMode BufferMode)
        {
            return _api.LockExecute("MoveAxisVelocity", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Velocity, Acceleration, Deceleration, Jerk, (Int32)Direction, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Has no BufferMode, unlike MoveAxisVelocity, so the array ends with Direction.
        /// </summary>
        public KsCommandStatus JogAxis(Int32 Index, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction)
        {
            return _api.LockExecute("JogAxis", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Velocity, Acceleration, Deceleration, Jerk, (Int32)Direction };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Works like JogAxis but adds a Distance after Index.
        /// </summary>
        public KsCommandStatus InchAxis(Int32 Index, Double Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction)
        {
            return _api.LockExecute("InchAxis", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Distance, Velocity, Acceleration, Deceleration, Jerk, (Int32)Direction };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Sends just the axis index and an amplitude.
        /// </summary>
        public KsCommandStatus TestAxis(Int32 Index, Double Amplitude)
        {
            return _api.LockExecute("TestAxis", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Amplitude };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// IMotionInternal reference and not through Motion or IMotion.
        /// </summary>
        KsCommandStatus IMotionInternal.TuneAxisPid(Int32 Index, int loopType, bool SingleDirection, bool TcurveReversed, Double TcurveDis, Double TcurveVel, Double TcurveAcc, Double TcurveDec, Double TargetOvershoot, Double TargetTime)
        {
            return _api.LockExecute("TuneAxisPid", GetNodeId,
                () =>
                {
                    // loopType and the two flags are sent as their raw int and bool values, with
                    // no enum cast.
                    return new Object[] { Index, loopType, SingleDirection, TcurveReversed, TcurveDis, TcurveVel, TcurveAcc, TcurveDec, TargetOvershoot, TargetTime };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// TriggerIndex selects the trigger, and BufferMode is cast to Int32 like in the move
        /// commands.
        /// </summary>
        public KsCommandStatus AxisWaitForTrigger(int Index, int TriggerIndex, McBufferMode BufferMode)
        {
            return _api.LockExecute("AxisWaitForTrigger", GetNodeId,
                () =>
                {
                    return new Object[] { Index, TriggerIndex, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Returns the computed timings in a KsReturn&lt;McMoveDuration&gt; instead of a
        /// KsCommandStatus, so its output is parsed here rather than by ParseCommandStatus.
        /// </summary>
        public KsReturn<McMoveDuration> SimulateAxisAbsolute(Int32 Index, Double Position, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction)
        {
            return _api.LockExecute("SimulateAxisAbsolute", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Position, Velocity, Acceleration, Deceleration, Jerk, (Int32)Direction };
                },
                outputArguments =>
                {
                    // Output layout: [0] is the error code, then [1] acceleration time, [2]
                    // deceleration time and [3] total duration. Each is unboxed as Double, so the
                    // returned elements must be boxed doubles or the cast throws
                    // InvalidCastException.
                    var simulateResult = new McMoveDuration { AccelerationTime = (Double)outputArguments[1], DecelerationTime = (Double)outputArguments[2], Duration = (Double)outputArguments[3] };
                    // Element 0 is unboxed as Int32 and then converted to KsError. The result
                    // object is built before the error is known, so it is attached even when the
                    // code reports an error.
                    return new KsReturn<McMoveDuration>((KsError)(Int32)outputArguments[0], simulateResult);
                },
                ksErr => { return new KsReturn<McMoveDuration>(ksErr); }
            );
        }

        /// <summary>
        /// Uses the same output layout as SimulateAxisAbsolute, but the inputs take a Distance and
        /// have no Direction.
        /// </summary>
        public KsReturn<McMoveDuration> SimulateAxisRelative(Int32 Index, Double Distance, Double Velocity, Double Acceleration, Double Deceleration, Double Jerk)
        {
            return _api.LockExecute("SimulateAxisRelative", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Distance, Velocity, Acceleration, Deceleration, Jerk };
                },
                outputArguments =>
                {
                    var simulateResult = new McMoveDuration { AccelerationTime = (Double)outputArguments[1], DecelerationTime = (Double)outputArguments[2], Duration = (Double)outputArguments[3] };
                    return new KsReturn<McMoveDuration>((KsError)(Int32)outputArguments[0], simulateResult);
                },
                ksErr => { return new KsReturn<McMoveDuration>(ksErr); }
            );
        }

        /// <summary>
        /// Like MoveAxisAbsolute but adds EndVelocity after Velocity. Position is declared with the
        /// lowercase double alias, which is the same type as Double.
        /// </summary>
        public KsCommandStatus MoveAxisContinuousAbsolute(Int32 Index, double Position, Double Velocity, Double EndVelocity, Double Acceleration, Double Deceleration, Double Jerk, McDirection Direction, McBufferMode BufferMode)
        {
            return _api.LockExecute("MoveAxisContinuousAbsolute", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Position, Velocity, EndVelocity, Acceleration, Deceleration, Jerk, (Int32)Direction, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Relative counterpart of MoveAxisContinuousAbsolute. It has no Direction argument and
        /// places EndVelocity after Velocity.
        /// </summary>
        public KsCommandStatus MoveAxisContinuousRelative(Int32 Index, double Distance, Double Velocity, Double EndVelocity, Double Acceleration, Double Deceleration, Double Jerk, McBufferMode BufferMode)
        {
            return _api.LockExecute("MoveAxisContinuousRelative", GetNodeId,
                () =>
                {
                    return new Object[] { Index, Distance, Velocity, EndVelocity, Acceleration, Deceleration, Jerk, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Reads back the cam table stored at Index and rebuilds an McCamTable from eight output
        /// arguments.
        /// </summary>
        public KsReturn<McCamTable> GetCamTable(Int32 Index)
        {
            return _api.LockExecute("GetCamTable", GetNodeId,
                () =>
                {
                    return new Object[] { Index };
                },
                outputArguments =>
                {
                    // Output layout: [1] to [3] are flags, [4] is the interpolation type as an
                    // int, and [5] to [7] are arrays. The "as double[]" casts give null instead of
                    // throwing when an element is missing or of another type.
                    var camTable = new McCamTable
                    {
                        MasterAbsolute = (bool)outputArguments[1],
                        SlaveAbsolute = (bool)outputArguments[2],
                        Periodic = (bool)outputArguments[3],
                        InterpolationType = (McCamInterpolationType)(int)outputArguments[4],
                        MasterPositions = outputArguments[5] as double[],
                        SlavePositions = outputArguments[6] as double[],
                        PointParameters = outputArguments[7] as double[]
                    };
                    // Here element 0 is unboxed straight to KsError. This works when it holds a
                    // boxed Int32, because the enum can be unboxed from its underlying type.
                    return new KsReturn<McCamTable>((KsError)outputArguments[0], camTable);
                },
                ksErr => { return new KsReturn<McCamTable>(ksErr); }
            );
        }

        /// <summary>
        /// Validates the table locally and returns an error status without calling LockExecute when
        /// the table is rejected.
        /// </summary>
        public KsCommandStatus SetCamTable(int Index, McCamTable Table)
        {
            // The null check comes first so that the Length reads below cannot throw.
            // PointParameters is not checked and is sent as it is.
            if (Table.MasterPositions == null || Table.SlavePositions == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            // Master and slave arrays must pair up point for point. For example, 10 master
            // positions and 9 slave positions give errWrongParameter.
            if (Table.MasterPositions.Length != Table.SlavePositions.Length)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            // At most 2048 points are accepted: a length of 2048 passes and 2049 is rejected.
            // Empty arrays of equal length pass all three checks.
            if (Table.MasterPositions.Length > 2048)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            // Only reached after all three checks pass.
            return _api.LockExecute("SetCamTable", GetNodeId,
                () =>
                {
                    // Arrays are placed into the argument list as they are, and InterpolationType
                    // is cast to Int32, mirroring the int that GetCamTable reads back.
                    return new Object[]
                    {
                        Index,
                        Table.MasterAbsolute,
                        Table.SlaveAbsolute,
                        Table.Periodic,
                        (Int32)Table.InterpolationType,
                        Table.MasterPositions,
                        Table.SlavePositions,
                        Table.PointParameters,
                    };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Links the Master axis to the Slave axis through the cam table numbered Cam.
        /// </summary>
        public KsCommandStatus SetAxisCam(Int32 Master, Int32 Slave, Boolean Permanent, Double MasterOffset, Double SlaveOffset, Double MasterScaling, Double SlaveScaling, McCamStartMode StartMode, Double StartParameter, McSource MasterValueSource, Int32 Cam, McBufferMode BufferMode)
        {
            return _api.LockExecute("SetAxisCam", GetNodeId,
                () =>
                {
                    // Twelve positional arguments. StartMode, MasterValueSource and BufferMode are
                    // cast to Int32, while Permanent and the index values Master, Slave and Cam
                    // are sent as they are.
                    return new Object[] { Master, Slave, Permanent, MasterOffset, SlaveOffset, MasterScaling, SlaveScaling, (Int32)StartMode, StartParameter, (Int32)MasterValueSource, Cam, (Int32)BufferMode };
                },
                outputArguments => { return _api.ParseCommandStatus(outputArguments); },
                ksErr => { return new KsCommandStatus(ksErr); }
            );
        }

        /// <summary>
        /// Returns the cam state of the axis as a KsReturn&lt;McCamInfo&gt;, parsed locally from
        /// the output arguments.
        /// </summary>
        public KsReturn<McCamInfo> GetAxisCamInfo(int Index)
        {
            return _api.LockExecute("GetAxisCamInfo", GetNodeId,
                () =>
                {
                    return new Object[] { Index };
                },
                outputArguments =>
                {
                    // Output layout: [1] and [2] are Booleans, [3] and [4] are Int32, and [5] to
                    // [7] are Doubles. Each element is unboxed to its exact type, so a mismatched
                    // boxed type throws InvalidCastException.
                    var camInfo = new McCamInfo { InSync = (Boolean)outputArguments[1], EndOfProfile = (Boolean)outputArguments[2], RepetitionCount = (Int32)outputArguments[3], RowIndex = (Int32)outputArguments[4], SlaveTargetPosition = (Double)outputArguments[5], MinimumSlavePosition = (Double)outputArguments[6], MaximumSlavePosition = (Double)outputArguments[7] };
                    // As in the simulate methods, the error code at [0] goes through Int32 to
                    // KsError, and camInfo is returned alongside it whatever the code is.
                    return new KsReturn<McCamInfo>((KsError)(Int32)outputArguments[0], camInfo);
                },
                ksErr => { return new KsReturn<McCamInfo>(ksErr); }
            );
        }
    }
}
