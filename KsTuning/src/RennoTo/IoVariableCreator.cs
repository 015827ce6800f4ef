/*
 * Lays out one IEC type back to back across a module's input or output bit length and creates a
 * named global variable plus an IoVar for each slot. CreateIoVariables runs the layout up to 100
 * times. After each failure it deletes that attempt's globals, removes their entries from
 * DiVariables or DoVariables, and retries with a postfix ("_0", then "_1", and so on).
 * RefreshGlobalVariables runs once at the end, after success or before rethrowing the final
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.TuningCore;
using log4net;

namespace KsTuning.RennoTo
{
    public class IoVariableCreator
    {
        /// <summary>
        /// Holds one planned variable. All slots are computed before any global variable is
        /// created, so the bounds check never leaves a partial set.
        /// </summary>
        private class VarCreationInfo
        {
            public VarCreationInfo(int offset, IEC_Type varType, string dataBlock, string bitRange)
            {
                this.Offset = offset;
                this.VarType = varType;
                this.DataBlock = dataBlock;
                this.BitRange = bitRange;
            }

            public int Offset { get; }
            public IEC_Type VarType { get; }
            public string DataBlock { get; }
            public string BitRange { get; }
        }

        // customName must not contain "_input" or "_output"
        public static void CreateIoVariables(IGlobalVariableManager globalVariableManager,
            IEC_Type? inputType, IEC_Type? outputType,
            uint inputLengthInBit, uint outputLengthInBit,
            string customName, int ethercatIndex, 
            IoVarManager ioVarManager, IoType ioType, IIoVarFactory ioVarFactory)
        {
            string postFix = "";
            int retry = 0;
            while (retry < 100)
            {
                // The list is fresh for each attempt, so rollback touches only the variables this
                // attempt created.
                List<PlcVar> variablesCreated = new List<PlcVar>();
                try
                {
                    createIoVariablesCore(globalVariableManager,
                        inputType, outputType,
                        inputLengthInBit, outputLengthInBit,
                        customName, ethercatIndex,
                        ioVarManager, postFix,
                        variablesCreated, ioType, ioVarFactory);
                    break; // Vars creation success
                }
                catch (Exception)
                {
                    var ioVars = ioType == IoType.Input ? ioVarManager.DiVariables : ioVarManager.DoVariables;
                    foreach (var item in variablesCreated)
                    {
                        globalVariableManager.DeleteGlobalObject(item.Name);
                        ioVars.Remove(ioVars.FirstOrDefault(a => a.VarName == item.Name));
                    }

                    // Attempts run with retry 0 through 99, so the hundredth failure, using
                    // postfix "_98", is rethrown.
                    if (retry >= 99)
                    {
                        globalVariableManager.RefreshGlobalVariables();
                        throw;
                    }

                    // Add postfix to name to avoid name related error
                    postFix = "_" + retry++;
                    continue;
                }
            }

            // Refresh runs once, after success.
            globalVariableManager.RefreshGlobalVariables();
        }

        private static void createIoVariablesCore(IGlobalVariableManager globalVariableManager,
            IEC_Type? inputType, IEC_Type? outputType,
            uint inputLengthInBit, uint outputLengthInBit,
            string customName, int ethercatIndex,
            IoVarManager ioVarManager, string postFix,
            List<PlcVar> variablesCreated, IoType ioType, IIoVarFactory ioVarFactory)
        {
            // .Value throws if the type for the chosen direction is null.
            IEC_Type iecType = (ioType == IoType.Input) ? inputType.Value : outputType.Value;
            // Exactly one counter is set, both starting at 0: BOOL advances byteAddress, and every
            // other type advances bitAddress.
            int? bitAddress = iecType != IEC_Type.BOOL ? 0 : (int?)null;
            int? byteAddress = iecType != IEC_Type.BOOL ? null : (int?)0;
            uint IoLengthInBit = (ioType == IoType.Input) ? inputLengthInBit : outputLengthInBit;
            string ioStr = (ioType == IoType.Input) ? "input" : "output";

            List<VarCreationInfo> varCreationInfos = new List<VarCreationInfo>();
            while (true)
            {
                // Check boundary exceeded
                var bitRange = IoVar.GetBitRange(iecType.ToString(), null, bitAddress, byteAddress);
                var bitRangeData = bitRange.Value;
                // The first slot whose range End is not below IoLengthInBit is excluded, and the
                // layout stops there.
                if (bitRangeData.End >= IoLengthInBit)
                {
                    break;
                }

                // Offset is the counter value for this slot, which later forms the name suffix.
                varCreationInfos.Add(new VarCreationInfo(
                    iecType == IEC_Type.BOOL ? byteAddress.Value : bitAddress.Value,
                    iecType,
                    IoVar.GetDataBlock(ethercatIndex, bitAddress, byteAddress, ioType),
                    bitRange.ToString()));

                // Update IEC address for next io var
                if (iecType == IEC_Type.BOOL)
                {
                    byteAddress = byteAddress + 1;
                }
                else
                {
                    // Non-BOOL counters step by the type's byte size, so a size of 2 gives offsets
                    // 0, 2, 4, and so on. .Value throws if no size is known.
                    int byteSize = IEC_Type_Helper.GetByteSize(iecType).Value;
                    bitAddress = bitAddress + byteSize;
                }
            }

            // A module too short for even one variable gets none.
            if (varCreationInfos.Count == 0)
            {
                return;
            }

            // Offsets are zero-padded to the widest offset so names sort in order. For example,
            // offsets 0 to 12 give "_00" to "_12".
            int offsetMaxLength = varCreationInfos.Max(a => a.Offset).ToString().Length;

            foreach (var varCreationInfo in varCreationInfos)
            {
                // For example, customName "Motor", an input module, postFix "_0", offset 4 and a
                // widest offset of 12 give "Motor_input_0_04".
                string name = $"{customName}_{ioStr}{postFix}_{varCreationInfo.Offset.ToString().PadLeft(offsetMaxLength, '0')}";
                var ioGlobalVar = globalVariableManager.AddGlobalVariable(
                    name,
                    varCreationInfo.VarType,
                    varCreationInfo.DataBlock,
                    "IO_Variables",
                    new PlcArrayInfo(), "", PlcVarAttribute.None, ""
                );
                // The variable is recorded before CreateIoVar and AssignIoVar run, so a failure in
                // either still rolls back this global.
                variablesCreated.Add(ioGlobalVar);
                ioVarManager.AssignIoVar(
                    ioVarFactory.CreateIoVar(ioGlobalVar, varCreationInfo.BitRange), ioType);
            }
        }
    }
}
