/*
 * Exposes motion calls of a KINGSTAR OPC UA server through the IMotion and IMotionInternal
 * interfaces. Each public method passes _api.LockExecute the server-side function name, the
 * GetNodeId resolver, a delegate that builds the positional input arguments, a parser for the
 * output arguments, and a fallback that wraps a KsError into the method's own return type.
 * GetNodeId finds the API/Motion object and the named method node on the session held by _api.
 * Every parser reads the error code from outputArguments[0]; getters also read a value from
 * outputArguments[1], and command-style setters hand the whole array to _api.ParseCommandStatus.
 */
using Opc.Ua;
using System;
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// Shared Api instance, assigned once in the constructor; it supplies the Session used for
        /// browsing and the LockExecute and ParseCommandStatus helpers every method goes through.
        /// </summary>
        private Api _api;

        /// <summary>
        /// Only stores the reference; the session is first read when GetNodeId runs during a call.
        /// </summary>
        public Motion(Api api)
        {
            _api = api;
        }

        /// <summary>
        /// Returns two node ids in a fixed order: index 0 is the target of "1:API/1:Motion" and
        /// index 1 is the target of that path plus the function name, so both are found in one
        /// translate request.
        /// </summary>
        IList<NodeId> GetNodeId(string function)
        {
            // A fresh NamespaceTable already holds the standard OPC UA namespace at index 0, so
            // the appended vendor URI lands at index 1, which is what the "1:" prefixes in the
            // paths below refer to.
            var type_namespace = new NamespaceTable();
            type_namespace.Append("http://www.kingstar.com/");

            // Both paths start at the standard Objects folder, and the server answers them in
            // request order, so result 0 and result 1 match these two entries.
            BrowsePathCollection browsePaths = new BrowsePathCollection()
            {
                new BrowsePath()
                {
                    // RelativePath.Parse maps the "1:" prefix through the local table to the
                    // session's own namespace index; for function "SetAxisPosition" the second
                    // path becomes "1:API/1:Motion/1:SetAxisPosition".
                    RelativePath = RelativePath.Parse("1:API/1:Motion", _api.Session.TypeTree, type_namespace, _api.Session.NamespaceUris),
                    StartingNode = ObjectIds.ObjectsFolder
                },
                new BrowsePath()
                {
                    RelativePath = RelativePath.Parse("1:API/1:Motion/1:" + function, _api.Session.TypeTree, type_namespace, _api.Session.NamespaceUris),
                    StartingNode = ObjectIds.ObjectsFolder
                }
            };

            // A null request header is passed, and both paths are translated in a single round
            // trip.
            _api.Session.TranslateBrowsePathsToNodeIds(null, browsePaths, out BrowsePathResultCollection browsePathResults, out DiagnosticInfoCollection diagnosticInfos);

            // These throw when the result or diagnostic counts do not match the two requested
            // paths, which keeps the [0] and [1] reads below aligned.
            ClientBase.ValidateResponse(browsePathResults, browsePaths);
            ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);

            // Only the first target of each path is used, and an empty Targets list makes the
            // index throw; ToNodeId converts each expanded id using the session's namespace URIs.
            return new List<NodeId>() {
                ExpandedNodeId.ToNodeId(browsePathResults[0].Targets[0].TargetId, _api.Session.NamespaceUris),
                ExpandedNodeId.ToNodeId(browsePathResults[1].Targets[0].TargetId, _api.Session.NamespaceUris)
            };
        }

        /// <summary>
        /// Output 0 is the error code and output 1 an int array that is converted element by
        /// element to McControlMode.
        /// </summary>
        public KsReturn<McControlMode[]> GetAxisAvailableControlModes(int Index)
        {
            return _api.LockExecute(
                "GetAxisAvailableControlModes",
                GetNodeId,
                () => new object[] { Index },
                outputArguments =>
                {
                    // The array length sets the result length, so an empty server array gives an
                    // empty modes array; for example [0, 2] yields two modes with values 0 and 2.
                    McControlMode[] modes = new McControlMode[((int[])outputArguments[1]).Length];
                    for (int i = 0; i < modes.Length; i++)
                        modes[i] = (McControlMode)((int[])outputArguments[1])[i];

                    // The modes are returned together with the server error code, whether or not
                    // that code signals an error.
                    return new KsReturn<McControlMode[]>((KsError)(int)outputArguments[0], modes);
                },
                ksErr => new KsReturn<McControlMode[]>(ksErr));
        }

        /// <summary>
        /// ControlMode is sent as its int value, and the reply is turned into a KsCommandStatus by
        /// the shared parser.
        /// </summary>
        public KsCommandStatus SetAxisControlMode(int Index, McControlMode ControlMode)
        {
            return _api.LockExecute(
                "SetAxisControlMode",
                GetNodeId,
                () => new object[] { Index, (int)ControlMode },
                outputArguments => _api.ParseCommandStatus(outputArguments),
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Flattens the virtual axis into 24 values after Index: module, offset and invert for
        /// power status, alarm, power control and reset, then module, offset and length for
        /// encoder, target position, velocity and torque; the order must match the server method's
        /// argument order.
        /// </summary>
        public KsError SetVirtualAxis(int Index, McVirtualAxis Axis)
        {
            return _api.LockExecute(
                "SetVirtualAxis",
                GetNodeId,
                () => new object[] { Index, Axis.PowerStatusModule, Axis.PowerStatusOffset, Axis.PowerStatusInvert, Axis.AlarmModule, Axis.AlarmOffset, Axis.AlarmInvert, Axis.PowerControlModule, Axis.PowerControlOffset, Axis.PowerControlInvert, Axis.ResetModule, Axis.ResetOffset, Axis.ResetInvert, Axis.EncoderModule, Axis.EncoderOffset, Axis.EncoderLength, Axis.TargetPositionModule, Axis.TargetPositionOffset, Axis.TargetPositionLength, Axis.TargetVelocityModule, Axis.TargetVelocityOffset, Axis.TargetVelocityLength, Axis.TargetTorqueModule, Axis.TargetTorqueOffset, Axis.TargetTorqueLength },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Cycle is sent as a double, and the result is a command status, not a bare error code.
        /// </summary>
        public KsCommandStatus SetAxisInterpolation(int Index, double Cycle)
        {
            return _api.LockExecute(
                "SetAxisInterpolation",
                GetNodeId,
                () => new object[] { Index, Cycle },
                outputArguments => _api.ParseCommandStatus(outputArguments),
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Numerator and Denominator are sent as two separate doubles and are not divided here, so
        /// a zero Denominator reaches the server unchanged.
        /// </summary>
        public KsError SetAxisCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse)
        {
            return _api.LockExecute(
                "SetAxisCountsPerUnit",
                GetNodeId,
                () => new object[] { Index, Numerator, Denominator, Reverse },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Same argument shape as SetAxisCountsPerUnit; only the function name differs.
        /// </summary>
        public KsError SetAxisSecondEncoderCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse)
        {
            return _api.LockExecute(
                "SetAxisSecondEncoderCountsPerUnit",
                GetNodeId,
                () => new object[] { Index, Numerator, Denominator, Reverse },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Polarity is placed in the argument array as the enum value itself, unlike ControlMode
        /// above, which is cast to int.
        /// </summary>
        public KsError SetAxisTorquePolarity(int Index, McPolarity Polarity)
        {
            return _api.LockExecute(
                "SetAxisTorquePolarity",
                GetNodeId,
                () => new object[] { Index, Polarity },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Direction is likewise sent as the McPolarity value without an int cast.
        /// </summary>
        public KsError SetAxisDirection(int Index, McPolarity Direction)
        {
            return _api.LockExecute(
                "SetAxisDirection",
                GetNodeId,
                () => new object[] { Index, Direction },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Encoder is sent as the McEncoder value without an int cast.
        /// </summary>
        public KsError SetAxisEncoder(int Index, McEncoder Encoder)
        {
            return _api.LockExecute(
                "SetAxisEncoder",
                GetNodeId,
                () => new object[] { Index, Encoder },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Active is sent as a bool; the server's error code is the only result.
        /// </summary>
        public KsError EnableAxisUnitConversion(int Index, bool Active)
        {
            return _api.LockExecute(
                "EnableAxisUnitConversion",
                GetNodeId,
                () => new object[] { Index, Active },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// AxisSwitch, ModuleIndex, BitOffset and Invert follow Index positionally, so their order
        /// here sets the meaning on the server side.
        /// </summary>
        public KsError SetAxisHomeSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert)
        {
            return _api.LockExecute(
                "SetAxisHomeSwitch",
                GetNodeId,
                () => new object[] { Index, AxisSwitch, ModuleIndex, BitOffset, Invert },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Same shape as the home switch call, with Enable appended as the last argument.
        /// </summary>
        public KsError SetAxisPositiveLimitSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert, bool Enable)
        {
            return _api.LockExecute(
                "SetAxisPositiveLimitSwitch",
                GetNodeId,
                () => new object[] { Index, AxisSwitch, ModuleIndex, BitOffset, Invert, Enable },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Identical argument list to the positive limit switch; only the function name differs.
        /// </summary>
        public KsError SetAxisNegativeLimitSwitch(int Index, bool AxisSwitch, int ModuleIndex, int BitOffset, bool Invert, bool Enable)
        {
            return _api.LockExecute(
                "SetAxisNegativeLimitSwitch",
                GetNodeId,
                () => new object[] { Index, AxisSwitch, ModuleIndex, BitOffset, Invert, Enable },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// ProfileType is cast to int, and the seven remaining settings follow it in the order
        /// shown.
        /// </summary>
        public KsError SetAxisMotionProfile(int Index, McProfileSettings Settings)
        {
            return _api.LockExecute(
                "SetAxisMotionProfile",
                GetNodeId,
                () => new object[] { Index, (int)Settings.ProfileType, Settings.MinimumFollowingError, Settings.MaximumFollowingError, Settings.MaximumVelocity, Settings.Acceleration, Settings.Deceleration, Settings.Jerk, Settings.Jolt },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// The three factors are passed as given, with no range check here.
        /// </summary>
        public KsError SetAxisMotionProfileOverride(int Index, double VelocityFactor, double AccelerationFactor, double JerkFactor)
        {
            return _api.LockExecute(
                "SetAxisMotionProfileOverride",
                GetNodeId,
                () => new object[] { Index, VelocityFactor, AccelerationFactor, JerkFactor },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Sends 14 PID fields after Index in a fixed order that must match the server method's
        /// inputs.
        /// </summary>
        public KsError SetAxisVelocityPid(int Index, McPidSettings Settings)
        {
            return _api.LockExecute(
                "SetAxisVelocityPid",
                GetNodeId,
                () => new object[] { Index, Settings.KP, Settings.KI, Settings.KILimitPercent, Settings.KD, Settings.KV, Settings.KAA, Settings.KAD, Settings.KJ, Settings.ReducedGainsDelay, Settings.RgFactor, Settings.KIStoppedOnly, Settings.KDUseSecondEncoder, Settings.MinimumOutput, Settings.MaximumOutput },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Sends the same 14-field list as SetAxisVelocityPid; only the function name differs.
        /// </summary>
        public KsError SetAxisTorquePid(int Index, McPidSettings Settings)
        {
            return _api.LockExecute(
                "SetAxisTorquePid",
                GetNodeId,
                () => new object[] { Index, Settings.KP, Settings.KI, Settings.KILimitPercent, Settings.KD, Settings.KV, Settings.KAA, Settings.KAD, Settings.KJ, Settings.ReducedGainsDelay, Settings.RgFactor, Settings.KIStoppedOnly, Settings.KDUseSecondEncoder, Settings.MinimumOutput, Settings.MaximumOutput },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// ExecutionMode is cast to int, and Relative is passed as a bool next to Position.
        /// </summary>
        public KsCommandStatus SetAxisPositionOffset(int Index, double Position, bool Relative, McExecutionMode ExecutionMode)
        {
            return _api.LockExecute(
                "SetAxisPositionOffset",
                GetNodeId,
                () => new object[] { Index, Position, Relative, (int)ExecutionMode },
                outputArguments => _api.ParseCommandStatus(outputArguments),
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Output 1 is unboxed straight to double, so the server must return a Double; a boxed
        /// value of any other type throws InvalidCastException.
        /// </summary>
        public KsReturn<double> GetAxisParameter(int Index, McAxisParameter ParameterNumber)
        {
            return _api.LockExecute(
                "GetAxisParameter",
                GetNodeId,
                () => new object[] { Index, (int)ParameterNumber },
                outputArguments => new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]),
                ksErr => new KsReturn<double>(ksErr));
        }

        /// <summary>
        /// ParameterNumber and ExecutionMode are both cast to int around the double Value.
        /// </summary>
        public KsCommandStatus SetAxisParameter(int Index, McAxisParameter ParameterNumber, double Value, McExecutionMode ExecutionMode)
        {
            return _api.LockExecute(
                "SetAxisParameter",
                GetNodeId,
                () => new object[] { Index, (int)ParameterNumber, Value, (int)ExecutionMode },
                outputArguments => _api.ParseCommandStatus(outputArguments),
                ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// Source is sent as int, and output 1 is unboxed as double, as in GetAxisParameter.
        /// </summary>
        public KsReturn<double> GetAxisPosition(int Index, McSource Source)
        {
            return _api.LockExecute(
                "GetAxisPosition",
                GetNodeId,
                () => new object[] { Index, (int)Source },
                outputArguments => new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]),
                ksErr => new KsReturn<double>(ksErr));
        }

        /// <summary>
        /// Sends Index and Position and returns only the server error code.
        /// </summary>
        public KsError SetAxisPosition(int Index, double Position)
        {
            return _api.LockExecute(
                "SetAxisPosition",
                GetNodeId,
                () => new object[] { Index, Position },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Same request and reply shape as GetAxisPosition under a different function name.
        /// </summary>
        public KsReturn<double> GetAxisVelocity(int Index, McSource Source)
        {
            return _api.LockExecute(
                "GetAxisVelocity",
                GetNodeId,
                () => new object[] { Index, (int)Source },
                outputArguments => new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]),
                ksErr => new KsReturn<double>(ksErr));
        }

        /// <summary>
        /// Sends Index and Velocity and returns only the server error code.
        /// </summary>
        public KsError SetAxisVelocity(int Index, double Velocity)
        {
            return _api.LockExecute(
                "SetAxisVelocity",
                GetNodeId,
                () => new object[] { Index, Velocity },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr);
        }

        /// <summary>
        /// Same request and reply shape as GetAxisPosition, reading the torque from output 1.
        /// </summary>
        public KsReturn<double> GetAxisTorque(int Index, McSource Source)
        {
            return _api.LockExecute(
                "GetAxisTorque",
                GetNodeId,
                () => new object[] { Index, (int)Source },
                outputArguments => new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]),
                ksErr => new KsReturn<double>(ksErr));
        }
    }
}
