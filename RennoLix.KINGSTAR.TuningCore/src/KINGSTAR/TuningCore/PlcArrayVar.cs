/*
 * Typed array PLC variable that returns its initial values as a new list, turning each element
 * into a bool for bool arrays.
 */
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class PlcArrayVar<T> : PlcVar
    {
        private readonly dynamic _comObj;

        public PlcArrayVar(object comObj) : base(comObj)
        {
            _comObj = comObj;
        }

        public IList<T> GetInitValuesCopy()
        {
            // Bool elements are converted one by one rather than cast.
            if (typeof(T) == typeof(bool))
                return (IList<T>)(object)((object[])_comObj.InitValue).Select(a => System.Convert.ToBoolean(a)).ToList();
            return ((object[])_comObj.InitValue).Cast<T>().ToList();
        }
    }
}
