/*
 * PlcVar is PlcVar<object> made concrete over a communication object, adding a DataBlock setter
 * and a flattened array element count.
 */
namespace KsTuning.RennoTo {
    using KScope.ComAl.Communication;

    /// <summary>
    /// Non-generic container for PlcVar access.
    /// </summary>
    public class PlcVar : PlcVar<object>, IPlcVar {
        public PlcVar(object comObj) : base(comObj) {
        }

        public void SetDatablock(AlFramework alframework, string datablock) {
            DataBlock = datablock;
        }

        /// <summary>
        /// The refresh runs only after DataBlock has been assigned.
        /// </summary>
        public void SetDatablockAndRefresh(AlFramework alframework, string datablock) {
            SetDatablock(alframework, datablock);
            alframework.RefreshGlobalVariables();
        }

        /// <summary>
        /// Multiplies all Dims lengths, so Dims {3, 4} gives 12; an empty Dims gives null.
        /// </summary>
        public int? ArraySize {
            get {
                if (Dims.Length == 0)
                    return null;
                int acc = Dims[0];
                for (int i = 1; i < Dims.Length; i++)
                    acc *= Dims[i];
                return acc;
            }
        }


    }
}
