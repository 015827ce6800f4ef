/*
 * Mirrors IO modules into the PLC project: each module gets a global IO_REF variable and an HMI
 * tree caption, and each module's digital input and output variable lists are rebuilt from the
 * global PLC variables. The rebuild first empties every module's lists before refilling them.
 * Variables that match no module are therefore not restored.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class IoHelper
    {
        public static void AddIoGlobalVar(IIoConfig io, IGlobalVariableAdder globalVariableAdder)
        {
            globalVariableAdder.AddGlobalVariable(
                io.CustomName.ConfigValue, "IO_REF", "",
                RennoToConst.IO_GROUP,
                new PlcArrayInfo(),
                GetIoVarInitValue(io.Index.ConfigValue),
                PlcVarAttribute.None,
                KsLanguage.LAN.AUTO_GEN_VAR_DO_NOT_MODIFY);
        }

        public static string GetIoVarInitValue(int index)
        {
            // For example, index 4 gives "(Module_Id := 4)".
            return $"({RennoToConst.Module_Id} := {index})";
        }

        public static void SetTreeNodeCaption(IIoConfig io, IModules modules, AlFramework alframework)
        {
            // Uses the same 0-based to 1-based shift as for axes; a module missing from the list
            // is reported and keeps its caption.
            int axisIndex = modules.GetListIndexOf(io);
            if (axisIndex < 0)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            string axisElementPath = ElementPath.GetIoPath(axisIndex + 1);

            alframework.HMISetCaption(ElementDef.tree1, axisElementPath, io.CustomName.ConfigValue);
        }

        public static void RecreateIoVars_ByGlobalPlcVars(ICustomGlobalVariableGetter customGlobalVariableGetter, 
            IGlobalVariableGetter globalVariableGetter, IModules modules, IIoVarFactory ioVarFactory)
        {
            foreach (IoVarManager ioVarManager in modules.IoModules.Select(a => a.IoVarManager))
            {
                ioVarManager.DiVariables.Clear();
                ioVarManager.DoVariables.Clear();
            }

            foreach (string varName in customGlobalVariableGetter.GetIoVariableNames())
            {
                PlcVar plcVar = globalVariableGetter.GetGlobalVariable(varName);
                // Variables whose data block yields no IO type are skipped.
                IoType? ioType = IoVar.GetIoType(plcVar.DataBlock);

                if (ioType.HasValue)
                   createIoVariable(plcVar, ioType.Value, modules, ioVarFactory);
            }
        }

        private static void createIoVariable(IPlcVar plcVar, IoType ioType, IModules modules, IIoVarFactory ioVarFactory)
        {
            // Module indices above 200 are skipped without creating a variable.
            int etherCatIndex = IoVar.GetModuleEtherCatIndex(plcVar.DataBlock);
            if (etherCatIndex > 200)
                return;

            // SingleOrDefault throws if two modules share this index, and no match drops the
            // variable; inputs are sized by the module's InputLength, outputs by OutputLength.
            IoCamp associatedIo = modules.IoModules.SingleOrDefault(a => a.Index == etherCatIndex);
            if (associatedIo == null)
                return;

            // ReSharper disable once PossibleNullReferenceException
            IoVar ioVar = ioVarFactory.CreateIoVar(plcVar, ((ioType == IoType.Input)
                ? associatedIo.IoConfig.InputLength.ConfigValue : associatedIo.IoConfig.OutputLength.ConfigValue));

            ((ioType == IoType.Input) ? associatedIo.IoVarManager.DiVariables : associatedIo.IoVarManager.DoVariables).Add(ioVar);
        }
    }
}
