/*
 * Reads live per-axis values from the real-time subsystem, and forces an axis's digital inputs, by
 * exchanging a fixed-layout command block through the shared CmdMemory region. Every method
 * follows one protocol: confirm the subsystem is running, take the in-process lock on CmdMemory
 * and then CmdMutex, zero the block, write the function code at offset 0 and the axis index at
 * offset 8, signal CmdReqEvt, and wait for CmdAckEvt. The reply carries a KsError code at offset 4
 * and, for reads, a 4-byte value at offset 12 that each method narrows to its own return type.
 * CmdMemory, CmdMutex, both events and APISMemSize are shared by all methods, so the
 * lock-then-mutex order and the mutex release on every exit path must be kept.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api : IApi, IApiInternal
    {
        /// <summary>
        /// 读取轴实际速度
        /// Read axis actual velocity
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<Int32> ReadAxisActualVelocity(int Index)
        {
            // Checked before any locking, so a stopped subsystem costs no wait and the caller gets
            // errSubsystemNotRunning with no value.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<int>(KsError.errSubsystemNotRunning);
            }
            // The C# lock only serializes threads of this process on CmdMemory. CmdMutex is taken
            // inside the lock, so every method acquires the two in the same order.
            lock (CmdMemory)
            {
                // Waits at most 1 second for the mutex. On failure nothing has been written yet,
                // so the block is untouched and errLinkBusy is returned.
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<Int32>(KsError.errLinkBusy);
                }
                try
                {
                    // CmdID first holds the 4-byte function code to send. It is reused after the
                    // acknowledgement as the receive buffer for the reply value.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisActualVelocity);

                    // Zeroing all APISMemSize bytes first clears any parameter left by an earlier
                    // command, such as the value ForceAxisInputs writes at offset 12. Fields this
                    // command does not set therefore read as zero.
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);

                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    // The axis index goes at offset 8, and offsets 4 to 7 stay zero for the reply
                    // status. BitConverter uses host byte order, so with Index = 3 bytes 8 to 11
                    // are 03 00 00 00 on a little-endian host.
                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    // This zero-timeout wait polls the ack event before the request is raised, and
                    // its result is ignored. Where a successful wait resets the event, it discards
                    // a leftover acknowledgement, so the timed wait below answers only this
                    // request.
                    CmdAckEvt.WaitOne(0);
                    // Raising the request hands the block to the other side. The function code and
                    // parameters must all be written before this line.
                    CmdReqEvt.Set();
                    // Waits up to 10 seconds for the acknowledgement. On timeout the mutex is
                    // released and errTimeout is returned with no value; the request bytes stay in
                    // the block until the next command zeroes it.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int32>(KsError.errTimeout);
                    }

                    // The reply value is read from offset 12 into the reused CmdID buffer,
                    // overwriting the function code it held.
                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    // The KsError status of the reply sits at offset 4, where the request left
                    // zeros.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    // Released before the result is built, since the reply is now in local buffers
                    // and the block is free for the next caller.
                    CmdMutex.ReleaseMutex();

                    // The status from offset 4 and the 32-bit value from offset 12 are both passed
                    // to KsReturn, whichever status came back.
                    return new KsReturn<Int32>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToInt32(CmdID, 0));
                }
                catch
                {
                    // Any exception during the exchange releases the mutex and reports errFailed,
                    // so this thread does not keep the mutex after leaving.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int32>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 读取轴实际力矩-千分比
        /// Read axis actual torque in ten of per-thousand
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<Int16> ReadAxisActualTorque(int Index)
        {
            // Same running check as the other reads; nothing is locked when it fails.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<Int16>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<Int16>(KsError.errLinkBusy);
                }
                try
                {
                    // Same exchange as ReadAxisActualVelocity with a different function code. Only
                    // the width of the returned value differs.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisActualTorque);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // The same 10-second acknowledgement limit applies; a timeout returns
                    // errTimeout with no torque value.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int16>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // ToInt16 uses only the first two of the four bytes read from offset 12, which
                    // is the low half on a little-endian host. A reply of 0x000001F4 yields 500;
                    // the upper two bytes are dropped, and a low half of 0xFFFF reads as -1.
                    return new KsReturn<Int16>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToInt16(CmdID, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 读取轴实际电流-千分比
        /// Read axis actual current in ten of per-thousand 
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<Int16> ReadAxisActualCurrent(int Index)
        {
            // Checked before locking, as in every method here.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<Int16>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<Int16>(KsError.errLinkBusy);
                }
                try
                {
                    // Same request layout as the torque read: function code at offset 0 and axis
                    // index at offset 8 only.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisActualCurrent);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // On timeout the mutex is released before returning, as on every other exit
                    // path.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int16>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // As with torque, ToInt16 keeps the first two reply bytes as a signed value,
                    // and bytes 14 and 15 of the block are ignored.
                    return new KsReturn<Int16>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToInt16(CmdID, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 读取轴实际二编码值
        /// Read axis actual second encoder value
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<Int32> ReadAxisSecondEncoder(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<Int32>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<Int32>(KsError.errLinkBusy);
                }
                try
                {
                    // Identical single-parameter exchange; the reply value is kept at full width.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisSecondEncoder);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // Up to 10 seconds for the acknowledgement, then errTimeout.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int32>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // All four bytes read from offset 12 become the Int32 result, so a negative
                    // encoder count survives unchanged.
                    return new KsReturn<Int32>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToInt32(CmdID, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int32>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 读取轴跟随误差
        /// Read axis following error
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<Int32> ReadAxisFollowingError(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<Int32>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<Int32>(KsError.errLinkBusy);
                }
                try
                {
                    // Same exchange as the other reads, with the following-error function code.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisFollowingError);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // The timeout path returns errTimeout and no value, after releasing the mutex.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Int32>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // The full signed 32-bit value is returned, so a following error in either
                    // direction keeps its sign.
                    return new KsReturn<Int32>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToInt32(CmdID, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Int32>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 读取轴探针状态
        /// Read axis touch probe status
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<UInt16> ReadAxisTouchProbeStatus(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UInt16>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<UInt16>(KsError.errLinkBusy);
                }
                try
                {
                    // Same request layout; only the function code selects the touch probe status.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisTouchProbeStatus);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // Waits up to 10 seconds for the acknowledgement, as the other reads do.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt16>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // ToUInt16 reads the first two reply bytes as unsigned, so a low half of
                    // 0xFFFF gives 65535 rather than -1. The upper two bytes are dropped.
                    return new KsReturn<UInt16>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToUInt16(CmdID, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt16>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 读取轴动作模式显示
        /// Read axis motion operating mode
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<Byte> ReadAxisMopDisplay(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<Byte>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<Byte>(KsError.errLinkBusy);
                }
                try
                {
                    // Same exchange; the reply is narrowed to a single byte below.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisMopDisplay);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // Timeout handling matches the other methods: release the mutex and return
                    // errTimeout.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<Byte>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // Only the first byte read from offset 12 is returned. With reply bytes 08 00
                    // 00 00 the result is 8, and any higher bytes are ignored.
                    return new KsReturn<Byte>((KsError)BitConverter.ToInt32(bRetVal, 0), CmdID[0]);
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<Byte>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 读取驱动器数字输入
        /// Read axis digital inputs
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<UInt32> ReadAxisInputs(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UInt32>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<UInt32>(KsError.errLinkBusy);
                }
                try
                {
                    // Same request layout as the other reads, using the digital-input function
                    // code.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisInputs);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // On timeout no input bits are returned, only errTimeout.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt32>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // The four bytes are read as UInt32, so a reply with bit 31 set gives a value
                    // above Int32.MaxValue rather than a negative number.
                    return new KsReturn<UInt32>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToUInt32(CmdID, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt32>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 强制指定输入值
        /// Force axis digital inputs
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <param name="Value">Bit值 x:-1 0/1:有效值</param>
        /// <returns></returns>
        public KsError ForceAxisInputs(int Index, UInt32 Value)
        {
            // Checked before locking; a stopped subsystem returns the bare error code, since this
            // method returns KsError rather than KsReturn.
            if (!SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return KsError.errLinkBusy;
                }
                try
                {
                    // Unlike the reads, this command carries a second parameter: the 32-bit Value
                    // at offset 12, after the axis index at offset 8.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctForceAxisInputs);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    // AxisIndex is reused to hold the bytes of Value. Offset 12 is where the read
                    // commands find their reply value, and zeroing the block before each command
                    // keeps this value from carrying into the next request.
                    AxisIndex = BitConverter.GetBytes(Value);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // On timeout the mutex is released and errTimeout returned; whether the force
                    // took effect is not reported.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return KsError.errTimeout;
                    }

                    // Only the status at offset 4 is read back, into CmdID reused as a 4-byte
                    // buffer; no value is expected from this command.
                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // The status itself is the method's result, with no KsReturn wrapper.
                    return (KsError)BitConverter.ToInt32(CmdID, 0);
                }
                catch
                {
                    // An exception during the exchange releases the mutex and reports errFailed,
                    // as in the read methods.
                    CmdMutex.ReleaseMutex();
                    return KsError.errFailed;
                }

            }
        }

        /// <summary>
        /// 读取驱动器自定义数字输入1
        /// Read axis custom defined digital inputs1
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<UInt32> ReadAxisCustomInput1(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UInt32>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<UInt32>(KsError.errLinkBusy);
                }
                try
                {
                    // Same exchange as ReadAxisInputs; only the function code selects the first
                    // custom input word.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisCustomInput1);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // The 10-second acknowledgement limit applies here as well.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt32>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // Read as UInt32 over all four reply bytes, so every bit of the custom input
                    // word is preserved.
                    return new KsReturn<UInt32>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToUInt32(CmdID, 0));
                }
                catch
                {
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt32>(KsError.errFailed);
                }
            }
        }

        /// <summary>
        /// 读取驱动器自定义数字输入2
        /// Read axis custom defined digital inputs2
        /// </summary>
        /// <param name="Index">轴ID</param>
        /// <returns></returns>
        public KsReturn<UInt32> ReadAxisCustomInput2(int Index)
        {
            if (!SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UInt32>(KsError.errSubsystemNotRunning);
            }
            lock (CmdMemory)
            {
                if (!CmdMutex.WaitOne(1000))
                {
                    return new KsReturn<UInt32>(KsError.errLinkBusy);
                }
                try
                {
                    // Same exchange as ReadAxisCustomInput1, differing only in the function code
                    // for the second custom input word.
                    var CmdID = BitConverter.GetBytes((int)KsFunctions.fctReadAxisCustomInput2);
                    var Data = new byte[APISMemSize];
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(Data, 0, APISMemSize);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMemory.Write(CmdID, 0, CmdID.Length);

                    CmdMemory.Seek(8, SeekOrigin.Begin);
                    var AxisIndex = BitConverter.GetBytes(Index);
                    CmdMemory.Write(AxisIndex, 0, AxisIndex.Length);
                    CmdMemory.Seek(0, SeekOrigin.Begin);

                    CmdAckEvt.WaitOne(0);
                    CmdReqEvt.Set();
                    // A missing acknowledgement within 10 seconds returns errTimeout after the
                    // mutex is released.
                    if (!CmdAckEvt.WaitOne(10000))
                    {
                        CmdMutex.ReleaseMutex();
                        return new KsReturn<UInt32>(KsError.errTimeout);
                    }

                    CmdMemory.Seek(12, SeekOrigin.Begin);
                    CmdMemory.Read(CmdID, 0, 4);

                    CmdMemory.Seek(4, SeekOrigin.Begin);
                    var bRetVal = new byte[4];
                    CmdMemory.Read(bRetVal, 0, 4);
                    CmdMemory.Seek(0, SeekOrigin.Begin);
                    CmdMutex.ReleaseMutex();

                    // All four bytes from offset 12 are returned unsigned, as for the other input
                    // words.
                    return new KsReturn<UInt32>((KsError)BitConverter.ToInt32(bRetVal, 0), BitConverter.ToUInt32(CmdID, 0));
                }
                catch
                {
                    // Any exception releases the mutex and yields errFailed with no value.
                    CmdMutex.ReleaseMutex();
                    return new KsReturn<UInt32>(KsError.errFailed);
                }
            }
        }
    }
}
