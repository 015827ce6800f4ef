/*
 * Wraps axis, trigger, register, cam, gear and group motion commands as thin calls to
 * Connection.Exec. Each call passes four things: its own name via nameof, a delegate that turns
 * the reply's output-argument list into the result, a delegate that turns a KsError into the same
 * result type, and the caller's arguments in declaration order. Results take three shapes: a bare
 * KsError, a KsCommandStatus wrapping one, or a KsReturn<T> pairing an error with a value. Reply
 * slots are positional. Most KsReturn reads take the error from slot 0 and the value after it,
 * while out-parameter reads take the values first and the error last. Many commands come in pairs
 * under one name, with and without a leading MvrHandle, and the pair differs only in the argument
 * list sent.
 */
using Opc.Ua;
using System;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Api;

    /// <summary>
    /// 运动功能实现类
    /// </summary>
    public partial class Motion : IMotion, IMotionInternal
    {
        #region 参数设置
        /// <summary>
        /// 获取轴的控制模式
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNoArray">轴数组</param>
        /// <param name="ModeArraySize">数组大小</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McControlMode[]> AxGetControlMode(int MvrHandle, int[] AxisNoArray, uint ModeArraySize)
        {
            // Sends MvrHandle, AxisNoArray and ModeArraySize in this order. The success delegate
            // expects the error code in slot 0 and the whole mode array in slot 1. The single-axis
            // overload below shares this runtime name but reads the mode first and the error
            // second.
            return Connection.Exec(
                nameof(AxGetControlMode),
                (outputArguments) =>
                {
                    // Slot 0 is unboxed to int before it becomes KsError, so it must arrive as a
                    // boxed int. Slot 1 is cast as one array with no per-element conversion, and
                    // this code does not compare its length with ModeArraySize.
                    return new KsReturn<McControlMode[]>((KsError)(int)outputArguments[0], (McControlMode[])outputArguments[1]);
                },
                (ksErr) =>
                {
                    // On the failure path the KsReturn is built from the error alone, so callers
                    // should check the error before touching the array.
                    return new KsReturn<McControlMode[]>(ksErr);
                },
                MvrHandle, AxisNoArray, ModeArraySize);
        }
        /// <summary>
        /// 获取轴的控制模式
        /// </summary>
        /// <param name="AxisNo">轴号</param>
        /// <param name="ControlMode">模式数组</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxGetControlMode(int AxisNo, out McControlMode ControlMode)
        {
            // The result is gathered in locals because a lambda cannot capture an out parameter.
            // Both delegates write controlMode, and it is copied into ControlMode only after Exec
            // returns.
            KsError ksErr;
            // Initialised here because assignments made inside the lambdas do not count for
            // definite assignment, so reading it after Exec would not compile otherwise.
            McControlMode controlMode = default;
            ksErr = Connection.Exec(nameof(AxGetControlMode),
                (outputArguments) =>
                {
                    // The layout is reversed from the array overload: slot 0 is the mode as a
                    // boxed int, and slot 1 is the error code.
                    controlMode = (McControlMode)(int)outputArguments[0];
                    return (KsError)(int)outputArguments[1];
                },
                (err) =>
                {
                    // Failure path: records the error and resets the captured mode, so ControlMode
                    // comes back as default(McControlMode) when the call fails.
                    ksErr = err;
                    controlMode = default;
                    return ksErr;
                } , AxisNo);
            // This is the only write to the out parameter, so it must stay after the Exec call
            // that fills the local.
            ControlMode = controlMode;
            // The error returned by whichever delegate ran becomes the command status. ControlMode
            // holds the default value on the failure path.
            return new KsCommandStatus(ksErr);
        }
        /// <summary>
        /// 设置电子手轮的工作模式
        /// </summary>
        /// <param name="EhwAxis">轴</param>
        /// <param name="HandOperMode">电子手轮操作模式</param>
        /// <returns>返回错误码</returns>
        public KsError AxSetHandWheelMode(int EhwAxis, McHandwheelOperation HandOperMode)
        {
            // A set call with no data coming back. The success delegate reads only the error code
            // in slot 0 and the failure delegate passes its KsError through, so both paths yield a
            // bare KsError. HandOperMode is handed to Exec as the enum value, unconverted.
            return Connection.Exec(nameof(AxSetHandWheelMode),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , EhwAxis, HandOperMode);
        }
        /// <summary>
        /// 获取电子手轮的工作模式
        /// </summary>
        /// <param name="EhwAxis">轴</param>
        /// <param name="HandOperMode">电子手轮操作模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxGetHandWheelMode(int EhwAxis, out McHandwheelOperation HandOperMode)
        {
            KsError ksErr;
            McHandwheelOperation handOperMode = default;
            // Same capture pattern as the single-axis control-mode read: handOperMode is written
            // inside the delegates and copied to the out parameter once Exec has returned.
            ksErr = Connection.Exec(nameof(AxGetHandWheelMode),
                (outputArguments) =>
                {
                    // Slot 0 carries the mode as a boxed int and slot 1 the error. If the two were
                    // swapped in the reply, both casts would misread the values or throw.
                    handOperMode = (McHandwheelOperation)(int)outputArguments[0];
                    return (KsError)(int)outputArguments[1];
                },
                (err) =>
                {
                    // The failure path resets the mode, so the caller receives
                    // default(McHandwheelOperation).
                    ksErr = err;
                    handOperMode = default;
                    return ksErr;
                } , EhwAxis);
            HandOperMode = handOperMode;
            return new KsCommandStatus(ksErr);
        }
        /// <summary>
        /// 设置单轴过滤模式
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <param name="FilterMode">过滤模式</param>
        /// <param name="TimeConstant">数值</param>
        /// <returns>返回错误码</returns>
        public KsError AxSetFilterMode(int MvrHandle, int AxisNo, McFilterMode FilterMode, double TimeConstant)
        {
            // Four inputs go out in declaration order: MvrHandle, AxisNo, FilterMode,
            // TimeConstant. TimeConstant stays a double, and only the error code in slot 0 comes
            // back.
            return Connection.Exec(nameof(AxSetFilterMode),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, AxisNo, FilterMode, TimeConstant);
        }
        /// <summary>
        /// 获取单轴过滤模式
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <param name="FilterMode">过滤模式</param>
        /// <param name="TimeConstant">数值</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxGetFilterMode(int MvrHandle, int AxisNo, out McFilterMode FilterMode, out double TimeConstant)
        {
            KsError ksErr;
            // Two results come back, so two captured locals are needed. Each starts at default to
            // satisfy definite assignment before being copied out.
            McFilterMode filterMode = default;
            double timeConstant = default;
            ksErr = Connection.Exec(nameof(AxGetFilterMode),
                (outputArguments) =>
                {
                    // Slot 0 is the filter mode as a boxed int, slot 1 the time constant as a
                    // boxed double, and slot 2 the error code. A time constant boxed as float or
                    // int would make the (double) unboxing throw InvalidCastException.
                    filterMode = (McFilterMode)(int)outputArguments[0];
                    timeConstant = (double)outputArguments[1];
                    return (KsError)(int)outputArguments[2];
                },
                (err) =>
                {
                    // The failure path clears both outputs, so FilterMode comes back as its
                    // default and TimeConstant as 0.0.
                    ksErr = err;
                    filterMode = default;
                    timeConstant = default;
                    return ksErr;
                } , MvrHandle, AxisNo);
            // Both out parameters are assigned only after Exec, from the locals the delegates
            // filled.
            FilterMode = filterMode;
            TimeConstant = timeConstant;
            return new KsCommandStatus(ksErr);
        }
        /// <summary>
        /// 配置轴的扩展设置变量
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <param name="Param">参数</param>
        /// <param name="Value">值 </param>
        /// <returns>返回错误码</returns>
        public KsError AxPrepareExtendedSetting(int MvrHandle, int AxisNo, int Param, double Value)
        {
            // Param travels as an int and Value as a double, and only an error code is read back.
            // AxEnableExtendedSettingBuffer in this class also takes a Param and returns a double
            // through an out parameter.
            return Connection.Exec(nameof(AxPrepareExtendedSetting),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, AxisNo, Param, Value);
        }
        #endregion

        #region 退出以及维护
        /// <summary>
        /// 将指定轴的当前位置设置为回原位置
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴</param>
        /// <returns>返回错误码</returns>
        public KsError AxLeaveLocationDetection(int MvrHandle, int AxisNo)
        {
            // Only the handle and axis are sent. The outcome is the error code in slot 0, or the
            // error handed to the failure delegate.
            return Connection.Exec(nameof(AxLeaveLocationDetection),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, AxisNo);
        }
        #endregion

        #region 读取数据
        /// <summary>
        /// 当前设置值的读取
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <param name="FilterMode">过滤模式</param>
        /// <returns>返回错误码</returns>
        public KsReturn<double> AxGetParameterValue(int MvrHandle, int AxisNo, McParameter FilterMode)
        {
            // Sends handle, axis and the McParameter value in that order. The reply carries the
            // error in slot 0 and the value, as a boxed double, in slot 1.
            return Connection.Exec(nameof(AxGetParameterValue),
                (outputArguments) =>
                {
                    // The value is read from slot 1 even when slot 0 reports an error. So whenever
                    // the success delegate runs, slot 1 must be present and hold a boxed double,
                    // or the cast throws.
                    return new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]);
                },
                (ksErr) =>
                {
                    // The failure path returns a KsReturn holding only the error.
                    return new KsReturn<double>(ksErr);
                } , MvrHandle, AxisNo, FilterMode);
        }
        /// <summary>
        /// 当前设置值的读取
        /// </summary>
        /// <param name="AxisNo">轴号</param>
        /// <param name="FilterMode">过滤模式</param>
        /// <returns>返回错误码</returns>
        public KsReturn<double> AxGetParameter(int AxisNo, McParameter FilterMode)
        {
            // Uses a different runtime name from AxGetParameterValue and sends no handle, but
            // expects the same two-slot reply: error first, then a boxed double.
            return Connection.Exec(nameof(AxGetParameter),
                (outputArguments) =>
                {
                    return new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<double>(ksErr);
                } , AxisNo, FilterMode);
        }
        /// <summary>
        /// 将轴位置数据获取无效的信息从关联变量中移除
        /// In/valid的信息也会影响所关联的其他的轴
        /// </summary>
        /// <param name="AxisNo">轴号</param>
        /// <returns>返回错误码</returns>
        public KsError AxResetLinkedAxesError(int AxisNo)
        {
            // Only the axis number is sent. The result is the error code in slot 0, or the one
            // passed to the failure delegate.
            return Connection.Exec(nameof(AxResetLinkedAxesError),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , AxisNo);
        }
        /// <summary>
        /// 通过关联的功能（如CamIn，GearIn）在启动的时候，也影响着跟关联轴的状态
        /// 过关联关系的状态会导致轴的错误阻止了可能性
        /// 关联错误会被自动清除当关联触发器状态变为FALSE
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <param name="Enable">关联错误</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus<double> ReadLinkedAxesError(int MvrHandle, int AxisNo, out bool Enable)
        {
            KsError ksErr;
            // The flag is captured in a local because the out parameter Enable cannot be used
            // inside the lambdas. It starts false.
            bool enable = default;
            // The flag is in slot 0 and the error code is in slot 1. MvrHandle and AxisNo are
            // forwarded to the runtime.
            ksErr = Connection.Exec(nameof(ReadLinkedAxesError),
                (outputArguments) =>
                {
                    // The unboxing cast needs slot 0 to be a boxed bool; a numeric 0 or 1 there
                    // would throw InvalidCastException rather than convert.
                    enable = (bool)outputArguments[0];
                    return (KsError)(int)outputArguments[1];
                },
                (err) =>
                {
                    // The failure path forces the flag back to false, so Enable is false whenever
                    // the call fails.
                    ksErr = err;
                    enable = default;
                    return ksErr;
                } , MvrHandle, AxisNo);
            Enable = enable;
            // The status is built with the double type argument but carries only the error; no
            // double value is read from the reply.
            return new KsCommandStatus<double>(ksErr);
        }
        /// <summary>
        /// 读取扩展设置的轴的参数
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <param name="VarIndex">设置巡检模式</param>
        /// <param name="Param">参数</param>
        /// <param name="Value">数值</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxEnableExtendedSettingBuffer(int MvrHandle, int AxisNo, int VarIndex, int Param, out double Value)
        {
            KsError ksErr;
            double value = default;
            // Four inputs are sent, including VarIndex and Param. One double comes back in slot 0,
            // with the error code in slot 1.
            ksErr = Connection.Exec(nameof(AxEnableExtendedSettingBuffer),
                (outputArguments) =>
                {
                    // Slot 0 must be boxed as double; an int or float there would make this
                    // unboxing throw.
                    value = (double)outputArguments[0];
                    return (KsError)(int)outputArguments[1];
                },
                (err) =>
                {
                    // On failure the captured value is reset, so Value comes back as 0.0.
                    ksErr = err;
                    value = default;
                    return ksErr;
                } , MvrHandle, AxisNo, VarIndex, Param);
            // Value is assigned only here, after Exec has returned, from the local the delegates
            // wrote.
            Value = value;
            return new KsCommandStatus(ksErr);
        }
        /// <summary>
        /// 从关联轴上读取下一个点的值
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Axis">轴号</param>
        /// <param name="DeltaDistance">Delta距离</param>
        /// <param name="TargetPosition">目标位置</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McReadNextLinkedAxesPosition(int MvrHandle, int Axis, double DeltaDistance,
            out double TargetPosition)
        {
            KsError ksErr;
            // Initialised to 0, which for a double is the same as default, so both the failure
            // path and an untouched local yield 0.0.
            double targetPosition = 0;
            // DeltaDistance is an input only. The reply carries the target position in slot 0 and
            // the error code in slot 1.
            ksErr = Connection.Exec(
                nameof(McReadNextLinkedAxesPosition),
                (outputArguments) =>
                {
                    targetPosition = (double)outputArguments[0];
                    return (KsError)(int)outputArguments[1];
                },
                (err) =>
                {
                    ksErr = err;
                    targetPosition = 0;
                    return ksErr;
                } ,
                MvrHandle, Axis, DeltaDistance);
            // The out parameter receives whichever value the delegate that ran left in the local.
            TargetPosition = targetPosition;
            return new KsCommandStatus(ksErr);
        }
        /// <summary>
        /// 使用新的值来设置参数（硬件无关。主要是用于模拟驱动器）
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Axis">轴号</param>
        /// <param name="Position">轴的目标位置</param>
        /// <param name="Parameter">参数</param>
        /// <returns>返回错误码</returns>
        public KsError McSetAxisLeadValue(int MvrHandle, int Axis, double Position, McParameter Parameter)
        {
            // Position and Parameter are sent after handle and axis, and only an error code comes
            // back.
            return Connection.Exec(nameof(McSetAxisLeadValue),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Axis, Position, Parameter);
        }
        /// <summary>
        /// 写浮点值到状态存储参数
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Index">索引</param>
        /// <param name="Value">值</param>
        /// <returns>返回错误码</returns>
        public KsError McStatusFPWrite(int MvrHandle, int Index, double Value)
        {
            // This overload and the next share the runtime name McStatusFPWrite. They differ only
            // in whether MvrHandle is sent first, so the receiving side sees three arguments here
            // and two there.
            return Connection.Exec(nameof(McStatusFPWrite),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Index, Value);
        }
        /// <summary>
        /// 写浮点值到状态存储参数
        /// </summary>
        /// <param name="Index">索引</param>
        /// <param name="Value">值</param>
        /// <returns>返回错误码</returns>
        public KsError McStatusFPWrite(int Index, double Value)
        {
            // Sends Index and Value only. The reply is read the same way as in the handle
            // overload: an error in slot 0.
            return Connection.Exec(nameof(McStatusFPWrite),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Index, Value);
        }
        /// <summary>
        /// 从指定的状态缓存读取浮点值
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Index">索引</param>
        /// <returns>返回错误码</returns>
        public KsReturn<double> McStatusFPRead(int MvrHandle, int Index)
        {
            // Reads one double: slot 0 is the error and slot 1 the value, which must be boxed as
            // double.
            return Connection.Exec(nameof(McStatusFPRead),
                (outputArguments) =>
                {
                    return new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<double>(ksErr);
                } , MvrHandle, Index);
        }
        /// <summary>
        /// 从指定的状态缓存读取浮点值
        /// </summary>
        /// <param name="Index">索引</param>
        /// <returns>返回错误码</returns>
        public KsReturn<double> McStatusFPRead(int Index)
        {
            // Same reply handling as the handle overload; only Index goes out.
            return Connection.Exec(nameof(McStatusFPRead),
                (outputArguments) =>
                {
                    return new KsReturn<double>((KsError)(int)outputArguments[0], (double)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<double>(ksErr);
                } , Index);
        }
        #endregion

        #region 触发
        /// <summary>
        /// 设置目标轴的触发函数
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Index">索引</param>
        /// <param name="FuncGenParam">通用参数</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus TriggerSetFunction(int MvrHandle, int Index, McTrigFuncGenParam FuncGenParam)
        {
            // The KsError from either delegate is wrapped in a KsCommandStatus straight away.
            // FuncGenParam is passed as the object the caller supplied, with no conversion in this
            // method.
            return new KsCommandStatus(Connection.Exec(nameof(TriggerSetFunction),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Index, FuncGenParam));
        }
        /// <summary>
        /// 设置目标轴的触发函数
        /// </summary>
        /// <param name="Index">索引</param>
        /// <param name="FuncGenParam">通用参数</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus TriggerSetFunction(int Index, McTrigFuncGenParam FuncGenParam)
        {
            // Without MvrHandle, Index becomes the first input. The reply is still read from slot
            // 0 alone.
            return new KsCommandStatus(Connection.Exec(nameof(TriggerSetFunction),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Index, FuncGenParam));
        }
        /// <summary>
        /// 从捕获缓存读取多个值
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="FirstIndex">第一个索引</param>
        /// <param name="Count">数量</param>
        /// <returns>返回错误码</returns>
        public KsReturn<int> McCapFPReadArray(int MvrHandle, int FirstIndex, int Count)
        {
            // The reply is read as an error in slot 0 and a single boxed int in slot 1. FirstIndex
            // and Count are only sent, and no array is built from the reply in this method.
            return Connection.Exec(nameof(McCapFPReadArray),
                (outputArguments) =>
                {
                    return new KsReturn<int>((KsError)(int)outputArguments[0], (int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<int>(ksErr);
                } , MvrHandle, FirstIndex, Count);
        }
        /// <summary>
        /// 从捕获缓存读取多个值
        /// </summary>
        /// <param name="FirstIndex">第一个索引</param>
        /// <param name="Count">数量</param>
        /// <returns>返回错误码</returns>
        public KsReturn<int> McCapFPReadArray(int FirstIndex, int Count)
        {
            // The handle-less version sends FirstIndex and Count and reads the same two slots,
            // error then int.
            return Connection.Exec(nameof(McCapFPReadArray),
                (outputArguments) =>
                {
                    return new KsReturn<int>((KsError)(int)outputArguments[0], (int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<int>(ksErr);
                } , FirstIndex, Count);
        }
        #endregion

        #region 寄存器 API
        /// <summary>
        /// 从寄存器获取数据
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Index">索引</param>
        /// <param name="Count">数量</param>
        /// <returns>返回值</returns>
        public KsReturn<double[]> McFupRegisterRead(int MvrHandle, uint Index, uint Count)
        {
            // Unlike the other KsReturn reads, this delegate reads no error slot. Every slot from
            // 0 up to Count minus 1 is treated as a value, and success is reported as errNoError.
            return Connection.Exec(nameof(McFupRegisterRead),
                (outputArguments) =>
                {
                    // The result array is sized by the requested Count, not by the reply length,
                    // so a Count of 0 gives an empty array.
                    double[] ret = new double[Count];
                    // The int index is compared with the uint Count after both widen to long. For
                    // example, Count 3 copies slots 0, 1 and 2 into ret[0], ret[1] and ret[2].
                    for (int i = 0; i < Count; i++)
                    {
                        // Each slot must be a boxed double. Indexing past the end of a reply
                        // shorter than Count throws, and a value of another boxed type makes the
                        // cast throw.
                        ret[i] = (double)outputArguments[i];
                    }
                    // The error is fixed as errNoError on this path because this delegate reads no
                    // error code from the reply.
                    return new KsReturn<double[]>(KsError.errNoError, ret);
                },
                (ksErr) =>
                {
                    // The failure path yields only the error, with no array.
                    return new KsReturn<double[]>(ksErr);
                },
                MvrHandle, Index, Count);
        }
        /// <summary>
        /// 从寄存器获取数据
        /// </summary>
        /// <param name="Index">索引</param>
        /// <param name="Count">数量</param>
        /// <returns>返回值</returns>
        public KsReturn<double[]> McFupRegisterRead(uint Index, uint Count)
        {
            // Same slot-by-slot copy as the handle overload, with Index and Count as the only
            // inputs.
            return Connection.Exec(nameof(McFupRegisterRead),
                (outputArguments) =>
                {
                    // Sized by Count as in the handle overload, so the caller's Count decides how
                    // many reply slots are read.
                    double[] ret = new double[Count];
                    for (int i = 0; i < Count; i++)
                    {
                        ret[i] = (double)outputArguments[i];
                    }
                    return new KsReturn<double[]>(KsError.errNoError, ret);
                },
                (ksErr) =>
                {
                    return new KsReturn<double[]>(ksErr);
                },
                Index, Count);
        }
        /// <summary>
        /// 从寄存器获取数据
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Index">索引</param>
        /// <param name="Count">数量</param>
        /// <param name="Values">返回值</param>
        /// <returns>返回错误码</returns>
        public KsError McFupRegisterRead(int MvrHandle, uint Index, uint Count, KumRefArrayDouble Values)
        {
            // Writes into the caller's KumRefArrayDouble instead of returning an array. Values is
            // also sent as the last input argument, so the same object both goes out and receives
            // the results.
            return Connection.Exec(nameof(McFupRegisterRead),
                (outputArguments) =>
                {
                    // Values.Value must already have room for Count elements. For Count 4,
                    // Values.Value[0] to [3] are filled from slots 0 to 3. A shorter buffer or a
                    // null Values throws inside the delegate.
                    for (int i = 0; i < Count; i++)
                    {
                        Values.Value[i] = (double)outputArguments[i];
                    }
                    // Success is reported without reading an error code, as in the array-returning
                    // overloads.
                    return KsError.errNoError;
                },
                (ksErr) =>
                {
                    // On failure Values keeps its earlier contents, since only the success
                    // delegate writes to it.
                    return ksErr;
                } , MvrHandle, Index, Count, Values);
        }
        /// <summary>
        /// 保存数据到寄存器
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Index">索引</param>
        /// <param name="Count">数量</param>
        /// <param name="Values">保存的模拟数据</param>
        /// <returns>返回错误码</returns>
        public KsError McFupRegisterWrite(int MvrHandle, uint Index, uint Count, double[] Values)
        {
            // Count and Values are sent as given, and this method does not compare Count with the
            // length of Values. The reply is just an error code in slot 0.
            return Connection.Exec(nameof(McFupRegisterWrite),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Index, Count, Values);
        }
        /// <summary>
        /// 保存数据到寄存器
        /// </summary>
        /// <param name="Index">索引</param>
        /// <param name="Count">数量</param>
        /// <param name="Values">保存的模拟数据</param>
        /// <returns>返回错误码</returns>
        public KsError McFupRegisterWrite(uint Index, uint Count, double[] Values)
        {
            // Handle-less overload: Index, Count and Values are the only inputs, and the reply is
            // read the same way.
            return Connection.Exec(nameof(McFupRegisterWrite),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Index, Count, Values);
        }
        /// <summary>
        /// 保存数据到寄存器
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Index">索引</param>
        /// <param name="Count">数量</param>
        /// <param name="Values">保存的模拟数据</param>
        /// <returns>返回错误码</returns>
        public KsError McFupRegisterWrite(int MvrHandle, uint Index, uint Count, KumRefArrayDouble Values)
        {
            // This variant sends the KumRefArrayDouble wrapper object itself rather than its Value
            // array.
            return Connection.Exec(nameof(McFupRegisterWrite),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Index, Count, Values);
        }
        /// <summary>
        /// 重置指定组的寄存器数据
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="GroupNo">组号</param>
        /// <returns>返回错误码</returns>
        public KsError GroupFupRegisterReset(int MvrHandle, int GroupNo)
        {
            // Resets by group number; only an error code is read back.
            return Connection.Exec(nameof(GroupFupRegisterReset),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, GroupNo);
        }
        /// <summary>
        /// 重置指定组的寄存器数据
        /// </summary>
        /// <param name="GroupNo">组号</param>
        /// <returns>返回错误码</returns>
        public KsError GroupFupRegisterReset(int GroupNo)
        {
            // Sends the group number alone and returns the same kind of error result as the handle
            // overload.
            return Connection.Exec(nameof(GroupFupRegisterReset),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , GroupNo);
        }
        #endregion

        #region 应用函数
        /// <summary>
        /// 获取所有轴的状态
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="NoOfAxes">数量</param>
        /// <returns>返回错误码</returns>
        public KsReturn<AxisStatus[]> AxGetMultipleAxesStatus(int MvrHandle, ushort NoOfAxes)
        {
            // NoOfAxes is sent as a ushort. The status array in slot 1 is cast as a whole, so its
            // length comes from the reply, not from NoOfAxes.
            return Connection.Exec(nameof(AxGetMultipleAxesStatus),
                (outputArguments) =>
                {
                    return new KsReturn<AxisStatus[]>((KsError)(int)outputArguments[0], (AxisStatus[])outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<AxisStatus[]>(ksErr);
                } , MvrHandle, NoOfAxes);
        }
        /// <summary>
        /// 检查轴规定到硬件状态
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <returns>返回错误码</returns>
        public KsReturn<AxisState> AxGetAxisState(int MvrHandle, int AxisNo)
        {
            // The state arrives as a boxed int in slot 1 and is cast to AxisState. An int outside
            // the enum's named values still converts without error.
            return Connection.Exec(nameof(AxGetAxisState),
                (outputArguments) =>
                {
                    return new KsReturn<AxisState>((KsError)(int)outputArguments[0], (AxisState)(int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<AxisState>(ksErr);
                } , MvrHandle, AxisNo);
        }
        /// <summary>
        /// 分配一个轴到一个PLC轴组
        /// 轴自动从没有组分配状态中移除
        /// 不建议在动态中使用，因为会改变轴的ID号
        /// </summary>
        /// <param name="AxisNo">轴号</param>
        /// <param name="GroupNo">组号</param>
        /// <param name="GroupIndex">组索引</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxAddAxisToPlcGroup(int AxisNo, ushort GroupNo, out int GroupIndex)
        {
            KsError ksErr;
            // Holds the group index from the reply so it can be copied into the out parameter
            // after Exec. It stays 0 on failure.
            int groupIndex = default;
            // GroupNo goes out as a ushort. Slot 0 of the reply is the group index as a boxed int
            // and slot 1 is the error code.
            ksErr = Connection.Exec(nameof(AxAddAxisToPlcGroup),
                (outputArguments) =>
                {
                    groupIndex = (int)outputArguments[0];
                    return (KsError)(int)outputArguments[1];
                },
                (err) =>
                {
                    ksErr = err;
                    groupIndex = default;
                    return ksErr;
                } , AxisNo, GroupNo);
            // GroupIndex is assigned here, after Exec, from whichever delegate last wrote the
            // local.
            GroupIndex = groupIndex;
            return new KsCommandStatus(ksErr);
        }
        /// <summary>
        /// 轴规定到硬件状态
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="NoOfAxes">轴状态</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McStateDirection[]> AxGetMultipleAxesStateDirection(int MvrHandle, ushort NoOfAxes)
        {
            // The reply layout matches AxGetMultipleAxesStatus: error in slot 0, and a
            // McStateDirection array in slot 1 cast as a whole.
            return Connection.Exec(nameof(AxGetMultipleAxesStateDirection),
                (outputArguments) =>
                {
                    return new KsReturn<McStateDirection[]>((KsError)(int)outputArguments[0], (McStateDirection[])outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<McStateDirection[]>(ksErr);
                } , MvrHandle, NoOfAxes);
        }
        /// <summary>
        /// 获取轴的信息
        /// </summary>
        /// <param name="AxisNo">轴号</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McAxisInfo> McAxGetAxisInfo(int AxisNo)
        {
            // McAxisInfo is cast directly from slot 1 without an int step, so the slot must
            // already hold that type or the cast throws.
            return Connection.Exec(nameof(McAxGetAxisInfo),
                (outputArguments) =>
                {
                    return new KsReturn<McAxisInfo>((KsError)(int)outputArguments[0], (McAxisInfo)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<McAxisInfo>(ksErr);
                } , AxisNo);
        }
        /// <summary>
        /// 获取轴的信息
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McAxisInfo> McAxGetAxisInfo(int MvrHandle, int AxisNo)
        {
            // Handle overload with the same reply handling: error in slot 0, McAxisInfo in slot 1.
            return Connection.Exec(nameof(McAxGetAxisInfo),
                (outputArguments) =>
                {
                    return new KsReturn<McAxisInfo>((KsError)(int)outputArguments[0], (McAxisInfo)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<McAxisInfo>(ksErr);
                } , MvrHandle, AxisNo);
        }
        /// <summary>
        /// 给所有轴的配置数据写到flash上
        /// 在重启时自动的读取这些配置数据
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="ByPassPath">比特路径</param>
        /// <returns>返回错误码</returns>
        public KsReturn<ushort> AxESSWriteToFlash(int MvrHandle, string ByPassPath)
        {
            // ByPassPath is sent as a string. The value in slot 1 is unboxed as ushort, so a reply
            // boxed as int there would throw InvalidCastException.
            return Connection.Exec(nameof(AxESSWriteToFlash),
                (outputArguments) =>
                {
                    return new KsReturn<ushort>((KsError)(int)outputArguments[0], (ushort)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<ushort>(ksErr);
                } , MvrHandle, ByPassPath);
        }
        /// <summary>
        /// 给所有轴的配置数据写到flash上
        /// 在重启时自动的读取这些配置数据
        /// </summary>
        /// <param name="ByPassPath">比特路径</param>
        /// <returns>返回错误码</returns>
        public KsReturn<ushort> AxESSWriteToFlash(string ByPassPath)
        {
            // Sends only the string and applies the same ushort unboxing to slot 1.
            return Connection.Exec(nameof(AxESSWriteToFlash),
                (outputArguments) =>
                {
                    return new KsReturn<ushort>((KsError)(int)outputArguments[0], (ushort)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<ushort>(ksErr);
                } , ByPassPath);
        }
        /// <summary>
        /// 立即停止一个或多个轴
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Execute">触发</param>
        /// <param name="ReferenceObject">参考物</param>
        /// <param name="Mode">操作模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxGroupHalt(int MvrHandle, bool Execute, McObjectRef ReferenceObject, McHaltMode Mode)
        {
            // Execute, ReferenceObject and Mode are sent after the handle. The outcome is only the
            // error code, wrapped as a KsCommandStatus.
            return new KsCommandStatus(Connection.Exec(nameof(AxGroupHalt),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Execute, ReferenceObject, Mode));
        }
        /// <summary>
        /// 立即停止一个或多个轴
        /// </summary>
        /// <param name="Execute">指定任务是否运行</param>
        /// <param name="ReferenceObject">参考物。 指定 AxisRef 或GroupRef 或 LineRef</param>
        /// <param name="Mode">操作模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxGroupHalt(bool Execute, McObjectRef ReferenceObject, McHaltMode Mode)
        {
            // Handle-less overload; Execute becomes the first input.
            return new KsCommandStatus(Connection.Exec(nameof(AxGroupHalt),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Execute, ReferenceObject, Mode));
        }
        /// <summary>
        /// 设置调速参数（需要发出MC_MoveVelocity命令来激活）
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Axis">轴号</param>
        /// <param name="VelocityVariationTime">速度变化时间</param>
        /// <param name="VelocityVariationDis">速度变化距离</param>
        /// <param name="MinSpeed">最小速度</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McVelCtrlSetParameters(int MvrHandle, int Axis, double VelocityVariationTime, double VelocityVariationDis,
            double MinSpeed)
        {
            // Three doubles follow the handle and axis, in the order time, distance, minimum
            // speed. Swapping the two variation arguments would still compile, since both are
            // double.
            return new KsCommandStatus(Connection.Exec(nameof(McVelCtrlSetParameters),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Axis, VelocityVariationTime, VelocityVariationDis, MinSpeed));
        }
        /// <summary>
        /// 设置调速参数（需要发出MC_MoveVelocity命令来激活）
        /// </summary>
        /// <param name="Axis">轴号</param>
        /// <param name="VelocityVariationTime">速度变化时间</param>
        /// <param name="VelocityVariationDis">速度变化距离</param>
        /// <param name="MinSpeed">最小速度</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McVelCtrlSetParameters(int Axis, double VelocityVariationTime, double VelocityVariationDis,
            double MinSpeed)
        {
            // Same argument order without the handle, so the same care is needed with the three
            // double arguments.
            return new KsCommandStatus(Connection.Exec(nameof(McVelCtrlSetParameters),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Axis, VelocityVariationTime, VelocityVariationDis, MinSpeed));
        }
        /// <summary>
        /// 绝对的方向移动 
        /// 需要使用不同的驱动，驱动需要支持有该功能才可以使用
        /// GSC30内部不存在软限位保护，所以你需要在你的程序中进行保护
        /// 当你指定的移动位置超过了最大限位或者最小限位的时候，会产生该错误
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Axis">轴号</param>
        /// <param name="RefPosition">参考物位置</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McReferenceMove(int MvrHandle, int Axis, double RefPosition)
        {
            // Handle, axis and RefPosition go out in that order. The result is the error code
            // only, so no reached position is reported back.
            return new KsCommandStatus(Connection.Exec(nameof(McReferenceMove),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Axis, RefPosition));
        }
        /// <summary>
        /// 绝对的方向移动 
        /// GSC30内部不存在软限位保护，所以你需要在你的程序中进行保护
        /// 当你指定的移动位置超过了最大限位或者最小限位的时候，会产生该错误
        /// </summary>
        /// <param name="Axis">轴号</param>
        /// <param name="RefPosition">参考物位置</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McReferenceMove(int Axis, double RefPosition)
        {
            // Axis and RefPosition are the only inputs, and the reply is read from slot 0 alone.
            return new KsCommandStatus(Connection.Exec(nameof(McReferenceMove),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Axis, RefPosition));
        }
        /// <summary>
        /// 地址归0
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Axis">轴号</param>
        /// <param name="RefPosition">参考物位置</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McAbsoluteReferenceMove(int MvrHandle, int Axis, double RefPosition)
        {
            // Same argument list and reply handling as McReferenceMove, but under the runtime name
            // McAbsoluteReferenceMove.
            return new KsCommandStatus(Connection.Exec(nameof(McAbsoluteReferenceMove),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Axis, RefPosition));
        }
        /// <summary>
        /// 地址归0
        /// GSC30内部不存在软限位保护，所以你需要在你的程序中进行保护
        /// 当你指定的移动位置超过了最大限位或者最小限位的时候，会产生该错误
        /// </summary>
        /// <param name="Axis">轴号</param>
        /// <param name="RefPosition">参考物位置</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McAbsoluteReferenceMove(int Axis, double RefPosition)
        {
            // Handle-less form: Axis and RefPosition only, with the error code read from slot 0.
            return new KsCommandStatus(Connection.Exec(nameof(McAbsoluteReferenceMove),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Axis, RefPosition));
        }
        /// <summary>
        /// 当驱动器关闭后修改编码器角度
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <param name="EncoderAngle">编码器相连轴的角度</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxChangeEncoderAngle(int MvrHandle, int AxisNo, double EncoderAngle)
        {
            // EncoderAngle is forwarded unchanged as a double, and the reply holds only an error
            // code.
            return new KsCommandStatus(Connection.Exec(nameof(AxChangeEncoderAngle),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, AxisNo, EncoderAngle));
        }
        /// <summary>
        /// 当驱动器关闭后修改编码器角度
        /// </summary>
        /// <param name="AxisNo">轴号</param>
        /// <param name="EncoderAngle">编码器相连轴的角度</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxChangeEncoderAngle(int AxisNo, double EncoderAngle)
        {
            // Sends AxisNo and EncoderAngle only, with the same error-only reply.
            return new KsCommandStatus(Connection.Exec(nameof(AxChangeEncoderAngle),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , AxisNo, EncoderAngle));
        }
        /// <summary>
        /// 报告移动的总时间
        /// 此功能仅适用于某些类型的路径模式
        /// 该信息是对总时间的估计，由运动控制器在路径生成期间计算
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Axis">轴号</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McMoveDuration> McMoveDuration(int MvrHandle, int Axis)
        {
            // The duration comes back as a boxed int in slot 1 and is cast to the McMoveDuration
            // type. nameof yields the string McMoveDuration whether it binds to this method or to
            // that type.
            return Connection.Exec(nameof(McMoveDuration),
                (outputArguments) =>
                {
                    return new KsReturn<McMoveDuration>((KsError)(int)outputArguments[0], (McMoveDuration)(int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<McMoveDuration>(ksErr);
                } , MvrHandle, Axis);
        }
        /// <summary>
        /// 报告移动的总时间
        /// 此功能仅适用于某些类型的路径模式
        /// 该信息是对总时间的估计，由运动控制器在路径生成期间计算
        /// </summary>
        /// <param name="Axis">轴号</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McMoveDuration> McMoveDuration(int Axis)
        {
            // Only Axis is sent, and the reply is read the same way: error in slot 0, duration as
            // a boxed int in slot 1.
            return Connection.Exec(nameof(McMoveDuration),
                (outputArguments) =>
                {
                    return new KsReturn<McMoveDuration>((KsError)(int)outputArguments[0], (McMoveDuration)(int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<McMoveDuration>(ksErr);
                } , Axis);
        }
        /// <summary>
        /// led的闪烁基于运动模式（需要手脉卡）
        /// MC_InterruptMotion 可以中断该功能重置LED的闪烁到上一个闪烁模式
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="AxisNo">轴号</param>
        /// <param name="EhwLED">指定要连接到信号的手摇轮输出端点</param>
        /// <param name="Mode">LED模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxSuppressLedActivation(int MvrHandle, int AxisNo, uint EhwLED, McEhwLedMode Mode)
        {
            // EhwLED is sent as a uint and Mode as its enum value; only an error code comes back.
            return new KsCommandStatus(Connection.Exec(nameof(AxSuppressLedActivation),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, AxisNo, EhwLED, Mode));
        }
        /// <summary>
        /// led的闪烁基于运动模式（需要手脉卡）
        /// MC_InterruptMotion 可以中断该功能重置LED的闪烁到上一个闪烁模式
        /// </summary>
        /// <param name="AxisNo">轴号</param>
        /// <param name="EhwLED">指定要连接到信号的手摇轮输出端点</param>
        /// <param name="Mode">LED模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus AxSuppressLedActivation(int AxisNo, uint EhwLED, McEhwLedMode Mode)
        {
            // Handle-less version with AxisNo, EhwLED and Mode as inputs.
            return new KsCommandStatus(Connection.Exec(nameof(AxSuppressLedActivation),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , AxisNo, EhwLED, Mode));
        }
        /// <summary>
        /// 关联轴移动
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Axis">轴号</param>
        /// <param name="LinkedAxis">关联轴号</param>
        /// <param name="ReferenceDistance">触发距离</param>
        /// <param name="Velocity">速度</param>
        /// <param name="OperationMode">操作模式</param>
        /// <param name="Direction">运动方向</param>
        /// <param name="StartCondition">启动条件</param>
        /// <param name="BufferMode">buffer模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McMoveLinkedAbsolute(int MvrHandle, int Axis, int LinkedAxis, double ReferenceDistance,
            double Velocity, McLinkOperationMode OperationMode, McDirection Direction, McStartCondition StartCondition,
            McBufferMode BufferMode)
        {
            // Nine inputs go out positionally. The enum arguments are distinct types, but the
            // doubles ReferenceDistance and Velocity can be swapped without a compile error.
            return new KsCommandStatus(Connection.Exec(nameof(McMoveLinkedAbsolute),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Axis, LinkedAxis, ReferenceDistance, Velocity, OperationMode, Direction, StartCondition, BufferMode));
        }
        /// <summary>
        /// 关联轴移动
        /// </summary>
        /// <param name="Axis">轴号</param>
        /// <param name="LinkedAxis">关联轴号</param>
        /// <param name="ReferenceDistance">触发距离</param>
        /// <param name="Velocity">速度</param>
        /// <param name="OperationMode">操作模式</param>
        /// <param name="Direction">运动方向</param>
        /// <param name="StartCondition">启动条件</param>
        /// <param name="BufferMode">buffer模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McMoveLinkedAbsolute(int Axis, int LinkedAxis, double ReferenceDistance,
            double Velocity, McLinkOperationMode OperationMode, McDirection Direction, McStartCondition StartCondition,
            McBufferMode BufferMode)
        {
            // Eight inputs without the handle, in the same order starting with Axis.
            return new KsCommandStatus(Connection.Exec(nameof(McMoveLinkedAbsolute),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Axis, LinkedAxis, ReferenceDistance, Velocity, OperationMode, Direction, StartCondition, BufferMode));
        }
        #endregion

        #region 凸轮功能（带有限制器功能，打表后，从轴不能随意的运动，说以使用该功能）
        /// <summary>
        /// 开始凸轮功能
        /// 主轴位置和凸轮点表中的主轴位置一致时候，凸轮功能会将从轴，拉倒同步表中的指定位置
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="Table">表格</param>
        /// <param name="TableId">表格数据</param>
        /// <param name="SyncStartMode">指定表的开始方式</param>
        /// <param name="SyncStartPosition">在CamMode为0的时候使用</param>
        /// <param name="Periodic">从轴是周期性。FALSE:达到最后1项跳出; TRUE:最后一项和第一项过度}</param>
        /// <param name="MasterAbsolute">FALSE:主轴使用增量模式; TRUE:主轴使用绝对模式</param>
        /// <param name="SlaveAbsolute">FALSE:从轴使用增量模式; TRUE:从轴使用绝对模式</param>
        /// <param name="MasterOffset">主轴偏移。如果指定值，始计算机启动时主轴从增量数据= 0值</param>
        /// <param name="SlaveOffset">从轴偏移</param>
        /// <param name="MasterScaling">主轴缩放系数</param>
        /// <param name="SlaveScaling">从轴缩放系数</param>
        /// <param name="CamMode">FALSE:沿着凸轮表由前端往后端行; TRUE:沿着凸轮表由后端往前端移动（速度必须是正数）</param>
        /// <param name="StartMode">指定凸轮触发后的状态是进入什么状态</param>
        /// <param name="SyncCtrl">设置MC_CamIn的编辑模式。MC_BUFMODE_FORCE_EDIT仅适用于凸轮直到编辑模式是有效的</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McCamIn(int MvrHandle, int Slave, int Master, short Table, short TableId,
            McSyncStartMode SyncStartMode, double SyncStartPosition, sbyte Periodic, sbyte MasterAbsolute,
            sbyte SlaveAbsolute, double MasterOffset, double SlaveOffset, double MasterScaling,
            double SlaveScaling, sbyte CamMode, McBufferMode StartMode, McSyncCtrl SyncCtrl)
        {
            // All seventeen inputs go out in declaration order. Periodic, MasterAbsolute,
            // SlaveAbsolute and CamMode are sbyte values rather than bool, and the paired double
            // offsets and scalings could be swapped without a compile error.
            return new KsCommandStatus(Connection.Exec(nameof(McCamIn),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Slave, Master, Table, TableId, SyncStartMode, SyncStartPosition, Periodic, MasterAbsolute,
                SlaveAbsolute, MasterOffset, SlaveOffset, MasterScaling, SlaveScaling, CamMode, StartMode, SyncCtrl));
        }
        /// <summary>
        /// 开始凸轮功能
        /// 主轴位置和凸轮点表中的主轴位置一致时候，凸轮功能会将从轴，拉倒同步表中的指定位置
        /// </summary>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="Table">表格</param>
        /// <param name="TableId">表格数据</param>
        /// <param name="SyncStartMode">指定表的开始方式</param>
        /// <param name="SyncStartPosition">在CamMode为0的时候使用</param>
        /// <param name="Periodic">从轴是周期性。FALSE:达到最后1项跳出; TRUE:最后一项和第一项过度}</param>
        /// <param name="MasterAbsolute">FALSE:主轴使用增量模式; TRUE:主轴使用绝对模式</param>
        /// <param name="SlaveAbsolute">FALSE:从轴使用增量模式; TRUE:从轴使用绝对模式</param>
        /// <param name="MasterOffset">主轴偏移。如果指定值，始计算机启动时主轴从增量数据= 0值</param>
        /// <param name="SlaveOffset">从轴偏移</param>
        /// <param name="MasterScaling">主轴缩放系数</param>
        /// <param name="SlaveScaling">从轴缩放系数</param>
        /// <param name="CamMode">FALSE:沿着凸轮表由前端往后端行; TRUE:沿着凸轮表由后端往前端移动（速度必须是正数）</param>
        /// <param name="StartMode">指定凸轮触发后的状态是进入什么状态</param>
        /// <param name="SyncCtrl">设置MC_CamIn的编辑模式。MC_BUFMODE_FORCE_EDIT仅适用于凸轮直到编辑模式是有效的</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McCamIn(int Slave, int Master, short Table, short TableId,
            McSyncStartMode SyncStartMode, double SyncStartPosition, sbyte Periodic, sbyte MasterAbsolute,
            sbyte SlaveAbsolute, double MasterOffset, double SlaveOffset, double MasterScaling,
            double SlaveScaling, sbyte CamMode, McBufferMode StartMode, McSyncCtrl SyncCtrl)
        {
            // The handle-less version sends the same sixteen values in the same order, starting
            // with Slave.
            return new KsCommandStatus(Connection.Exec(nameof(McCamIn),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Slave, Master, Table, TableId, SyncStartMode, SyncStartPosition, Periodic, MasterAbsolute,
                SlaveAbsolute, MasterOffset, SlaveOffset, MasterScaling, SlaveScaling, CamMode, StartMode, SyncCtrl));
        }
        /// <summary>
        /// 删除一个的凸轮表
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="Mode">模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McCamOut(int MvrHandle, int Slave, int Master, McOutCamMode Mode)
        {
            // Slave comes before Master in the inputs, as in McCamIn, and only an error code is
            // returned.
            return new KsCommandStatus(Connection.Exec(nameof(McCamOut),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Slave, Master, Mode));
        }
        /// <summary>
        /// 删除一个的凸轮表
        /// </summary>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="Mode">模式</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McCamOut(int Slave, int Master, McOutCamMode Mode)
        {
            // Sends Slave, Master and Mode only.
            return new KsCommandStatus(Connection.Exec(nameof(McCamOut),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Slave, Master, Mode));
        }
        /// <summary>
        /// 读取MC_CamIn的主轴的偏移量
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="MasterOffset">偏移量</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McCamReadMasterOffset(int MvrHandle, int Slave, int Master, out double MasterOffset)
        {
            KsError ksErr;
            double masterOffset = 0;
            // The offset arrives first as a boxed double in slot 0, and the error code follows in
            // slot 1.
            ksErr = Connection.Exec(nameof(McCamReadMasterOffset),
                (outputArguments) =>
                {
                    masterOffset = (double)outputArguments[0];
                    return (KsError)(int)outputArguments[1];
                },
                (err) =>
                {
                    // On failure the out offset is forced to 0.
                    ksErr = err;
                    masterOffset = 0;
                    return ksErr;
                } , MvrHandle, Slave, Master);
            // MasterOffset is assigned after Exec from the captured local.
            MasterOffset = masterOffset;
            return new KsCommandStatus(ksErr);
        }
        /// <summary>
        /// 读取MC_CamIn的主轴的偏移量
        /// </summary>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="MasterOffset">偏移量</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McCamReadMasterOffset(int Slave, int Master, out double MasterOffset)
        {
            KsError ksErr;
            double masterOffset = 0;
            // Same slot layout as the handle overload, with Slave and Master as the only inputs.
            ksErr = Connection.Exec(nameof(McCamReadMasterOffset),
                (outputArguments) =>
                {
                    masterOffset = (double)outputArguments[0];
                    return (KsError)(int)outputArguments[1];
                },
                (err) =>
                {
                    ksErr = err;
                    masterOffset = 0;
                    return ksErr;
                } , Slave, Master);
            MasterOffset = masterOffset;
            return new KsCommandStatus(ksErr);
        }
        /// <summary>
        /// 刷新MC_CamOut的主轴的偏移量
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <returns>返回错误码</returns>
        public KsError McCamRefreshMasterOffset(int MvrHandle, int Slave, int Master)
        {
            // Only the error is read back; the offset itself can be read with
            // McCamReadMasterOffset.
            return Connection.Exec(nameof(McCamRefreshMasterOffset),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Slave, Master);
        }
        /// <summary>
        /// 刷新MC_CamOut的主轴的偏移量
        /// </summary>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <returns>返回错误码</returns>
        public KsError McCamRefreshMasterOffset(int Slave, int Master)
        {
            // Handle-less form sending Slave and Master.
            return Connection.Exec(nameof(McCamRefreshMasterOffset),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Slave, Master);
        }
        /// <summary>
        /// 定义一个电子凸轮的数据
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="CamType">用于描述凸轮数据的类型，不同类型使用方式不同</param>
        /// <param name="Table">凸轮数据表</param>
        /// <param name="TableId">数据编号；2001-2999区域是系统编程区</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McCamTableSelect(int MvrHandle, McCamTableSelect CamType, short Table, short TableId)
        {
            // CamType, Table and TableId are sent as given, and this method does not check TableId
            // against any range.
            return new KsCommandStatus(Connection.Exec(nameof(McCamTableSelect),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, CamType, Table, TableId));
        }
        /// <summary>
        /// 定义一个电子凸轮的数据
        /// </summary>
        /// <param name="CamType">用于描述凸轮数据的类型，不同类型使用方式不同</param>
        /// <param name="Table">凸轮数据表</param>
        /// <param name="TableId">数据编号；2001-2999区域是系统编程区</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McCamTableSelect(McCamTableSelect CamType, short Table, short TableId)
        {
            // Sends the enum CamType first, then Table and TableId.
            return new KsCommandStatus(Connection.Exec(nameof(McCamTableSelect),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , CamType, Table, TableId));
        }
        /// <summary>
        /// 保存凸轮表里数据
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="CamType">用于描述凸轮数据的类型，不同类型使用方式不同</param>
        /// <param name="Table">凸轮数据表</param>
        /// <param name="TableId">数据编号；2001-2999区域是系统编程区</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McCamTable> McCamReadTable(int MvrHandle, int CamType, short Table, short TableId)
        {
            // CamType is an int here, not the McCamTableSelect enum used by McCamTableSelect. The
            // reply has eight slots: error, three flags, interpolation type and three double
            // arrays.
            return Connection.Exec(
                nameof(McCamReadTable),
                (outputArguments) =>
                {
                    // The table is built before the error is read, so even a reply that reports an
                    // error must fill slots 1 to 7 with the right types. A null flag slot makes
                    // the bool unboxing throw, while a null array slot just leaves that array
                    // null.
                    McCamTable cam = new McCamTable
                    {
                        MasterAbsolute = (bool)outputArguments[1],
                        SlaveAbsolute = (bool)outputArguments[2],
                        Periodic = (bool)outputArguments[3],
                        InterpolationType = (McCamInterpolationType)(int)outputArguments[4],
                        MasterPositions = (double[])outputArguments[5],
                        SlavePositions = (double[])outputArguments[6],
                        PointParameters = (double[])outputArguments[7]
                    };
                    // Slot 0 is read last but becomes the KsReturn error, paired with the table
                    // built above.
                    return new KsReturn<McCamTable>((KsError)(int)outputArguments[0], cam);
                },
                (ksErr) =>
                {
                    // The failure path returns the error with no table.
                    return new KsReturn<McCamTable>(ksErr);
                },
                MvrHandle,
                CamType,
                Table,
                TableId);
        }
        /// <summary>
        /// 保存凸轮表里数据
        /// </summary>
        /// <param name="CamType">用于描述凸轮数据的类型，不同类型使用方式不同</param>
        /// <param name="Table">凸轮数据表</param>
        /// <param name="TableId">数据编号；2001-2999区域是系统编程区</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McCamTable> McCamReadTable(int CamType, short Table, short TableId)
        {
            return Connection.Exec(
                nameof(McCamReadTable),
                (outputArguments) =>
                {
                    // Same eight-slot unpacking as the handle overload; slot 4 must be a boxed int
                    // for the interpolation type.
                    McCamTable cam = new McCamTable
                    {
                        MasterAbsolute = (bool)outputArguments[1],
                        SlaveAbsolute = (bool)outputArguments[2],
                        Periodic = (bool)outputArguments[3],
                        InterpolationType = (McCamInterpolationType)(int)outputArguments[4],
                        MasterPositions = (double[])outputArguments[5],
                        SlavePositions = (double[])outputArguments[6],
                        PointParameters = (double[])outputArguments[7]
                    };
                    return new KsReturn<McCamTable>((KsError)(int)outputArguments[0], cam);
                },
                (ksErr) =>
                {
                    return new KsReturn<McCamTable>(ksErr);
                },
                CamType,
                Table,
                TableId);
        }
        #endregion

        #region 齿轮功能（是凸轮的一种，所以也是带有自动切点的功能）
        /// <summary>
        /// 设置齿轮比
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="RatioNumerator">分子</param>
        /// <param name="RatioDenominator">分母</param>
        /// <param name="StartMode">启动模式</param>
        /// <param name="ReferenceDistance">参考距离</param>
        /// <param name="Acceleration">加速度</param>
        /// <param name="BufferMode">固定为MC_BUFMODE_ABORTINGl</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McGearInPos(int MvrHandle, int Slave, int Master, uint RatioNumerator,
            uint RatioDenominator, McStartMode StartMode, double ReferenceDistance, double Acceleration,
            McBufferMode BufferMode)
        {
            // RatioNumerator and RatioDenominator are sent as uint in that order. A zero
            // denominator goes out unchanged, since this method does not check it.
            return new KsCommandStatus(Connection.Exec(nameof(McGearInPos),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Slave, Master, RatioNumerator, RatioDenominator, StartMode, ReferenceDistance, Acceleration, BufferMode));
        }
        /// <summary>
        /// 设置齿轮比
        /// </summary>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="RatioNumerator">分子</param>
        /// <param name="RatioDenominator">分母</param>
        /// <param name="StartMode">启动模式</param>
        /// <param name="ReferenceDistance">参考距离</param>
        /// <param name="Acceleration">加速度</param>
        /// <param name="BufferMode">固定为MC_BUFMODE_ABORTINGl</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McGearInPos(int Slave, int Master, uint RatioNumerator,
            uint RatioDenominator, McStartMode StartMode, double ReferenceDistance, double Acceleration,
            McBufferMode BufferMode)
        {
            // Eight inputs without the handle, with the ratio pair in the same order.
            return new KsCommandStatus(Connection.Exec(nameof(McGearInPos),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Slave, Master, RatioNumerator, RatioDenominator, StartMode, ReferenceDistance, Acceleration, BufferMode));
        }
        /// <summary>
        /// 关联轴
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="RatioNumerator">分子</param>
        /// <param name="RatioDenominator">分母</param>
        /// <param name="StartMode">启动模式</param>
        /// <param name="Acceleration">加速度</param>
        /// <param name="BufferMode">固定为MC_BUFMODE_ABORTINGl</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McGearIn(int MvrHandle, int Slave, int Master, uint RatioNumerator,
            uint RatioDenominator, McGearMode StartMode, double Acceleration, McBufferMode BufferMode)
        {
            // Same ratio arguments as McGearInPos, but StartMode is a McGearMode and there is no
            // ReferenceDistance. That makes eight inputs with the handle and seven without.
            return new KsCommandStatus(Connection.Exec(nameof(McGearIn),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Slave, Master, RatioNumerator, RatioDenominator, StartMode, Acceleration, BufferMode));
        }
        /// <summary>
        /// 关联轴
        /// </summary>
        /// <param name="Slave">从轴</param>
        /// <param name="Master">主轴</param>
        /// <param name="RatioNumerator">分子</param>
        /// <param name="RatioDenominator">分母</param>
        /// <param name="StartMode">启动模式</param>
        /// <param name="Acceleration">加速度</param>
        /// <param name="BufferMode">固定为MC_BUFMODE_ABORTINGl</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McGearIn(int Slave, int Master, uint RatioNumerator,
            uint RatioDenominator, McGearMode StartMode, double Acceleration, McBufferMode BufferMode)
        {
            // Handle-less form; the reply is the error code in slot 0.
            return new KsCommandStatus(Connection.Exec(nameof(McGearIn),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Slave, Master, RatioNumerator, RatioDenominator, StartMode, Acceleration, BufferMode));
        }
        /// <summary>
        /// 关联节点
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Slave">从轴</param>
        /// <param name="SyncPosition">偏移值</param>
        /// <param name="VelocityDiff">速度影响</param>
        /// <param name="Acceleration">加速度</param>
        /// <param name="Deceleration">减速度</param>
        /// <param name="Jerk">抖率</param>
        /// <param name="StartSync">开始同步</param>
        /// <param name="StartSyncPosition">指定的开始位置</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McGearInMove(int MvrHandle, int Slave, double SyncPosition,
            double VelocityDiff, double Acceleration, double Deceleration, double Jerk, McGearInStartSync StartSync,
            double StartSyncPosition)
        {
            // Five doubles follow the slave, in the order SyncPosition, VelocityDiff,
            // Acceleration, Deceleration, Jerk. The compiler cannot catch a reordering, and this
            // command has no handle-less overload here.
            return new KsCommandStatus(Connection.Exec(nameof(McGearInMove),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Slave, SyncPosition, VelocityDiff, Acceleration, Deceleration, Jerk, StartSync, StartSyncPosition));
        }
        #endregion

        #region 组
        /// <summary>
        /// 完成所有的轴的指令
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="GroupNumber">组编号GROUP_ALL</param>
        /// <returns>返回错误码</returns>
        public KskResultGrp ClearGroupCommand(int MvrHandle, int GroupNumber)
        {
            KsError ksErr;
            // The KsError from either delegate is wrapped in a KskResultGrp, a different result
            // type from the KsCommandStatus used elsewhere in this class.
            ksErr = Connection.Exec(
                nameof(ClearGroupCommand),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (err) =>
                {
                    // The failure delegate stores err in the outer local and returns it, and the
                    // outer assignment then receives that same value.
                    ksErr = err;
                    return ksErr;
                } , MvrHandle, GroupNumber);
            return new KskResultGrp(ksErr);
        }
        /// <summary>
        /// 完成所有的轴的指令
        /// </summary>
        /// <param name="GroupNumber">组编号GROUP_ALL</param>
        /// <returns>返回错误码</returns>
        public KskResultGrp ClearGroupCommand(int GroupNumber)
        {
            KsError ksErr;
            // Handle-less form; only GroupNumber is sent before the result is wrapped in a
            // KskResultGrp.
            ksErr = Connection.Exec(
                nameof(ClearGroupCommand),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (err) =>
                {
                    ksErr = err;
                    return ksErr;
                } , GroupNumber);
            return new KskResultGrp(ksErr);
        }
        /// <summary>
        /// 获取组的状态
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="NoOfGroup">组个数</param>
        /// <returns>返回错误码</returns>
        public KsReturn<GroupStatus[]> McGroupReadStArray(int MvrHandle, ushort NoOfGroup)
        {
            // NoOfGroup is sent as a ushort. The GroupStatus array is taken from slot 1 as a
            // whole, after the error in slot 0.
            return Connection.Exec(nameof(McGroupReadStArray),
                (outputArguments) =>
                {
                    return new KsReturn<GroupStatus[]>((KsError)(int)outputArguments[0], (GroupStatus[])outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<GroupStatus[]>(ksErr);
                } , MvrHandle, NoOfGroup);
        }
        /// <summary>
        /// 获取组的状态
        /// </summary>
        /// <param name="NoOfGroup">组个数</param>
        /// <returns>返回错误码</returns>
        public KsReturn<GroupStatus[]> McGroupReadStArray(ushort NoOfGroup)
        {
            // Same reply handling with NoOfGroup as the only input.
            return Connection.Exec(nameof(McGroupReadStArray),
                (outputArguments) =>
                {
                    return new KsReturn<GroupStatus[]>((KsError)(int)outputArguments[0], (GroupStatus[])outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<GroupStatus[]>(ksErr);
                } , NoOfGroup);
        }
        /// <summary>
        /// 为组添加一个轴
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Situation">操作类型</param>
        /// <param name="AxisNo">轴</param>
        /// <param name="GroupNo">组</param>
        /// <returns>返回错误码</returns>
        public KsError DoGroupAxis(int MvrHandle, GrpAxRelation Situation, int AxisNo, int GroupNo)
        {
            // Situation, a GrpAxRelation, is sent before the axis and group numbers, and only the
            // error code comes back.
            return Connection.Exec(nameof(DoGroupAxis),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Situation, AxisNo, GroupNo);
        }
        /// <summary>
        /// 为组添加一个轴
        /// </summary>
        /// <param name="Situation">操作类型</param>
        /// <param name="AxisNo">轴</param>
        /// <param name="GroupNo">组</param>
        /// <returns>返回错误码</returns>
        public KsError DoGroupAxis(GrpAxRelation Situation, int AxisNo, int GroupNo)
        {
            // Sends Situation, AxisNo and GroupNo without the handle.
            return Connection.Exec(nameof(DoGroupAxis),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , Situation, AxisNo, GroupNo);
        }
        /// <summary>
        /// 读取组的状态
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="GroupNo">组号</param>
        /// <returns>返回错误码</returns>
        public KsReturn<GroupState> McGroupReadState(int MvrHandle, int GroupNo)
        {
            // The state is unboxed as int from slot 1 and cast to GroupState without any range
            // check.
            return Connection.Exec(nameof(McGroupReadState),
                (outputArguments) =>
                {
                    return new KsReturn<GroupState>((KsError)(int)outputArguments[0], (GroupState)(int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<GroupState>(ksErr);
                } , MvrHandle, GroupNo);
        }
        /// <summary>
        /// 读取组的状态
        /// </summary>
        /// <param name="GroupNo">组号</param>
        /// <returns>返回错误码</returns>
        public KsReturn<GroupState> McGroupReadState(int GroupNo)
        {
            // Only GroupNo is sent; the reply is read the same way.
            return Connection.Exec(nameof(McGroupReadState),
                (outputArguments) =>
                {
                    return new KsReturn<GroupState>((KsError)(int)outputArguments[0], (GroupState)(int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<GroupState>(ksErr);
                } , GroupNo);
        }
        /// <summary>
        /// 路径插值初始化插值器
        /// </summary>
        /// <param name="Kinc">定义持久变量的内核结构</param>
        /// <returns>返回错误码</returns>
        public KsReturn<KsError> McKinInit(ref McKinRef Kinc)
        {
            // Kinc is taken by ref but is only read here, as the single input. The reply gives two
            // KsError values: the first becomes the result's error and the second its value.
            return Connection.Exec(nameof(McKinInit),
                (outputArguments) =>
                {
                    // Both slots must be boxed ints. The code from slot 1 is returned as the
                    // value, separate from the error taken from slot 0.
                    return new KsReturn<KsError>((KsError)(int)outputArguments[0], (KsError)(int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<KsError>(ksErr);
                }, Kinc);
        }
        /// <summary>
        /// 路径插值初始化插值器
        /// </summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Kinc">定义持久变量的内核结构</param>
        /// <returns>返回错误码</returns>
        public KsReturn<KsError> McKinInit(int MvrHandle, ref McKinRef Kinc)
        {
            // MvrHandle goes first, then Kinc. This method does not assign Kinc.
            return Connection.Exec(nameof(McKinInit),
                (outputArguments) =>
                {
                    return new KsReturn<KsError>((KsError)(int)outputArguments[0], (KsError)(int)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<KsError>(ksErr);
                } , MvrHandle, Kinc);
        }
        ///<summary>
        /// Cartesian功能加载激活过渡功能的参数集
        ///</summary>
        /// <param name="MvrHandle">句柄</param>
        /// <param name="Exec">指定功能是否激活</param>
        /// <param name="Activation">执行过渡功能控制的数据集</param>
        /// <returns>返回错误码</returns>
        public KsCommandStatus McGroupLoadCartTransParams(int MvrHandle, bool Exec, McCartTransParamsRef Activation)
        {
            // The bool parameter named Exec does not clash with Connection.Exec, because that call
            // is qualified by Connection. The parameter set goes out as the McCartTransParamsRef
            // object.
            return new KsCommandStatus(Connection.Exec(nameof(McGroupLoadCartTransParams),
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) =>
                {
                    return ksErr;
                } , MvrHandle, Exec, Activation));
        }
        ///<summary>
        /// Cartesian功能读取过渡功能的参数集
        ///</summary>
        /// <param name="MvrHandle">句柄</param>
        /// <returns>返回错误码</returns>
        public KsReturn<McCartTransParams> McGroupReadCartTransParams(int MvrHandle)
        {
            // Only the handle is sent. Slot 1 is cast straight to McCartTransParams, so the reply
            // must already carry that type, not the Ref type used when loading.
            return Connection.Exec(nameof(McGroupReadCartTransParams),
                (outputArguments) =>
                {
                    return new KsReturn<McCartTransParams>((KsError)(int)outputArguments[0], (McCartTransParams)outputArguments[1]);
                },
                (ksErr) =>
                {
                    return new KsReturn<McCartTransParams>(ksErr);
                } , MvrHandle);
        }        
        #endregion
    }
}
