/*
 * Sends servo-drive commands to another party through one shared memory block at APIOffset, and
 * returns the reply code each command gets back. Every method builds a single request: it zeroes
 * APISMemSize bytes, writes a 4-byte KSFunctions code at the block start, and packs its arguments
 * from offset 8 as 4-byte integers or 8-byte doubles. It then signals hAPICmdEvt and waits on
 * hAPIAckEvt. MemoryLock, hAPIMutex, KSMSharedMem and both events are shared by every method, so
 * each command must finish its handshake and release the mutex before the next one can use the
 * block. ReadParam also reads back doubles that the other side writes into the same block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class ServoAmplifier : IServoAmplifier
        {
            /// <summary>
            /// Every command below follows the same handshake: take the in-process lock, then the
            /// named mutex shared with other users of the block, zero the block, write the command
            /// at offset 0 and arguments from offset 8, reset hAPIAckEvt, signal hAPICmdEvt, wait for
            /// hAPIAckEvt, and read the 4-byte result from offset 4.
            /// </summary>
            public ReturnCode WriteDO(int Index, uint Value)
            {
                // The lock keeps threads of this process from interleaving Seek and Write calls on
                // the single KSMSharedMem stream. The mutex is taken inside the lock, so a thread
                // still waiting on the lock holds no mutex.
                lock (MemoryLock)
                {
                    // The wait lasts one second. On timeout the method returns LinkBusy without
                    // touching the block, and because the mutex was never acquired there is
                    // nothing to release.
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    // There is no finally block, so every return path inside this try calls
                    // ReleaseMutex itself; any early return added here has to do the same.
                    try
                    {
                        // When CheckLinkStatus returns false the request stops before the block is
                        // zeroed, so the block keeps whatever it held before.
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eWriteServoDO);
                        // A new byte array is all zeros, so writing it clears the whole request
                        // area. Argument slots this command does not use, and the result slot at
                        // offset 4, then read as zero unless the other side writes them.
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The 4-byte command code fills offsets 0 to 3; offsets 4 to 7 stay zero
                        // until a reply is written.
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // Index goes into the 4 bytes at offset 8 and Value into the 4 bytes at
                        // offset 12, both in the machine byte order that BitConverter uses.
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The reset comes before the command is signalled, so only an
                        // acknowledgement set after this point can end the wait below.
                        hAPIAckEvt.Reset();
                        // Nothing is signalled to the other side until this call, so every
                        // argument must already be in place.
                        hAPICmdEvt.Set();
                        // Waits up to ten seconds for the acknowledgement. On timeout the command
                        // may still run later, and its reply can be left in the block when the
                        // next command starts; that next command's zeroing clears it, and its
                        // reset of hAPIAckEvt drops the late acknowledgement.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            // The mutex is released on timeout too, so the next caller can reuse
                            // the block even though no reply arrived for this command.
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // buffer still holds the 4-byte encoding of Value, so it is exactly large
                        // enough for the 4 result bytes that overwrite it.
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // The raw integer is cast to ReturnCode without a range check, so a number
                        // the enum does not name is returned as that number.
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        // Any exception thrown inside the try reaches the caller as Failed instead
                        // of propagating.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sends eServoOn for one drive. Index is the only argument, at offset 8, and the slots
            /// from offset 12 onward stay zero from the clearing step.
            /// </summary>
            public ReturnCode ServoOn(int Index)
            {
                lock (MemoryLock)
                {
                    // Same one-second limit as WriteDO; LinkBusy means another holder of the mutex
                    // did not let go in time.
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        // A false link status returns WrongEnv before anything is written to the
                        // block.
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eServoOn);
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Zeroing the whole area also clears the result slot, so a value left
                        // there by an earlier command cannot be read back as this command's
                        // answer.
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The reset-then-set order matches every other command here, so an
                        // acknowledgement left set by an earlier call does not satisfy this wait.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Waits up to ten seconds; on timeout Failed is returned and offset 4 is
                        // never read.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // buffer holds the 4 bytes from GetBytes(Index), and the result overwrites
                        // them.
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The mutex is released before the result is converted, and the conversion
                        // does not touch shared memory.
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Same layout as ServoOn but with the eServoOff code: command at offset 0, Index at
            /// offset 8, result at offset 4.
            /// </summary>
            public ReturnCode ServoOff(int Index)
            {
                lock (MemoryLock)
                {
                    // A timeout here leaves the block and the events untouched.
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eServoOff);
                        // The clearing array is allocated on each call, so its size follows
                        // APISMemSize at call time.
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // The events are touched only after every write and the final Seek, so the
                        // block is complete before the other side is signalled.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // A timed-out wait returns Failed even if the drive later acts on the
                        // command.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // The result comes from offset 4 whatever the command code was, so every
                        // command in this class shares one result slot.
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// 设置驱动器为ECAM 从轴
            /// </summary>
            /// <param name="Index">驱动器索引</param>
            /// <param name="TableIndex">ECAM 表格索引号</param>
            public ReturnCode SetAsEcamSlave(Int32 Index, Int32 TableIndex)
            {
                // Sends eServoSetEcamSlave with two 4-byte arguments.
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eServoSetEcamSlave);
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // Index goes at offset 8 and TableIndex at offset 12, each a 4-byte
                        // integer.
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(TableIndex);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // The ten-second limit is the same for every command, including this one
                        // with two arguments.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // A zero in the result slot means the other side wrote nothing there or
                        // wrote zero; this method cannot tell which.
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        // Failed from the catch looks the same to the caller as Failed from a
                        // timeout.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// 设置为龙门从轴模式
            /// </summary>
            /// <param name="Index">驱动器索引</param>
            /// <param name="MasterIndex">龙门主轴的驱动器索引</param>
            private ReturnCode SetAsGantrySlave(Int32 Index, Int32 MasterIndex)
            {
                // Builds an eServoSetGantrySlave request with Index and MasterIndex.
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eServoSetGantrySlave);
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // MasterIndex takes the slot at offset 12, the same place TableIndex uses
                        // in SetAsEcamSlave; only the command code at offset 0 tells the two
                        // requests apart.
                        buffer = BitConverter.GetBytes(MasterIndex);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // As in the public commands, the wait is bounded and a timeout returns
                        // Failed after releasing the mutex.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        // Any exception, including one from a stream Seek beyond the mapped range,
                        // is returned as Failed.
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// 设置驱动器为PID 速度控制模式
            /// </summary>
            /// <param name="Index">驱动器索引</param>
            /// <param name="ReferenceVelocityType">速度来源类型(0:外部/1:内部)</param>
            /// <param name="MasterIndex">从模式的来源指定的某个驱动器指令</param>
            /// <param name="FeedbackModuleIndex">反馈来源模块索引</param>
            /// <param name="FeedbackOffset">反馈 OffSet（参考ec_pdo_entry_info_t 结构） </param>
            private ReturnCode SetServoToPidCtrl(Int32 Index, Int32 ReferenceVelocityType, Int32 MasterIndex, Int32 FeedbackModuleIndex, Int32 FeedbackOffset)
            {
                lock (MemoryLock)
                {
                    // Same one-second mutex wait; the five arguments are not checked before the
                    // wait.
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eSetServoToPidCtrl);
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Clearing happens before the five argument writes, so every offset from
                        // 28 onward is zero in this request.
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // Five 4-byte integers fill offsets 8 to 27: Index at 8,
                        // ReferenceVelocityType at 12, MasterIndex at 16, FeedbackModuleIndex at
                        // 20 and FeedbackOffset at 24.
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(ReferenceVelocityType);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(MasterIndex);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(FeedbackModuleIndex);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(FeedbackOffset);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // The acknowledgement wait does not depend on how many arguments were
                        // written.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // buffer holds the 4-byte encoding of FeedbackOffset here, so the 4-byte
                        // read fits.
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        // Failed is returned whether the exception came before or after the
                        // command event was set.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// 取消从轴模式(电子凸轮传动，龙门从轴模式)
            /// </summary>
            /// <param name="Index">驱动器索引</param>
            public ReturnCode RemoveAsSlave(Int32 Index)
            {
                // Sends eServoRemoveSlave for one drive; the request has the same single-argument
                // layout as ServoOn.
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eServoRemoveSlave);
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // Only Index is written, at offset 8; the zeroed bytes after it are all
                        // the other side finds there.
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // A timeout here returns Failed without reading offset 4.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// 复位驱动器报警
            /// </summary>
            /// <param name="Index">驱动器索引</param>
            public ReturnCode ResetAlarm(Int32 Index)
            {
                // Serializes the request within this process before the cross-caller mutex is
                // tried.
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eServoAlmReset);
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // Index is the only argument, at offset 8, for the eServoAlmReset command.
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // The ten-second wait bounds how long the caller blocks while holding both
                        // the lock and the mutex.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        // The catch keeps exceptions from reaching the caller, which sees only
                        // Failed.
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Writes one parameter for several drives in one request. After the command code the
            /// block holds Param at offset 8, Indexes.Count at 12, the 4-byte indexes from 16, and
            /// the doubles from 16 + 4 * Indexes.Count.
            /// </summary>
            public ReturnCode ConfigParam(KSParam Param, IList<Int32> Indexes, IList<Double> Values)
            {
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        // Neither list is read before the link check, so a WrongEnv return says
                        // nothing about the arguments.
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eServoCfgParam);
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Zeroing clears old indexes and values from a longer earlier request, so
                        // they are not mixed into this one.
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // The KSParam value is sent as its 4-byte integer code.
                        buffer = BitConverter.GetBytes((Int32)Param);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // Only Indexes.Count is written; the number of doubles written below is
                        // Values.Count and is not stored in the block. A null Indexes throws here,
                        // and the catch turns that into Failed.
                        buffer = BitConverter.GetBytes(Indexes.Count);//写入元素数量
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入索引号
                        for (Int32 i = 0; i < Indexes.Count; i++)
                        {
                            // (4 + i) * 4 places index i at offset 16 + 4i, right after the count
                            // field; for example, i = 2 lands at offset 24.
                            KSMSharedMem.Seek(APIOffset + (4 + i) * 4, SeekOrigin.Begin);
                            buffer = BitConverter.GetBytes(Indexes[i]);
                            KSMSharedMem.Write(buffer, 0, buffer.Length);
                        }
                        //写入值
                        for (Int32 i = 0; i < Values.Count; i++)
                        {
                            // Doubles start just after the last index. With 3 indexes they begin
                            // at (4 + 3) * 4 = 28 and occupy offsets 28, 36 and 44, 8 bytes each.
                            KSMSharedMem.Seek(APIOffset + ((4 + Indexes.Count) * 4) + i * 8, SeekOrigin.Begin);
                            buffer = BitConverter.GetBytes(Values[i]);
                            KSMSharedMem.Write(buffer, 0, buffer.Length);
                        }
                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // The ten-second limit is the same no matter how many indexes or values
                        // were packed.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // If Values is not empty, buffer is an 8-byte double encoding; the read
                        // fills only its first 4 bytes, and ToInt32 reads only those. Otherwise
                        // buffer is 4 bytes from the last integer written.
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        // Only the result code is returned; nothing written by the other side
                        // after offset 7 is read back.
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
            /// <summary>
            /// Requests one parameter for the drives in Indexes. The header and index layout match
            /// ConfigParam, and the reply doubles are read from where ConfigParam writes its
            /// values. Results are appended to Values and do not replace what it already holds.
            /// </summary>
            public ReturnCode ReadParam(KSParam Param, IList<Int32> Indexes, ref IList<Double> Values)
            {
                lock (MemoryLock)
                {
                    // On LinkBusy, Values is left unchanged.
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        //清除共享内存内容
                        Byte[] buffer = BitConverter.GetBytes((Int32)KSFunctions.eServoReadParam);
                        Byte[] Owner = new Byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The value area is zeroed along with the rest, so an index the other side
                        // does not answer reads back as 0.0.
                        KSMSharedMem.Write(Owner, 0, APISMemSize);
                        //写入命令号
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入参数                       
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes((Int32)Param);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Indexes.Count);//写入元素数量
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //写入索引号
                        for (Int32 i = 0; i < Indexes.Count; i++)
                        {
                            // Index i goes at offset 16 + 4i, the same placement ConfigParam uses.
                            KSMSharedMem.Seek(APIOffset + (4 + i) * 4, SeekOrigin.Begin);
                            buffer = BitConverter.GetBytes(Indexes[i]);
                            KSMSharedMem.Write(buffer, 0, buffer.Length);
                        }

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // On timeout Values receives nothing, because the read loop below is never
                        // reached.
                        if(!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // A new 8-byte array is needed because each reply value is a double and
                        // the previous buffer held a 4-byte integer.
                        buffer = new Byte[8];
                        //获取返回值
                        for (Int32 i = 0; i < Indexes.Count; i++)
                        {
                            // Reads Indexes.Count doubles, one per index, starting at 16 + 4 *
                            // Indexes.Count in steps of 8; with 2 indexes they are read at offsets
                            // 24 and 32.
                            KSMSharedMem.Seek(APIOffset + ((4 + Indexes.Count) * 4) + i * 8, SeekOrigin.Begin);
                            KSMSharedMem.Read(buffer, 0, 8);
                            // Values are appended in index order before the result code is read,
                            // so they are added whatever code comes back. A null Values throws
                            // here and the method returns Failed, and any doubles added before an
                            // exception stay in the list.
                            Values.Add(BitConverter.ToDouble(buffer, 0));
                        }

                        // A new 4-byte array holds the result code, which is read only after all
                        // the doubles.
                        buffer = new Byte[4];
                        //获取返回值
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(buffer, 0, 4);

                        //恢复offet偏移至起始地址
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        // Failed from this catch can follow a partly filled Values list.
                        return ReturnCode.Failed;
                    }
                }
            }
        }
    }
}
