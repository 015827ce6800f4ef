/*
 * Reads the initial values of a COM-backed PLC array variable into a typed list, keeping its own
 * dynamic reference alongside the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning.RennoTo
{
    public class PlcArrayVar<T> : PlcVar
    {

        private dynamic _comObj;

        public PlcArrayVar(dynamic comObj) : base(comObj)
        {
            this._comObj = comObj;
        }



        public IList<T> GetInitValuesCopy()
        {
            if (typeof(T) == typeof(bool))
            {
             // Cast<T> only unboxes, so bool elements are converted one by one with
             // Convert.ToBoolean. The resulting List<bool> is an IList<T> here.
             return ((object[])_comObj.InitValue).Select(d => (Convert.ToBoolean(d))).ToList() as IList<T>;
            }
                return ((object[])_comObj.InitValue).Cast<T>().ToList();
            
        }

    }
}
