/*
 * Converts axis configuration between the structured-text source object "KsAxes" and the project's
 * axis modules, in both directions. On load, ReadKsAxes clears the axes and parses each
 * "AxisConfigN.Property:=value" assignment into a private AxisInfo for subscript N. It attaches
 * the EtherCAT index from each ksConfigureAxis call, then creates one offline axis per AxisInfo,
 * copies the values into that axis's config and adds a tree node. On save, WriteKsAxes walks the
 * current axes in list order, ensures a KS_AXIS_CONF global variable per axis and emits the same
 * assignment lines, ending each axis with a ksConfigureAxis call, so its output is the layout
 * ReadKsAxes reads. The _axes dictionary carries the parsed data from the parsing step to the
 * creation step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Read and write share the property names, except for a few constants and derived values that
    /// writeAxis emits but readAxes has no case for; those are rebuilt on every save instead of
    /// being loaded.
    /// </summary>
    public class AxisScript : IAxisScript
    {
        /// <summary>
        /// Framework access for the KsAxes object source, the global variables and the HMI tree;
        /// both public entry points finish by pushing their result through it.
        /// </summary>
        private readonly AlFramework _alframework;
        private readonly IModules _modules;
        /// <summary>
        /// Creates the offline axes during ReadKsAxes; _modulesResetter empties the axis set first,
        /// so a reload does not add to the previous axes.
        /// </summary>
        private readonly IModulesAdder _modulesAdder;
        private readonly IModulesResetter _modulesResetter;
        /// <summary>
        /// Supplies the cycle time that writeAxis turns into each axis's InterpolationTime.
        /// </summary>
        private readonly ISubsystemConfig _subsystemConfig;

        /// <summary>
        /// Parsed data from the latest ReadKsAxes, keyed by the N of AxisConfigN. It stays null
        /// until a read finds a non-empty source. WriteKsAxes does not use it and works from
        /// _modules.Axes instead.
        /// </summary>
        private Dictionary<int, AxisInfo> _axes;

        /// <summary>
        /// Only stores the collaborators; no parsing or framework calls happen until ReadKsAxes or
        /// WriteKsAxes runs.
        /// </summary>
        public AxisScript(AlFramework alframework, IModules modules, IModulesAdder modulesAdder, IModulesResetter modulesResetter, ISubsystemConfig subsystemConfig)
        {
            this._alframework = alframework;
            this._modules = modules;
            this._modulesAdder = modulesAdder;
            this._modulesResetter = modulesResetter;
            this._subsystemConfig = subsystemConfig;
        }

        /// <summary>
        /// Replaces the current axes with the ones described in the KsAxes source. The whole source
        /// is parsed before any axis is created, so the property lines and the ksConfigureAxis line
        /// for one subscript are merged first. A malformed number, a ksConfigureAxis line for an
        /// unseen subscript, or a name without '.' throws out of this method after ClearAxes has
        /// already run, which leaves fewer or no axes.
        /// </summary>
        public void ReadKsAxes(Version projectVersion)
        {
            // Clearing comes before the empty-source check, so a project with no KsAxes text ends
            // with no axes rather than keeping the old ones.
            _modulesResetter.ClearAxes();

            // Null and empty sources are treated alike and stop the load here.
            string source = _alframework.GetObjectSource("KsAxes");
            if (string.IsNullOrEmpty(source))
            {
                return;
            }

            // Sources from projects older than 4.0 are first rewritten into the v4 layout. For
            // example, project version 3.5 takes this path, while 4.0 and later are parsed as they
            // are.
            if (projectVersion < new Version(4, 0))
            {
                source = StVersionConversion.KsAxesFromV3toV4(source);
            }

            // A new dictionary for each read, so subscripts from an earlier load cannot mix into
            // this one.
            _axes = new Dictionary<int, AxisInfo>();
            // Splitting on LF alone keeps empty entries and leaves any trailing CR of CRLF text to
            // the line parser.
            string[] lines = source.Split(new[] { "\n" }, StringSplitOptions.None);
            foreach (string line in lines)
            {
                string varName, varValue;
                // Lines that GetVariableNameAndValueFromLine rejects are skipped without error.
                if (StHelper.GetVariableNameAndValueFromLine(line, out varName, out varValue))
                {
                    // Any name starting with ksReturn is kept away from readAxes, which needs an
                    // AxisConfigN prefix. Only the exact ksReturn:=ksConfigureAxis(...) form
                    // contributes data.
                    if (varName.StartsWith("ksReturn"))
                    {
                        //ksReturn:=ksConfigureAxis(4,ADR(AxisConfig0));
                        // --> The initial numeric items represent EtherCat indexes.
                        if (varName == "ksReturn" && varValue.StartsWith("ksConfigureAxis"))
                        {
                            // For ksConfigureAxis(4,ADR(AxisConfig12)) the first parameter holds 4
                            // and the second the ADR expression. Keeping only the digits of the
                            // second gives "12", so axis 12 gets EtherCAT index 4.
                            List<string> parameters = StHelper.GetParameters("ksConfigureAxis", varValue);
                            // Int32.Parse throws FormatException if the first argument is not a
                            // plain integer.
                            int etherCatIndex = Int32.Parse(parameters[0]);
                            int subscript = Int32.Parse(new string(parameters[1].Where(Char.IsDigit).ToArray()));
                            // The indexer needs a property line for this subscript earlier in the
                            // source, otherwise it throws KeyNotFoundException. writeAxis ensures
                            // this by emitting the call after all properties of its axis. An axis
                            // with no such line keeps EtherCatIndex 0.
                            _axes[subscript].EtherCatIndex = etherCatIndex;
                        }
                        continue;
                    }

                    readAxes(varName, varValue);
                }
            }

            // Axes are created in the dictionary's enumeration order and the subscript itself is
            // not passed on. WriteKsAxes later renumbers them from 0 by list position.
            foreach (AxisInfo axisInfo in _axes.Values)
            {
                // Each axis is added offline in Motion mode, using the identity values from the
                // commented header lines. Fields missing from the source arrive here as 0 or null.
                AxisCamp axis = _modulesAdder.AddOfflineAxis(AxisMode.Motion,
                                                                                            axisInfo.VendorId,
                                                                                            axisInfo.ProductCode,
                                                                                            axisInfo.RevisionNumber,
                                                                                            axisInfo.SerialNumber,
                                                                                            axisInfo.DeviceName,
                                                                                            false,
                                                                                            axisInfo.CustomName);

                // Copies the rest of the parsed values into the new axis's config and its control
                // mode manager.
                configureAxis(axisInfo, axis.AxisConfig, axis.AxisUiControlModeManager);

                // The node is labelled with the custom name as the axis view model holds it after
                // configuration.
                _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_Axis, ElementPath.Axes, axis.AxisVM.CustomName, "");
            }
        }

        /// <summary>
        /// Regenerates the whole KsAxes source from _modules.Axes, so any text outside this format
        /// is lost on save. Axis i is always written as AxisConfig{i}, which closes any gaps in the
        /// subscripts of a loaded source.
        /// </summary>
        public void WriteKsAxes()
        {
            StringBuilder strBuilder = new StringBuilder();
            // The first line is a comment carrying the localized do-not-modify notice.
            strBuilder.Append($"//{LAN.AUTO_GEN_CODE_DO_NOT_MODIFY}\n");
            for (int i = 0; i < _modules.Axes.Count; i++)
            {
                // Ensures the global that the generated ADR(AxisConfig{i}) reference points to. It
                // is created before the text that refers to it.
                addAxisConfigGlobalVariable("AxisConfig" + i);
                writeAxis(strBuilder, _modules.Axes[i].AxisConfig, _modules.Axes[i].AxisUiControlModeManager, i);
            }
            // Deletes only the variable one past the last axis. For example, with 2 axes
            // AxisConfig2 is removed if it exists.
            removeAxisConfigGlobalVariable("AxisConfig" + _modules.Axes.Count);

            // The source is stored only after every axis was written. If writeAxis throws, for
            // example on an unsupported control mode, the previous KsAxes text stays, but
            // variables added earlier in the loop remain.
            _alframework.SetObjectSource("KsAxes", strBuilder.ToString());
            // Runs last, so the refresh sees both the variable changes and the new source.
            _alframework.RefreshGlobalVariables();
        }

        private void addAxisConfigGlobalVariable(string name)
        {
            if (_alframework.GetGlobalVariable(name) == null)
            {
                _alframework.AddGlobalVariable(name, "KS_AXIS_CONF", "", 
                                                    "KINGSTAR_Internal", new PlcArrayInfo(), "", PlcVarAttribute.None, LAN.AUTO_GEN_VAR_DO_NOT_MODIFY);
            }
        }

        /// <summary>
        /// Deletes the named global only if it exists, so a name that was never created is a no-op.
        /// </summary>
        private void removeAxisConfigGlobalVariable(string name)
        {
            if (_alframework.GetGlobalVariable(name) != null)
            {
                _alframework.DeleteGlobalObject(name);
            }
        }

        /// <summary>
        /// Stores one assignment in the AxisInfo for its subscript, creating that entry the first
        /// time the subscript appears. The name is split at its first '.', so "AxisConfig3.Jerk"
        /// gives subscript 3 and detail "Jerk". A name without '.' makes Substring(0, -1) throw
        /// ArgumentOutOfRangeException. A prefix that is not digits after removing "AxisConfig" and
        /// "//" makes Int32.Parse throw FormatException.
        /// </summary>
        private void readAxes(string varName, string varValue)
        {
            string detail = varName.Substring(varName.IndexOf('.') + 1);
            // Removing "//" lets identity lines that writeAxis writes behind a comment prefix,
            // such as "//AxisConfig3.VendorId", resolve to the same subscript 3 as the live
            // assignments, whenever the parsed name still contains that prefix.
            int subscript = Int32.Parse(varName.Substring(0, varName.IndexOf('.')).Replace("AxisConfig", "").Replace("//", ""));
            if (!_axes.ContainsKey(subscript))
            {
                _axes.Add(subscript, new AxisInfo());
            }

            // Unknown details fall through without effect. These include
            // EnableFollowingErrorMonitoring, Jolt, SlaveHomeOffset, SlaveControlLimit,
            // VelocityKJ, TorqueKJ and InterpolationTime, which writeAxis emits but which are
            // fixed or derived again on each save.
            switch (detail)
            {
                case "CustomName":
                    _axes[subscript].CustomName = varValue;
                    break;
                case "DeviceName":
                    _axes[subscript].DeviceName = varValue;
                    break;
                // Integer fields use Convert with the current culture, while the doubles below
                // pass InvariantCulture so decimal points parse the same under any locale. An
                // out-of-range value, such as a negative VendorId, throws OverflowException.
                case "VendorId":
                    _axes[subscript].VendorId = Convert.ToUInt32(varValue);
                    break;
                case "ProductCode":
                    _axes[subscript].ProductCode = Convert.ToUInt32(varValue);
                    break;
                case "RevisionNumber":
                    _axes[subscript].RevisionNumber = Convert.ToUInt32(varValue);
                    break;
                case "SerialNumber":
                    _axes[subscript].SerialNumber = Convert.ToUInt32(varValue);
                    break;
                case "AliasAddress":
                    // AliasAddress is a ushort, so a value above 65535 throws OverflowException.
                    _axes[subscript].AliasAddress = Convert.ToUInt16(varValue);
                    break;
                case "ControlMode":
                    // The raw integer is cast without a range check; configureAxis later maps it
                    // to a simple control mode.
                    _axes[subscript].ControlMode = (KINGSTAR.Base.McControlMode)Convert.ToInt32(varValue);
                    break;
                case "VelocityMaximumOutput":
                    _axes[subscript].VelocityMaximumOutput = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "EnableSoftwareLimitPositive":
                    // Convert.ToBoolean on a string accepts "True" or "False" in any letter case,
                    // so a numeric 0 or 1 throws FormatException.
                    _axes[subscript].EnableSoftwareLimitPositive = Convert.ToBoolean(varValue);
                    break;
                case "EnableSoftwareLimitNegative":
                    _axes[subscript].EnableSoftwareLimitNegative = Convert.ToBoolean(varValue);
                    break;
                case "NegativeLimitSwitchModuleIndex":
                    _axes[subscript].NegativeLimitSwitchModuleIndex = Convert.ToInt32(varValue);
                    break;
                case "NegativeLimitSwitchModuleType":
                    // True means the switch comes from an IO module and false means an axis
                    // module, as configureAxis translates it.
                    _axes[subscript].NegativeLimitSwitchModuleType = Convert.ToBoolean(varValue);
                    break;
                case "NegativeLimitSwitchOffset":
                    _axes[subscript].NegativeLimitSwitchOffset = Convert.ToInt32(varValue);
                    break;
                case "NegativeLimitSwitchInvert":
                    _axes[subscript].NegativeLimitSwitchInvert = Convert.ToBoolean(varValue);
                    break;
                case "EnableNegativeLimitSwitch":
                    _axes[subscript].EnableNegativeLimitSwitch = Convert.ToBoolean(varValue);
                    break;
                case "PositiveLimitSwitchModuleIndex":
                    _axes[subscript].PositiveLimitSwitchModuleIndex = Convert.ToInt32(varValue);
                    break;
                case "PositiveLimitSwitchModuleType":
                    _axes[subscript].PositiveLimitSwitchModuleType = Convert.ToBoolean(varValue);
                    break;
                case "PositiveLimitSwitchOffset":
                    _axes[subscript].PositiveLimitSwitchOffset = Convert.ToInt32(varValue);
                    break;
                case "PositiveLimitSwitchInvert":
                    _axes[subscript].PositiveLimitSwitchInvert = Convert.ToBoolean(varValue);
                    break;
                case "EnablePositiveLimitSwitch":
                    _axes[subscript].EnablePositiveLimitSwitch = Convert.ToBoolean(varValue);
                    break;
                case "HomeSwitchModuleIndex":
                    _axes[subscript].HomeSwitchModuleIndex = Convert.ToInt32(varValue);
                    break;
                case "HomeSwitchModuleType":
                    _axes[subscript].HomeSwitchModuleType = Convert.ToBoolean(varValue);
                    break;
                case "HomeSwitchOffset":
                    // The script name HomeSwitchOffset is stored in HomeSensorOffset; writeAxis
                    // and configureAxis use the same pairing.
                    _axes[subscript].HomeSensorOffset = Convert.ToInt32(varValue);
                    break;
                case "SlaveHomingMode":
                    _axes[subscript].SlaveHomingMode = Convert.ToInt32(varValue);
                    break;
                case "HomeSwitchInvert":
                    _axes[subscript].HomeSwitchInvert = Convert.ToBoolean(varValue);
                    break;
                case "SoftwareLimitPositive":
                    _axes[subscript].SoftwareLimitPositive = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "SoftwareLimitNegative":
                    _axes[subscript].SoftwareLimitNegative = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MaximumVelocity":
                    _axes[subscript].MaximumVelocity = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "Acceleration":
                    _axes[subscript].Acceleration = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "Deceleration":
                    _axes[subscript].Deceleration = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "Jerk":
                    _axes[subscript].Jerk = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueMaximumOutput":
                    _axes[subscript].TorMaximumOutput = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueMinimumOutput":
                    _axes[subscript].TorMinimumOutput = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityMinimumOutput":
                    _axes[subscript].VelocityMinimumOutput = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MaximumFollowingError":
                    _axes[subscript].MaximumFollowingError = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MinimumFollowingError":
                    _axes[subscript].MinimumFollowingError = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "RealUnitConversion":
                    _axes[subscript].RealUnitConversion = Convert.ToBoolean(varValue);
                    break;
                case "CountPerUnitNumerator":
                    _axes[subscript].CountPerUnitNumerator = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "CountPerUnitDenominator":
                    _axes[subscript].CountPerUnitDenominator = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "CountPerUnitReverse":
                    _axes[subscript].CountPerUnitReverse = Convert.ToBoolean(varValue);
                    break;
                case "TorquePolarityReverse":
                    _axes[subscript].TorquePolarityReverse = Convert.ToBoolean(varValue);
                    break;
                case "SecondaryCountPerUnitNumerator":
                    _axes[subscript].SecondaryCountPerUnitNumerator = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "SecondaryCountPerUnitDenominator":
                    _axes[subscript].SecondaryCountPerUnitDenominator = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "SecondaryCountPerUnitReverse":
                    _axes[subscript].SecondaryCountPerUnitReverse = Convert.ToBoolean(varValue);
                    break;
                case "PosToVelRatio":
                    _axes[subscript].PosToVelRatio = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MotionProfileType":
                    // Parsed with int.Parse and cast to McProfileType without a range check.
                    _axes[subscript].MotionProfileType = (KINGSTAR.Base.McProfileType)(int.Parse(varValue));
                    break;
                case "VelocityKP":
                    _axes[subscript].VelocityKP = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityKI":
                    _axes[subscript].VelocityKI = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityKD":
                    _axes[subscript].VelocityKD = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityKAA":
                    _axes[subscript].VelocityKAA = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityKAD":
                    _axes[subscript].VelocityKAD = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityKV":
                    _axes[subscript].VelocityKV = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityReducedGainsDelay":
                    _axes[subscript].VelocityReducedGainsDelay = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityRgFactor":
                    _axes[subscript].VelocityRgFactor = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityKILimitPercent":
                    _axes[subscript].VelocityKILimitPercent = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "FeedbackDelay":
                    _axes[subscript].FeedbackDelay = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelocityKIStoppedOnly":
                    _axes[subscript].VelocityKIStoppedOnly = Convert.ToBoolean(varValue);
                    break;
                case "VelocityKDUseSecondEncoder":
                    _axes[subscript].VelocityKDUseSecondEncoder = Convert.ToBoolean(varValue);
                    break;
                case "TorqueKP":
                    _axes[subscript].TorqueKP = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueKI":
                    _axes[subscript].TorqueKI = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueKD":
                    _axes[subscript].TorqueKD = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueKAA":
                    _axes[subscript].TorqueKAA = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueKAD":
                    _axes[subscript].TorqueKAD = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueKV":
                    _axes[subscript].TorqueKV = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueReducedGainsDelay":
                    _axes[subscript].TorqueReducedGainsDelay = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueRgFactor":
                    _axes[subscript].TorqueRgFactor = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueKILimitPercent":
                    _axes[subscript].TorqueKILimitPercent = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorqueKIStoppedOnly":
                    _axes[subscript].TorqueKIStoppedOnly = Convert.ToBoolean(varValue);
                    break;
                case "TorqueKDUseSecondEncoder":
                    _axes[subscript].TorqueKDUseSecondEncoder = Convert.ToBoolean(varValue);
                    break;
            }
        }

        /// <summary>
        /// Pushes each parsed value into the axis config through SetConfigAndInput, grouped like
        /// the script sections. Jolt is not kept in AxisInfo, so it is set to 0 for every loaded
        /// axis.
        /// </summary>
        private static void configureAxis(AxisInfo axisInfo, IAxisConfig axis, IAxisUiControlModeManager axisUiControlModeMgr)
        {
            axis.MotionProfileJolt.SetConfigAndInput(0d);
            // The index comes from the ksConfigureAxis line, or is 0 if the source had none for
            // this axis.
            axis.Index.SetConfigAndInput(axisInfo.EtherCatIndex);
            axis.CustomName.SetConfigAndInput(axisInfo.CustomName);
            axis.AliasAddress.SetConfigAndInput(axisInfo.AliasAddress);
            // The stored McControlMode is turned back into a simple mode. Because writeAxis saves
            // master-interpolation modes, an axis saved as Position loads again as Position.
            axisUiControlModeMgr.SetSelectedSimpleControlMode(SimpleControlModeHelper.ToSimpleControlMode(axisInfo.ControlMode).Value);

            //Basic
            axis.FeedbackDelay.SetConfigAndInput(axisInfo.FeedbackDelay);

            //Software Limit
            axis.PositiveSoftLimit.SetConfigAndInput(axisInfo.SoftwareLimitPositive);
            axis.NegativeSoftLimit.SetConfigAndInput(axisInfo.SoftwareLimitNegative);
            axis.EnablePositiveSoftLimit.SetConfigAndInput(axisInfo.EnableSoftwareLimitPositive);
            axis.EnableNegativeSoftLimit.SetConfigAndInput(axisInfo.EnableSoftwareLimitNegative);

            //Limit Switch - Negative
            axis.NegativeLimit.BitOffset.SetConfigAndInput(axisInfo.NegativeLimitSwitchOffset);
            axis.NegativeLimit.Invert.SetConfigAndInput(axisInfo.NegativeLimitSwitchInvert);
            axis.NegativeLimit.Enabled.SetConfigAndInput(axisInfo.EnableNegativeLimitSwitch);
            // A module setting counts as present exactly when the index differs from the default.
            // writeAxis omits ModuleType and ModuleIndex when no setting exists, so such axes keep
            // the AxisInfo default index and load again without a module setting.
            axis.NegativeLimit.IsModuleSettingExist.SetConfigAndInput(axisInfo.NegativeLimitSwitchModuleIndex != SwitchConfig.DEFAULT_MODULE_INDEX);
            // true selects ModuleType.IO and false ModuleType.Axis, mirroring the comparison
            // writeAxis uses when saving.
            axis.NegativeLimit.ModuleType.SetConfigAndInput(new ModuleTypeWrapper(axisInfo.NegativeLimitSwitchModuleType ? KINGSTAR.Base.ModuleType.IO : KINGSTAR.Base.ModuleType.Axis));
            axis.NegativeLimit.Index.SetConfigAndInput(axisInfo.NegativeLimitSwitchModuleIndex);

            //Limit Switch - Positive
            axis.PositiveLimit.BitOffset.SetConfigAndInput(axisInfo.PositiveLimitSwitchOffset);
            axis.PositiveLimit.Invert.SetConfigAndInput(axisInfo.PositiveLimitSwitchInvert);
            axis.PositiveLimit.Enabled.SetConfigAndInput(axisInfo.EnablePositiveLimitSwitch);
            // Same presence test and IO/Axis mapping as the negative limit switch.
            axis.PositiveLimit.IsModuleSettingExist.SetConfigAndInput(axisInfo.PositiveLimitSwitchModuleIndex != SwitchConfig.DEFAULT_MODULE_INDEX);
            axis.PositiveLimit.ModuleType.SetConfigAndInput(new ModuleTypeWrapper(axisInfo.PositiveLimitSwitchModuleType ? KINGSTAR.Base.ModuleType.IO : KINGSTAR.Base.ModuleType.Axis));
            axis.PositiveLimit.Index.SetConfigAndInput(axisInfo.PositiveLimitSwitchModuleIndex);

            //Home Switch
            axis.HomeSwitch.BitOffset.SetConfigAndInput(axisInfo.HomeSensorOffset);
            axis.HomeSwitch.Invert.SetConfigAndInput(axisInfo.HomeSwitchInvert);
            // The home switch uses the same rule; unlike the limit switches it has no Enabled
            // value in the script.
            axis.HomeSwitch.IsModuleSettingExist.SetConfigAndInput(axisInfo.HomeSwitchModuleIndex != SwitchConfig.DEFAULT_MODULE_INDEX);
            axis.HomeSwitch.ModuleType.SetConfigAndInput(new ModuleTypeWrapper(axisInfo.HomeSwitchModuleType ? KINGSTAR.Base.ModuleType.IO : KINGSTAR.Base.ModuleType.Axis));
            axis.HomeSwitch.Index.SetConfigAndInput(axisInfo.HomeSwitchModuleIndex);
            axis.SlaveHomingMode.SetConfigAndInput(axisInfo.SlaveHomingMode);

            //Motion Profile
            axis.VelocityPidMaximumOutput.SetConfigAndInput(axisInfo.VelocityMaximumOutput);
            axis.VelocityPidMinimumOutput.SetConfigAndInput(axisInfo.VelocityMinimumOutput);
            axis.TorquePidMaximumOutput.SetConfigAndInput(axisInfo.TorMaximumOutput);
            axis.TorquePidMinimumOutput.SetConfigAndInput(axisInfo.TorMinimumOutput);
            axis.MotionProfileMaximumFollowingError.SetConfigAndInput(axisInfo.MaximumFollowingError);
            axis.MotionProfileMinimumFollowingError.SetConfigAndInput(axisInfo.MinimumFollowingError);
            // The profile type is wrapped before assignment, as the module types are above.
            axis.MotionProfileType.SetConfigAndInput(new MotionProfileTypeWrapper(axisInfo.MotionProfileType));
            axis.MotionProfileMaximumVelocity.SetConfigAndInput(axisInfo.MaximumVelocity);
            axis.MotionProfileAcceleration.SetConfigAndInput(axisInfo.Acceleration);
            axis.MotionProfileDeceleration.SetConfigAndInput(axisInfo.Deceleration);
            axis.MotionProfileJerk.SetConfigAndInput(axisInfo.Jerk);

            //Unit
            axis.UnitConversion.SetConfigAndInput(axisInfo.RealUnitConversion);
            axis.Unit.Numerator.SetConfigAndInput(axisInfo.CountPerUnitNumerator);
            axis.Unit.Denominator.SetConfigAndInput(axisInfo.CountPerUnitDenominator);
            axis.Unit.Invert.SetConfigAndInput(axisInfo.CountPerUnitReverse);
            axis.TorqueReverse.SetConfigAndInput(axisInfo.TorquePolarityReverse);
            axis.SecondEncoder.Numerator.SetConfigAndInput(axisInfo.SecondaryCountPerUnitNumerator);
            axis.SecondEncoder.Denominator.SetConfigAndInput(axisInfo.SecondaryCountPerUnitDenominator);
            axis.SecondEncoder.Invert.SetConfigAndInput(axisInfo.SecondaryCountPerUnitReverse);
            axis.PosToVelRatio.SetConfigAndInput(axisInfo.PosToVelRatio);

            //Velocity Modifier
            axis.VelocityPid.KP.SetConfigAndInput(axisInfo.VelocityKP);
            axis.VelocityPid.KI.SetConfigAndInput(axisInfo.VelocityKI);
            axis.VelocityPid.KD.SetConfigAndInput(axisInfo.VelocityKD);
            axis.VelocityPid.KAA.SetConfigAndInput(axisInfo.VelocityKAA);
            axis.VelocityPid.KAD.SetConfigAndInput(axisInfo.VelocityKAD);
            axis.VelocityPid.KV.SetConfigAndInput(axisInfo.VelocityKV);
            axis.VelocityPid.ReducedGainsDelay.SetConfigAndInput(axisInfo.VelocityReducedGainsDelay);
            axis.VelocityPid.RgFactor.SetConfigAndInput(axisInfo.VelocityRgFactor);
            axis.VelocityPid.KILimitPercent.SetConfigAndInput(axisInfo.VelocityKILimitPercent);
            axis.VelocityPid.KIStoppedOnly.SetConfigAndInput(axisInfo.VelocityKIStoppedOnly);
            axis.VelocityPid.KDUseSecondEncoder.SetConfigAndInput(axisInfo.VelocityKDUseSecondEncoder);

            //Torque Modifier
            axis.TorquePid.KP.SetConfigAndInput(axisInfo.TorqueKP);
            axis.TorquePid.KI.SetConfigAndInput(axisInfo.TorqueKI);
            axis.TorquePid.KD.SetConfigAndInput(axisInfo.TorqueKD);
            axis.TorquePid.KAA.SetConfigAndInput(axisInfo.TorqueKAA);
            axis.TorquePid.KAD.SetConfigAndInput(axisInfo.TorqueKAD);
            axis.TorquePid.KV.SetConfigAndInput(axisInfo.TorqueKV);
            axis.TorquePid.ReducedGainsDelay.SetConfigAndInput(axisInfo.TorqueReducedGainsDelay);
            axis.TorquePid.RgFactor.SetConfigAndInput(axisInfo.TorqueRgFactor);
            axis.TorquePid.KILimitPercent.SetConfigAndInput(axisInfo.TorqueKILimitPercent);
            axis.TorquePid.KIStoppedOnly.SetConfigAndInput(axisInfo.TorqueKIStoppedOnly);
            axis.TorquePid.KDUseSecondEncoder.SetConfigAndInput(axisInfo.TorqueKDUseSecondEncoder);
        }

        /// <summary>
        /// Appends all assignments for one axis as AxisConfig{sequenceNumber} lines, taking values
        /// from ConfigValue. ReadKsAxes depends on the order: property lines come first so the
        /// AxisInfo exists, and the ksConfigureAxis call comes last.
        /// </summary>
        private void writeAxis(StringBuilder sb, IAxisConfig axis, IAxisUiControlModeManager axisUiControlModeManager, int sequenceNumber)
        {
            // Identity fields are written behind "//", so they are comments in the PLC code;
            // readAxes strips that prefix from the subscript when loading.
            sb.Append($"//{getAssignmentCode(sequenceNumber, "CustomName", axis.CustomName.ConfigValue)}");
            sb.Append($"//{getAssignmentCode(sequenceNumber, "DeviceName", axis.Name.ConfigValue)}");
            sb.Append($"//{getAssignmentCode(sequenceNumber, "VendorId", axis.VendorId.ConfigValue)}");
            sb.Append($"//{getAssignmentCode(sequenceNumber, "ProductCode", axis.ProductCode.ConfigValue)}");
            sb.Append($"//{getAssignmentCode(sequenceNumber, "RevisionNumber", axis.RevisionNumber.ConfigValue)}");
            sb.Append($"//{getAssignmentCode(sequenceNumber, "SerialNumber", axis.SerialNumber.ConfigValue)}");
            sb.Append($"//{getAssignmentCode(sequenceNumber, "AliasAddress", axis.AliasAddress.ConfigValue)}");

			// Fixed values written on every save whatever the axis settings; readAxes has no case
			// for them.
			sb.Append(getAssignmentCode(sequenceNumber, "EnableFollowingErrorMonitoring", true));
			sb.Append(getAssignmentCode(sequenceNumber, "Jolt", "0.0"));
			sb.Append(getAssignmentCode(sequenceNumber, "SlaveHomeOffset", "0.0"));
			sb.Append(getAssignmentCode(sequenceNumber, "SlaveControlLimit", false));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKJ", "0.0"));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKJ", "0.0"));

            // InterpolationTime is the subsystem cycle in microseconds cast to uint. It comes from
            // the subsystem at save time, not from the axis.
            uint cycleTime = (uint)CycleTimeHelper.GetCycleTimeInMicroSecond(_subsystemConfig.Cycle.ConfigValue);

            sb.Append(getAssignmentCode(sequenceNumber, "InterpolationTime", cycleTime));
			// The UI's simple mode is saved as the matching master-interpolation mode. Any other
			// simple mode throws NotSupportedException and aborts the save.
			sb.Append(getAssignmentCode(sequenceNumber, "ControlMode", (int)getMasterInterpolationControlMode(axisUiControlModeManager.SelectedSimpleControlModeVal)));

			//Basic
			sb.Append(getAssignmentCode(sequenceNumber, "FeedbackDelay", axis.FeedbackDelay.ConfigValue));

			//Software Limit
			sb.Append(getAssignmentCode(sequenceNumber, "SoftwareLimitPositive", axis.PositiveSoftLimit.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "SoftwareLimitNegative", axis.NegativeSoftLimit.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "EnableSoftwareLimitPositive", axis.EnablePositiveSoftLimit.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "EnableSoftwareLimitNegative", axis.EnableNegativeSoftLimit.ConfigValue));

			//Limit Switch - Negative
			sb.Append(getAssignmentCode(sequenceNumber, "NegativeLimitSwitchOffset", axis.NegativeLimit.BitOffset.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "NegativeLimitSwitchInvert", axis.NegativeLimit.Invert.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "EnableNegativeLimitSwitch", axis.NegativeLimit.Enabled.ConfigValue));

			//Limit Switch - Positive
			sb.Append(getAssignmentCode(sequenceNumber, "PositiveLimitSwitchOffset", axis.PositiveLimit.BitOffset.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "PositiveLimitSwitchInvert", axis.PositiveLimit.Invert.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "EnablePositiveLimitSwitch", axis.PositiveLimit.Enabled.ConfigValue));

			//Home Switch
			sb.Append(getAssignmentCode(sequenceNumber, "HomeSwitchOffset", axis.HomeSwitch.BitOffset.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "HomeSwitchInvert", axis.HomeSwitch.Invert.ConfigValue));

			// Module type and index are written only when a module setting exists. On read, their
			// absence leaves the default index, which configureAxis turns back into no module
			// setting.
			if (axis.NegativeLimit.IsModuleSettingExist.ConfigValue)
			{
				// Saved as a bool: true for IO and false for any other module type.
				sb.Append(getAssignmentCode(sequenceNumber, "NegativeLimitSwitchModuleType", axis.NegativeLimit.ModuleType.ConfigValue.Value == KINGSTAR.Base.ModuleType.IO));
				sb.Append(getAssignmentCode(sequenceNumber, "NegativeLimitSwitchModuleIndex", axis.NegativeLimit.Index.ConfigValue));
			}

			if (axis.PositiveLimit.IsModuleSettingExist.ConfigValue)
			{
				sb.Append(getAssignmentCode(sequenceNumber, "PositiveLimitSwitchModuleType", axis.PositiveLimit.ModuleType.ConfigValue.Value == KINGSTAR.Base.ModuleType.IO));
				sb.Append(getAssignmentCode(sequenceNumber, "PositiveLimitSwitchModuleIndex", axis.PositiveLimit.Index.ConfigValue));
			}

			if (axis.HomeSwitch.IsModuleSettingExist.ConfigValue)
			{
				sb.Append(getAssignmentCode(sequenceNumber, "HomeSwitchModuleType", axis.HomeSwitch.ModuleType.ConfigValue.Value == KINGSTAR.Base.ModuleType.IO));
				sb.Append(getAssignmentCode(sequenceNumber, "HomeSwitchModuleIndex", axis.HomeSwitch.Index.ConfigValue));
			}

			// Written for every axis, unlike the module settings above.
			sb.Append(getAssignmentCode(sequenceNumber, "SlaveHomingMode", axis.SlaveHomingMode.ConfigValue));

			//Motion Profile
			sb.Append(getAssignmentCode(sequenceNumber, "MotionProfileType", (int)axis.MotionProfileType.ConfigValue.Value));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueMaximumOutput", axis.TorquePidMaximumOutput.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueMinimumOutput", axis.TorquePidMinimumOutput.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityMaximumOutput", axis.VelocityPidMaximumOutput.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityMinimumOutput", axis.VelocityPidMinimumOutput.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "MaximumVelocity", axis.MotionProfileMaximumVelocity.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "Acceleration", axis.MotionProfileAcceleration.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "Deceleration", axis.MotionProfileDeceleration.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "Jerk", axis.MotionProfileJerk.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "MaximumFollowingError", axis.MotionProfileMaximumFollowingError.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "MinimumFollowingError", axis.MotionProfileMinimumFollowingError.ConfigValue));

			//Unit
			sb.Append(getAssignmentCode(sequenceNumber, "RealUnitConversion", axis.UnitConversion.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "CountPerUnitNumerator", axis.Unit.Numerator.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "CountPerUnitDenominator", axis.Unit.Denominator.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "CountPerUnitReverse", axis.Unit.Invert.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorquePolarityReverse", axis.TorqueReverse.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "SecondaryCountPerUnitNumerator", axis.SecondEncoder.Numerator.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "SecondaryCountPerUnitDenominator", axis.SecondEncoder.Denominator.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "SecondaryCountPerUnitReverse", axis.SecondEncoder.Invert.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "PosToVelRatio", axis.PosToVelRatio.ConfigValue));

			//Velocity Modifier
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKP", axis.VelocityPid.KP.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKI", axis.VelocityPid.KI.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKD", axis.VelocityPid.KD.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKAA", axis.VelocityPid.KAA.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKAD", axis.VelocityPid.KAD.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKV", axis.VelocityPid.KV.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityReducedGainsDelay", axis.VelocityPid.ReducedGainsDelay.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityRgFactor", axis.VelocityPid.RgFactor.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKILimitPercent", axis.VelocityPid.KILimitPercent.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKIStoppedOnly", axis.VelocityPid.KIStoppedOnly.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "VelocityKDUseSecondEncoder", axis.VelocityPid.KDUseSecondEncoder.ConfigValue));

			//Torque Modifier
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKP", axis.TorquePid.KP.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKI", axis.TorquePid.KI.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKD", axis.TorquePid.KD.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKAA", axis.TorquePid.KAA.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKAD", axis.TorquePid.KAD.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKV", axis.TorquePid.KV.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueReducedGainsDelay", axis.TorquePid.ReducedGainsDelay.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueRgFactor", axis.TorquePid.RgFactor.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKILimitPercent", axis.TorquePid.KILimitPercent.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKIStoppedOnly", axis.TorquePid.KIStoppedOnly.ConfigValue));
			sb.Append(getAssignmentCode(sequenceNumber, "TorqueKDUseSecondEncoder", axis.TorquePid.KDUseSecondEncoder.ConfigValue));

			//Preconfigure axes in plc-program
			sb.Append("//params: EtherCatIndex, axisConfigVarAddr\n");
			// Written last for each axis, so that on reading back, AxisConfig{sequenceNumber}
			// already has an entry before its EtherCAT index is assigned. For example, index 4 on
			// the third axis yields ksConfigureAxis(4,ADR(AxisConfig2)).
			sb.Append(StHelper.GetAssignmentCode("ksReturn", $"ksConfigureAxis({axis.Index.ConfigValue},ADR(AxisConfig{sequenceNumber}))"));
        }

        /// <summary>
        /// Builds one statement. For example, (2, "Jerk", value) gives "AxisConfig2.Jerk:=", then
        /// StHelper's text for the value, then ";" and LF; readAxes later splits that name at the
        /// first '.'.
        /// </summary>
        private string getAssignmentCode(int sequenceNumber, string propertyName, object propertyValue)
        {
            return $"AxisConfig{sequenceNumber}.{propertyName}:={StHelper.GetValueString(propertyValue)};\n";
        }

        /// <summary>
        /// Only the three simple modes map, and the result is what readAxes later reads back as
        /// ControlMode.
        /// </summary>
        private KINGSTAR.Base.McControlMode getMasterInterpolationControlMode(SimpleControlMode simpleMode)
        {
            switch(simpleMode)
            {
                case SimpleControlMode.Position:
                    return KINGSTAR.Base.McControlMode.modeMasterIntPos;
                case SimpleControlMode.Velocity:
                    return KINGSTAR.Base.McControlMode.modeMasterIntVel;
                case SimpleControlMode.Torque:
                    return KINGSTAR.Base.McControlMode.modeMasterIntTor;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Holds one axis's parsed values between parsing and axis creation. Module indexes and bit
        /// offsets start at the SwitchConfig defaults, so a missing line means no module setting;
        /// all other members start at 0, false or null.
        /// </summary>
        private class AxisInfo
        {
            /// <summary>
            /// Filled only from a ksConfigureAxis line, never from an AxisConfig property.
            /// </summary>
            public int EtherCatIndex { get; set; }

            public double SoftwareLimitPositive { get; set; }
            public double SoftwareLimitNegative { get; set; }
            public bool EnableSoftwareLimitPositive { get; set; }
            public bool EnableSoftwareLimitNegative { get; set; }

            public bool NegativeLimitSwitchModuleType { get; set; }
            /// <summary>
            /// Must start at DEFAULT_MODULE_INDEX, because configureAxis compares against it to
            /// decide whether a module setting exists.
            /// </summary>
            public int NegativeLimitSwitchModuleIndex { get; set; } = SwitchConfig.DEFAULT_MODULE_INDEX;
            public int NegativeLimitSwitchOffset { get; set; } = SwitchConfig.DEFAULT_BIT_OFFSET;
            public bool NegativeLimitSwitchInvert { get; set; }
            public bool EnableNegativeLimitSwitch { get; set; }

            public bool PositiveLimitSwitchModuleType { get; set; }
            public int PositiveLimitSwitchModuleIndex { get; set; } = SwitchConfig.DEFAULT_MODULE_INDEX;
            public int PositiveLimitSwitchOffset { get; set; } = SwitchConfig.DEFAULT_BIT_OFFSET;
            public bool PositiveLimitSwitchInvert { get; set; }
            public bool EnablePositiveLimitSwitch { get; set; }

            public bool HomeSwitchModuleType { get; set; }
            public int HomeSwitchModuleIndex { get; set; } = SwitchConfig.DEFAULT_MODULE_INDEX;
            public int HomeSensorOffset { get; set; } = SwitchConfig.DEFAULT_BIT_OFFSET;
            public bool HomeSwitchInvert { get; set; }
            public int SlaveHomingMode { get; set; }

            public KINGSTAR.Base.McProfileType MotionProfileType { get; set; }
            public double VelocityMaximumOutput { get; set; }
            public double VelocityMinimumOutput { get; set; }
            public double TorMaximumOutput { get; set; }
            public double TorMinimumOutput { get; set; }
            public double MaximumVelocity { get; set; }
            public double Acceleration { get; set; }
            public double Deceleration { get; set; }
            public double Jerk { get; set; }
            public double MaximumFollowingError { get; set; }
            public double MinimumFollowingError { get; set; }

            public bool RealUnitConversion { get; set; }
            public double CountPerUnitNumerator { get; set; }
            public double CountPerUnitDenominator { get; set; }
            public bool CountPerUnitReverse { get; set; }
            public bool TorquePolarityReverse { get; set; }
            public double SecondaryCountPerUnitNumerator { get; set; }
            public double SecondaryCountPerUnitDenominator { get; set; }
            public bool SecondaryCountPerUnitReverse { get; set; }
            public double PosToVelRatio { get; set; }

            public string CustomName { get; set; }
            public string DeviceName { get; set; }
            public uint VendorId { get; set; }
            public uint ProductCode { get; set; }
            public uint RevisionNumber { get; set; }
            public uint SerialNumber { get; set; }
            public ushort AliasAddress { get; set; }
            /// <summary>
            /// Raw cast from the script integer; SimpleControlModeHelper converts it in
            /// configureAxis.
            /// </summary>
            public KINGSTAR.Base.McControlMode ControlMode { get; set; }

            public double FeedbackDelay { get; set; }

            public double VelocityKP { get; set; }
            public double VelocityKI { get; set; }
            public double VelocityKILimitPercent { get; set; }
            public double VelocityKD { get; set; }
            public double VelocityKV { get; set; }
            public double VelocityKAA { get; set; }
            public double VelocityKAD { get; set; }
            public double VelKj { get; set; }
            public double VelocityReducedGainsDelay { get; set; }
            public double VelocityRgFactor { get; set; }
            public bool VelocityKIStoppedOnly { get; set; }
            public bool VelocityKDUseSecondEncoder { get; set; }

            public double TorqueKP { get; set; }
            public double TorqueKI { get; set; }
            public double TorqueKILimitPercent { get; set; }
            public double TorqueKD { get; set; }
            public double TorqueKV { get; set; }
            public double TorqueKAA { get; set; }
            public double TorqueKAD { get; set; }
            public double TorKj { get; set; }
            public double TorqueReducedGainsDelay { get; set; }
            public double TorqueRgFactor { get; set; }
            public bool TorqueKIStoppedOnly { get; set; }
            public bool TorqueKDUseSecondEncoder { get; set; }
        }
    }
}
