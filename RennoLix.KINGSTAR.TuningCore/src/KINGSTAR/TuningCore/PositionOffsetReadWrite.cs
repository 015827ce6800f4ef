/*
 * Saves, loads and compares per-axis actual-position offsets using a comma-separated file with one
 * line per axis. The entries come from every axis flagged to save and restore its offset. Each
 * entry holds the slave identity, the unit-conversion settings and the offset, read from the live
 * module when it is in OP and from the stored config otherwise. Loading checks every file entry
 * against the project's axes before changing anything, then stores and applies the offsets and
 * clears axes the file does not list. The file-versus-project check builds the same entries and
 * uses the same matching rules, but returns false instead of throwing.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class PositionOffsetReadWrite : IPositionOffsetReadWrite
    {
        private readonly IModules _modules;
        private readonly IPositionOffsetCalculator _positionOffsetCalculator;
        /// <summary>
        /// Absolute tolerance for comparing doubles (numerator, denominator, offset): 1.0000005
        /// matches 1.0, but 1.000002 does not.
        /// </summary>
        private const double TOLERANCE = 0.000001;
        
        public PositionOffsetReadWrite(IModules modules, IPositionOffsetCalculator positionOffsetCalculator)
        {
            _modules = modules;
            _positionOffsetCalculator = positionOffsetCalculator;
        }

        /// <summary>
        /// Entries are collected before the offline check, so a flagged axis in a state other than
        /// OP or offline throws before anything else is examined. The file is written last, and an
        /// existing file is overwritten.
        /// </summary>
        public void SavePositionOffsetData(string filePath)
        {
            var axes = _modules.Axes;
            var offsetDataList = GetOffsetDataList(axes);

            foreach (var axisCamp in axes)
            {
                // Every axis is checked, not only flagged ones, so a single offline, non-simulated
                // axis with a negative configured slave id blocks the whole save.
                if (axisCamp.Module.SlaveState == EthercatState.ecatOffline && !axisCamp.ModuleConfig.Simulation.ConfigValue 
                    && axisCamp.ModuleConfig.SlaveId.ConfigValue < 0)
                {
                    throw new InvalidOperationException(KsLanguage.LAN.AXES_NEED_ETHERCAT_CONNECTION_INFO);
                }
            }

            foreach (var offsetData in offsetDataList)
            {
                // First always finds a match, because each entry's index was taken from an axis in
                // this same captured collection.
                var axis = axes.First(a => a.Index == offsetData.AxisIndex);
                if (axis.Module.IsOp)
                {
                    // Only OP axes need this copy, because an offline axis's entry already came
                    // from this same config value.
                    axis.AxisConfig.ActualPositionOffsetForRestore.ConfigValue = offsetData.AxisPositionOffset;
                }
            }

            var fileContent = PositionOffsetDataSerializer.GenerateFileContent(offsetDataList);
            File.WriteAllText(filePath, fileContent);
        }

        /// <summary>
        /// Axes without the save-and-restore flag are skipped, so the list is empty when no axis is
        /// flagged. Offsets from OP axes are computed live, while offsets from other axes are the
        /// stored values.
        /// </summary>
        private List<PositionOffsetData> GetOffsetDataList(IEnumerable<AxisCamp> axes)
        {
            var offsetDataList = new List<PositionOffsetData>();
            foreach (var axis in axes)
            {
                if (axis.AxisConfig.SaveAndRestoreActualPositionOffset.ConfigValue)
                {
                    // Any EtherCAT state other than OP or offline is rejected, because neither the
                    // live nor the config path applies there.
                    if (axis.Module.SlaveState != EthercatState.ecatOP && axis.Module.SlaveState != EthercatState.ecatOffline)
                    {
                        throw new InvalidOperationException(KsLanguage.LAN.POSITION_OFFSET_AXIS_STATE_REQUIREMENT);
                    }

                    var offsetData = new PositionOffsetData
                    {
                        AxisIndex = axis.Index 
                    };
                    if (axis.Module.IsOp)
                    {
                        offsetData.SlaveSts = new SlaveStatus(axis.Module);
                        offsetData.UnitConversion = new UnitConversionParameters
                        {
                            Numerator = axis.AxisConfig.Unit.Numerator.ActualValue,
                            Denominator = axis.AxisConfig.Unit.Denominator.ActualValue,
                            Reverse = axis.AxisConfig.Unit.Invert.ActualValue ? 1 : 0,
                            Enabled = axis.AxisConfig.UnitConversion.ActualValue
                        };
                        // The offset is computed by the calculator from the live actual position
                        // together with the unit-conversion values just read.
                        offsetData.AxisPositionOffset = _positionOffsetCalculator.GetPositionOffset(axis.Index, axis.Axis.ControlStatus.ActualPosition, offsetData.UnitConversion);
                    }
                    else
                    {
                        offsetData.SlaveSts = new SlaveStatus(axis.AxisConfig);
                        offsetData.UnitConversion = new UnitConversionParameters
                        {
                            Numerator = axis.AxisConfig.Unit.Numerator.ConfigValue,
                            Denominator = axis.AxisConfig.Unit.Denominator.ConfigValue,
                            Reverse = axis.AxisConfig.Unit.Invert.ConfigValue ? 1 : 0,
                            Enabled = axis.AxisConfig.UnitConversion.ConfigValue
                        };
                        // Offline axes cannot report a position, so the previously stored offset
                        // is reused unchanged.
                        offsetData.AxisPositionOffset = axis.AxisConfig.ActualPositionOffsetForRestore.ConfigValue;
                    }
                    offsetDataList.Add(offsetData);
                }
            }
            return offsetDataList;
        }

        /// <summary>
        /// The first pass only validates and the second only applies, so any bad entry throws
        /// before any axis config is touched. A final pass clears every axis the file does not
        /// list.
        /// </summary>
        public void LoadPositionOffsetData(string filePath)
        {
            // Unlike the two check methods, which treat a missing file as false or empty, this
            // method throws.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(KsLanguage.LAN.FILE_NOT_EXIST);
            }

            var offsetDataList = ParseFile(filePath);

            foreach (var data in offsetDataList)
            {
                // A file entry whose axis index does not exist in the project aborts the load.
                var matchingAxis = _modules.Axes.FirstOrDefault(a => a.Index == data.AxisIndex) 
                    ?? throw new InvalidOperationException(String.Format(KsLanguage.LAN.AXIS_WITH_INDEX_NOT_FOUND_IN_PROJECT, data.AxisIndex));
                
                if (matchingAxis.Module.SlaveState != EthercatState.ecatOP && matchingAxis.Module.SlaveState != EthercatState.ecatOffline)
                {
                    throw new InvalidOperationException(KsLanguage.LAN.POSITION_OFFSET_AXIS_STATE_REQUIREMENT);
                }

                // Identity is read the same way as when saving: from the module in OP, from the
                // config otherwise.
                var currentSlaveStatus = matchingAxis.Module.IsOp ? new SlaveStatus(matchingAxis.Module) : new SlaveStatus(matchingAxis.AxisConfig);
                if (!MatchSlaveStatus(data.SlaveSts, currentSlaveStatus))
                {
                    throw new InvalidOperationException(String.Format(KsLanguage.LAN.HARDWARE_OR_CONNECTION_MISMATCH_FOR_AXIS_0, data.AxisIndex));
                }

                // Built the same way as in GetOffsetDataList, so a file saved in one axis state
                // can be compared field for field with the current settings.
                var currentUnitParams = new UnitConversionParameters
                {
                    Numerator = matchingAxis.Module.IsOp ? matchingAxis.AxisConfig.Unit.Numerator.ActualValue : matchingAxis.AxisConfig.Unit.Numerator.ConfigValue,
                    Denominator = matchingAxis.Module.IsOp ? matchingAxis.AxisConfig.Unit.Denominator.ActualValue : matchingAxis.AxisConfig.Unit.Denominator.ConfigValue,
                    Reverse = (matchingAxis.Module.IsOp ? matchingAxis.AxisConfig.Unit.Invert.ActualValue : matchingAxis.AxisConfig.Unit.Invert.ConfigValue) ? 1 : 0,
                    Enabled = matchingAxis.Module.IsOp ? matchingAxis.AxisConfig.UnitConversion.ActualValue : matchingAxis.AxisConfig.UnitConversion.ConfigValue
                };
                if (!MatchUnitConversionSettings(data.UnitConversion, currentUnitParams))
                {
                    throw new InvalidOperationException(String.Format(KsLanguage.LAN.UNIT_CONVERSION_MISMATCH_FOR_AXIS_0, data.AxisIndex));
                }
            }

            // Every entry already passed validation, so each axis here is known, in OP or offline,
            // and matching.
            foreach (var data in offsetDataList)
            {
                var matchingAxis = _modules.Axes.FirstOrDefault(a => a.Index == data.AxisIndex);
                if (matchingAxis != null)
                {
                    // Always update the config values, whatever the axis state
                    matchingAxis.AxisConfig.SaveAndRestoreActualPositionOffset.ConfigValue = true;
                    matchingAxis.AxisConfig.ActualPositionOffsetForRestore.ConfigValue = data.AxisPositionOffset;

                    // Apply to running axis if OP state
                    if (matchingAxis.Module.IsOp)
                    {
                        matchingAxis.Axis.SetPositionOffset(data.AxisPositionOffset, true);
                    }
                }
            }
            
            // After the load, the set of flagged axes equals the set listed in the file. A file
            // with no valid lines clears the flag and zeroes the offset on every axis.
            foreach(var axis in _modules.Axes)
            {
                if (!offsetDataList.Any(d => d.AxisIndex == axis.Index))
                {
                    axis.AxisConfig.SaveAndRestoreActualPositionOffset.ConfigValue = false;
                    axis.AxisConfig.ActualPositionOffsetForRestore.ConfigValue = 0;
                }
            }
        }

        /// <summary>
        /// Any exception from parsing or collecting is turned into false. This includes the state
        /// requirement thrown by GetOffsetDataList, so a flagged axis in a transitional state reads
        /// as a mismatch.
        /// </summary>
        public bool CheckFileOffsetsMatchProjectOffsets(string filePath)
        {
            if (!File.Exists(filePath)) return false;

            try
            {
                var loadedOffsets = ParseFile(filePath);
                var currentOffsets = GetOffsetDataList(_modules.Axes);

                // Two flagged axes against three file lines fails here, before any entries are
                // compared.
                if (loadedOffsets.Count != currentOffsets.Count) return false;

                foreach (var loadedData in loadedOffsets)
                {
                    var currentData = currentOffsets.FirstOrDefault(d => d.AxisIndex == loadedData.AxisIndex);
                    if (currentData == null) return false;
                    
                    if (!MatchSlaveStatus(loadedData.SlaveSts, currentData.SlaveSts)) return false;
                    if (!MatchUnitConversionSettings(loadedData.UnitConversion, currentData.UnitConversion)) return false;
                    if (Math.Abs(loadedData.AxisPositionOffset - currentData.AxisPositionOffset) > TOLERANCE) return false;
                }
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A missing file counts as empty. Only a zero-byte length counts; a file of blank lines is
        /// not empty, even though ParseFile would return no entries from it.
        /// </summary>
        public bool CheckIfOffsetsFileEmpty(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return true;
            }

            var fileInfo = new FileInfo(filePath);
            return fileInfo.Length == 0;
        }

        /// <summary>
        /// Blank lines and lines with fewer than 16 comma-separated fields are skipped silently.
        /// Fields beyond the sixteenth are ignored. A qualifying line that fails to parse throws a
        /// FormatException containing the line text.
        /// </summary>
        private List<PositionOffsetData> ParseFile(string filePath)
        {
            var offsetList = new List<PositionOffsetData>();
            var lines = File.ReadAllLines(filePath);

            foreach (var line in lines)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;

                var parts = line.Split(',');
                if (parts.Length < 16) continue;

                try
                {
                    // Field order: 0 name, 1–4 hex identity, 5–6 decimal slave and slot ids, 7–9
                    // hex addresses, 10 axis index, 11–12 invariant-culture numerator and
                    // denominator, 13 reverse, 14 enabled (nonzero means true), 15 offset.
                    var data = new PositionOffsetData
                    {
                        SlaveSts = new SlaveStatus
                        {
                            Name = parts[0].Trim(),
                            VendorId = ParseHex(parts[1]),
                            ProductCode = ParseHex(parts[2]),
                            RevisionNumber = ParseHex(parts[3]),
                            SerialNumber = ParseHex(parts[4]),
                            SlaveId = int.Parse(parts[5]),
                            SlotId = int.Parse(parts[6]),
                            PhysAddress = ParseHex(parts[7]),
                            AliasAddress = ParseHex(parts[8]),
                            ExplicitId = ParseHex(parts[9])
                        },
                        AxisIndex = int.Parse(parts[10]),
                        UnitConversion = new UnitConversionParameters
                        {
                            Numerator = double.Parse(parts[11], CultureInfo.InvariantCulture),
                            Denominator = double.Parse(parts[12], CultureInfo.InvariantCulture),
                            Reverse = int.Parse(parts[13]),
                            Enabled = int.Parse(parts[14]) != 0
                        },
                        AxisPositionOffset = double.Parse(parts[15], CultureInfo.InvariantCulture)
                    };
                    offsetList.Add(data);
                }
                catch (Exception ex)
                {
                    throw new FormatException($"Failed to parse line: {line}", ex);
                }
            }
            return offsetList;
        }

        /// <summary>
        /// The name is not compared. The other nine identity fields must all be exactly equal.
        /// </summary>
        private bool MatchSlaveStatus(SlaveStatus loaded, SlaveStatus current)
        {
            if (loaded.VendorId != current.VendorId) return false;
            if (loaded.ProductCode != current.ProductCode) return false;
            if (loaded.RevisionNumber != current.RevisionNumber) return false;
            if (loaded.SerialNumber != current.SerialNumber) return false;
            if (loaded.SlaveId != current.SlaveId) return false;
            if (loaded.SlotId != current.SlotId) return false;
            if (loaded.PhysAddress != current.PhysAddress) return false;
            if (loaded.AliasAddress != current.AliasAddress) return false;
            if (loaded.ExplicitId != current.ExplicitId) return false;
            return true;
        }

        /// <summary>
        /// HexNumber parsing does not accept a prefix, so an optional 0x or 0X is stripped first: "
        /// 0x1A " becomes "1A", which is 26. A value above uint.MaxValue throws.
        /// </summary>
        private uint ParseHex(string hexString)
        {
            hexString = hexString.Trim();
            if (hexString.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hexString = hexString.Substring(2);
            }
            return uint.Parse(hexString, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        private bool MatchUnitConversionSettings(UnitConversionParameters loaded, UnitConversionParameters current)
        {
            if (loaded.Enabled != current.Enabled) return false;
            if (!loaded.Enabled && !current.Enabled) return true;

            if (Math.Abs(loaded.Numerator - current.Numerator) > TOLERANCE) return false;
            if (Math.Abs(loaded.Denominator - current.Denominator) > TOLERANCE) return false;
            if (loaded.Reverse != current.Reverse) return false;

            return true;
        }
    }
}
