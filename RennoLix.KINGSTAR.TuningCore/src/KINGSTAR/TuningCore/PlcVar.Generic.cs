/*
 * Wraps a late-bound COM object that describes a PLC variable. Every property and call forwards to
 * that object through dynamic dispatch, so member names resolve only at run time. Getters turn the
 * returned COM values into typed results, and T sets the type of the initial value.
 */
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class PlcVar<T>
    {
        private readonly dynamic _comObj;

        public PlcVar(object comObj)
        {
            _comObj = comObj;
        }
        
        public string Name
        {
            get => _comObj.Name;
            set => _comObj.Name = value;
        }

        public string Description
        {
            get => _comObj.Description;
            set => _comObj.Description = value;
        }

        public string Type
        {
            get => _comObj.Type;
            set => _comObj.Type = value;
        }

        public IEC_Type? GetIecType()
        {
            // Yields null instead of throwing when the Type text names no IEC_Type member.
            if (!Enum.TryParse(Type, out IEC_Type result))
                return null;
            return result;
        }
        
        /// <summary>
        /// A null, empty or "Auto" DataBlock all count as automatic placement.
        /// </summary>
        public bool IsAuto => string.IsNullOrEmpty(DataBlock) || DataBlock == "Auto";
        
        public string DataBlock
        {
            get => _comObj.DataBlock;
            set => _comObj.DataBlock = value;
        }

        public PlcVarAttribute Attribute => (PlcVarAttribute)Convert.ToInt32(_comObj.Attribute);

        /// <summary>
        /// Dims arrive as an object array, and each element is unboxed to int, which throws if an
        /// element is not a boxed int.
        /// </summary>
        public int[] Dims => ((object[])_comObj.Dims).Select(a => (int)a).ToArray();

        public string Group => _comObj.Group;

        /// <summary>
        /// For bool? the raw value goes through Convert.ToBoolean, so "true" or 1 becomes true; any
        /// other T is a direct cast of the COM value.
        /// </summary>
        public T InitValue => typeof(T) == typeof(bool?)
            ? (T)(object)Convert.ToBoolean(_comObj.InitValue)
            : (T)_comObj.InitValue;
        
        public void SetInitValue(string initValue)
        {
            _comObj.InitValue = initValue;
        }
        
        public int NumBits => _comObj.NumBits;

        public bool IsDataBlock => _comObj.IsDataBlock;

        public bool VarIO => _comObj.VarIO;
        
        public uint Address => _comObj.Address;
        
        public bool AllocateOnDataBlock(string dataBlockName) => _comObj.AllocateOnDataBlock(dataBlockName);

        public object ReadValue() => _comObj.ReadValue();

        public bool WriteValue(object value) => _comObj.WriteValue(value);
    }
}
