/*
 * Builds input and output variables for an I/O module from its PDO entries, and sets the module's
 * lengths from them. Tx entries become input variables and Rx entries become output variables.
 * Each entry advances a running bit offset whether or not it yields a variable. Tx fields of 2 to
 * 15 bits are first split into single-bit entries, and every variable gets a free name prefixed
 * with the module's custom name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning
{
    public static class PdoLoader
    {
        public static void LoadPdoVariables(PdoEntries pdoEntries, IIoModel io, IIoConfig ioConfig, ISlaves slaves)
        {
            if (!slaves.GetIoConfigs().Contains(ioConfig))
                throw new ArgumentException("io should be included in slaves");

            var bitOffset = 0;
            // The offset counts bits across all entries, skipped ones included, so later variables
            // keep their place. For example, Tx entries A (16 bits), B (3 bits) and C (8 bits) put
            // A at byte 0, B_1 to B_3 at bits 16 to 18, and C at bit 19, which is stored as byte
            // 2.
            foreach (var entry in getExpandedEntries(pdoEntries.TxPdoEntries))
            {
                var newIoInputVar = createIoVar(entry, ioConfig, bitOffset, slaves,
                    () => new InputVar(io, ioConfig, slaves));
                if (null != newIoInputVar)
                {
                    ioConfig.InputVariables.Add(newIoInputVar);
                }
                bitOffset += entry.BitLen;
            }

            bitOffset = 0;
            foreach (var entry in pdoEntries.RxPdoEntries)
            {
                var newIoOutputVar = createIoVar(entry, ioConfig, bitOffset, slaves,
                    () => new OutputVar(io, ioConfig, slaves));
                if (null != newIoOutputVar)
                {
                    ioConfig.OutputVariables.Add(newIoOutputVar);
                }
                bitOffset += entry.BitLen;
            }
        }

        private static IEnumerable<ESIParser.PdoTypeEntry> getExpandedEntries(IEnumerable<ESIParser.PdoTypeEntry> entries)
        {
            foreach (var entry in entries)
            {
                // Fields of 1 bit, or of 16 bits and more, pass through unchanged. An unnamed
                // field's parts stay unnamed and are later skipped, yet they still count toward
                // the offset.
                if (entry.BitLen > 1 && entry.BitLen < 16)
                {
                    for (int i = 0; i < entry.BitLen; i++)
                    {
                        yield return new ESIParser.PdoTypeEntry
                        {
                            BitLen = 1,
                            DataType = new ESIParser.PdoTypeEntryDataType { DataType = EsiBaseType.BIT1.ToString() },
                            Name = string.IsNullOrEmpty(entry.Name) ? entry.Name : string.Format("{0}_{1}", entry.Name, i + 1)
                        };
                    }
                }
                else
                {
                    yield return entry;
                }
            }
        }

        private static T createIoVar<T>(ESIParser.PdoTypeEntry entry, IIoConfig ioConfig, int bitOffset, ISlaves slaves, Func<T> variableCreater)
            where T: IInputOutputVarBase
        {
            if (string.IsNullOrEmpty(entry.Name) || entry.DataType == null)
                return default(T);

            var ioDataType = EsiBaseTypeHelper.ConvertToIoDataType(entry.DataType.DataType);
            if (!ioDataType.HasValue)
                return default(T);

            // The factory runs only after the entry passes both checks, so a skipped entry creates
            // no variable object.
            var variable = variableCreater();

            // Only BIT1 has bit aligned offset.
            variable.Offset = ioDataType.Value == IoDataType.BIT1 ? bitOffset : bitOffset / 8;
            variable.Name = getVariableName(entry.Name, ioConfig.CustomName.ConfigValue, variable.Offset, slaves.GetAllVarNames());
            variable.Type = ioDataType.Value;

            return variable;
        }

        private static string getVariableName(string entryName, string moduleName, int offset, IEnumerable<string> allNames)
        {
            var entryNameReplaced = VarNameHelper.ToValidCSharpVariableName(entryName);

            string suffix = "";
            int numTest = 0;
            const int maxTest = 1000;
            // Tries the plain name first, then the suffixes _1 to _999; if all 1000 candidates are
            // rejected, a name derived from a new GUID is used.
            while (numTest < maxTest)
            {
                var name = string.Format("{0}_{1}{2}", moduleName, entryNameReplaced, suffix);
                if (VarNameValidator.ValidateNewNameForVariable(name, null, allNames).IsValid)
                {
                    return name;
                }

                numTest++;
                suffix = "_" + numTest;
            }

            return VarNameHelper.ToValidCSharpVariableName(Guid.NewGuid().ToString());
        }

        public static void SetIoLengthByPdo(IModuleConfig config, PdoEntries pdoEntries)
        {
            // The lengths are the raw bit totals of the unexpanded entries, with no rounding to
            // bytes.
            config.InputLength.ConfigValue = (uint)pdoEntries.TxPdoEntries.Sum(d => d.BitLen);
            config.OutputLength.ConfigValue = (uint)pdoEntries.RxPdoEntries.Sum(d => d.BitLen);
        }
    }
}
