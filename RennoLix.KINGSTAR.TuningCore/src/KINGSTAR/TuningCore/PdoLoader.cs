/*
 * Turns a module's PDO entry lists into IO variables on its IO config, with Tx entries becoming
 * inputs and Rx entries becoming outputs. Entries are first normalized: bit arrays and entries of
 * unsupported length are split into equal pieces, and entries of a supported length get a data
 * type from their length if they have none. Each normalized entry then becomes a variable unless
 * it is padding or its type has no compatible IO type. Offsets come from a running bit count over
 * the normalized list. Names are built from the module name and entry name and made unique through
 * the validator. SetIoLengthByPdo separately stores the total input and output bit lengths.
 */
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class PdoLoader
    {
        /// <summary>
        /// Only entries of these lengths stay whole (unless they are bit arrays); any other length
        /// is split into smaller entries.
        /// </summary>
        private static readonly HashSet<int> SupportedBitLengths = new HashSet<int>
        {
            1, 8, 16, 24, 32, 64
        };

        /// <summary>
        /// Used in place of an entry name that is null or empty, both for split pieces and for
        /// variable names.
        /// </summary>
        private const string DEFAULT_ENTRY_NANE = "variable";

        public static void LoadPdoVariables(
            PdoEntries pdoEntries,
            IIoModel io,
            IModuleIoConfig ioConfig,
            IGlobalVariableNameChecker globalVariableNameChecker,
            IVariableNameValidator variableNameValidator,
            IKMessageBoxService messageBoxService)
        {
            // Precondition: the module's custom name must already be registered, otherwise nothing
            // is added and an ArgumentException is thrown.
            if (!globalVariableNameChecker.IsNameUsed(ioConfig.CustomName.ConfigValue))
            {
                throw new ArgumentException("io should be added in slaves");
            }

            // Counted in bits over the normalized entries; it advances for padding and for entries
            // skipped for lack of a compatible type too, so later variables keep their place in
            // the process image.
            var bitOffset = 0;
            foreach (var entry in SplitEntriesIfIsArrayOrLengthNotSupported(pdoEntries.TxPdoEntries))
            {
                var varInput = createIoVar(
                    entry,
                    ioConfig,
                    bitOffset,
                    variableNameValidator,
                    () => new InputVar(io, ioConfig, variableNameValidator, messageBoxService));
                if (varInput != null)
                {
                    ioConfig.InputVariables.Add(varInput);
                }
                bitOffset += entry.BitLen;
            }

            // Outputs form their own image, so their offsets restart at bit 0.
            bitOffset = 0;
            foreach (var entry in SplitEntriesIfIsArrayOrLengthNotSupported(pdoEntries.RxPdoEntries))
            {
                var varOutput = createIoVar(
                    entry,
                    ioConfig,
                    bitOffset,
                    variableNameValidator,
                    () => new OutputVar(io, ioConfig, variableNameValidator, messageBoxService));
                if (varOutput != null)
                {
                    ioConfig.OutputVariables.Add(varOutput);
                }
                bitOffset += entry.BitLen;
            }
        }

        private static List<EntryInfo> SplitEntriesIfIsArrayOrLengthNotSupported(IEnumerable<EntryInfo> entries)
        {
            var results = new List<EntryInfo>();

            foreach (var entry in entries)
            {
                // Examples: a 16-bit BITARR16 becomes 16 BOOL entries; 48 bits fails the 64 and 32
                // tests and becomes two UINT24 entries; 96 bits becomes three UDINT; 12 bits
                // becomes twelve BOOL; 33 bits falls through to 33 BOOL.
                if (!SupportedBitLengths.Contains(entry.BitLen) || IsBitArray(entry.DataType))
                {
                    //flatten, split into smaller variables
                    if (entry.BitLen <= 32)
                    {
                        results.AddRange(SplitToMultipleEntries(entry, EsiBaseType.BOOL, 1));
                    }
                    else if (entry.BitLen % 64 == 0) //64-bit primitive type
                    {
                        results.AddRange(SplitToMultipleEntries(entry, EsiBaseType.ULINT, 64));
                    }
                    else if (entry.BitLen % 32 == 0) //32-bit primitive type
                    {
                        results.AddRange(SplitToMultipleEntries(entry, EsiBaseType.UDINT, 32));
                    }
                    else if (entry.BitLen % 24 == 0) //24-bit primitive type
                    {
                        results.AddRange(SplitToMultipleEntries(entry, EsiBaseType.UINT24, 24));
                    }
                    else if (entry.BitLen % 16 == 0) //16-bit primitive type
                    {
                        results.AddRange(SplitToMultipleEntries(entry, EsiBaseType.UINT, 16));
                    }
                    else if (entry.BitLen % 8 == 0) //8-bit primitive type
                    {
                        results.AddRange(SplitToMultipleEntries(entry, EsiBaseType.USINT, 8));
                    }
                    else //non-predefined
                    {
                        results.AddRange(SplitToMultipleEntries(entry, EsiBaseType.BOOL, 1));
                    }
                }
                else
                {
                    // A data type already present is kept; only a missing one is derived from the
                    // length.
                    if (string.IsNullOrEmpty(entry.DataType))
                    {
                        SetDataTypeIfBitLengthSupported(entry);
                    }
                    results.Add(entry);
                }
            }

            return results;
        }

        private static List<EntryInfo> SplitToMultipleEntries(
            EntryInfo entry,
            EsiBaseType dataType,
            int targetBitLength)
        {
            var results = new List<EntryInfo>();
            // Every branch that calls this picks a target that divides BitLen exactly, so no bits
            // are lost; a 0-bit entry yields no pieces and disappears.
            var numberOfEntries = entry.BitLen / targetBitLength;

            for (int index = 0; index < numberOfEntries; index++)
            {
                // Pieces are numbered from 1, for example a 16-bit bit array named Status gives
                // Status_1 to Status_16, and each piece keeps the padding flag so split padding is
                // still skipped.
                var entryName = string.IsNullOrEmpty(entry.Name) ? DEFAULT_ENTRY_NANE : entry.Name;
                results.Add(new EntryInfo(
                    $"{entryName}_{index + 1}",
                    targetBitLength,
                    dataType.ToString(),
                    entry.IsPadding));
            }

            return results;
        }

        /// <summary>
        /// Lengths outside the six cases leave DataType untouched; the caller only reaches here
        /// with a supported length.
        /// </summary>
        private static void SetDataTypeIfBitLengthSupported(EntryInfo entry)
        {
            switch (entry.BitLen)
            {
                case 1:
                    entry.DataType = EsiBaseType.BOOL.ToString();
                    break;
                case 8:
                    entry.DataType = EsiBaseType.USINT.ToString();
                    break;
                case 16:
                    entry.DataType = EsiBaseType.UINT.ToString();
                    break;
                case 24:
                    entry.DataType = EsiBaseType.UINT24.ToString();
                    break;
                case 32:
                    entry.DataType = EsiBaseType.UDINT.ToString();
                    break;
                case 64:
                    entry.DataType = EsiBaseType.ULINT.ToString();
                    break;
            }
        }

        private static bool IsBitArray(string dataType)
        {
            // Exact, case-sensitive comparison against the three bit-array type names.
            return dataType == "BITARR8" || dataType == "BITARR16" || dataType == "BITARR32";
        }

        private static T createIoVar<T>(
            EntryInfo entry,
            IModuleIoConfig ioConfig,
            int bitOffset,
            IVariableNameValidator variableNameValidator,
            Func<T> variableCreator)
            where T : IInputOutputVarBase
        {
            // Padding gets no variable (default, i.e. null for reference types), and the caller
            // skips adding it.
            if (entry.IsPadding)
            {
                return default(T);
            }

            // Data types with no IO equivalent are also skipped rather than failing.
            var compatibleIoType = EsiBaseTypeHelper.GetCompatibleIoDataType(entry.DataType);
            if (!compatibleIoType.HasValue)
            {
                return default(T);
            }

            var variable = variableCreator();

            // Boolean variables are addressed in bits, all others in bytes, for example bitOffset
            // 24 gives byte offset 3.
            var Offset = compatibleIoType.Value == IoDataType.Boolean ? bitOffset : bitOffset / 8;
            variable.Offset = Offset;
            var entryName = string.IsNullOrEmpty(entry.Name) ? DEFAULT_ENTRY_NANE : entry.Name;
            variable.Name = getVariableName(entryName, ioConfig.CustomName.ConfigValue, variableNameValidator);
            variable.Type = compatibleIoType.Value;

            return variable;
        }

        private static string getVariableName(string entryName, string moduleName, IVariableNameValidator variableNameValidator)
        {
            // Only the entry name is sanitized; the module name is joined as it is.
            var validEntryName = VarNameHelper.ToValidCSharpVariableName(entryName);

            var suffix = "";
            var maxCount = 1000;
            var count = 0;

            // Tries Module_Entry, then Module_Entry_1 up to Module_Entry_999, returning the first
            // name the validator accepts; if all 1000 are taken, a sanitized GUID is used instead.
            while (count < maxCount)
            {
                var newName = moduleName + "_" + validEntryName + suffix;

                if (variableNameValidator.ValidateNewName(newName, null).IsValid)
                {
                    return newName;
                }

                //incremental suffix
                count++;
                suffix = "_" + count;
            }

            //highly unlikely (every guess was used)
            return VarNameHelper.ToValidCSharpVariableName(Guid.NewGuid().ToString());
        }

        public static void SetIoLengthByPdo(IModuleConfig config, PdoEntries pdoEntries)
        {
            // Sums raw entry bit lengths, including padding and before any splitting, so the
            // stored lengths are in bits.
            config.InputLength.SetConfigAndInput((uint)pdoEntries.TxPdoEntries.Sum(a => a.BitLen));
            config.OutputLength.SetConfigAndInput((uint)pdoEntries.RxPdoEntries.Sum(a => a.BitLen));
        }
    }
}
