using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {

        #region Helical Interpolation Motion Commands

        /// <summary>
        /// The MoveHelicalRelative command instructs a group to perform a relative terminated helical (smooth-linear spiral) move.
        /// </summary>
        /// <param name="index">[In] Index for the group.</param>
        /// <param name="circMode">[In] Mode of operation for the motion command.</param>
        /// <param name="auxPoint">[In] Aux point in absolute working coordinates, defining the circular arc in the plane.</param>
        /// <param name="endPoint">[In] End point of helical move in absolute working coordinates.</param>
        /// <param name="pathChoice">[In] Motion direction to perform the circular arc in the plane.</param>
        /// <param name="depth">[In] The depth of the helical move, expressed as a differential distance in the machine coordinates.</param>
        /// <param name="pitch">[In] The difference in the third axis per revolution.</param>
        /// <param name="velocity">[In] Specifies the max velocity of the helical move in working coordinate units per second.</param>
        /// <param name="acceleration">[In] Specifies the acceleration rate of the helical move in working coordinate units per second squared.</param>
        /// <param name="deceleration">[In] Specifies the deceleration rate of the helical move in working coordinate units per second squared.</param>
        /// <param name="jerk">[In] Jerk used in move.</param>
        /// <param name="coordSystem">[In] Coordinate system of the move.</param>
        /// <param name="bufferMode">[In] Buffer mode of the command.</param>
        /// <param name="transitionMode">[In] Transition mode of the command.</param>
        /// <param name="transitionParameter">[In] Transition parameters array.</param>
        /// <returns>The command's status and MotionCommand handle.</returns>
        public KsCommandStatus MoveHelicalRelative(int index, McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double depth, double pitch, double velocity, double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter)
        {
            // The arguments are sent in this fixed order, with enums converted to their int
            // values. The remote method matches them by position, so reordering breaks the call.
            return _api.LockExecute("MoveHelicalRelative",
                GetNodeId,
                () => new object[] { index, (int)circMode, auxPoint, endPoint, (int)pathChoice, depth, pitch, velocity, acceleration, deceleration, jerk, (int)coordSystem, (int)bufferMode, (int)transitionMode, transitionParameter},
                 outputArguments => _api.ParseCommandStatus(outputArguments),
                 ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// The MoveHelicalAdditive command instructs a group to perform an additive terminated helical (smooth-linear spiral) move.
        /// </summary>
        /// <param name="index">[In] Index for the group.</param>
        /// <param name="circMode">[In] Mode of operation for the motion command.</param>
        /// <param name="auxPoint">[In] Aux point in absolute working coordinates, defining the circular arc in the plane.</param>
        /// <param name="endPoint">[In] End point of helical move in absolute working coordinates.</param>
        /// <param name="pathChoice">[In] Motion direction to perform the circular arc in the plane.</param>
        /// <param name="depth">[In] The depth of the helical move, expressed as a differential distance in the machine coordinates.</param>
        /// <param name="pitch">[In] The difference in the third axis per revolution.</param>
        /// <param name="velocity">[In] Specifies the max velocity of the helical move in working coordinate units per second.</param>
        /// <param name="acceleration">[In] Specifies the acceleration rate of the helical move in working coordinate units per second squared.</param>
        /// <param name="deceleration">[In] Specifies the deceleration rate of the helical move in working coordinate units per second squared.</param>
        /// <param name="jerk">[In] Jerk used in move.</param>
        /// <param name="coordSystem">[In] Coordinate system of the move.</param>
        /// <param name="bufferMode">[In] Buffer mode of the command.</param>
        /// <param name="transitionMode">[In] Transition mode of the command.</param>
        /// <param name="transitionParameter">[In] Transition parameters array.</param>
        /// <returns>The command's status and MotionCommand handle.</returns>
        public KsCommandStatus MoveHelicalAdditive(int index, McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double depth, double pitch, double velocity, double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter)
        {
            // This is identical to MoveHelicalRelative except for the remote method name. The two
            // argument lists must stay in step.
            return _api.LockExecute("MoveHelicalAdditive",
                GetNodeId,
                () => new object[] { index, (int)circMode, auxPoint, endPoint, (int)pathChoice, depth, pitch, velocity, acceleration, deceleration, jerk, (int)coordSystem, (int)bufferMode, (int)transitionMode, transitionParameter },
                 outputArguments => _api.ParseCommandStatus(outputArguments),
                 ksErr => new KsCommandStatus(ksErr));
        }

        #endregion

        #region Cam Movement Commands

        /// <summary>
        /// The SetGroupPathCamSwitch command defines the CAM switch behavior for cartesian axes.
        /// </summary>
        /// <param name="index">[In] Index for the group.</param>
        /// <param name="motionCommand">[In] Handle of FBP motion command.</param>
        /// <param name="switchLength">[In] Length of Switches array.</param>
        /// <param name="switches">[In] Array with switches definition.</param>
        /// <param name="trackLength">[In] Length of Outputs and Tracks arrays.</param>
        /// <param name="outputs">[In] Array with outputs definition.</param>
        /// <param name="tracks">[In] Array with tracks definition.</param>
        /// <param name="enableMask">[In] Defines motion commands that enables switches.</param>
        /// <returns>Command's status.</returns>
        public KsCommandStatus SetGroupPathCamSwitch(int index, KsCommandStatus motionCommand, int switchLength, McCamSwitch[] switches, int trackLength, McOutput[] outputs, McTrack[] tracks, uint enableMask) 
        {
            // Null inputs are rejected before any remote call and reported as an unexpected error
            // rather than an invalid parameter.
            if (motionCommand == null
                || switches == null
                || outputs == null
                || tracks == null)
            {
                return new KsCommandStatus(KsError.errFailed);
            }

            // Zero or negative counts are rejected locally. The arrays are never sent empty.
            if (switchLength <= 0 || trackLength <= 0)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }

            return _api.LockExecute("SetGroupPathCamSwitch",
                GetNodeId,
                () =>
                {
                    // The packing runs inside the argument builder, so it only happens once
                    // LockExecute asks for the arguments. switchLength and trackLength are trusted
                    // as counts. They must not exceed switches.Length, outputs.Length or
                    // tracks.Length, or indexing throws here.
                    var switchData = new byte[switchLength][];
                    for (int i = 0; i < switchLength; i++)
                    {
                        // Each switch becomes one 36-byte record at fixed offsets: TrackNumber at
                        // 0, FirstOnPosition at 4, LastOnPosition at 12, AxisDirection at 20,
                        // CamSwitchMode at 24 and Duration at 28. The gaps between offsets set
                        // each field's width, so 4 + 8 + 8 + 4 + 4 + 8 = 36. Moving a field or
                        // changing a field's type shifts every later offset.
                        var data = new byte[36];
                        // BitConverter writes in the host's byte order, so the record layout
                        // follows the client machine's endianness.
                        BitConverter.GetBytes(switches[i].TrackNumber).CopyTo(data, 0);
                        BitConverter.GetBytes(switches[i].FirstOnPosition).CopyTo(data, 4);
                        BitConverter.GetBytes(switches[i].LastOnPosition).CopyTo(data, 12);
                        BitConverter.GetBytes(switches[i].AxisDirection).CopyTo(data, 20);
                        BitConverter.GetBytes(switches[i].CamSwitchMode).CopyTo(data, 24);
                        BitConverter.GetBytes(switches[i].Duration).CopyTo(data, 28);
                        switchData[i] = data;
                    }

                    // Outputs and tracks share trackLength and are packed in the same loop, so
                    // outputs[i] and tracks[i] describe the same track position.
                    var outputData = new byte[trackLength][];
                    var trackData = new byte[trackLength][];
                    for (int i = 0; i < trackLength; i++)
                    {
                        // An output is a 12-byte record. The Axis flag takes byte 0 as 1 or 0,
                        // bytes 1 to 3 stay zero, Index starts at 4 and Offset at 8.
                        var output = new byte[12];
                        output[0] = (byte)(outputs[i].Axis ? 1 : 0);
                        BitConverter.GetBytes(outputs[i].Index).CopyTo(output, 4);
                        BitConverter.GetBytes(outputs[i].Offset).CopyTo(output, 8);
                        outputData[i] = output;

                        // A track is a 24-byte record made of three consecutive 8-byte values at
                        // offsets 0, 8 and 16.
                        var track = new byte[24];
                        BitConverter.GetBytes(tracks[i].OnCompensation).CopyTo(track, 0);
                        BitConverter.GetBytes(tracks[i].OffCompensation).CopyTo(track, 8);
                        BitConverter.GetBytes(tracks[i].Hysteresis).CopyTo(track, 16);
                        trackData[i] = track;
                    }

                    // The order of these arguments must match the remote method's input arguments.
                    // Only the handle of motionCommand is sent, not the status object itself.
                    return new object[]  {
                        index,
                        motionCommand.Handle,
                        switchLength,
                        switchData,
                        trackLength,
                        outputData,
                        trackData,
                        enableMask
                    };
                },
                outputArguments => _api.ParseCommandStatus(outputArguments),
                ksErr => new KsCommandStatus(ksErr));
        }

        #endregion

        #region Group Trigger Motion Commands

        /// <summary>
        /// The GroupWaitForTrigger command initiates a motion command after a trigger event has occurred.
        /// </summary>
        /// <param name="index">[In] Index for the group.</param>
        /// <param name="triggerIndex">[In] Multi-axis trigger to wait for.</param>
        /// <param name="bufferMode">[In] Buffer mode of the command.</param>
        /// <returns>Command's status.</returns>
        public KsCommandStatus GroupWaitForTrigger(int index, int triggerIndex, McBufferMode bufferMode)
        {
            // The buffer mode is sent as its int value after the group and trigger indexes.
            return _api.LockExecute("GroupWaitForTrigger",
                 GetNodeId,
                 () => new object[] { index, triggerIndex, (int)bufferMode },
                 outputArguments => _api.ParseCommandStatus(outputArguments),
                 ksErr => new KsCommandStatus(ksErr));
        }
        #endregion

        #region Control Release/Abort Commands

        /// <summary>
        /// The ReleaseGroup command releases a group from its current mode of control.
        /// In this mode of operation, the motion controller is only monitoring the axis.
        /// The PCD program can regain control of the group by using the UpdateGroup command.
        /// </summary>
        /// <param name="index">[In] Index for the group.</param>
        /// <returns>Command's status.</returns>
        public KsError ReleaseGroup(int index)
        {
            // This call returns a bare KsError instead of a KsCommandStatus. A successful call
            // reads the first output argument as an int and casts it, and the error path returns
            // the error unchanged.
            return _api.LockExecute("ReleaseGroup",
                 GetNodeId,
                 () => new object[] { index },
                 outputArguments => (KsError)(int)outputArguments[0],
                 ksErr => ksErr);
        }

        #endregion

        #region Spline Interpolation Commands

        /// <summary>
        /// The CreateSpline command loads spline data.
        /// </summary>
        /// <param name="index">[In] Index for the group.</param>
        /// <param name="mode">[In] Spline mode.</param>
        /// <param name="splineId">[In] Spline id for use in other commands.</param>
        /// <param name="dimension">[In] Number of dimensions.</param>
        /// <param name="splineData">[In] Array with modal spline parameters.</param>
        /// <param name="curveParam">[In] Array with spline curve parameters.</param>
        /// <returns>Command's status.</returns>
        public KsCommandStatus CreateSpline(int index, McSplineMode mode, int splineId, int dimension, McSplineData[] splineData, double[] curveParam)
        {
            // A null array is rejected locally. An empty array is allowed and reaches the remote
            // call.
            if (splineData == null)
            {
                return new KsCommandStatus(KsError.errFailed);
            }

            // Every entry needs a Point, because the packing below always reads Point[0] through
            // Point[2]. Point must therefore hold at least three values, and this loop checks only
            // for null.
            for (int i = 0; i < splineData.Length; i++)
            {
                if (splineData[i].Point == null)
                {
                    return new KsCommandStatus(KsError.errFailed);
                }
            }

            return _api.LockExecute("CreateSpline",
                       GetNodeId,
                       () =>
                       {
                           // When splineData is empty, a null byte array is sent together with a
                           // count of 0 instead of an empty array.
                           byte[][] splineBytes = null;
                           if (splineData.Length != 0)
                           {
                               splineBytes = new byte[splineData.Length][];
                               for (int i = 0; i < splineData.Length; i++)
                               {
                                   // Each spline entry is an 80-byte record of ten 8-byte values.
                                   // The three Point values sit at 0 to 23, the three AuxParam
                                   // values at 24 to 47, then Velocity at 48, Acceleration at 56,
                                   // Deceleration at 64 and Jerk at 72.
                                   var data = new byte[80];
                                   BitConverter.GetBytes(splineData[i].Point[0]).CopyTo(data, 0);
                                   BitConverter.GetBytes(splineData[i].Point[1]).CopyTo(data, 8);
                                   BitConverter.GetBytes(splineData[i].Point[2]).CopyTo(data, 16);
                                   // If AuxParam is null its 24 bytes stay zero. If it is not null
                                   // it must hold at least three values.
                                   if (splineData[i].AuxParam != null)
                                   {
                                       BitConverter.GetBytes(splineData[i].AuxParam[0]).CopyTo(data, 24);
                                       BitConverter.GetBytes(splineData[i].AuxParam[1]).CopyTo(data, 32);
                                       BitConverter.GetBytes(splineData[i].AuxParam[2]).CopyTo(data, 40);
                                   }
                                   BitConverter.GetBytes(splineData[i].Velocity).CopyTo(data, 48);
                                   BitConverter.GetBytes(splineData[i].Acceleration).CopyTo(data, 56);
                                   BitConverter.GetBytes(splineData[i].Deceleration).CopyTo(data, 64);
                                   BitConverter.GetBytes(splineData[i].Jerk).CopyTo(data, 72);
                                   splineBytes[i] = data;
                               }
                           }

                           // The entry count sent is always splineData.Length. curveParam is
                           // passed through as given, including null.
                           return new object[]
                           {
                               index,
                               (int)mode,
                               splineId,
                               dimension,
                               splineData.Length,
                               splineBytes,
                               curveParam
                           };
                       },
                       outputArguments => _api.ParseCommandStatus(outputArguments),
                       ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// The MoveSpline command performs a spline interpolation using the parameters specified in CreateSpline command.
        /// </summary>
        /// <param name="index">[In] Index for the group.</param>
        /// <param name="splineId">[In] Spline id specified in CreateSpline command.</param>
        /// <param name="coordSystem">[In] Specifies in which coordinate system the constants point will be expressed.</param>
        /// <param name="bufferMode">[In] Buffer mode of the command.</param>
        /// <param name="transitionMode">[In] Transition mode of the command.</param>
        /// <param name="transitionParameter">[In] Transition parameters array.</param>
        /// <param name="time">[In] Time estimate of spline move.</param>
        /// <returns>Command's status.</returns>
        public KsCommandStatus MoveSpline(int index, int splineId, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter, double time)
        {
            // The time estimate goes last, after the transition parameters. The array arguments
            // are passed through without any null check.
            return _api.LockExecute("MoveSpline",
                GetNodeId,
                () => new object[] { index, splineId, (int)coordSystem, (int)bufferMode, (int)transitionMode, transitionParameter, time },
                 outputArguments => _api.ParseCommandStatus(outputArguments),
                 ksErr => new KsCommandStatus(ksErr));
        }

        /// <summary>
        /// The DeleteSpline command deletes the spline data from the memory.
        /// </summary>
        /// <param name="index">[In] Index for the group.</param>
        /// <param name="splineId">[In] Spline id specified in CreateSpline command.</param>
        /// <returns>Command's status.</returns>
        public KsError DeleteSpline(int index, int splineId)
        {
            // This follows the same return shape as ReleaseGroup: the first output argument cast
            // to KsError, or the error passed through.
            return _api.LockExecute("DeleteSpline",
                GetNodeId,
                () => new object[] { index, splineId },
                 outputArguments => (KsError)(int)outputArguments[0],
                 ksErr => ksErr);
        }

        #endregion
    }
}
