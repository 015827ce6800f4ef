/*
 * Sends per-axis queries and commands to a running subsystem through one shared command memory
 * block, using a request and acknowledge handshake. Every method follows the same sequence:
 * confirm the subsystem is running, lock CmdMemory within this process, and own CmdMutex for up to
 * one second. It then zeroes the block, writes a function code at offset 0 and int or double
 * arguments from offset 8, resets CmdAckEvt, sets CmdReqEvt, and waits up to ten seconds for the
 * acknowledgement. Once the acknowledgement arrives, the subsystem's error code is read from
 * offset 4 and any result from the bytes just past the arguments. On every exit path after the
 * mutex is owned, it is released before returning. Values are encoded with BitConverter in host
 * byte order, so the subsystem must read and write the same layout.
 */
using System;
using System.Text;
using System.IO;
using RennoLix.RTX64.RTAPI;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Motion Class
    /// </summary>
    /// <example>
    /// The example shows how to write a simple Jogging code using <c><see cref="Motion"/></c> class.
    /// <code source="Examples.cs" region="Example_jogging" />    
    /// </example>
    public partial class Motion : IMotion // 轴运动相关
    {
        #region 读写轴相关信息函数
        /// <summary>
        /// 获取当前指定轴扭矩修正值。
        /// </summary>
        /// <param name="Index">轴号。</param>
        /// <remarks>
        /// 1、返回对应轴的扭矩修正值。
        /// <br />2、请使用 GetAxisTorqueOffset 方法获取轴扭矩修正值，规避 GetMotionStatus 接口扭矩单位是 0.1% 的问题。
        /// </remarks>
        public KsReturn<double> GetAxisTorqueOffset(int Index)  // 获取当前指定轴扭矩修正值
        {
            // The running check comes before any lock is taken, so a stopped subsystem returns
            // errSubsystemNotRunning at once without touching the shared memory or waiting on the
            // mutex.
            if (!_api.SubsystemIsRunning().Value)
                return new KsReturn<double>(KsError.errSubsystemNotRunning);

            // The stream position is shared state. This lock serialises threads of this process so
            // that one thread's Seek cannot move another thread's Write or Read to the wrong
            // offset.
            lock (_api.CmdMemory) // 获取命令内存锁
            {
                // CmdMutex is owned for the whole exchange, from the first write to the last read
                // of the reply. If it cannot be owned within 1000 ms, the call returns errLinkBusy
                // instead of blocking without limit.
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<double>(KsError.errLinkBusy);

                try // 向子系统发送命令，等待响应
                {
                    byte[] arry = BitConverter.GetBytes((int)KsFunctions.fctGetAxisTorqueOffset);
                    // 初始化请求内存
                    var empty = new byte[_api.APISMemSize];
                    // Clearing all APISMemSize bytes first means any slot this command does not
                    // fill reads as zero on the other side, instead of holding an argument left by
                    // an earlier command.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Layout of this request: bytes 0 to 3 hold the function code, 4 to 7 are left
                    // for the returned error code, and 8 to 11 hold Index. The result double comes
                    // back at 12 to 19, directly after the argument.
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送命令码
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数1：Index
                    // Rewinding leaves the stream at a known start position; every later access in
                    // these methods seeks explicitly anyway.
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    // The acknowledgement is reset before the request is raised, so the following
                    // WaitOne can only return for this request and not for an acknowledgement
                    // still signalled from an earlier exchange.
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set(); // 请求子系统操作

                    // On timeout nothing is read, since the reply may not have been written; the
                    // mutex is released and errTimeout is returned with no value.
                    if (!_api.CmdAckEvt.WaitOne(10000)) // 超时
                    {
                        _api.CmdMutex.ReleaseMutex();

                        return new KsReturn<double>(KsError.errTimeout);
                    }
                    // 子系统响应完成
                    byte[] buff = new byte[8];
                    // Read only after the acknowledgement: the 8 bytes at offset 12 form the
                    // torque offset double, and the error code at offset 4 is read next. Both go
                    // into the KsReturn, so a caller should check the error before trusting the
                    // value.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    _api.CmdMemory.Read(buff, 0, 8); // 读取扭矩修正值
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);

                    byte[] retBuf = new byte[4];
                    _api.CmdMemory.Read(retBuf, 0, 4); // 读取错误码
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // 返回读取的扭矩修正值
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(retBuf, 0), BitConverter.ToDouble(buff, 0));
                }
                catch
                {
                    // Any exception after the mutex is owned lands here. The mutex is released so
                    // later callers are not shut out, and the exception details are replaced by
                    // errFailed.
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<double>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// 设置指定的轴扭矩修正值。
        /// </summary>
        /// <param name="Index">轴号。</param>
        /// <param name="Torque">扭矩修正值。</param>
        /// <remarks>
        /// 1、在一次上电中，重复设置该值，则以最后一次设置为生效值。
        /// <br />2、设置值上电保持，当下一次上电时会自动恢复上一次设置结果。
        /// <br />3、默认值可在工程参数中设置，在工程参数中设置的轴扭矩修正值，将成为下一次上电后的默认值。
        /// <br />4、请使用 SetAxisTorqueOffset 方法设置轴扭矩，原有 SetTorqueOffset 方法谨慎使用，避免不同轴之间相互影响。
        /// </remarks>
        public KsError SetAxisTorqueOffset(int Index, double Torque)  // 设置当前指定轴扭矩修正值
        {
            if (!_api.SubsystemIsRunning().Value)
                return KsError.errSubsystemNotRunning;

            lock (_api.CmdMemory) // 获取命令内存锁
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return KsError.errLinkBusy;

                try // 向子系统发送命令，等待响应
                {
                    // The set command uses the same handshake but sends two arguments and reads
                    // back only an error code, no value.
                    byte[] arry = BitConverter.GetBytes((int)KsFunctions.fctSetAxisTorqueOffset);
                    // 初始化请求内存
                    var empty = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize); 
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送命令码
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数1：Index
                    // Torque is a double, so it fills 8 bytes at offsets 12 to 19; for example,
                    // 1.5 is written as the eight BitConverter bytes of that double.
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(Torque);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数2：Torque
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set(); // 请求子系统操作

                    if (!_api.CmdAckEvt.WaitOne(10000)) // 超时
                    {
                        _api.CmdMutex.ReleaseMutex();

                        return KsError.errTimeout;
                    }
                    // 子系统响应完成
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    // Here arry still holds the 8 Torque bytes. Only its first 4 are overwritten
                    // with the error code, and ToInt32 below reads just those 4, so the leftover
                    // tail has no effect.
                    _api.CmdMemory.Read(arry, 0, 4); // 读取错误码
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // 返回错误码
                    return (KsError)BitConverter.ToInt32(arry, 0);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return KsError.errFailed;
                }
            }
        }
        /// <summary>
        /// 获取给定轴指定源跟随误差。
        /// </summary>
        /// <param name="Index">轴号。</param>
        /// <param name="Source">跟随误差类型。</param>
        /// <remarks>返回对应轴跟随误差值，单位：mm。</remarks>
        public KsReturn<double> GetAxisFollowingError(int Index, McSource Source) // 获取给定轴指定源跟随误差
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsReturn<double>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory) // 获取命令内存锁
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<double>(KsError.errLinkBusy);

                try // 向子系统发送命令，等待响应
                {
                    // Request layout: function code at 0, Index at 8, and Source as its int enum
                    // value at 12. The double result is therefore read at 16 to 23, past both
                    // arguments.
                    byte[] arry = BitConverter.GetBytes((int)KsFunctions.fctGetAxisFollowingError);
                    // 初始化请求内存
                    var empty = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送命令码
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数1：Index
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The enum is sent by its underlying int value, so the subsystem must number
                    // McSource the same way.
                    arry = BitConverter.GetBytes((int)Source);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数2：Source
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set(); // 请求子系统操作

                    if (!_api.CmdAckEvt.WaitOne(10000)) // 超时
                    {
                        _api.CmdMutex.ReleaseMutex();

                        return new KsReturn<double>(KsError.errTimeout);
                    }
                    // 子系统响应完成
                    byte[] buff = new byte[8];
                    // Example for Index 2: after the acknowledgement, the error code sits at bytes
                    // 4 to 7 and the following error double at bytes 16 to 23. A request that only
                    // has Index would put its result at 12 instead.
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    _api.CmdMemory.Read(buff, 0, 8); // 读取跟随误差
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);

                    byte[] retBuf = new byte[4];
                    _api.CmdMemory.Read(retBuf, 0, 4); // 读取错误码
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // 返回读取的跟随误差
                    return new KsReturn<double>((KsError)BitConverter.ToInt32(retBuf, 0), BitConverter.ToDouble(buff, 0));
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<double>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// 获取给定轴指定数字输入点的状态。
        /// </summary>
        /// <param name="Index">轴号。</param>
        /// <param name="InputNumber">数字输入点的序号。</param>
        /// <remarks>返回对应轴数字输入点的状态，其中 <c>true</c> 为 ON，<c>false</c> 为 OFF。</remarks>
        public KsReturn<bool> GetAxisDigitalInput(int Index, int InputNumber)   // 获取给定轴指定数字输入点的状态
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsReturn<bool>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory) // 获取命令内存锁
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<bool>(KsError.errLinkBusy);

                try // 向子系统发送命令，等待响应
                {
                    // Request layout: Index at 8 and InputNumber at 12, both 4-byte ints. The
                    // input state comes back as a 4-byte int at offset 16.
                    byte[] arry = BitConverter.GetBytes((int)KsFunctions.fctGetAxisDigitalInput);
                    // 初始化请求内存
                    var empty = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送命令码
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数1：Index
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(InputNumber);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数2：InputNumber
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set(); // 请求子系统操作

                    if (!_api.CmdAckEvt.WaitOne(10000)) // 超时
                    {
                        _api.CmdMutex.ReleaseMutex();

                        return new KsReturn<bool>(KsError.errTimeout);
                    }
                    // 子系统响应完成                    
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The 4-byte buffer left over from InputNumber is reused to receive the state.
                    // Only the exact value 1 maps to true; 0, or any other value such as 2, yields
                    // false.
                    _api.CmdMemory.Read(arry, 0, 4); // 读取输入点状态
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);

                    byte[] retBuf = new byte[4];
                    // The error code is read after the state, but both come from the same reply,
                    // so the order of the two reads does not matter while the mutex is held.
                    _api.CmdMemory.Read(retBuf, 0, 4); // 读取错误码
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // 返回读取的输入点状态
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(retBuf, 0), BitConverter.ToInt32(arry, 0) == 1);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// 获取给定轴指定数字输出点的状态。
        /// </summary>
        /// <param name="Index">轴号。</param>
        /// <param name="OutputNumber">数字输出点的序号。</param>
        /// <remarks>返回对应轴数字输出点的状态，其中 <c>true</c> 为 ON，<c>false</c> 为 OFF。</remarks>
        public KsReturn<bool> GetAxisDigitalOutput(int Index, int OutputNumber) // 获取给定轴指定数字输出点的状态
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsReturn<bool>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory) // 获取命令内存锁
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<bool>(KsError.errLinkBusy);

                try // 向子系统发送命令，等待响应
                {
                    // This uses the same exchange and layout as the digital input query and
                    // differs only in the function code: Index at 8, OutputNumber at 12, and the
                    // state int read back from 16 and compared with 1.
                    byte[] arry = BitConverter.GetBytes((int)KsFunctions.fctGetAxisDigitalOutput);
                    // 初始化请求内存
                    var empty = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送命令码
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数1：Index
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(OutputNumber);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数2：OutputNumber
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set(); // 请求子系统操作

                    if (!_api.CmdAckEvt.WaitOne(10000)) // 超时
                    {
                        _api.CmdMutex.ReleaseMutex();
                        // A timeout here also returns false in the value slot, so callers must
                        // look at the error, not only at the bool.
                        return new KsReturn<bool>(KsError.errTimeout);
                    }
                    
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The buffer from OutputNumber is reused. Its previous contents are fully
                    // overwritten by these 4 bytes before ToInt32 reads them.
                    _api.CmdMemory.Read(arry, 0, 4); // 读取输出点状态
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);

                    byte[] retBuf = new byte[4];
                    _api.CmdMemory.Read(retBuf, 0, 4); // 读取错误码
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // 返回读取的输出点状态
                    return new KsReturn<bool>((KsError)BitConverter.ToInt32(retBuf, 0), BitConverter.ToInt32(arry, 0) == 1);
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<bool>(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// 设置给定轴指定数字输出点的状态。
        /// </summary>
        /// <param name="Index">轴号。</param>
        /// <param name="OutputNumber">数字输出点的序号。</param>
        /// <param name="Value">数字输出值，<see langword="True"/> 为 ON， <see langword="False"/> 为 OFF。</param>
        /// <param name="ExecutionMode">执行模式。</param>
        /// <remarks>
        /// 1、<c>ExecutionMode</c> 提供了 <see cref="McExecutionMode.mcQueued"/> 与 <see cref="McExecutionMode.mcImmediately"/> 两种执行模式，
        /// 指定为 <see cref="McExecutionMode.mcQueued"/> 时，将会按顺序执行；指定为 <see cref="McExecutionMode.mcImmediately"/> 时，
        /// 将立即执行，不影响队列。
        /// </remarks>
        public KsCommandStatus SetAxisDigitalOutput(int Index, int OutputNumber, bool Value, McExecutionMode ExecutionMode) // 设置给定轴指定数字输出点的状态
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsCommandStatus(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory) // 获取命令内存锁
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsCommandStatus(KsError.errLinkBusy);

                try // 向子系统发送命令，等待响应
                {
                    // This is the widest request in this group: code at 0, Index at 8,
                    // OutputNumber at 12, Value at 16 and ExecutionMode at 20. The reply status
                    // starts at 24, just past them.
                    byte[] arry = BitConverter.GetBytes((int)KsFunctions.fctSetAxisDigitalOutput);
                    // 初始化请求内存
                    var empty = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送命令码
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数1：Index
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(OutputNumber);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数2：OutputNumber
                    _api.CmdMemory.Seek(16, SeekOrigin.Begin);
                    // The bool is sent as a 4-byte int flag: true becomes 1 and false becomes 0.
                    int value = 0;
                    if (Value) value = 1;
                    arry = BitConverter.GetBytes(value);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数3：Value
                    _api.CmdMemory.Seek(20, SeekOrigin.Begin);
                    // ExecutionMode is sent by its int enum value, so mcQueued and mcImmediately
                    // must carry the same numbers on both sides.
                    arry = BitConverter.GetBytes((int)ExecutionMode);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数4：ExecutionMode
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);

                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set(); // 请求子系统操作

                    if (!_api.CmdAckEvt.WaitOne(10000)) // 超时
                    {
                        _api.CmdMutex.ReleaseMutex();
                        // On timeout the returned status carries only errTimeout and reflects
                        // nothing from the reply area.
                        return new KsCommandStatus(KsError.errTimeout);
                    }
                    
                    // The status is built from the shared stream at offset 24 while the mutex is
                    // still owned. It therefore comes from this command's reply, before another
                    // caller can reuse the memory.
                    KsCommandStatus cmdStatus = new KsCommandStatus(_api.CmdMemory, 24);

                    _api.CmdMutex.ReleaseMutex();

                    // 返回命令状态
                    return cmdStatus;
                }
                catch
                {
                    _api.CmdMutex.ReleaseMutex();

                    return new KsCommandStatus(KsError.errFailed);
                }
            }
        }
        /// <summary>
        /// 获取指定轴的轴状态。
        /// </summary>
        /// <param name="Index">轴号。</param>
        /// <remarks>返回对应轴的轴状态值，详见<see cref="AxisState"/>。</remarks>
        public KsReturn<Base.AxisState> GetAxisState(int Index)
        {
            if (!_api.SubsystemIsRunning().Value)
                return new KsReturn<Base.AxisState>(KsError.errSubsystemNotRunning);

            lock (_api.CmdMemory) // 获取命令内存锁
            {
                if (!_api.CmdMutex.WaitOne(1000))
                    return new KsReturn<Base.AxisState>(KsError.errLinkBusy);

                try // 向子系统发送命令，等待响应
                {
                    // Only Index is sent, at 8. The axis state comes back as a 4-byte int at 12 to
                    // 15, which the zeroing left at 0 until the subsystem writes it.
                    byte[] arry = BitConverter.GetBytes((int)KsFunctions.fctGetAxisState);
                    // 初始化请求内存
                    var empty = new byte[_api.APISMemSize];
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(empty, 0, _api.APISMemSize);
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送命令码
                    _api.CmdMemory.Seek(8, SeekOrigin.Begin);
                    arry = BitConverter.GetBytes(Index);
                    _api.CmdMemory.Write(arry, 0, arry.Length); // 发送参数1：Index
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdAckEvt.Reset();
                    _api.CmdReqEvt.Set(); // 请求子系统操作

                    if (!_api.CmdAckEvt.WaitOne(10000)) // 超时
                    {
                        _api.CmdMutex.ReleaseMutex();

                        return new KsReturn<Base.AxisState>(KsError.errTimeout);
                    }
                    // 子系统响应完成
                    _api.CmdMemory.Seek(12, SeekOrigin.Begin);
                    // The 4-byte buffer from Index is reused to receive the state. The int is
                    // later cast to Base.AxisState without a range check, so a number the enum
                    // does not name still passes through unchanged.
                    _api.CmdMemory.Read(arry, 0, 4); // 读取返回值
                    _api.CmdMemory.Seek(4, SeekOrigin.Begin);
                    byte[] retBuf = new byte[4];
                    _api.CmdMemory.Read(retBuf, 0, 4); // 读取错误码
                    _api.CmdMemory.Seek(0, SeekOrigin.Begin);
                    _api.CmdMutex.ReleaseMutex();

                    // 返回读取的轴状态
                    return new KsReturn<Base.AxisState>((KsError)BitConverter.ToInt32(retBuf, 0), (Base.AxisState)BitConverter.ToInt32(arry, 0));
                }
                catch
                {
                    // As in the other methods, any exception is reduced to errFailed after the
                    // mutex is released.
                    _api.CmdMutex.ReleaseMutex();

                    return new KsReturn<Base.AxisState>(KsError.errFailed);
                }
            }
        }
        #endregion
    }
}
