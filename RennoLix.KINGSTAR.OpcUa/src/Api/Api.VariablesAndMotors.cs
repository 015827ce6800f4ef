using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using System;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api : IApi, IApiInternal
    {
        #region IApi
        public KsReturn<uint> ReadDWordVariable(UserVariable Variable)
        {
            // Reads the variable at Offset within ParentId and decodes the first 4 bytes in this
            // machine's byte order. Fewer than 4 bytes would make BitConverter throw.
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, e => BitConverter.ToUInt32(e, 0));
        }

        public KsReturn<int> ReadDIntVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, e => BitConverter.ToInt32(e, 0));
        }

        public KsReturn<float> ReadFloatVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, e => BitConverter.ToSingle(e, 0));
        }

        public KsReturn<ulong> ReadLWordVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, e => BitConverter.ToUInt64(e, 0));
        }
        public KsReturn<long> ReadLIntVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, e => BitConverter.ToInt64(e, 0));
        }
        public KsReturn<double> ReadDoubleVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, e => BitConverter.ToDouble(e, 0));
        }

        /// <summary>
        /// The server method takes Id, Offset, ParentId, then the raw bytes, in that order. Output
        /// 0 is the KsError, and a failure before the call comes back unchanged.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, byte[] Value)
        {
            return LockExecute("WriteVariable", this.GetNodeId,
                () => new object[] { Variable.Id, Variable.Offset, Variable.ParentId, Value },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr,
                0);
        }

        public KsError WriteVariable(UserVariable Variable, Boolean Value)
        {
            // Boolean goes out as a 4-byte int, 1 or 0, not a single byte.
            return WriteVariable(Variable, BitConverter.GetBytes((Value ? 1 : 0)));
        }

        public KsError WriteVariable(UserVariable Variable, Byte Value)
        {
            // BitConverter has no byte overload, so this binds to GetBytes(short) and sends 2
            // bytes, e.g. 0x7F becomes 7F 00.
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, SByte Value)
        {
            // Binds to GetBytes(short) as well, so -1 is sign-extended to FF FF.
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, UInt16 Value)
        {
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, Int16 Value)
        {
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, UInt32 Value)
        {
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, Int32 Value)
        {
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, Single Value)
        {
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, UInt64 Value)
        {
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, Int64 Value)
        {
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }
        public KsError WriteVariable(UserVariable Variable, Double Value)
        {
            return WriteVariable(Variable, BitConverter.GetBytes(Value));
        }

        public KsError SetTrigger(Int32 Index, McTriggerSource Source)
        {
            // The order of these arguments is the server method's input order; GetTrigger reads
            // back the same fields at outputs 1 to 8.
            return LockExecute("SetTrigger", this.GetNodeId,
                () => new object[]
                {
                    Index,
                    Source.SourceType,
                    Source.Type,
                    Source.Value,
                    Source.SourceHandle,
                    Source.SourceIndex,
                    Source.SourceBitOffset,
                    Source.DataType,
                    Source.Variable,
                },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr,
                0);
        }

        public KsReturn<McTriggerSource> GetTrigger(Int32 Index)
        {
            // Every output is unboxed whatever the error code in output 0. Each cast needs that
            // exact boxed type, e.g. a Double at 3 and a UInt64 at 4, or it throws
            // InvalidCastException.
            return LockExecute("GetTrigger", this.GetNodeId,
                () => new object[] { Index },
                outputArguments =>
                {
                    var ts = new McTriggerSource();
                    ts.SourceType = (McTriggerSourceType)(Int32)outputArguments[1];
                    ts.Type = (McTriggerType)(Int32)outputArguments[2];
                    ts.Value = (Double)outputArguments[3];
                    ts.SourceHandle = (UInt64)outputArguments[4];
                    ts.SourceIndex = (Int32)outputArguments[5];
                    ts.SourceBitOffset = (Int32)outputArguments[6];
                    ts.DataType = (KsLogDataType)(Int32)outputArguments[7];
                    ts.Variable = (McTriggerVariableType)(Int32)outputArguments[8];
                    return new KsReturn<McTriggerSource>((KsError)(Int32)outputArguments[0],
                        ts);
                },
                ksErr => new KsReturn<McTriggerSource>(ksErr),
                0);
        }

        public KsReturn<Int32> LoadCustomMotorLibrary(McMotorLibraryParam MotorLibraryParam)
        {
            // Null parameters are rejected here, before the server is called.
            if (MotorLibraryParam == null || MotorLibraryParam.FilePath == null)
            {
                return new KsReturn<Int32>(KsError.errNullParameter);
            }
            else if (MotorLibraryParam.FilePath.Length > 260)
            {
                // Paths longer than 260 characters are refused; a path of exactly 260 is sent.
                return new KsReturn<Int32>(KsError.errWrongParameter);
            }

            return LockExecute("LoadCustomMotorLibrary", this.GetNodeId,
                () => new object[]
                {
                    MotorLibraryParam.FilePath
                },
                outputArguments =>
                {
                    Int32 e = (Int32)outputArguments[0];
                    Int32 LibraryId = (Int32)outputArguments[1];
                    return new KsReturn<Int32>((KsError)e, LibraryId);

                },
                ksErr => new KsReturn<Int32>(ksErr),
                5000);
        }
        public KsError ConfigureAxis(Int32 Index, AxisDetails Details, Boolean UseCustomMotor, Int32 LibraryId)
        {
            if (Details == null)
            {
                return KsError.errNullParameter;
            }
            // Calls the server's "ConfigureAxisEx" method. Only Details itself is null-checked
            // before its Status fields are read.
            return LockExecute("ConfigureAxisEx", this.GetNodeId,
                () => new object[]
                {
                    Index,
                    UseCustomMotor,
                    LibraryId,
                    Details.Status.Name,
                    Details.Status.VendorId,
                    Details.Status.ProductCode,
                    Details.Status.RevisionNumber,
                    Details.Status.SerialNumber,
                    Details.Status.SlaveId,
                    Details.Status.SlotId,
                    Details.Status.PhysAddress,
                    Details.Status.AliasAddress,
                    Details.Status.ExplicitId,
                    Details.Status.State,
                    Details.Status.RequestedState,
                    Details.Status.InputLength,
                    Details.Status.OutputLength,
                    Details.Status.CycleTime,
                    Details.Status.VariableIndexOffset,
                    Details.Resolution,
                },
                outputArguments => (KsError)(int)outputArguments[0],
                ksErr => ksErr,
                0);
        }

        public KsReturn<McMotorType> GetAxisMotorType(Int32 Index)
        {
            return LockExecute("GetAxisMotorType", this.GetNodeId,
                () => new object[] { Index },
                outputArguments =>
                {
                    Int32 e = (Int32)outputArguments[0];
                    Int32 MotorType = (Int32)outputArguments[1];
                    // The motor type is cast without a range check, so an unknown server value
                    // becomes an undefined McMotorType.
                    return new KsReturn<McMotorType>((KsError)e, (McMotorType)MotorType);
                },
                ksErr => new KsReturn<McMotorType>(ksErr),
                0);
        }

        #endregion //IApi

        #region IApiInternal
        /// <summary>
        /// Only reachable through IApiInternal. Data's length goes out ahead of the bytes. Output 2
        /// is read only when output 0 is errNoError; otherwise just the error comes back.
        /// </summary>
        KsReturn<byte[]> IApiInternal.DeviceTestCommand(Int32 Command, byte[] Data)
        {
            return LockExecute("DeviceTestCommand", this.GetNodeId,
                () => new object[]
                {
                    Command,
                    Data.Length,
                    Data
                },
                outputArguments =>
                    (Int32)outputArguments[0] == (Int32)KsError.errNoError ?
                        new KsReturn<byte[]>((KsError)(Int32)outputArguments[0], (Byte[])outputArguments[2]) :
                        new KsReturn<byte[]>((KsError)(Int32)outputArguments[0]),
                ksErr => new KsReturn<Byte[]>(ksErr),
                0);
        }
        #endregion //IApiInternal
    }
}
