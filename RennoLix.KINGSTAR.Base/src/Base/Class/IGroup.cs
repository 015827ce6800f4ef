/*
 * Object model for an axis group: axes join at a chosen index through AddAxis, leave through
 * RemoveAxis or RemoveAllAxes, and Axes lists the members read-only. Position, velocity and
 * acceleration come back per axis as read-only collections, with path velocity and acceleration as
 * scalars. State, Error and Override describe or adjust the group as a whole. Motion methods take
 * the arguments of IMotion's group calls minus the group index and return command objects with
 * IKsCommand's wait and abort members. Enable is one writable property, in place of separate
 * enable and disable calls.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IGroup : INotifyPropertyChanged
    {
        /// <summary>
        /// The collection is read-only; membership changes only through AddAxis, RemoveAxis and
        /// RemoveAllAxes.
        /// </summary>
        ReadOnlyCollection<IAxis> Axes
        {
            get;
        }

        void UpdateConfiguration();

        /// <summary>
        /// The axis is passed as an IAxis together with its slot in the group, while removal takes
        /// only the axis.
        /// </summary>
        void AddAxis(IAxis axis, int indexInGroup);

        void RemoveAxis(IAxis axis);

        void RemoveAllAxes();

        /// <summary>
        /// The per-axis values are read-only snapshots; path velocity and acceleration are reported
        /// as single values.
        /// </summary>
        ReadOnlyCollection<double> AxesPosition
        {
            get;
        }

        ReadOnlyCollection<double> AxesVelocity
        {
            get;
        }

        ReadOnlyCollection<double> AxesAcceleration
        {
            get;
        }

        double PathVelocity
        {
            get;
        }

        double PathAcceleration
        {
            get;
        }

        /// <summary>
        /// Enable is read and written as a property, where IMotion has separate EnableGroup and
        /// DisableGroup calls.
        /// </summary>
        bool Enable
        {
            get; set;
        }

        GroupState State
        {
            get;
        }

        /// <summary>
        /// The group reports its error as a KsError, not as the ushort code that axes use.
        /// </summary>
        KsError Error
        {
            get;
        }

        McOverride Override
        {
            get; set;
        }

        IKsCommand Reset();

        /// <summary>
        /// Returns void and takes no coordinate system or execution mode, unlike
        /// IMotion.SetGroupPositionOffset.
        /// </summary>
        void SetPositionOffset(double[] position, bool relative);

        /// <summary>
        /// Returns the same halt and stop command types as IAxis, so both can be handled the same
        /// way.
        /// </summary>
        IHaltCommand Halt(double deceleration, double jerk, McBufferMode bufferMode);

        IStopCommand Stop(double deceleration, double jerk);

        /// <summary>
        /// Jog and Inch take no coordinate system here, though IMotion's group jog and inch calls
        /// do.
        /// </summary>
        IGroupJogCommand Jog(double[] velocity, double acceleration, double deceleration, double jerk);

        IGroupInchCommand Inch(double[] distance, double[] velocity, double acceleration,
             double deceleration, double jerk);

        /// <summary>
        /// Both direct moves return IMoveDirectCommand and scale motion by ratios instead of
        /// absolute values.
        /// </summary>
        IMoveDirectCommand MoveDirectAbsolute(double[] position, double velratio, double accratio, double decratio, double jerkratio,
            McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter);

        IMoveDirectCommand MoveDirectRelative(double[] distance, double velratio, double accratio, double decratio, double jerkratio,
            McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter);

        /// <summary>
        /// The absolute, relative and additive linear moves share IMoveLinearCommand as their
        /// return type.
        /// </summary>
        IMoveLinearCommand MoveLinearAbsolute(double[] position, double velocity, double acceleration, double deceleration,
            double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter);

        IMoveLinearCommand MoveLinearRelative(double[] distance, double velocity, double acceleration, double deceleration,
            double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter);

        IMoveLinearCommand MoveLinearAdditive(double[] distance, double velocity, double acceleration, double deceleration,
            double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter);


        /// <summary>
        /// Each circular move returns IMoveCircularCommand; auxPoint and circMode together define
        /// the arc that ends at endPoint.
        /// </summary>
        IMoveCircularCommand MoveCircularAbsolute(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double velocity,
            double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode,
            double[] transitionParameter);

        IMoveCircularCommand MoveCircularRelative(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double velocity,
            double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode,
            double[] transitionParameter);

        IMoveCircularCommand MoveCircularAdditive(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double velocity,
            double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode,
            double[] transitionParameter);

        /// <summary>
        /// Helical moves add depth and pitch to the circular arguments and return
        /// IMoveHelicalCommand.
        /// </summary>
        IMoveHelicalCommand MoveHelicalAbsolute(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double depth,
            double pitch, double velocity, double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode,
            McTransitionMode transitionMode, double[] transitionParameter);

        IMoveHelicalCommand MoveHelicalRelative(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double depth,
            double pitch, double velocity, double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode,
            McTransitionMode transitionMode, double[] transitionParameter);

        IMoveHelicalCommand MoveHelicalAdditive(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double depth,
            double pitch, double velocity, double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode,
            McTransitionMode transitionMode, double[] transitionParameter);

        /// <summary>
        /// Returns a plain IKsCommand, since a trigger wait has no motion values to change.
        /// </summary>
        IKsCommand WaitForTrigger(int index, McBufferMode bufferMode);
    }
}
