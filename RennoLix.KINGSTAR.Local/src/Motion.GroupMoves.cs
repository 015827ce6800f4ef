/*
 * Packs group-motion commands for an axis group into a fixed binary layout in the shared command
 * memory and hands them to the subsystem through a request and acknowledge handshake. The commands
 * are jog, inch, direct moves and linear moves. Each method runs the same sequence: check that the
 * subsystem is running and that the arrays are present, then take the in-process lock and the
 * command mutex. It then zeroes the whole command area, writes the function code and fields at
 * fixed byte offsets, and sets the request event. Finally it waits up to 10 seconds for the
 * acknowledgement and builds a KsCommandStatus from the same memory. The mutex is released on the
 * timeout, success and exception paths, so the next command can claim the area.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Motion : IMotion, IMotionInternal
    {
        /// <summary>
        /// 使轴组中的轴速度运动
        /// </summary>
        /// <param name="Index">轴组索引</param>
        /// <param name="Velocity">速度数组 </param>
        /// <param name="Acceleration">加速度</param>
        /// <param name="Deceleration">减速度(建议不要设为0)</param>
        /// <param name="Jerk">加加速度(建议不要设为0)</param>
        /// <param name="CoordSystem">坐标系</param>
        public KsCommandStatus JogGroup(int Index, double[] Velocity, double Acceleration, double Deceleration, double Jerk, McCoordSystem CoordSystem)
        {
            // The subsystem check comes first, so no lock or mutex is taken when nothing will
            // answer; errSubsystemNotRunning is returned without touching command memory.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            // Only null is rejected here; an empty Velocity array passes and sends an axis count
            // of zero with no per-axis values.
            if (Velocity == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            // The lock serialises callers in this process on the stream object, whose seek
            // position all the writes below share; the command mutex is the second gate and is
            // held for the whole write, signal and read exchange.
            lock (_api.CmdMemory)
            {
                // Waits at most 1000 ms for the mutex; if another command still holds it, the
                // caller gets errLinkBusy and nothing is written.
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // The function code is the first 4-byte int of the layout and tells the
                    // receiver which command the following fields belong to.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctJogGroup);
                    // Writing an all-zero buffer of APISMemSize bytes first clears fields left by
                    // the previous command, so bytes 4 to 7 and any unused per-axis slots read as
                    // zero.
                    byte[] buffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Jog header layout: Index at 8, axis count at 12, Acceleration, Deceleration
                    // and Jerk as 8-byte doubles at 16, 24 and 32, and CoordSystem as a 4-byte int
                    // at 40; BitConverter produces the machine's native byte order.
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // The count written is Velocity.Length, which tells the receiver how many
                    // per-axis doubles follow.
                    bytes = BitConverter.GetBytes(Velocity.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(32L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(40L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Per-axis velocities start at byte 100 (25 * 4) and step by 8 bytes; with
                    // three axes they land at 100, 108 and 116.
                    for (int i = 0; i < Velocity.Length; i++)
                    {
                        _api.CmdMemory.Seek((25 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Velocity[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    // The stream is left at offset 0 before the request is signalled, so the
                    // status read and the next command start from a known position.
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // A zero-timeout wait takes any acknowledgement that is already signalled, so
                    // the 10-second wait below answers this request rather than an earlier one.
                    _api.CmdAckEvt.WaitOne(0);
                    // Setting the request event is what makes the receiver act on the data, so
                    // every field must be written before this point.
                    _api.CmdReqEvt.Set();
                    // If no acknowledgement arrives within 10000 ms, the mutex is released and
                    // errTimeout is returned; the command area is left as written.
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The reply status is built with offset 44, the first byte after CoordSystem
                    // (40 + 4); it is read while the mutex is still held, so no other command can
                    // overwrite it first.
                    KsCommandStatus result = new KsCommandStatus(_api.CmdMemory, 44);
                    _api.CmdMutex.ReleaseMutex();
                    return result;
                }
                catch
                {
                    // Any exception while writing or reading, such as a stream error, releases the
                    // mutex and is reported as errFailed instead of propagating to the caller.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 使轴组中的轴点对点增量运动
        /// </summary>
        /// <param name="Index">轴组索引</param>
        /// <param name="Distance">各轴距离</param>
        /// <param name="Velocity">各轴速度</param>
        /// <param name="Acceleration">加速度</param>
        /// <param name="Deceleration">减速度(建议不要设为0)</param>
        /// <param name="Jerk">加加速度(建议不要设为0)</param>
        /// <param name="CoordSystem">坐标系</param>
        public KsCommandStatus InchGroup(int Index, double[] Distance, double[] Velocity, double Acceleration, double Deceleration, double Jerk,
            McCoordSystem CoordSystem)
        {
            // Preconditions run in this order: subsystem state, then nulls, then array lengths,
            // all before any lock is taken.
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            if (Distance == null || Velocity == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            // Distance and Velocity must pair up axis by axis; for example, 3 distances with 2
            // velocities returns errWrongParameter.
            if (Distance.Length != Velocity.Length)
            {
                return new KsCommandStatus(KsError.errWrongParameter);
            }
            // Uses the same lock-then-mutex gate as the jog command, with the 1 s mutex timeout
            // mapped to errLinkBusy.
            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // fctInchGroup in the first int selects the incremental per-axis move, and the
                    // clear that follows wipes any earlier command.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctInchGroup);
                    byte[] buffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // Velocity.Length stands for both arrays here, because their lengths were
                    // checked to be equal above.
                    bytes = BitConverter.GetBytes(Velocity.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    // The scalar header matches the jog layout byte for byte: three doubles at 16,
                    // 24 and 32, and the coordinate system int at 40.
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(32L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(40L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // There are two per-axis regions, each 8 bytes per axis: distances start at
                    // byte 100 and velocities at byte 608 (152 * 4). With two axes, distances go
                    // to 100 and 108 and velocities to 608 and 616.
                    for (int i = 0; i < Velocity.Length; i++)
                    {
                        _api.CmdMemory.Seek((25 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Distance[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                        _api.CmdMemory.Seek((152 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Velocity[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // Any pending acknowledgement is cleared before the request is raised, so the
                    // wait below matches this inch command.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status offset is again 44, because this header ends at the same byte as
                    // the jog header.
                    KsCommandStatus result = new KsCommandStatus(_api.CmdMemory, 44);
                    _api.CmdMutex.ReleaseMutex();
                    return result;
                }
                catch
                {
                    // Exceptions release the mutex and become errFailed, so a failed inch command
                    // does not keep other callers out.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 轴组内各轴插补运动到绝对位置(不能进行圆弧和直线插补)
        /// </summary>
        /// <param name="Index">轴组索引</param>
        /// <param name="Position">各轴绝对位置</param>
        /// <param name="VelRatio">轴组内轴速度比例</param>
        /// <param name="AccRatio">轴组内轴加速度比例</param>
        /// <param name="DecRatio">轴组内轴减速度比例(建议不要设为0)</param>
        /// <param name="JerkRatio">轴组内轴加加速度比例(建议不要设为0)</param>
        /// <param name="CoordSystem">坐标系</param>
        /// <param name="BufferMode">轨迹类型</param>
        /// <param name="TransitionMode">过渡模式</param>
        /// <param name="TransitionParameter">过渡参数(只使用第一个值，可为null)</param>
        /// <returns>命令状态返回值</returns>
        public KsCommandStatus MoveDirectAbsolute(int Index, double[] Position, double VelRatio, double AccRatio, double DecRatio, double JerkRatio,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            // Only Position is required; TransitionParameter may be null, in which case its slot
            // keeps the zeros from the initial clear.
            if (Position == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // fctMoveDirectAbsolute selects the per-axis interpolated move to absolute
                    // positions.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctMoveDirectAbsolute);
                    byte[] buffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // The axis count comes from Position.Length and is the only length the
                    // receiver gets for the position block.
                    bytes = BitConverter.GetBytes(Position.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    // This layout has four ratio doubles at 16, 24, 32 and 40. That pushes the
                    // ints to 48 (CoordSystem), 52 (BufferMode) and 56 (TransitionMode), so
                    // positions and the status start later than in the jog and inch layout.
                    bytes = BitConverter.GetBytes(VelRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(AccRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(32L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(DecRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(40L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(JerkRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(48L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(52L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(56L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // Only TransitionParameter[0] is sent, to byte 628; a null or empty array
                    // skips the write, so that slot stays zero from the clear.
                    if (TransitionParameter != null && TransitionParameter.Length != 0)
                    {
                        _api.CmdMemory.Seek(628L, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    // Positions start at byte 116 (29 * 4) and take 8 bytes each; three axes use
                    // 116, 124 and 132.
                    for (int i = 0; i < Position.Length; i++)
                    {
                        _api.CmdMemory.Seek((29 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Position[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    // The 10000 ms acknowledgement timeout matches the other group commands; on
                    // expiry only the mutex is released.
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status is built with offset 60, directly after TransitionMode (56 + 4);
                    // the stream is then rewound before the mutex is released.
                    KsCommandStatus result = new KsCommandStatus(_api.CmdMemory, 60);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return result;
                }
                catch
                {
                    // Any exception releases the mutex and returns errFailed, keeping the mutex
                    // from being held by a failed call.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 轴组内各轴插补运动到增量位置(不能进行圆弧和直线插补)
        /// </summary>
        /// <param name="Index">轴组索引</param>
        /// <param name="Distance">各轴增量位置</param>
        /// <param name="VelRatio">轴组内轴速度比例</param>
        /// <param name="AccRatio">轴组内轴加速度比例</param>
        /// <param name="DecRatio">轴组内轴减速度比例(建议不要设为0)</param>
        /// <param name="JerkRatio">轴组内轴加加速度比例(建议不要设为0)</param>
        /// <param name="CoordSystem">坐标系</param>
        /// <param name="BufferMode">轨迹类型</param>
        /// <param name="TransitionMode">过渡模式</param>
        /// <param name="TransitionParameter">过渡参数(只使用第一个值，可为null)</param>
        /// <returns>命令状态返回值</returns>
        public KsCommandStatus MoveDirectRelative(int Index, double[] Distance, double VelRatio, double AccRatio, double DecRatio, double JerkRatio,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            // Distance carries the per-axis increments; only null is rejected, and an empty array
            // sends a count of zero.
            if (Distance == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Apart from the function code and using Distance in place of Position, the
                    // layout is the same as in MoveDirectAbsolute.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctMoveDirectRelative);
                    byte[] buffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    // The count at byte 12 is Distance.Length, which tells the receiver how many
                    // increments follow at the per-axis slots.
                    bytes = BitConverter.GetBytes(Distance.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    // Four ratio doubles fill bytes 16 to 47, and the three mode ints follow at
                    // 48, 52 and 56.
                    bytes = BitConverter.GetBytes(VelRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(AccRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(32L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(DecRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(40L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(JerkRatio);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(48L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(52L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(56L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // As in the absolute form, the first transition value goes to byte 628 only
                    // when the array has at least one element.
                    if (TransitionParameter != null && TransitionParameter.Length != 0)
                    {
                        _api.CmdMemory.Seek(628L, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    // Increments use the same slots as the absolute positions: axis i goes to 116
                    // + 8 * i, so axis 2 lands at 132.
                    for (int i = 0; i < Distance.Length; i++)
                    {
                        _api.CmdMemory.Seek((29 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Distance[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The zero-timeout wait drops an acknowledgement that is already pending
                    // before the request event is set.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The reply status is built with offset 60, since this header also ends at
                    // byte 60.
                    KsCommandStatus result = new KsCommandStatus(_api.CmdMemory, 60);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return result;
                }
                catch
                {
                    // The exception path releases the mutex and maps any failure to errFailed.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 轴组内各轴插补运动到绝对位置(直线插补)
        /// </summary>
        /// <param name="Index">轴组索引</param>
        /// <param name="Position">各轴绝对位置</param>
        /// <param name="Velocity">轴组内轴速度</param>
        /// <param name="Acceleration">轴组内轴加速度</param>
        /// <param name="Deceleration">轴组内轴减速度(建议不要设为0)</param>
        /// <param name="Jerk">轴组内轴加加速度(建议不要设为0)</param>
        /// <param name="CoordSystem">坐标系</param>
        /// <param name="BufferMode">轨迹类型</param>
        /// <param name="TransitionMode">过渡模式</param>
        /// <param name="TransitionParameter">过渡参数(只使用第一个值，可为null)</param>
        /// <returns>命令状态返回值</returns>
        public KsCommandStatus MoveLinearAbsolute(int Index, double[] Position, double Velocity, double Acceleration, double Deceleration, double Jerk,
            McCoordSystem CoordSystem, McBufferMode BufferMode, McTransitionMode TransitionMode, double[] TransitionParameter)
        {
            if (!_api.SubsystemIsRunning().Value)
            {
                return new KsCommandStatus(KsError.errSubsystemNotRunning);
            }
            // Only Position is checked for null; the scalar motion values are sent as given
            // without range checks.
            if (Position == null)
            {
                return new KsCommandStatus(KsError.errNullParameter);
            }
            lock (_api.CmdMemory)
            {
                if (!((RTWaitHandle)_api.CmdMutex).WaitOne(1000))
                {
                    return new KsCommandStatus(KsError.errLinkBusy);
                }
                try
                {
                    // Uses the same byte layout as MoveDirectAbsolute, but the four doubles at 16
                    // to 40 carry Velocity, Acceleration, Deceleration and Jerk values rather than
                    // ratios.
                    byte[] bytes = BitConverter.GetBytes((int)KsFunctions.fctMoveLinearAbsolute);
                    byte[] buffer = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(buffer, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(8L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(12L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Position.Length);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(16L, SeekOrigin.Begin);
                    // Velocity here is a single double for the whole group, unlike the per-axis
                    // velocity array of the jog and inch commands.
                    bytes = BitConverter.GetBytes(Velocity);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(24L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Acceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(32L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Deceleration);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(40L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes(Jerk);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(48L, SeekOrigin.Begin);
                    // CoordSystem, BufferMode and TransitionMode are written as 4-byte ints at 48,
                    // 52 and 56, matching the direct-move layout.
                    bytes = BitConverter.GetBytes((int)CoordSystem);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(52L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)BufferMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    _api.CmdMemory.Seek(56L, SeekOrigin.Begin);
                    bytes = BitConverter.GetBytes((int)TransitionMode);
                    _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    // A null or empty TransitionParameter leaves byte 628 zero; otherwise only its
                    // first element is written.
                    if (TransitionParameter != null && TransitionParameter.Length != 0)
                    {
                        _api.CmdMemory.Seek(628L, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(TransitionParameter[0]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    // Target positions start at byte 116 and take 8 bytes per axis; for example, a
                    // four-axis group writes to 116, 124, 132 and 140.
                    for (int i = 0; i < Position.Length; i++)
                    {
                        _api.CmdMemory.Seek((29 + 2 * i) * 4, SeekOrigin.Begin);
                        bytes = BitConverter.GetBytes(Position[i]);
                        _api.CmdMemory.Write(bytes, 0, bytes.Length);
                    }
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    // The stale acknowledgement is consumed first, then the request is raised, so
                    // the 10 s wait below refers to this linear move.
                    _api.CmdAckEvt.WaitOne(0);
                    _api.CmdReqEvt.Set();
                    if (!((RTWaitHandle)_api.CmdAckEvt).WaitOne(10000))
                    {
                        _api.CmdMutex.ReleaseMutex();
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    // The status is built with offset 60, after TransitionMode, while the mutex
                    // still protects the memory.
                    KsCommandStatus result = new KsCommandStatus(_api.CmdMemory, 60);
                    _api.CmdMemory.Seek(0L, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();
                    return result;
                }
                catch
                {
                    // Any failure releases the mutex and returns errFailed, so the next command
                    // can still acquire it.
                    _api.CmdMutex.ReleaseMutex();
                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
    }
}
