/*
 * PLC variable that can set its data block and refresh the global variables, and that reports its
 * total element count.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class PlcVar : PlcVar<object>, IPlcVar
    {
        public PlcVar(object comObj) : base(comObj) { }

        public void SetDatablockAndRefresh(AlFramework alframework, string datablock)
        {
            DataBlock = datablock;
            alframework.RefreshGlobalVariables();
        }

        /// <summary>
        /// The product of all dimensions, so Dims [2, 3, 4] gives 24. It is null when there are no
        /// dimensions.
        /// </summary>
        public int? ArraySize
        {
            get
            {
                if (Dims.Length == 0) return null;
                int size = Dims[0];
                for (int i = 1; i < Dims.Length; i++)
                    size *= Dims[i];
                return size;
            }
        }
    }
}
