/*
 * Fronts one runtime axis group. UpdateConfiguration polls every slot to rebuild the axis list and
 * its slot map, and the group commands spread their per-axis arrays onto those slots with ToSlots.
 * Each command then calls the motion layer, turns a reported error into a KsException and wraps
 * the status in a command object that keeps the caller's unspread arguments. The read properties
 * query the runtime on every access and map slot arrays back to axis order with OfAxes, using the
 * slot map of the last refresh. Override forwards factor changes through its Sender callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// One axis group of the runtime, by its index. The runtime holds which axis sits in which slot of the group;
    /// Axes lists them in slot order, idents gives the slot of each, and dimention the number of slots up to the
    /// last one used. The per-axis arrays of the commands follow Axes and go to the runtime spread over the slots.
    /// </summary>
    public class Group : IGroup
    {
        /// <summary>The slots a group has (the runtime answers the group positions for all of them).</summary>
        internal const int MaxSlots = 64;

        /// <summary>
        /// The subsystem whose motion layer every call goes through and whose Axes list the slot
        /// answers are resolved against.
        /// </summary>
        internal readonly BaseSubsystem container;
        /// <summary>
        /// The runtime's group number, passed as the first argument of every group call.
        /// </summary>
        internal readonly int index;
        /// <summary>
        /// Length of the arrays ToSlots builds: the highest used slot plus one, or 0 with no axes;
        /// e.g. axes in slots 0 and 3 give 4.
        /// </summary>
        internal int dimention;
        /// <summary>
        /// Parallel to axes: idents[i] is the slot of axes[i], in ascending slot order because
        /// UpdateConfiguration scans the slots upward.
        /// </summary>
        internal readonly List<int> idents = new List<int>();
        /// <summary>
        /// Backing list of the read-only Axes view; it is cleared and refilled in place, so the
        /// same Axes object stays current for anyone holding it.
        /// </summary>
        private readonly List<IAxis> axes = new List<IAxis>();
        /// <summary>
        /// Kept for the group's lifetime: the Override setter copies into it instead of replacing
        /// it, so its Sender hookup stays in place.
        /// </summary>
        private readonly McOverride _override = new McOverride();

        internal Group(BaseSubsystem subsystem, int index)
        {
            container = subsystem;
            this.index = index;
            Axes = new ReadOnlyCollection<IAxis>(axes);
            // Routes each property change the override reports to _override_SendProperty, which
            // sends it to the runtime.
            _override.Sender = _override_SendProperty;
            // The constructor already queries the runtime, so building a Group costs MaxSlots
            // calls to GetGroupConfiguration.
            UpdateConfiguration();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so Enable and Override raise
        /// their own names without a literal.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Turns a non-zero motion error into a KsException tagged with the command name; the two
        /// overloads below do the same for a command status and a value result.
        /// </summary>
        private static void Check(string command, KsError error)
        {
            if (error != KsError.errNoError)
                throw new KsException(command, error);
        }

        private static KsCommandStatus Check(string command, KsCommandStatus status)
        {
            if (status.Error)
                throw new KsException(command, status.ErrorId);
            return status;
        }

        /// <summary>
        /// Throws before the value is read if the call reported an error.
        /// </summary>
        private static T Value<T>(string command, KsReturn<T> result)
        {
            Check(command, result.ErrorId);
            return result.Value;
        }

        public ReadOnlyCollection<IAxis> Axes { get; }

        /// <summary>Reads the axis of each slot from the runtime; a slot it answers no axis for is free.</summary>
        public void UpdateConfiguration()
        {
            // Both lists are rebuilt from scratch from the runtime's answers, so group changes
            // made outside this object are picked up too.
            axes.Clear();
            idents.Clear();
            for (int slot = 0; slot < MaxSlots; slot++)
            {
                // One call per slot, asking in axis coordinates for the index of the axis held
                // there.
                KsReturn<int> axisIndex = container.motion.GetGroupConfiguration(index, slot, McCoordSystem.mcAxisCoordSystem);
                // An error, a negative index or an index with no matching subsystem axis all count
                // as a free slot; e.g. answers 2, error, -1 and 5 for slots 0 to 3 give axes in
                // slots 0 and 3, provided axes 2 and 5 exist.
                IAxis axis = axisIndex.ErrorId == KsError.errNoError && axisIndex.Value >= 0
                    ? container.Axes.FirstOrDefault(a => a.Index == axisIndex.Value) : null;
                if (axis == null)
                    continue;
                axes.Add(axis);
                idents.Add(slot);
            }
            // Following that example, slots 0 and 3 give a dimention of 4, so ToSlots pads slots 1
            // and 2.
            dimention = idents.Count > 0 ? idents.Max() + 1 : 0;
            // Raised on every refresh, even when the membership did not change.
            OnPropertyChanged(nameof(Axes));
        }

        public void AddAxis(IAxis axis, int indexInGroup)
        {
            // The axis's own Index is sent, not its place in Axes; if the runtime refuses, the
            // exception comes before the lists are touched.
            Check(MethodBase.GetCurrentMethod().Name, container.motion.AddAxisToGroup(index, axis.Index, indexInGroup));
            UpdateConfiguration();
        }

        public void RemoveAxis(IAxis axis)
        {
            // The axis is looked up in the list of the last refresh, so an axis that refresh did
            // not find returns silently, with no call.
            int position = axes.IndexOf(axis);
            if (position < 0)
                return;
            // The runtime removes by slot, so the list position is mapped through idents; e.g. the
            // second axis, held in slot 3, is removed as slot 3.
            Check(MethodBase.GetCurrentMethod().Name, container.motion.RemoveAxisFromGroup(index, idents[position]));
            UpdateConfiguration();
        }

        public void RemoveAllAxes()
        {
            // Loops over the cached slots and rebuilds the lists only afterwards, so the loop does
            // not see them change; if one removal throws, the earlier ones have already happened
            // and the lists stay as before.
            foreach (int slot in idents)
                Check(MethodBase.GetCurrentMethod().Name, container.motion.RemoveAxisFromGroup(index, slot));
            UpdateConfiguration();
        }

        /// <summary>The values of the group's axes, in Axes' order, from the values of all slots.</summary>
        private ReadOnlyCollection<double> OfAxes(double[] slots)
        {
            // Picks each used slot's entry in axis order; e.g. slot values 10, 0, 0, 7 with slots
            // 0 and 3 give 10, 7, as a new snapshot.
            return new ReadOnlyCollection<double>(idents.Select(slot => slots[slot]).ToList());
        }

        /// <summary>Per-axis values (in Axes' order) spread over the group's slots; the free slots take 0.</summary>
        internal double[] ToSlots(double[] values)
        {
            // A null array stays null, so an optional argument reaches the motion layer unchanged.
            if (values == null)
                return null;
            // One value per axis is required; e.g. three values for two axes throw, and so does an
            // empty array for a group with axes.
            if (values.Length != axes.Count)
                throw new ArgumentException("You need a value for each axis");
            // Sized by dimention, not MaxSlots; e.g. values 10, 7 with slots 0 and 3 give 10, 0,
            // 0, 7.
            double[] slots = new double[dimention];
            for (int i = 0; i < idents.Count; i++)
                slots[idents[i]] = values[i];
            return slots;
        }

        /// <summary>
        /// Every read asks the runtime for actual values; nothing is cached here.
        /// </summary>
        public ReadOnlyCollection<double> AxesPosition =>
            OfAxes(Value("GetGroupPosition", container.motion.GetGroupPosition(index, McCoordSystem.mcAxisCoordSystem, McSource.mcActualValue)));

        public ReadOnlyCollection<double> AxesVelocity =>
            OfAxes(Value("GetGroupVelocity", container.motion.GetGroupVelocity(index, McCoordSystem.mcAxisCoordSystem, McSource.mcActualValue)).AxesValues);

        public ReadOnlyCollection<double> AxesAcceleration =>
            OfAxes(Value("GetGroupAcceleration", container.motion.GetGroupAcceleration(index, McCoordSystem.mcAxisCoordSystem, McSource.mcActualValue)).AxesValues);

        /// <summary>
        /// Makes its own velocity query, separate from AxesVelocity's, so reading both costs two
        /// runtime calls.
        /// </summary>
        public double PathVelocity =>
            Value("GetGroupVelocity", container.motion.GetGroupVelocity(index, McCoordSystem.mcAxisCoordSystem, McSource.mcActualValue)).PathValue;

        public double PathAcceleration =>
            Value("GetGroupAcceleration", container.motion.GetGroupAcceleration(index, McCoordSystem.mcAxisCoordSystem, McSource.mcActualValue)).PathValue;

        public bool Enable
        {
            // Derived from State, so each read is a runtime query and any state other than
            // groupDisabled counts as enabled.
            get { return State != GroupState.groupDisabled; }
            set
            {
                // Sends an enable or disable on every assignment, even an unchanged one, and
                // throws with the matching command name on error.
                Check(value ? "EnableGroup" : "DisableGroup", value ? container.motion.EnableGroup(index) : container.motion.DisableGroup(index));
                // Raised only after the runtime has accepted the change.
                OnPropertyChanged();
            }
        }

        public GroupState State => Value("GetGroupState", container.motion.GetGroupState(index));

        public KsError Error => Value("GetGroupError", container.motion.GetGroupError(index));

        public McOverride Override
        {
            get { return _override; }
            set
            {
                // As for an axis: the factors are sent together by the final Enable change.
                _override.Enable = false;
                _override.VelocityFactor = value.VelocityFactor;
                _override.AccelerationFactor = value.AccelerationFactor;
                _override.JerkFactor = value.JerkFactor;
                // Enable is copied last; by _override_SendProperty, true sends all three new
                // factors and false sends 1, 1, 1.
                _override.Enable = value.Enable;
                // The incoming object is only read, never kept, so later changes to it do not
                // reach the group.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A single-factor change sends the new value with the other two current factors, whether
        /// or not Enable is set; names other than the four handled are ignored.
        /// </summary>
        private void _override_SendProperty(string name, object newValue)
        {
            if ("Enable" == name)
            {
                // Disabling sends 1, 1, 1 but keeps the stored factors, so enabling again restores
                // them.
                if ((bool)newValue)
                    container.motion.SetGroupMotionProfileOverride(index, _override.VelocityFactor, _override.AccelerationFactor, _override.JerkFactor);
                else
                    container.motion.SetGroupMotionProfileOverride(index, 1, 1, 1);
            }
            else if ("VelocityFactor" == name)
                container.motion.SetGroupMotionProfileOverride(index, (double)newValue, _override.AccelerationFactor, _override.JerkFactor);
            else if ("AccelerationFactor" == name)
                container.motion.SetGroupMotionProfileOverride(index, _override.VelocityFactor, (double)newValue, _override.JerkFactor);
            else if ("JerkFactor" == name)
                container.motion.SetGroupMotionProfileOverride(index, _override.VelocityFactor, _override.AccelerationFactor, (double)newValue);
        }

        public IKsCommand Reset()
        {
            // The status is wrapped so the caller can wait for the reset; an error reported when
            // sending throws instead.
            return new KsCommand(container, Check(MethodBase.GetCurrentMethod().Name, container.motion.ResetGroup(index)));
        }

        public void SetPositionOffset(double[] position, bool relative)
        {
            // The offset array goes through ToSlots, and the offset is always applied immediately
            // in axis coordinates.
            Check(MethodBase.GetCurrentMethod().Name, container.motion.SetGroupPositionOffset(index, ToSlots(position), relative, McCoordSystem.mcAxisCoordSystem, McExecutionMode.mcImmediately));
        }

        public IHaltCommand Halt(double deceleration, double jerk, McBufferMode bufferMode)
        {
            // Halt and Stop take no per-axis arrays, so nothing is spread over slots.
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.HaltGroup(index, deceleration, jerk, bufferMode));
            return new HaltCommand(container, status, deceleration, jerk, bufferMode);
        }

        public IStopCommand Stop(double deceleration, double jerk)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.StopGroup(index, deceleration, jerk));
            return new StopCommand(container, status, deceleration, jerk);
        }

        public IGroupJogCommand Jog(double[] velocity, double acceleration, double deceleration, double jerk)
        {
            // Only velocity is per axis; the returned command keeps the caller's axis-ordered
            // array, not the slot array.
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name,
                container.motion.JogGroup(index, ToSlots(velocity), acceleration, deceleration, jerk, McCoordSystem.mcAxisCoordSystem));
            return new GroupJogCommand(container, status, velocity, acceleration, deceleration, jerk);
        }

        public IGroupInchCommand Inch(double[] distance, double[] velocity, double acceleration, double deceleration, double jerk)
        {
            // Distance and velocity are spread separately, so each needs one value per axis.
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name,
                container.motion.InchGroup(index, ToSlots(distance), ToSlots(velocity), acceleration, deceleration, jerk, McCoordSystem.mcAxisCoordSystem));
            return new GroupInchCommand(container, status, distance, velocity, acceleration, deceleration, jerk);
        }

        public IMoveDirectCommand MoveDirectAbsolute(double[] position, double velratio, double accratio, double decratio, double jerkratio,
            McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter)
        {
            // The target is spread over slots, while the ratios and transitionParameter pass
            // unchanged.
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveDirectAbsolute(index, ToSlots(position),
                velratio, accratio, decratio, jerkratio, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveDirectCommand(container, status, position, velratio, accratio, decratio, jerkratio, coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveDirectCommand MoveDirectRelative(double[] distance, double velratio, double accratio, double decratio, double jerkratio,
            McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveDirectRelative(index, ToSlots(distance),
                velratio, accratio, decratio, jerkratio, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveDirectCommand(container, status, distance, velratio, accratio, decratio, jerkratio, coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveLinearCommand MoveLinearAbsolute(double[] position, double velocity, double acceleration, double deceleration,
            double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveLinearAbsolute(index, ToSlots(position),
                velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveLinearCommand(container, status, position, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveLinearCommand MoveLinearRelative(double[] distance, double velocity, double acceleration, double deceleration,
            double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveLinearRelative(index, ToSlots(distance),
                velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveLinearCommand(container, status, distance, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        /// <summary>
        /// Additive differs from Relative only in the motion call it makes; the arguments are
        /// handled the same way.
        /// </summary>
        public IMoveLinearCommand MoveLinearAdditive(double[] distance, double velocity, double acceleration, double deceleration,
            double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode, double[] transitionParameter)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveLinearAdditive(index, ToSlots(distance),
                velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveLinearCommand(container, status, distance, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveCircularCommand MoveCircularAbsolute(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double velocity,
            double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode,
            double[] transitionParameter)
        {
            // Both auxPoint and endPoint are spread, and either one throws if its length is not
            // the axis count.
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveCircularAbsolute(index, circMode, ToSlots(auxPoint), ToSlots(endPoint),
                pathChoice, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveCircularCommand(container, status, circMode, auxPoint, endPoint, pathChoice, velocity, acceleration, deceleration, jerk,
                coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveCircularCommand MoveCircularRelative(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double velocity,
            double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode,
            double[] transitionParameter)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveCircularRelative(index, circMode, ToSlots(auxPoint), ToSlots(endPoint),
                pathChoice, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveCircularCommand(container, status, circMode, auxPoint, endPoint, pathChoice, velocity, acceleration, deceleration, jerk,
                coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveCircularCommand MoveCircularAdditive(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double velocity,
            double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode, McTransitionMode transitionMode,
            double[] transitionParameter)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveCircularAdditive(index, circMode, ToSlots(auxPoint), ToSlots(endPoint),
                pathChoice, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveCircularCommand(container, status, circMode, auxPoint, endPoint, pathChoice, velocity, acceleration, deceleration, jerk,
                coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveHelicalCommand MoveHelicalAbsolute(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double depth,
            double pitch, double velocity, double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode,
            McTransitionMode transitionMode, double[] transitionParameter)
        {
            // Depth and pitch are single values, passed unchanged beside the spread points.
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveHelicalAbsolute(index, circMode, ToSlots(auxPoint), ToSlots(endPoint),
                pathChoice, depth, pitch, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveHelicalCommand(container, status, circMode, auxPoint, endPoint, pathChoice, depth, pitch, velocity, acceleration, deceleration, jerk,
                coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveHelicalCommand MoveHelicalRelative(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double depth,
            double pitch, double velocity, double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode,
            McTransitionMode transitionMode, double[] transitionParameter)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveHelicalRelative(index, circMode, ToSlots(auxPoint), ToSlots(endPoint),
                pathChoice, depth, pitch, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveHelicalCommand(container, status, circMode, auxPoint, endPoint, pathChoice, depth, pitch, velocity, acceleration, deceleration, jerk,
                coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        public IMoveHelicalCommand MoveHelicalAdditive(McCircMode circMode, double[] auxPoint, double[] endPoint, McCircPathChoice pathChoice, double depth,
            double pitch, double velocity, double acceleration, double deceleration, double jerk, McCoordSystem coordSystem, McBufferMode bufferMode,
            McTransitionMode transitionMode, double[] transitionParameter)
        {
            KsCommandStatus status = Check(MethodBase.GetCurrentMethod().Name, container.motion.MoveHelicalAdditive(index, circMode, ToSlots(auxPoint), ToSlots(endPoint),
                pathChoice, depth, pitch, velocity, acceleration, deceleration, jerk, coordSystem, bufferMode, transitionMode, transitionParameter));
            return new MoveHelicalCommand(container, status, circMode, auxPoint, endPoint, pathChoice, depth, pitch, velocity, acceleration, deceleration, jerk,
                coordSystem, bufferMode, transitionMode, transitionParameter);
        }

        /// <summary>
        /// The parameter index hides the field, so the group number is passed as this.index and the
        /// parameter goes second.
        /// </summary>
        public IKsCommand WaitForTrigger(int index, McBufferMode bufferMode)
        {
            return new KsCommand(container, Check(MethodBase.GetCurrentMethod().Name, container.motion.GroupWaitForTrigger(this.index, index, bufferMode)));
        }
    }
}
