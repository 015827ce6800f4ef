/*
 * Registers an axis as an AXIS_REF global PLC variable in the Axes group, named by its custom
 * name, and writes that name onto the axis's tree node. CreateGlobalVarAndSetTreeNodeCaption adds
 * the variable, refreshes the globals if asked, then sets the caption; SetTreeNodeCaption can also
 * be called on its own after a rename.
 */
using KsLanguage;

namespace KsTuning.RennoTo
{
    public static class AxisHelper
    {
        public static void CreateGlobalVarAndSetTreeNodeCaption(IAxisConfig axis, ISlaves slaves, AlFramework alframework, bool refreshGlobalVars)
        {
            alframework.AddGlobalVariable(
                axis.CustomName.ConfigValue,
                "AXIS_REF",
                "",
                "Axes",
                0,
                GetAxisVarInitValue(axis.Index.ConfigValue),
                PlcVarAttribute.None,
                LAN.AUTO_GEN_VAR_DO_NOT_MODIFY
            );

            // Passing false leaves the refresh to the caller, for example after adding several
            // variables.
            if (refreshGlobalVars)
            {
                alframework.RefreshGlobalVariables();
            }

            SetTreeNodeCaption(axis, slaves, alframework);
        }

        public static string GetAxisVarInitValue(int index)
        {
            // For index 3 this yields "(Axis_Id := 3)", the initial value given to the variable.
            return string.Format("({0} := {1})", "Axis_Id", index);
        }

        public static void SetTreeNodeCaption(IAxisConfig axis, ISlaves slaves, AlFramework alframework)
        {
            // get array index
            int i = slaves.GetListIndexOf(axis);

            // invalid index, don't do anything
            if (i < 0)
            {
                // Reached only when the axis is not in the slave list; the caption is then left
                // unchanged.
                RennoLix.KINGSTAR.AppCore.KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            // plus one to match plc array, since plc array start from 1
            string nodePath = ElementPath.GetAxisPath(i + 1);
            alframework.HMISetCaption(ElementDef.tree1, nodePath, axis.CustomName.ConfigValue);
        }
    }
}
