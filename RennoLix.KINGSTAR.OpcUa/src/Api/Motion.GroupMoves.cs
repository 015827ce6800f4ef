/*
 * Forwards group-motion requests to a remote server through `_api.LockExecute`, each time with a
 * method name, `GetNodeId`, a lambda that builds the input argument array, a lambda that turns
 * output arguments into a result, and a lambda that wraps a `KsError` into a failure result. The
 * input arrays are positional, so their order must match what the server method expects, and most
 * enum parameters are sent as their int value. The command methods share `_api.ParseCommandStatus`
 * for decoding. `GetGroupsStatus` instead unpacks one fixed-layout byte block per group with
 * `ReadDoubles`, so the byte offsets here must stay in step with the server's layout.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using System;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        public KsReturn<GroupStatus[]> GetGroupsStatus(int[] Indexes)
        {
            // Null and empty index arrays are rejected with different error codes before any
            // remote call is made.
            if (Indexes == null)
                return new KsReturn<GroupStatus[]>(KsError.errNullParameter);
            if (Indexes.Length == 0)
                return new KsReturn<GroupStatus[]>(KsError.errWrongParameter);
            return _api.LockExecute(
                "GetGroupsStatus",
                GetNodeId,
                () => { return new object[] { Indexes }; },
                (outputArguments) =>
                {
                    // Output slot 0 holds the error code; on any error the status array is never
                    // built, so slots 1 and 2 are only read on success.
                    if ((int)outputArguments[0] != (int)KsError.errNoError)
                        return new KsReturn<GroupStatus[]>((KsError)((int)outputArguments[0]));

                    // Slot 1 gives the group count and sizes the result, and slot 2 must be a
                    // jagged byte array with at least that many blocks, or indexing it throws.
                    GroupStatus[] status = new GroupStatus[(int)outputArguments[1]];
                    for (int i = 0; i < status.Length; i++)
                    {
                        // Each block is a packed layout with no padding: a 4-byte state, a 2-byte
                        // motion error, then arrays of 8-byte doubles in host byte order
                        // (BitConverter), ending with four path doubles; the last read at 3934
                        // needs a block of at least 3942 bytes.
                        byte[] data = ((byte[][])outputArguments[2])[i];
                        status[i] = new GroupStatus();
                        status[i].State = (GroupState)BitConverter.ToInt32(data, 0);
                        status[i].MotionError = BitConverter.ToUInt16(data, 4);
                        // 64 doubles span 512 bytes, so 6 + 512 = 518 is where the next array
                        // starts; every following offset is the previous offset plus 8 times its
                        // count.
                        status[i].AcsPositionActualValue = ReadDoubles(data, 6, 64);
                        // The 14-double arrays take 112 bytes each: 518 + 112 = 630, 630 + 112 =
                        // 742.
                        status[i].McsPositionActualValue = ReadDoubles(data, 518, 14);
                        status[i].PcsPositionActualValue = ReadDoubles(data, 630, 14);
                        status[i].AcsPositionSetValue = ReadDoubles(data, 742, 64);
                        status[i].McsPositionSetValue = ReadDoubles(data, 1254, 14);
                        status[i].PcsPositionSetValue = ReadDoubles(data, 1366, 14);
                        status[i].AcsVelocityActualValue = ReadDoubles(data, 1478, 64);
                        // From velocity on, the two 6-double arrays take 48 bytes each: 1990 + 48
                        // = 2038, 2038 + 48 = 2086.
                        status[i].McsVelocityActualValue = ReadDoubles(data, 1990, 6);
                        status[i].PcsVelocityActualValue = ReadDoubles(data, 2038, 6);
                        status[i].AcsVelocitySetValue = ReadDoubles(data, 2086, 64);
                        status[i].McsVelocitySetValue = ReadDoubles(data, 2598, 6);
                        status[i].PcsVelocitySetValue = ReadDoubles(data, 2646, 6);
                        status[i].AcsAccelerationActualValue = ReadDoubles(data, 2694, 64);
                        status[i].McsAccelerationActualValue = ReadDoubles(data, 3206, 6);
                        status[i].PcsAccelerationActualValue = ReadDoubles(data, 3254, 6);
                        status[i].AcsAccelerationSetValue = ReadDoubles(data, 3302, 64);
                        status[i].McsAccelerationSetValue = ReadDoubles(data, 3814, 6);
                        status[i].PcsAccelerationSetValue = ReadDoubles(data, 3862, 6);
                        // The four path values are single doubles at consecutive 8-byte steps,
                        // right after the last 6-double array (3862 + 48 = 3910).
                        status[i].PathVelocityActualValue = BitConverter.ToDouble(data, 3910);
                        status[i].PathVelocitySetValue = BitConverter.ToDouble(data, 3918);
                        status[i].PathAccelerationActualValue = BitConverter.ToDouble(data, 3926);
                        status[i].PathAccelerationSetValue = BitConverter.ToDouble(data, 3934);
                    }
                    // At this point slot 0 is known to equal `errNoError`, so the result carries
                    // success together with the decoded statuses.
                    return new KsReturn<GroupStatus[]>((KsError)((int)outputArguments[0]), status);
                },
                (ksErr) =>
                {
                    return new KsReturn<GroupStatus[]>(ksErr);
                },
                0
            );
        }

        /// <summary>
        /// Reads `count` consecutive doubles starting at `offset`, each 8 bytes further on; for
        /// example, offset 518 with count 14 reads bytes 518 to 629. A block too short for the last
        /// read makes BitConverter throw.
        /// </summary>
        private static double[] ReadDoubles(byte[] data, int offset, int count)
        {
            double[] values = new double[count];
            for (int j = 0; j < count; j++)
            {
                values[j] = BitConverter.ToDouble(data, offset + j * 8);
            }
            return values;
        }

        /// <summary>
        /// Asks the server for one group's state by index; the result pairs the returned error code
        /// with the state.
        /// </summary>
        public KsReturn<GroupState> GetGroupState(int Index)
        {
            return _api.LockExecute(
                "GetGroupState",
                GetNodeId,
                () => { return new object[] { Index }; },
                (outputArguments) =>
                {
                    // The state in slot 1 is read along with the code in slot 0 without checking
                    // the code first, so the output must always hold both entries.
                    return new KsReturn<GroupState>((KsError)((int)outputArguments[0]), (GroupState)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<GroupState>(ksErr);
                },
                0
            );
        }

        /// <summary>
        /// Fetches one group's stored error by index; slot 0 is the call's own error code and slot
        /// 1 is the group's error value, both cast from int.
        /// </summary>
        public KsReturn<KsError> GetGroupError(int Index)
        {
            return _api.LockExecute(
                "GetGroupError",
                GetNodeId,
                () => { return new object[] { Index }; },
                (outputArguments) =>
                {
                    return new KsReturn<KsError>((KsError)((int)outputArguments[0]), (KsError)((int)outputArguments[1]));
                },
                (ksErr) =>
                {
                    return new KsReturn<KsError>(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Sends a stop for the group with the given deceleration and jerk; the outcome comes back
        /// as a command status decoded by the shared parser.
        /// </summary>
        public KsCommandStatus StopGroup(int Index, double Deceleration, double Jerk)
        {
            return _api.LockExecute(
                "StopGroup",
                GetNodeId,
                () => { return new object[] { Index, Deceleration, Jerk }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }

        /// <summary>
        /// Like `StopGroup` but with a buffer mode appended as the fourth argument; here the enum
        /// value is placed in the array as-is, not cast to int.
        /// </summary>
        public KsCommandStatus HaltGroup(int Index, double Deceleration, double Jerk, McBufferMode BufferMode)
        {
            return _api.LockExecute(
                "HaltGroup",
                GetNodeId,
                () => { return new object[] { Index, Deceleration, Jerk, BufferMode }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Starts a jog with one velocity per entry of the array, which is passed through
        /// unchanged, followed by scalar acceleration, deceleration and jerk and the coordinate
        /// system as an int.
        /// </summary>
        public KsCommandStatus JogGroup(int Index, double[] Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem)
        {
            return _api.LockExecute(
                "JogGroup",
                GetNodeId,
                () => { return new object[] { Index, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Sends distance and velocity arrays ahead of the scalar dynamics; the two arrays are
        /// forwarded without any length check here, so any mismatch is left to the server.
        /// </summary>
        public KsCommandStatus InchGroup(int Index, double[] Distance, double[] Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem)
        {
            return _api.LockExecute(
                "InchGroup",
                GetNodeId,
                () => { return new object[] { Index, Distance, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Sends the target position with velocity, acceleration, deceleration and jerk given as
        /// ratios, then the coordinate system, buffer mode and transition mode as ints, and the
        /// transition parameter array last.
        /// </summary>
        public KsCommandStatus MoveDirectAbsolute(int Index, double[] Position, double VelRatio, double AccRatio, double DecRatio, double JerkRatio, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveDirectAbsolute",
                GetNodeId,
                () => { return new object[] { Index, Position, VelRatio, AccRatio, DecRatio, JerkRatio, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Same argument order as `MoveDirectAbsolute`, with a distance array in place of the
        /// absolute position.
        /// </summary>
        public KsCommandStatus MoveDirectRelative(int Index, double[] Distance, double VelRatio, double AccRatio, double DecRatio, double JerkRatio, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveDirectRelative",
                GetNodeId,
                () => { return new object[] { Index, Distance, VelRatio, AccRatio, DecRatio, JerkRatio, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Unlike the direct moves, velocity, acceleration, deceleration and jerk are sent as
        /// absolute values rather than ratios; the trailing enum and transition arguments keep the
        /// same order.
        /// </summary>
        public KsCommandStatus MoveLinearAbsolute(int Index, double[] Position, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveLinearAbsolute",
                GetNodeId,
                () => { return new object[] { Index, Position, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Identical layout to `MoveLinearAbsolute`, with a distance array replacing the position
        /// array.
        /// </summary>
        public KsCommandStatus MoveLinearRelative(int Index, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveLinearRelative",
                GetNodeId,
                () => { return new object[] { Index, Distance, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Uses the same argument layout as `MoveLinearRelative`; only the server method name
        /// differs.
        /// </summary>
        public KsCommandStatus MoveLinearAdditive(int Index, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveLinearAdditive",
                GetNodeId,
                () => { return new object[] { Index, Distance, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Circular moves insert the circle mode (as int), the auxiliary point and end point
        /// arrays, and the path choice (as int) between the index and the dynamics, then end with
        /// the same coordinate, buffer and transition arguments as the linear moves.
        /// </summary>
        public KsCommandStatus MoveCircularAbsolute(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveCircularAbsolute",
                GetNodeId,
                () => { return new object[] { Index, (int)CircMode, AuxPoint, EndPoint, (int)PathChoice, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Same argument order as `MoveCircularAbsolute`; only the server method name differs.
        /// </summary>
        public KsCommandStatus MoveCircularRelative(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveCircularRelative",
                GetNodeId,
                () => { return new object[] { Index, (int)CircMode, AuxPoint, EndPoint, (int)PathChoice, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Shares the circular argument layout exactly; only the method name sent to the server
        /// changes.
        /// </summary>
        public KsCommandStatus MoveCircularAdditive(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveCircularAdditive",
                GetNodeId,
                () => { return new object[] { Index, (int)CircMode, AuxPoint, EndPoint, (int)PathChoice, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
        /// <summary>
        /// Extends the circular layout by inserting depth and pitch directly after the path choice,
        /// so every later argument shifts two places on the server side.
        /// </summary>
        public KsCommandStatus MoveHelicalAbsolute(int Index, McCircMode CircMode, double[] AuxPoint, double[] EndPoint, McCircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            return _api.LockExecute(
                "MoveHelicalAbsolute",
                GetNodeId,
                () => { return new object[] { Index, (int)CircMode, AuxPoint, EndPoint, (int)PathChoice, Depth, Pitch, Velocity, Acceleration, Deceleration, Jerk, (int)CoordSystem, (int)BufferMode, (int)TransitionMode, TransitionParameter }; },
                (outputArguments) =>
                {
                    return _api.ParseCommandStatus(outputArguments);
                },
                (ksErr) =>
                {
                    return new KsCommandStatus(ksErr);
                },
                0
            );
        }
    }
}
