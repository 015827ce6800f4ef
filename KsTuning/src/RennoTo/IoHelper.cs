/*
 * Registers an IO module as an IO_REF global PLC variable in the GalvoDor group and captions its
 * tree node, in the same way as AxisHelper does for axes. RecreateIoVars_ByGlobalPlcVars rebuilds
 * every module's DI and DO lists from the global PLC variables. It clears all the lists, reads
 * each IO variable's data block to get its direction and module EtherCAT index, and adds it to the
 * module with that index. Variables whose data block yields no direction, whose index is above 200
 * or that match no module are left out.
 */
using System;
using System.Linq;
using KsLanguage;

namespace KsTuning.RennoTo
{
    public static class IoHelper
    {
        public static void CreateGlobalVarAndSetTreeNodeCaption(IIoConfig io, ISlaves slaves, AlFramework alframework, bool refreshGlobalVars)
        {
            alframework.AddGlobalVariable(
                io.CustomName.ConfigValue,
                "IO_REF",
                "",
                "GalvoDor",
                0,
                GetIoVarInitValue(io.Index.ConfigValue),
                PlcVarAttribute.None,
                LAN.AUTO_GEN_VAR_DO_NOT_MODIFY
            );

            if (refreshGlobalVars)
            {
                alframework.RefreshGlobalVariables();
            }

            SetTreeNodeCaption(io, slaves, alframework);
        }

        public static string GetIoVarInitValue(int index)
        {
            // For index 5 this yields "(Module_Id := 5)".
            return string.Format("({0} := {1})", "Module_Id", index);
        }

        public static void SetTreeNodeCaption(IIoConfig io, ISlaves slaves, AlFramework alframework)
        {
            // get array index
            int i = slaves.GetListIndexOf(io);

            // invalid index, don't do anything
            if (i < 0)
            {
                RennoLix.KINGSTAR.AppCore.KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            // plus one to match plc array, since plc array start from 1
            string nodePath = ElementPath.GetIoPath(i + 1);
            alframework.HMISetCaption(ElementDef.tree1, nodePath, io.CustomName.ConfigValue);
        }		
		
		public static void RecreateIoVars_ByGlobalPlcVars(AlFramework alframework, ISlaves slaves)
		{
            // Clearing first means variables no longer among the globals drop out of the lists.
            foreach (var varMan in slaves.GalvoDor.Select(d => d.IoVarManager))
            {
                varMan.DiVariables.Clear();
                varMan.DoVariables.Clear();
            }
			
			var ioVarNames = alframework.GetIoVariableNames();
			
			foreach (var name in ioVarNames)
			{
				var var = alframework.GetGlobalVariable(name);
				// A data block that gives no IO type is skipped.
				var ioType = IoVar.GetIoType(var.DataBlock);
				
				if (ioType.HasValue)
				{
					createIoVariable(var, ioType.Value, slaves);
				}
			}
		}
		
		private static void createIoVariable(IPlcVar plcVar, IoType ioType, ISlaves slaves)
		{
			int index = IoVar.GetModuleEtherCatIndex(plcVar.DataBlock);
			
			// Variables whose index is above 200 are dropped without creating an IoVar.
			if (index > 200)
			{
				return;
			}
			
			// SingleOrDefault throws if two modules share this index; with no match the variable
			// has no owner and is skipped.
			var ioCamp = slaves.GalvoDor.SingleOrDefault(d => d.Index == index);
			
			if (null == ioCamp)
			{
				return;
			}
			
			// Inputs take the module's configured input length, outputs its output length.
			var ioVar = new IoVar(plcVar,
			                      ioType == IoType.Input
			                      ? ioCamp.IoConfig.InputLength.ConfigValue
			                      : ioCamp.IoConfig.OutputLength.ConfigValue);
			
			if (ioType == IoType.Input)
			{
				ioCamp.IoVarManager.DiVariables.Add(ioVar);
			}
			
			else
			{
				ioCamp.IoVarManager.DoVariables.Add(ioVar);
			}
		}
	}
}
