/*
 * Registers an axis with the PLC project as a global AXIS_REF variable whose init value carries
 * the axis index, and sets the caption of the axis node in the HMI tree.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class AxisHelper
    {
        public static void AddAxisGlobalVar(IAxisConfig axis, IGlobalVariableAdder globalVariableAdder)
        {
            globalVariableAdder.AddGlobalVariable(
                axis.CustomName.ConfigValue, "AXIS_REF", "", RennoToConst.AXIS_GROUP,
                new PlcArrayInfo(),
                GetAxisVarInitValue(axis.Index.ConfigValue),
                PlcVarAttribute.None,
                LAN.AUTO_GEN_VAR_DO_NOT_MODIFY);
        }

        /// <summary>
        /// Builds the init text for an axis variable; for example, index 2 gives "(Axis_Id := 2)".
        /// </summary>
        public static string GetAxisVarInitValue(int index)
        {
            return $"({RennoToConst.Axis_Id} := {index})";
        }

        public static void SetTreeNodeCaption(IAxisConfig axis, IModules modules, IHmiElementManager hmiElementManager)
        {
            int axisIndex = modules.GetListIndexOf(axis);
            if (axisIndex < 0)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            // The module list is 0-based and tree nodes are 1-based, so list index 0 maps to node
            // [1]; a -1 (not found) has already been reported and returned above.
            string axisElementPath = ElementPath.GetAxisPath(axisIndex + 1);

            hmiElementManager.HMISetCaption(ElementDef.tree1, axisElementPath, axis.CustomName.ConfigValue);
        }
    }
}
