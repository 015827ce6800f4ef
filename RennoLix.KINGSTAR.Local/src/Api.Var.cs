using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.IO;
using System.Linq;
using System.Text;

// ReSharper disable LoopCanBeConvertedToQuery
namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api
    {
        /// <summary>
        /// Reads the group table the subsystem leaves in the shared parameter block: a 4-byte group
        /// count, then for each group an 8-byte id followed by 64 4-byte channel entries.
        /// </summary>
        RennoLix.KINGSTAR.Base.Api.KsReturn<System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<ulong, int[]>>> IApiInternal.GetGroupsConfiguration()
        {
            var offset = new MemoryOffset();
            return LockExecute(KsFunctions.fctGetGroupsConfiguration,

                //Ram
                () =>
                {
                },

                //Ksys
                () =>
                {
                    // The cursor starts at offset zero and each GetParam call advances it, so the
                    // reads must stay in this exact order.
                    var ngroups = BitConverter.ToInt32(GetParam(offset, 4), 0);
                    var result = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ulong, int[]>>();
                    // A count of zero or less yields an empty list rather than an error.
                    for (var gindex = 0; gindex < ngroups; gindex++)
                    {
                        // Every group carries a fixed 64 channel slots whether or not they are all
                        // used, so one group takes 8 + 64 * 4 = 264 bytes after the count.
                        var channels = new int[64];
                        var groupId = BitConverter.ToUInt64(GetParam(offset, 8), 0);
                        for (var cindex = 0; cindex < 64; cindex++)
                            channels[cindex] = BitConverter.ToInt32(GetParam(offset, 4), 0);
                        result.Add(new System.Collections.Generic.KeyValuePair<ulong, int[]>(groupId, channels));
                    }

                    // Success is reported with code 0 and the list built above.
                    return new KsReturn<System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<ulong, int[]>>>(0, result);
                },

                Err => new KsReturn<System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<ulong, int[]>>>(Err));
        }

        /// <summary>
        /// Shared read path for every typed getter: it checks that the subsystem is running, finds
        /// the backing memory, validates the variable's name slot and then reads 8 raw bytes at the
        /// value offset.
        /// </summary>
        private KsReturn<T> ReadVariable<T>(Stream memory, ulong parentId, int offset, Func<KsError, KsReturn<T>> createError, Func<byte[], T> getValue)
        {
            // Nothing is touched while the subsystem is stopped, because the shared memory may not
            // be valid then.
            if (!SubsystemIsRunningInt(false).Value)
                return createError(KsError.errSubsystemNotRunning);
            // The lock on VarMemories serializes the lookup with the seek and read, since the
            // stream position is shared between callers.
            lock (VarMemories)
            {
                if (memory == null)
                    try
                    {
                        // When the descriptor holds no stream, the memory is looked up by parent
                        // id; First throws when none matches, and the catch turns that into
                        // API_USER_VARIABLE_IS_LOST.
                        memory = VarMemories.First(e => e.Key == parentId).Value;
                    }
                    catch
                    {
                        return createError(KsError.errFailed);
                    }

                // The lookup can also return an entry whose memory is null, which is reported the
                // same way.
                if (memory == null)
                    return createError(KsError.errFailed);
                //проверяем переменную на 0 - типа валидная ли она в памяти
                var buf0 = new byte[2];
                // The name field sits 152 bytes before the value, so for a value offset of 200 the
                // name starts at 48; an offset below 152 cannot belong to a real variable.
                var offset0 = offset - 152; //152 смещение name в юзер переменной
                if (offset0 < 0)
                    return createError(KsError.errFailed);
                memory.Seek(offset0, SeekOrigin.Begin);
                memory.Read(buf0, 0, 2);
                // A first name character of zero marks the slot as not holding a live variable, so
                // the read is refused.
                if (Encoding.Unicode.GetChars(buf0)[0] == 0)
                    return createError(KsError.errFailed);
                // The value is always read as 8 bytes, the size of the widest type; each getter
                // decodes only the prefix it needs.
                var raw = new byte[8];
                memory.Seek(offset, SeekOrigin.Begin);
                memory.Read(raw, 0, 8);
                return new KsReturn<T>(0, getValue(raw));
            }
        }

        /// <summary>
        /// Прочитать произвольные несконвертированные 8 байт из памяти подсистемы.
        /// Использовать в случаях, когда способ конвертирования данных неизвестен или неважен.
        /// </summary>
        public KsReturn<byte[]> ReadRawVariable(UserVariable Variable)
        {
            // Returns the 8 bytes as read, with no conversion.
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<byte[]>(e), e => e);
        }

        /// <summary>
        /// Прочитать значение типа BOOL
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<bool> ReadBoolVariable(UserVariable Variable)
        {
            // Any non-zero first byte counts as true.
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<bool>(e), e => e[0] != 0);
        }

        /// <summary>
        /// Прочитать значение типа BYTE
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<byte> ReadByteVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<byte>(e), e => e[0]);
        }

        /// <summary>
        /// Прочитать значение типа SINT
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<sbyte> ReadSIntVariable(UserVariable Variable)
        {
            // Two bytes are decoded as a char and cast to sbyte, which keeps only the low byte;
            // for example the bytes FF 00 give -1.
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<sbyte>(e), e => (sbyte)BitConverter.ToChar(e, 0));
        }

        /// <summary>
        /// Прочитать значение типа WORD
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<ushort> ReadWordVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<ushort>(e), e => BitConverter.ToUInt16(e, 0));
        }

        /// <summary>
        /// Прочитать значение типа INT
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<short> ReadIntVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<short>(e), e => BitConverter.ToInt16(e, 0));
        }

        /// <summary>
        /// Прочитать значение типа DWORD
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<uint> ReadDWordVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<uint>(e), e => BitConverter.ToUInt32(e, 0));
        }

        /// <summary>
        /// Прочитать значение типа DINT
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<int> ReadDIntVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<int>(e), e =>  BitConverter.ToInt32(e, 0));
        }

        /// <summary>
        /// Прочитать значение типа REAL
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<float> ReadFloatVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<float>(e), e =>  BitConverter.ToSingle(e, 0));
        }

        /// <summary>
        /// Прочитать значение типа LWORD
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<ulong> ReadLWordVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<ulong>(e), e =>  BitConverter.ToUInt64(e, 0));
        }

        /// <summary>
        /// Прочитать значение типа LINT
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<long> ReadLIntVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<long>(e), e =>  BitConverter.ToInt64(e, 0));
        }

        /// <summary>
        /// Прочитать значение типа LREAL
        /// </summary>
        /// <param name="Variable">Описатель переменной пользовательского места, полученый в параметре структуры после создания переменной.</param>
        public KsReturn<double> ReadDoubleVariable(UserVariable Variable)
        {
            return ReadVariable(Variable.Memory, Variable.ParentId, Variable.Offset,
                e => new KsReturn<double>(e), e => BitConverter.ToDouble(e, 0));
        }

        /// <summary>
        /// Shared write path that mirrors ReadVariable's checks, then writes the whole value array
        /// at the value offset.
        /// </summary>
        private KsError WriteVariable(Stream memory, ulong parentId, int offset, byte[] value)
        {
            if (!SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            lock (VarMemories)
            {
                if (memory == null)
                    try
                    {
                        memory = VarMemories.First(e => e.Key == parentId).Value;
                    }
                    catch
                    {
                        return KsError.errFailed;
                    }

                if (memory == null)
                    return KsError.errFailed;
                //проверяем переменную на 0 - типа валидная ли она в памяти
                var buf0 = new byte[2];
                // Same 152-byte name check as the read path, so a write never lands on a slot
                // whose name is empty.
                var offset0 = offset - 152; //152 смещение name в юзер переменной
                if (offset0 < 0)
                    return KsError.errFailed;
                memory.Seek(offset0, SeekOrigin.Begin);
                memory.Read(buf0, 0, 2);
                if (Encoding.Unicode.GetChars(buf0)[0] == 0)
                    return KsError.errFailed;
                memory.Seek(offset, SeekOrigin.Begin);
                // The byte count written follows value.Length, so each overload decides how wide
                // the write is.
                memory.Write(value, 0, value.Length);
                return KsError.errNoError;
            }
        }

        /// <summary>
        /// Записать произвольный массив байт в память подсистемы.
        /// Использовать в случаях, когда способ конвертирования данных неизвестен или неважен.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, byte[] Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,Value);
        }

        /// <summary>
        /// Записать значения типа BOOL в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, bool Value)
        {
            // A bool is written as a 4-byte int, 1 or 0; the reader only tests the first byte.
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value ? 1 : 0));
        }
        /// <summary>
        /// Записать значения типа BYTE в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, byte Value)
        {
            // A byte is widened to short, so two bytes are written.
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }
        /// <summary>
        /// Записать значения типа SINT в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, sbyte Value)
        {
            // A sbyte is sign-extended to short, so -1 becomes FF FF; this pairs with the 2-byte
            // char decode in ReadSIntVariable.
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }


        /// <summary>
        /// Записать значения типа WORD в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, ushort Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }

        /// <summary>
        /// Записать значения типа INT в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, short Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }

        /// <summary>
        /// Записать значения типа DWORD в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, uint Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }

        /// <summary>
        /// Записать значения типа DINT в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, int Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }

        /// <summary>
        /// Записать значения типа FLOAT в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, float Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }

        /// <summary>
        /// Записать значения типа LWORD в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, ulong Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }

        /// <summary>
        /// Записать значения типа LINT в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, long Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }

        /// <summary>
        /// Записать значения типа LREAL в память подсистемы.
        /// </summary>
        public KsError WriteVariable(UserVariable Variable, double Value)
        {
            return WriteVariable(Variable.Memory,Variable.ParentId,Variable.Offset,BitConverter.GetBytes(Value));
        }
    }
}
