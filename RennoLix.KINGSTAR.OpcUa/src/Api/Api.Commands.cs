/*
 * Exposes controller commands as OPC UA method calls: SDO object reads and writes on IO and axis
 * devices, memory reads and writes at several widths, debug logging, category names and
 * user-variable management. Each public method hands LockExecute five things: the command name, a
 * lambda that turns a prefix into a node id through GetNodeId, a lambda that builds the input
 * argument array, a lambda that turns the returned output arguments into the typed result, and a
 * lambda that wraps a KsError into that same result type. The memory, logging and variable
 * commands read their KsError code from output slot 0. The SDO commands pass the whole output
 * array to ParseCommandStatus instead. The typed variable readers all go through the private
 * ReadVariable helper and differ only in how they decode the returned bytes.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using System;
using System.Text;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api : IApi, IApiInternal
    {
        #region IApiInternal Interface         
        /// <summary>
        /// Sends its five parameters, in declaration order, as the method inputs. The status comes
        /// from ParseCommandStatus and the data from output slot 11, so the reply must hold at
        /// least twelve outputs. Length is only passed on; the returned array is not resized to
        /// match it.
        /// </summary>
        public KsCommandStatus<byte[]> ReadIOSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
        {
            return LockExecute("ReadIOSdoObject",
                (prefix) => GetNodeId(prefix),
                ()=>
                {
                    return new Object[] { Index, ObIndex, ObSubIndex, CompleteAccess, Length };
                },
                (outputArguments) =>
                {
                    KsCommandStatus<byte[]> result = new KsCommandStatus<byte[]>(ParseCommandStatus(outputArguments));

                    // A direct cast, so a null in slot 11 gives a null Value, while any object
                    // that is not a byte array throws InvalidCastException.
                    result.Value = (byte[])outputArguments[11];

                    return result;
                },
                (ksErr) => new KsCommandStatus<byte[]>(ksErr)
            );
        }

        /// <summary>
        /// Value goes out as the fifth input unchanged, and only the status parsed from the outputs
        /// is returned; no data comes back.
        /// </summary>
        public KsCommandStatus WriteIOSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            return LockExecute("WriteIOSdoObject",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { Index, ObIndex, ObSubIndex, CompleteAccess, Value };
                },
                (outputArguments) =>
                {
                    return ParseCommandStatus(outputArguments);
                },
                (ksErr) => new KsCommandStatus(ksErr)
            );
        }
        /// <summary>
        /// Same argument order and reply layout as ReadIOSdoObject, with the data again taken from
        /// output slot 11, but it is called under its own command name.
        /// </summary>
        public KsCommandStatus<byte[]> ReadAxisSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, int Length)
        {
            return LockExecute("ReadAxisSdoObject",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { Index, ObIndex, ObSubIndex, CompleteAccess, Length };
                },
                (outputArguments) =>
                {
                    KsCommandStatus<byte[]> result = new KsCommandStatus<byte[]>(ParseCommandStatus(outputArguments));

                    result.Value = (byte[])outputArguments[11];

                    return result;
                },
                (ksErr) => new KsCommandStatus<byte[]>(ksErr)
            );
        }
        /// <summary>
        /// Mirrors WriteIOSdoObject under its own command name and returns only the parsed status.
        /// </summary>
        public KsCommandStatus WriteAxisSdoObject(int Index, int ObIndex, int ObSubIndex, bool CompleteAccess, byte[] Value)
        {
            return LockExecute("WriteAxisSdoObject",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { Index, ObIndex, ObSubIndex, CompleteAccess, Value };
                },
                (outputArguments) =>
                {
                    return ParseCommandStatus(outputArguments);
                },
                (ksErr) => new KsCommandStatus(ksErr)
            );
        }
        #endregion

        #region IApi Interface         
        public KsError WriteMemoryBit(int Offset, int BitOffset, bool Value)
        {
            
            return LockExecute("WriteMemoryBit",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { Offset, BitOffset, Value};
                },
                (outputArguments) =>
                {
                    // Slot 0 is unboxed straight to int before becoming a KsError, so the server
                    // must return an Int32 there; a boxed value of any other type throws
                    // InvalidCastException.
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) => ksErr
            );
        }

        public KsError WriteMemoryByte(int Offset, byte Value)
        {
            
            return LockExecute("WriteMemoryByte",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    // Value is boxed as a byte, so the argument goes out with the byte type rather
                    // than being widened to int.
                    return new Object[] { Offset, Value };
                },
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) => ksErr
            );
        }
        /// <summary>
        /// Value is boxed as UInt16 here, and as UInt32 and UInt64 in the next two writers, so the
        /// CLR type of each overload sets the width of the value that is sent.
        /// </summary>
        public KsError WriteMemoryWord(int Offset, UInt16 Value)
        {
            return LockExecute("WriteMemoryWord",
                (prefix) => GetNodeId(prefix),
                () =>
                {

                    return new Object[] { Offset, Value };
                },
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) => ksErr
            );

        }
        public KsError WriteMemoryDWord(int Offset, UInt32 Value)
        {
            return LockExecute("WriteMemoryDWord",
                (prefix) => GetNodeId(prefix),
                () =>
                {

                    return new Object[] { Offset, Value };
                },
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) => ksErr
            );
        }
        public KsError WriteMemoryLWord(int Offset, UInt64 Value)
        {
            return LockExecute("WriteMemoryLWord",
                (prefix) => GetNodeId(prefix),
                () =>
                {

                    return new Object[] { Offset, Value };
                },
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) => ksErr
            );
        }


        /// <summary>
        /// The reply is decoded without checking slot 0 first, so even a failed read must still
        /// carry a bool in slot 1.
        /// </summary>
        public KsReturn<bool> ReadMemoryBit(int Offset, int BitOffset)
        {
            return LockExecute("ReadMemoryBit",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { Offset, BitOffset };
                },
                (outputArguments) =>
                {

                    // Slot 1 is unboxed, which requires exactly a boxed bool; a value of another
                    // type throws InvalidCastException instead of being converted.
                    return new KsReturn<bool>((KsError)(int)outputArguments[0], (bool)outputArguments[1]);
                },
                (ksErr) => new KsReturn<bool>(ksErr)
            );
        }
        public KsReturn<byte> ReadMemoryByte(int Offset)
        {
            return LockExecute("ReadMemoryByte",
                (prefix) => GetNodeId(prefix),
                () =>
                {

                    return new Object[] { Offset };
                },
                (outputArguments) =>
                {

                    // The same unboxing rule applies per width: slot 1 must hold exactly a byte
                    // here, and exactly a UInt16, UInt32 or UInt64 in the following readers.
                    return new KsReturn<byte>((KsError)(int)outputArguments[0], (byte)outputArguments[1]);
                },
                (ksErr) => new KsReturn<byte>(ksErr)
            );
        }
        public KsReturn<UInt16> ReadMemoryWord(int Offset)
        {
            return LockExecute("ReadMemoryWord",
                (prefix) => GetNodeId(prefix),
                () =>
                {

                    return new Object[] { Offset };
                },
                (outputArguments) =>
                {

                    return new KsReturn<UInt16>((KsError)(int)outputArguments[0], (UInt16)outputArguments[1]);
                },
                (ksErr) => new KsReturn<UInt16>(ksErr)
            );
        }
        public KsReturn<UInt32> ReadMemoryDWord(int Offset)
        {
            return LockExecute("ReadMemoryDWord",
                (prefix) => GetNodeId(prefix),
                () =>
                {

                    return new Object[] { Offset };
                },
                (outputArguments) =>
                {

                    return new KsReturn<UInt32>((KsError)(int)outputArguments[0], (UInt32)outputArguments[1]);
                },
                (ksErr) => new KsReturn<UInt32>(ksErr)
            );
        }
        public KsReturn<UInt64> ReadMemoryLWord(int Offset)
        {
            return LockExecute("ReadMemoryLWord",
                (prefix) => GetNodeId(prefix),
                () =>
                {

                    return new Object[] { Offset };
                },
                (outputArguments) =>
                {

                    return new KsReturn<UInt64>((KsError)(int)outputArguments[0], (UInt64)outputArguments[1]);
                },
                (ksErr) => new KsReturn<UInt64>(ksErr)
            );
        }

        /// <summary>
        /// Severity is sent as its int value. The two Int64 and two double values default to 0 and
        /// are always included in the inputs, whether AppendValues is true or false.
        /// </summary>
        public KsError DebugMessage(int Category, KsLogSeverity Severity, string Message, bool AppendValues, Int64 Value0 = 0, Int64 Value1 = 0, double Value2 = 0, double Value3 = 0)
        {
            return LockExecute("DebugMessage",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { Category, (int)Severity, Message, AppendValues, Value0, Value1, Value2, Value3 };
                },
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) => ksErr
            );
        }
        /// <summary>
        /// Sends the category number and the new name, and returns only the code from slot 0.
        /// </summary>
        public KsError SetCategoryName(int Category, string Name)
        {
            return LockExecute("SetCategoryName",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { Category, Name };
                },
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) => ksErr
            );
        }
        public KsReturn<string> GetCategoryName(int Category)
        {
            return LockExecute("GetCategoryName",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { Category };
                },
                (outputArguments) =>
                {
                    // A null in slot 1 passes through as a null string; no error check runs before
                    // the decode.
                    return new KsReturn<string>((KsError)(int)outputArguments[0], (string)outputArguments[1]);
                },
                (ksErr) => new KsReturn<string>(ksErr)
            );
        }
        public KsReturn<UserVariable> AddVariable(string Name, KsLogDataType Type, UserVariable Parent = null, Int64 FolderSize = 0)
        {            
            return LockExecute("AddVariable",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    // A null Parent is sent as parent id 0.
                    UInt64 parentId = 0;

                    if (Parent != null)
                    {
                        parentId = Parent.Id;
                    }

                    return new Object[] { Name, Type, parentId, FolderSize};
                },
                (outputArguments) =>
                {
                    // On any code other than errNoError, the reply is not decoded further, and the
                    // result carries only that error.
                    if ((int)outputArguments[0] != (int)KsError.errNoError)
                    {
                        return new KsReturn<UserVariable>((KsError)(int)outputArguments[0]);
                    }

                    UserVariable newUserVar = new UserVariable();

                    // Slot 2 of the reply is not read. The new variable's fields come from slots 1
                    // and 3 to 6, with Type and Offset unboxed as int and both ids as UInt64.
                    newUserVar.Id = (UInt64)outputArguments[1];
                    newUserVar.Name = (string)outputArguments[3];
                    newUserVar.Type = (KsLogDataType)(int)outputArguments[4];
                    newUserVar.Offset = (int)outputArguments[5];
                    newUserVar.ParentId = (UInt64)outputArguments[6];

                    return new KsReturn<UserVariable>((KsError)(int)outputArguments[0], newUserVar);
                },
                (ksErr) => new KsReturn<UserVariable>(ksErr)
            );
        }
        /// <summary>
        /// Looks up Name under Parent, sending id 0 when there is no parent. The reply is decoded
        /// exactly as in AddVariable, so a change to that slot layout must be made in both places.
        /// </summary>
        public KsReturn<UserVariable> GetVariable(string Name, UserVariable Parent = null)
        {
            return LockExecute("GetVariable",
               (prefix) => GetNodeId(prefix),
               () =>
               {
                   UInt64 parentId = 0;

                   if (Parent != null)
                   {
                       parentId = Parent.Id;
                   }

                   return new Object[] { Name, parentId};
               },
               (outputArguments) =>
               {
                   if ((int)outputArguments[0] != (int)KsError.errNoError)
                   {
                       return new KsReturn<UserVariable>((KsError)(int)outputArguments[0]);
                   }

                   UserVariable newUserVar = new UserVariable();

                   newUserVar.Id = (UInt64)outputArguments[1];
                   newUserVar.Name = (string)outputArguments[3];
                   newUserVar.Type = (KsLogDataType)(int)outputArguments[4];
                   newUserVar.Offset = (int)outputArguments[5];
                   newUserVar.ParentId = (UInt64)outputArguments[6];

                   return new KsReturn<UserVariable>((KsError)(int)outputArguments[0], newUserVar);
               },
               (ksErr) => new KsReturn<UserVariable>(ksErr)
            );
        }

        public KsError RemoveVariable(UserVariable Variable)
        {
            // Rejects null with errNullParameter before any call is made, because the lambda below
            // dereferences Variable.
            if (Variable == null)
            {
                return KsError.errNullParameter;
            }

            return LockExecute("RemoveVariable",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    // Identifies the variable by its Id together with its Type converted to int.
                    return new Object[] { Variable.Id, (int)Variable.Type };
                },
                (outputArguments) =>
                {
                    return (KsError)(int)outputArguments[0];
                },
                (ksErr) => ksErr
            );

        }
        public KsReturn<UserVariable[]> GetVariables(UserVariable Parent = null)
        {
            return LockExecute("GetVariables",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    // As in AddVariable, a null Parent is sent as parent id 0.
                    UInt64 parentId = 0;

                    if (Parent != null)
                    {
                        parentId = Parent.Id;
                    }

                    return new Object[] {  parentId};
                },
                (outputArguments) =>
                {
                    if ((int)outputArguments[0] != (int)KsError.errNoError)
                    {
                        return new KsReturn<UserVariable[]>((KsError)(int)outputArguments[0]);
                    }

                    // Slot 1 gives the record count and slot 2 a jagged byte array with one record
                    // per variable, so slot 2 must hold at least that many records. A count of 0
                    // yields an empty array, not null.
                    UserVariable[] resultList = new UserVariable[(int)outputArguments[1]];

                    for (int i = 0; i < (int)outputArguments[1]; i++)
                    {
                        resultList[i] = new UserVariable();

                        // Each record is decoded at fixed byte offsets: Id from bytes 0–7, Type
                        // from 12–15, Name from 16–143, Offset from 144–147 and ParentId from
                        // 148–155. Each record therefore needs at least 156 bytes, and bytes 8–11
                        // are skipped. BitConverter follows the host's byte order.
                        resultList[i].Id = System.BitConverter.ToUInt64(((byte[][])outputArguments[2])[i], 0);
                        resultList[i].Type = (KsLogDataType)System.BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 12);
                        // The 128-byte name field holds at most 64 UTF-16 characters. Trim strips
                        // NUL characters from both ends only, so a field with "Speed" followed by
                        // zero bytes decodes to "Speed".
                        resultList[i].Name = System.Text.Encoding.Unicode.GetString(((byte[][])outputArguments[2])[i], 16, 128).Trim('\0');
                        resultList[i].Offset = System.BitConverter.ToInt32(((byte[][])outputArguments[2])[i], 144);
                        resultList[i].ParentId = System.BitConverter.ToUInt64(((byte[][])outputArguments[2])[i], 148);
                    }
                    

                    return new KsReturn<UserVariable[]>((KsError)(int)outputArguments[0], resultList);
                },
                (ksErr) => new KsReturn<UserVariable[]>(ksErr)
            );
        }

        #region Helpers
        /// <summary>
        /// Sends id, offset and parent id, and calls getValue on the byte array in slot 1 only when
        /// slot 0 is errNoError. A decoder therefore never runs on the reply of a failed read.
        /// </summary>
        private KsReturn<T> ReadVariable<T>(UInt64 id, int offset, UInt64 parentId, Func<byte[], T> getValue)
        {
            return LockExecute("ReadVariable",
                (prefix) => GetNodeId(prefix),
                () =>
                {
                    return new Object[] { id, offset, parentId};
                },
                (outputArguments) =>
                {
                    if ((int)outputArguments[0] != (int)KsError.errNoError)
                    {
                        return new KsReturn<T>((KsError)(int)outputArguments[0]);
                    }

                    // The decoded value and the code from slot 0 go into one KsReturn, so callers
                    // get the value only together with a success code.
                    return new KsReturn<T>((KsError)(int)outputArguments[0], getValue((byte[])outputArguments[1]));
                },
                (ksErr) => new KsReturn<T>(ksErr)
            );
        }
        #endregion

        #region IApi Interface - Typed ReadVariable Functions
        public KsReturn<byte[]> ReadRawVariable(UserVariable Variable)
        {
            // Variable is dereferenced before any call, so it must not be null. The identity
            // decoder returns the received array itself.
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, (b) => b);
        }
        public KsReturn<bool> ReadBoolVariable(UserVariable Variable)
        {
            // Any nonzero first byte reads as true, so 0x02 gives true. An empty array throws
            // IndexOutOfRangeException inside the decoder.
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, (b) => b[0] != 0);
        }
        public KsReturn<byte> ReadByteVariable(UserVariable Variable)
        {
            // Returns the first byte unchanged, and any further bytes are ignored.
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, (b) => b[0]);
        }
        public KsReturn<sbyte> ReadSIntVariable(UserVariable Variable)
        {
            // This reads the first byte and reinterprets it as sbyte. The buffer therefore needs
            // at least 1 byte. For example, byte FF becomes -1.
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, (b) => unchecked((sbyte)b[0]));
        }
        public KsReturn<UInt16> ReadWordVariable(UserVariable Variable)
        {
            // Needs at least two bytes. On a little-endian host, bytes 34 12 give 0x1234.
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, (b) => BitConverter.ToUInt16(b, 0));
        }
        public KsReturn<Int16> ReadIntVariable(UserVariable Variable)
        {
            // The same two-byte decode but signed: on a little-endian host, bytes FF FF give -1
            // and 00 80 give -32768.
            return ReadVariable(Variable.Id, Variable.Offset, Variable.ParentId, (b) => BitConverter.ToInt16(b, 0));
        }
        #endregion
        #endregion
    }
}
