/*
 * Emulates PLCopen function blocks on the K4 motion commands. A block is called over and over: the
 * first call, with queue index 0, issues a command and writes a new queue index back, and later
 * calls use that index to find the command and refresh its status. One instance exists per IApi,
 * and its tables carry the state between calls: commands by queue index, couplings and probes by
 * slave axis, and released jogs. Outputs copies a status into the common ref outputs. The abort
 * methods drop the table entry and abort the command if it is still busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// The PLCopen function blocks that the MotionCommand classes call as container.aPI.MC, in the
    /// function-block form: called again and again with the same queue index, results in the ref outputs.
    /// Each block runs the K4 motion command of the same name (a group block the group's: GroupJog runs JogGroup,
    /// MoveLinearAbsoluteEx MoveLinearAbsolute): the first call (queue index 0) issues it and
    /// keeps its status under a new queue index; later calls read that command's status from the runtime,
    /// and with ContinuousUpdate send the block's current values to it. Error ids are the runtime's KsError.
    /// </summary>
    internal class FunctionBlocks
    {
        /// <summary>
        /// Keyed on the API object's identity; the table does not keep that object alive. Each API
        /// gets its own tables and its own queue numbering, which disappear together with the API.
        /// </summary>
        private static readonly ConditionalWeakTable<IApi, FunctionBlocks> Blocks = new ConditionalWeakTable<IApi, FunctionBlocks>();

        private readonly IApi _api;
        private readonly IMotion _motion;
        /// <summary>
        /// Status of each issued command, keyed by the queue index handed out in Run. An entry
        /// stays after its command finishes, so later calls keep reporting the final status. It is
        /// removed only by AbortCommand, or by Stop when it issues again.
        /// </summary>
        private readonly Dictionary<int, KsCommandStatus> _commands = new Dictionary<int, KsCommandStatus>();
        /// <summary>The running couplings (cam, gear) and touch probes, by slave axis: the blocks that end them have no queue index.</summary>
        private readonly Dictionary<int, KsCommandStatus> _couplings = new Dictionary<int, KsCommandStatus>();
        /// <summary>
        /// Touch probe status per axis; the value carried with each status is the recorded
        /// position. TouchProbe and AbortTrigger use this table under its own lock.
        /// </summary>
        private readonly Dictionary<int, KsCommandStatus<double>> _probes = new Dictionary<int, KsCommandStatus<double>>();
        /// <summary>The queue indexes of jogs and inches whose inputs were released: their command is now the halt.</summary>
        private readonly HashSet<int> _released = new HashSet<int>();
        /// <summary>
        /// Last queue index handed out, changed only under the _commands lock. It is
        /// pre-incremented, so the first command gets 1, and 0 never becomes a key and keeps
        /// meaning "not issued yet".
        /// </summary>
        private int _lastQueueIndex;

        private FunctionBlocks(IApi api)
        {
            _api = api;
            // Of requires the API to be the concrete Api class: this cast throws
            // InvalidCastException for any other IApi implementation.
            _motion = new Motion((Api)api);
        }

        /// <summary>
        /// GetValue creates the instance on the first request for an API and returns that same
        /// instance afterwards, even when several threads ask at once.
        /// </summary>
        internal static FunctionBlocks Of(IApi api) => Blocks.GetValue(api, a => new FunctionBlocks(a));

        /// <summary>
        /// The command of the block with this queue index: issued on the first call, then its status as the runtime
        /// reports it (after sending new values through update, when given).
        /// </summary>
        private KsCommandStatus Run(ref int QueueIndex, Func<KsCommandStatus> issue, Func<KsCommandStatus, KsCommandStatus> update = null)
        {
            lock (_commands)
            {
                // Any index not in the table issues a new command. This covers 0, indexes removed
                // by an abort or a repeated Stop, and numbers that were never handed out.
                if (!_commands.TryGetValue(QueueIndex, out KsCommandStatus status))
                {
                    // The command is issued while _commands is locked, so other blocks of the same
                    // API wait until the runtime call returns.
                    status = issue();
                    // Written back through ref, so the caller's next call finds the command.
                    // Trace: first call with 0 issues the command, _lastQueueIndex goes from 0 to
                    // 1, QueueIndex becomes 1, and the status is stored under 1.
                    QueueIndex = ++_lastQueueIndex;
                }
                else if (status.Busy)
                {
                    // Only a busy command is refreshed; a done, aborted or failed status is
                    // returned as stored, without calling the runtime. With update, the block's
                    // current values are sent and the status that call returns replaces the old
                    // one.
                    status = update != null ? update(status) : _api.GetCommandStatus(status);
                }
                // Stored back so that the next call refreshes from the newest status rather than
                // from the first one.
                _commands[QueueIndex] = status;
                return status;
            }
        }

        /// <summary>The probe kept for an axis: armed when none runs, else its status with the recorded position.</summary>
        private KsCommandStatus<double> Run(Dictionary<int, KsCommandStatus<double>> table, int Index, Func<KsCommandStatus<double>> issue)
        {
            // Trace: the first call arms the probe; calls while it is busy refresh it; the call
            // that finds it done reports Done with the position. The call after that finds the
            // probe no longer busy and arms a new one. So while Execute stays set, Done shows once
            // for each capture.
            lock (table)
            {
                table.TryGetValue(Index, out KsCommandStatus<double> status);
                status = status == null || !status.Busy ? issue() : _api.GetCommandStatus(status);
                table[Index] = status;
                return status;
            }
        }

        /// <summary>
        /// ErrorID is the runtime's KsError narrowed to 16 bits by the cast.
        /// </summary>
        private static void Outputs(KsCommandStatus s, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            Busy = s.Busy;
            CommandAborted = s.CommandAborted;
            Error = s.Error;
            ErrorID = (ushort)s.ErrorId;
        }

        private KsCommandStatus Abort(KsCommandStatus status, ref bool Done, ref bool Error, ref ushort ErrorID)
        {
            // Only a busy command is aborted. A finished one keeps its status, and its outcome is
            // reported as it stands.
            if (status != null && status.Busy)
                status = _api.AbortCommand(status);
            // A missing command counts as done. For example, a null status gives Done true, Error
            // false and ErrorID 0.
            Done = status == null || !status.Busy;
            // An error raised only because the command was aborted is not reported, so a clean
            // abort ends with Error false.
            Error = status != null && status.Error && !status.CommandAborted;
            ErrorID = Error ? (ushort)status.ErrorId : (ushort)0;
            return status;
        }

        public void AbortCommand(int Index, int QueueIndex, ref bool Done, ref bool Error, ref ushort ErrorID)
        {
            lock (_commands)
            {
                _commands.TryGetValue(QueueIndex, out KsCommandStatus status);
                // The queue index is forgotten before the abort. A later call of the block with
                // this index therefore finds no command and issues a new one under a new index.
                _commands.Remove(QueueIndex);
                Abort(status, ref Done, ref Error, ref ErrorID);
            }
        }

        public void Home(int Index, ref int QueueIndex, double Position, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // The drive's own homing procedure, as the block's axis parameters set it up.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.HomeAxis(Index, Position, 0, 0, 0, 0, 0, McDirection.mcPositiveDirection, McHomingMode.homingSlave));
            // Done and Active come straight from the homing command's status; Busy and the error
            // outputs come through Outputs.
            Done = s.Done;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        /// <summary>While Execute stays set after the stop is done, each call stops the axis again: it is held.</summary>
        public void Stop(int Index, ref int QueueIndex, bool Execute, double Deceleration, double Jerk, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.StopAxis(Index, Deceleration, Jerk));
            // Trace: the call that first sees the stop done still reports Done. With Execute still
            // set, the entry is removed, so the next call with the same queue index issues a new
            // StopAxis and gets a new index. With Execute cleared, the finished entry stays and
            // the block keeps reporting Done.
            if (s.Done && Execute)
                lock (_commands)
                    _commands.Remove(QueueIndex);
            Done = s.Done;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void Halt(int Index, ref int QueueIndex, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // The buffer mode is passed through, cast to the runtime's enum; the values of the
            // first call are the ones used.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.HaltAxis(Index, Deceleration, Jerk, (McBufferMode)BufferMode));
            Done = s.Done;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, double Position, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // The update delegate captures this call's inputs. With ContinuousUpdate, each call
            // while the move is busy sends the current position, velocity and dynamics; the end
            // velocity slot is 0, since this move has none. Without it, later changes to the
            // inputs have no effect on the issued move.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.MoveAxisAbsolute(Index, Position, Velocity, Acceleration, Deceleration, Jerk, (McDirection)Direction, (McBufferMode)BufferMode),
                ContinuousUpdate ? c => _motion.UpdateCommand(Position, Velocity, 0, Acceleration, Deceleration, Jerk, c) : (Func<KsCommandStatus, KsCommandStatus>)null);
            Done = s.Done;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.MoveAxisRelative(Index, Distance, Velocity, Acceleration, Deceleration, Jerk, (McBufferMode)BufferMode),
                ContinuousUpdate ? c => _motion.UpdateCommand(Distance, Velocity, 0, Acceleration, Deceleration, Jerk, c) : (Func<KsCommandStatus, KsCommandStatus>)null);
            Done = s.Done;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.MoveAxisAdditive(Index, Distance, Velocity, Acceleration, Deceleration, Jerk, (McBufferMode)BufferMode),
                ContinuousUpdate ? c => _motion.UpdateCommand(Distance, Velocity, 0, Acceleration, Deceleration, Jerk, c) : (Func<KsCommandStatus, KsCommandStatus>)null);
            Done = s.Done;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveVelocity(int Index, ref int QueueIndex, bool ContinuousUpdate, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref bool InVelocity, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // A velocity move has no target, so its update sends 0 in the position slot along with
            // the current velocity and dynamics.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.MoveAxisVelocity(Index, Velocity, Acceleration, Deceleration, Jerk, (McDirection)Direction, (McBufferMode)BufferMode),
                ContinuousUpdate ? c => _motion.UpdateCommand(0, Velocity, 0, Acceleration, Deceleration, Jerk, c) : (Func<KsCommandStatus, KsCommandStatus>)null);
            // This block reports InVelocity instead of Done, taken from the status.
            InVelocity = s.InVelocity;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveContinuousAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, double Position, double EndVelocity, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref bool InEndVelocity, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // The block takes EndVelocity before Velocity, but the runtime call takes Velocity
            // first; the update passes them in the order position, velocity, end velocity.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.MoveAxisContinuousAbsolute(Index, Position, Velocity, EndVelocity, Acceleration, Deceleration, Jerk, (McDirection)Direction, (McBufferMode)BufferMode),
                ContinuousUpdate ? c => _motion.UpdateCommand(Position, Velocity, EndVelocity, Acceleration, Deceleration, Jerk, c) : (Func<KsCommandStatus, KsCommandStatus>)null);
            // InEndVelocity is the command's InVelocity flag.
            InEndVelocity = s.InVelocity;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveContinuousRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, double Distance, double EndVelocity, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool InEndVelocity, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // Same layout as the absolute form, with a distance instead of a position and no
            // direction.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.MoveAxisContinuousRelative(Index, Distance, Velocity, EndVelocity, Acceleration, Deceleration, Jerk, (McBufferMode)BufferMode),
                ContinuousUpdate ? c => _motion.UpdateCommand(Distance, Velocity, EndVelocity, Acceleration, Deceleration, Jerk, c) : (Func<KsCommandStatus, KsCommandStatus>)null);
            InEndVelocity = s.InVelocity;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        /// <summary>
        /// Jogs while exactly one of the inputs is set; once neither (or both) is, the jog is halted and the block
        /// is done when the axis stands.
        /// </summary>
        public void Jog(int Index, ref int QueueIndex, bool JogForward, bool JogBackward, double Velocity, double Acceleration, double Deceleration, double Jerk, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            KsCommandStatus s;
            // Jogs while exactly one input is set; JogForward decides the direction. Both set
            // counts as released, the same as neither.
            if (JogForward != JogBackward)
                s = Run(ref QueueIndex, () => _motion.JogAxis(Index, Velocity, Acceleration, Deceleration, Jerk, JogForward ? McDirection.mcPositiveDirection : McDirection.mcNegativeDirection));
            else
                s = Release(ref QueueIndex, () => _motion.HaltAxis(Index, Deceleration, Jerk, McBufferMode.mcAborting));
            // InVelocity is reported only while an input is held; Done only after release, once
            // the halt has finished.
            InVelocity = s.InVelocity && JogForward != JogBackward;
            Done = s.Done && JogForward == JogBackward;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        /// <summary>Steps Distance while exactly one of the inputs is set, like Jog.</summary>
        public void Inch(int Index, ref int QueueIndex, bool InchForward, bool InchBackward, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            KsCommandStatus s;
            // Same input rule as Jog; each held period issues one inch of Distance in the chosen
            // direction.
            if (InchForward != InchBackward)
                s = Run(ref QueueIndex, () => _motion.InchAxis(Index, Distance, Velocity, Acceleration, Deceleration, Jerk, InchForward ? McDirection.mcPositiveDirection : McDirection.mcNegativeDirection));
            else
                s = Release(ref QueueIndex, () => _motion.HaltAxis(Index, Deceleration, Jerk, McBufferMode.mcAborting));
            InVelocity = s.InVelocity && InchForward != InchBackward;
            Done = s.Done && InchForward == InchBackward;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        /// <summary>The inputs of a jog or inch were released: a running jog is halted, the halt is followed from then on.</summary>
        private KsCommandStatus Release(ref int QueueIndex, Func<KsCommandStatus> halt)
        {
            lock (_commands)
            {
                // With no command for this index (for example 0, before any jog), a status is
                // built here without calling the runtime. QueueIndex stays unchanged, so nothing
                // is issued while both inputs stay released.
                if (!_commands.TryGetValue(QueueIndex, out KsCommandStatus s))
                    return new KsCommandStatus<byte[]>(0, 0, 0, true, false, false, false, false, false, false, KsError.errNoError, null);
                // The halt is issued only if the jog is still busy, and only once per queue index,
                // since Add returns false on later calls. The halt's status replaces the jog's
                // under the same index. An index stays in _released after that.
                if (s.Busy && _released.Add(QueueIndex))
                    _commands[QueueIndex] = halt();
            }
            // The index is now in the table, so the null issue delegate is never called. Run only
            // refreshes the halt's status, or returns the finished jog's status as stored.
            return Run(ref QueueIndex, null);
        }

        /// <summary>The first Length values, against their direction when backward.</summary>
        private static double[] Directed(double[] values, int Length, bool backward = false)
        {
            // A null array stays null. Take trims the array to Length, and a shorter array keeps
            // all its values. Example: {1, 2, 3} with Length 2, backward, gives {-1, -2}.
            return values?.Take(Length).Select(v => backward ? -v : v).ToArray();
        }

        public void GroupAbortCommand(int Index, int QueueIndex, ref bool Done, ref bool Error, ref ushort ErrorID)
        {
            // Group commands share the same queue table as axis commands, so aborting one works
            // the same way.
            AbortCommand(Index, QueueIndex, ref Done, ref Error, ref ErrorID);
        }

        /// <summary>Jogs the group along Velocity (against it backward) while exactly one of the inputs is set, like Jog.</summary>
        public void GroupJog(int Index, ref int QueueIndex, bool JogForward, bool JogBackward, int Length, double[] Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            KsCommandStatus s;
            // The direction of a group jog is carried by sign: JogBackward negates the velocity
            // vector. For example, {10, 5} with Length 2 becomes {-10, -5}. Both inputs set counts
            // as released, as in Jog.
            if (JogForward != JogBackward)
                s = Run(ref QueueIndex, () => _motion.JogGroup(Index, Directed(Velocity, Length, JogBackward), Acceleration, Deceleration, Jerk, (McCoordSystem)CoordSystem));
            else
                s = Release(ref QueueIndex, () => _motion.HaltGroup(Index, Deceleration, Jerk, McBufferMode.mcAborting));
            InVelocity = s.InVelocity && JogForward != JogBackward;
            Done = s.Done && JogForward == JogBackward;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        /// <summary>Steps the group by Distance while exactly one of the inputs is set, like GroupJog.</summary>
        public void GroupInch(int Index, ref int QueueIndex, bool InchForward, bool InchBackward, int Length, double[] Distance, double[] Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, ref bool InVelocity, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            KsCommandStatus s;
            // Only Distance is trimmed and negated for the backward direction; the Velocity array
            // is passed unchanged.
            if (InchForward != InchBackward)
                s = Run(ref QueueIndex, () => _motion.InchGroup(Index, Directed(Distance, Length, InchBackward), Velocity, Acceleration, Deceleration, Jerk, (McCoordSystem)CoordSystem));
            else
                s = Release(ref QueueIndex, () => _motion.HaltGroup(Index, Deceleration, Jerk, McBufferMode.mcAborting));
            InVelocity = s.InVelocity && InchForward != InchBackward;
            Done = s.Done && InchForward == InchBackward;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        /// <summary>A path move of a group: issued once, then followed (and with ContinuousUpdate given the block's current dynamics).</summary>
        private void PathMove(ref int QueueIndex, bool ContinuousUpdate, double Velocity, double Acceleration, double Deceleration, double Jerk, Func<KsCommandStatus> issue, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // The update sends only the current velocity and dynamics, with 0 in the position and
            // end velocity slots. The path's points stay as they were first issued.
            KsCommandStatus s = Run(ref QueueIndex, issue,
                ContinuousUpdate ? c => _motion.UpdateCommand(0, Velocity, 0, Acceleration, Deceleration, Jerk, c) : (Func<KsCommandStatus, KsCommandStatus>)null);
            Done = s.Done;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveLinearAbsoluteEx(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, double[] Position, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // Position is trimmed to Length and never negated; TransitionParameter is passed
            // whole.
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveLinearAbsolute(Index, Directed(Position, Length), Velocity, Acceleration, Deceleration, Jerk,
                (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter), ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveLinearRelativeEx(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveLinearRelative(Index, Directed(Distance, Length), Velocity, Acceleration, Deceleration, Jerk,
                (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter), ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveLinearAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, int Length, double[] Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveLinearAdditive(Index, Directed(Distance, Length), Velocity, Acceleration, Deceleration, Jerk,
                (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter), ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveCircularAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // AuxPoint and EndPoint are both trimmed to Length. The issue delegate captures this
            // call's points, and only the first call's points are used.
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveCircularAbsolute(Index, (McCircMode)CircMode, Directed(AuxPoint, Length), Directed(EndPoint, Length),
                (McCircPathChoice)PathChoice, Velocity, Acceleration, Deceleration, Jerk, (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter),
                ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveCircularRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveCircularRelative(Index, (McCircMode)CircMode, Directed(AuxPoint, Length), Directed(EndPoint, Length),
                (McCircPathChoice)PathChoice, Velocity, Acceleration, Deceleration, Jerk, (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter),
                ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveCircularAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveCircularAdditive(Index, (McCircMode)CircMode, Directed(AuxPoint, Length), Directed(EndPoint, Length),
                (McCircPathChoice)PathChoice, Velocity, Acceleration, Deceleration, Jerk, (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter),
                ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveHelicalAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // Depth and Pitch are passed through unchanged after the circle's points, which are
            // trimmed to Length.
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveHelicalAbsolute(Index, (McCircMode)CircMode, Directed(AuxPoint, Length), Directed(EndPoint, Length),
                (McCircPathChoice)PathChoice, Depth, Pitch, Velocity, Acceleration, Deceleration, Jerk, (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter),
                ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveHelicalRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveHelicalRelative(Index, (McCircMode)CircMode, Directed(AuxPoint, Length), Directed(EndPoint, Length),
                (McCircPathChoice)PathChoice, Depth, Pitch, Velocity, Acceleration, Deceleration, Jerk, (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter),
                ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void MoveHelicalAdditive(int Index, ref int QueueIndex, bool ContinuousUpdate, MC_CircMode CircMode, int Length, double[] AuxPoint, double[] EndPoint, MC_CircPathChoice PathChoice, double Depth, double Pitch, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_CoordSystem CoordSystem, MC_BufferMode BufferMode, MC_TransitionMode TransitionMode, double[] TransitionParameter, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            PathMove(ref QueueIndex, ContinuousUpdate, Velocity, Acceleration, Deceleration, Jerk, () => _motion.MoveHelicalAdditive(Index, (McCircMode)CircMode, Directed(AuxPoint, Length), Directed(EndPoint, Length),
                (McCircPathChoice)PathChoice, Depth, Pitch, Velocity, Acceleration, Deceleration, Jerk, (McCoordSystem)CoordSystem, (McBufferMode)BufferMode, (McTransitionMode)TransitionMode, TransitionParameter),
                ref Done, ref Busy, ref Active, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void CommandTest(int Index, ref int QueueIndex, double Amplitude, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // Issues TestAxis with Amplitude on the first call and then follows it like any other
            // command.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.TestAxis(Index, Amplitude));
            Done = s.Done;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void CamIn(int Master, int Slave, ref int QueueIndex, bool ContinuousUpdate, double MasterOffset, double SlaveOffset, double MasterScaling, double SlaveScaling, MC_CamStartMode StartMode, double StartParameter, MC_Source MasterValueSource, int Cam, MC_BufferMode BufferMode, ref bool InSync, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID, ref bool EndOfProfile)
        {
            // The status is stored per slave axis on each call, so CamOut aborts the newest
            // coupling. A new CamIn for the same slave replaces the entry of the previous one.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.SetAxisCam(Master, Slave, false, MasterOffset, SlaveOffset, MasterScaling, SlaveScaling, (McCamStartMode)StartMode, StartParameter, (McSource)MasterValueSource, Cam, (McBufferMode)BufferMode));
            lock (_couplings)
                _couplings[Slave] = s;
            // InSync is copied from the status; EndOfProfile is left as it was.
            InSync = s.InSync;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void CamInfo(int Index, bool Enable, ref bool InSync, ref bool EndOfProfile, ref bool Error, ref ushort ErrorID, ref bool CommandAborted, ref int RepetitionCount, ref int RowIndex, ref double SlaveTargetPosition)
        {
            // Disabled: every output keeps the value it had before.
            if (!Enable)
                return;
            KsReturn<McCamInfo> info = _motion.GetAxisCamInfo(Index);
            // On failure, only Error and ErrorID change; the other outputs keep their previous
            // values.
            Error = info.ErrorId != KsError.errNoError;
            ErrorID = (ushort)info.ErrorId;
            if (Error)
                return;
            InSync = info.Value.InSync;
            EndOfProfile = info.Value.EndOfProfile;
            RepetitionCount = info.Value.RepetitionCount;
            RowIndex = info.Value.RowIndex;
            SlaveTargetPosition = info.Value.SlaveTargetPosition;
        }

        /// <summary>Ends the coupling (cam) of the slave axis.</summary>
        public void CamOut(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
        {
            lock (_couplings)
            {
                // The entry is removed first, so a second CamOut finds no coupling and reports
                // Done with no error.
                _couplings.TryGetValue(Index, out KsCommandStatus status);
                _couplings.Remove(Index);
                // The abort completes within this call, so the block never reports Busy.
                Busy = false;
                Abort(status, ref Done, ref Error, ref ErrorID);
            }
        }

        public void GearOut(int Index, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
        {
            // Gears and cams are stored in the same table by slave axis, so GearOut ends whichever
            // coupling was started last on that slave.
            CamOut(Index, ref Done, ref Busy, ref Error, ref ErrorID);
        }

        public void GearIn(int Master, int Slave, ref int QueueIndex, bool ContinuousUpdate, int RatioNumerator, uint RatioDenominator, MC_Source MasterValueSource, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool InGear, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            // The ratio is computed in double: 3 over 2 gives 1.5. A zero denominator gives an
            // infinite or NaN ratio rather than an exception. The update sends only acceleration,
            // deceleration and jerk.
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.SetAxisGear(Master, Slave, false, (double)RatioNumerator / RatioDenominator, (McSource)MasterValueSource, Acceleration, Deceleration, Jerk, (McBufferMode)BufferMode),
                ContinuousUpdate ? c => _motion.UpdateCommand(0, 0, 0, Acceleration, Deceleration, Jerk, c) : (Func<KsCommandStatus, KsCommandStatus>)null);
            lock (_couplings)
                _couplings[Slave] = s;
            InGear = s.InSync;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void GearInPos(int Master, int Slave, ref int QueueIndex, int RatioNumerator, uint RatioDenominator, MC_Source MasterValueSource, double MasterSyncPosition, double SlaveSyncPosition, MC_SyncMode SyncMode, double MasterStartDistance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool StartSync, ref bool InSync, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
        {
            KsCommandStatus s = Run(ref QueueIndex, () => _motion.SetAxisGearInPos(Master, Slave, false, (double)RatioNumerator / RatioDenominator, (McSource)MasterValueSource, MasterSyncPosition, SlaveSyncPosition,
                (McSyncMode)SyncMode, MasterStartDistance, Velocity, Acceleration, Deceleration, Jerk, (McBufferMode)BufferMode));
            lock (_couplings)
                _couplings[Slave] = s;
            // StartSync is set while the coupling is active but not yet in sync; it clears once
            // InSync is set.
            StartSync = s.Active && !s.InSync;
            InSync = s.InSync;
            Active = s.Active;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        /// <summary>Arms the probe of the trigger once and reports the recorded position when it is done.</summary>
        public void TouchProbe(int Index, bool Execute, MC_ProbeTrigger TriggerInput, bool WindowOnly, double FirstPosition, double LastPosition, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID, ref double RecordedPosition)
        {
            // With Execute cleared, an armed probe is left running and all outputs keep their
            // values.
            if (!Execute)
                return;
            // The trigger fields are copied one by one: TouchProbeID becomes TouchProbeId, and
            // Axis becomes AxisSwitch.
            var trigger = new McProbeTrigger
            {
                TouchProbeId = TriggerInput.TouchProbeID, Software = TriggerInput.Software, Edge = TriggerInput.Edge, IndexPulse = TriggerInput.IndexPulse,
                AxisSwitch = TriggerInput.Axis, Index = TriggerInput.Index, Offset = TriggerInput.Offset
            };
            KsCommandStatus<double> s = Run(_probes, Index, () => _motion.SetAxisTouchProbe(Index, trigger, WindowOnly, FirstPosition, LastPosition));
            Done = s.Done;
            // RecordedPosition changes only on a call that sees the probe done; other calls keep
            // the previous value.
            if (s.Done)
                RecordedPosition = s.Value;
            Outputs(s, ref Busy, ref CommandAborted, ref Error, ref ErrorID);
        }

        public void AbortTrigger(int Index, MC_ProbeTrigger TriggerInput, ref bool Done, ref bool Busy, ref bool Error, ref ushort ErrorID)
        {
            lock (_probes)
            {
                // The probe is removed from the table before the abort, so the next TouchProbe
                // call with Execute set arms a new one.
                _probes.TryGetValue(Index, out KsCommandStatus<double> status);
                _probes.Remove(Index);
                Busy = false;
                Abort(status, ref Done, ref Error, ref ErrorID);
            }
        }
    }

    /// <summary>The function blocks of an API, as the MotionCommand classes name them (container.aPI.MC).</summary>
    internal static class FunctionBlocksExtension
    {
        /// <summary>
        /// A C# extension block gives every IApi an MC property. Each access goes through Of, so
        /// the same instance and its tables come back each time.
        /// </summary>
        extension(IApi api)
        {
            internal FunctionBlocks MC => FunctionBlocks.Of(api);
        }
    }
}
