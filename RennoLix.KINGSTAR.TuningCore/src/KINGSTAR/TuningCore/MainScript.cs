/*
 * Converts between the subsystem and IO module configuration and the text of the "KsMain" ST
 * source held by the framework. ReadKsMain resets the config, fetches the source and rewrites
 * pre-4.0 text through StVersionConversion. It then splits the text into lines that StHelper
 * parses as "name:=value;". Each name goes first to the subsystem switch and, if that does not
 * know it, to the IO reader, which gathers per-index fields before any module is created.
 * WriteKsMain does the reverse, replacing the stored source with text in the same line format so
 * that ReadKsMain can parse it back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Keeps no parse state between calls: each ReadKsMain works on its own dictionary, and the
    /// only shared objects are the injected subsystem config, module lists and framework source
    /// store.
    /// </summary>
    public class MainScript : IMainScript
    {
        private readonly AlFramework _alframework;
        private readonly IModules _modules;
        private readonly IModulesAdder _modulesAdder;
        private readonly IModulesResetter _modulesResetter;
        private readonly ISubsystemConfig _subsystemConfig;
        private readonly ICamLists _camLists;

        public MainScript(ICamLists camLists, ISubsystemConfig subsystemConfig, IModules modules, IModulesAdder modulesAdder, IModulesResetter modulesResetter, AlFramework alframework)
        {
            _alframework = alframework;
            _modules = modules;
            _modulesAdder = modulesAdder;
            _modulesResetter = modulesResetter;
            _subsystemConfig = subsystemConfig;
            _camLists = camLists;
        }

        /// <summary>
        /// The reset and the clearing of IO modules come first, so a key missing from the script
        /// keeps its default and a repeated read does not add modules twice. An empty source
        /// returns right after that reset. Parse errors from int.Parse or Convert.ToBoolean are not
        /// caught and leave the config partly filled.
        /// </summary>
        public void ReadKsMain(Version projectVersion)
        {
            _subsystemConfig.SetToDefaultValues();
            _modulesResetter.ClearIoModules();
            var mainScript = _alframework.GetObjectSource("KsMain");
            if (string.IsNullOrEmpty(mainScript)) return;
            // Scripts older than 4.0 have their v3 names and values rewritten before parsing, so
            // the switch in readSubsystemProps only needs the v4 names.
            if (projectVersion < new Version(4, 0))
                mainScript = StVersionConversion.KsMainFromV3toV4(mainScript);
            
            // Each IO module's fields arrive on separate lines, such as "//VendorId[2]:=..." and
            // "KsConfigureModule(2, ...)". They are collected per array index across the whole
            // script, and modules are created only after every line is read.
            var ioEntries = new Dictionary<int, IoInfo>();

            // Lines without ":=", such as the header comment or the "//params:" lines, are
            // rejected by the parser and skipped.
            var lines = mainScript.Split(new[] { "\n" }, StringSplitOptions.None);
            foreach (var line in lines)
            {
                string varName, varValue;
                if (!StHelper.GetVariableNameAndValueFromLine(line, out varName, out varValue)) continue;
                // Subsystem keys are tried first; readIoModules only sees names that readSubsystemProps
                // does not recognise.
                if (readSubsystemProps(varName, varValue) == false)
                    readIoModules(varName, varValue, ioEntries);
            }


            // One offline IO module is added per distinct index, and each field is set with
            // SetConfigAndInput. An index that had no //ksCustomName line keeps EtherCatIndex 0
            // and a null CustomName, and its HMI tree node is added under that name.
            foreach (var info in ioEntries.Values)
            {
                var ioCamp = _modulesAdder.AddOfflineIO(info.VendorId, info.ProductCode, info.RevisionNumber, info.SerialNumber, info.DeviceName, false, info.CustomName);
                ioCamp.IoConfig.Index.SetConfigAndInput(info.EtherCatIndex);
                ioCamp.IoConfig.InputLength.SetConfigAndInput(info.InputLength);
                ioCamp.IoConfig.OutputLength.SetConfigAndInput(info.OutputLength);
                ioCamp.IoConfig.AliasAddress.SetConfigAndInput(info.AliasAddress);
                ioCamp.IoConfig.CustomName.SetConfigAndInput(info.CustomName);
                _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_IO, ElementPath.IoModules, info.CustomName, "", 0);
            }

            // This runs after parsing, so for projects older than 3.7 these two values override
            // whatever the script held, including the ksDcMasterShift:=True default that the v3
            // conversion appends.
            if (projectVersion < new Version(3, 7))
            {
                _subsystemConfig.DcMasterShift.SetConfigAndInput(false);
                _subsystemConfig.DcCheck.SetConfigAndInput(true);
            }
        }

        /// <summary>
        /// Regenerates the whole KsMain source from the current config and replaces the stored one.
        /// Each line is "name:=value;" plus "\n", the form ReadKsMain parses. Bools come out as
        /// True or False through GetValueString, which Convert.ToBoolean accepts on read.
        /// </summary>
        public void WriteKsMain()
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("//" + LAN.AUTO_GEN_CODE_DO_NOT_MODIFY + "\n");
            // Cycle time is written as microseconds, and GetCycleTimeFromMicroSecond converts it
            // back on read.
            stringBuilder.Append(StHelper.GetAssignmentCode("ksCycleTime", CycleTimeHelper.GetCycleTimeInMicroSecond(_subsystemConfig.Cycle.ConfigValue)));
            // The access mode is written as its integer value, and readSubsystemProps casts the
            // parsed int back to KsAccessMode.
            stringBuilder.Append(StHelper.GetAssignmentCode("ksAccessMode", (int)_subsystemConfig.Access.ConfigValue.Value));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksServerLog", _subsystemConfig.ServerLog.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksAxisInput", _subsystemConfig.AxisInput.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksAxisOutput", _subsystemConfig.AxisOutput.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksSecondEncoder", _subsystemConfig.SecondEncoder.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksSynchronizedControlMode", _subsystemConfig.SynchronizedControlMode.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksAutoRestart", _subsystemConfig.AutoRestart.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksAutoRepair", _subsystemConfig.AutoRepair.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksDc", _subsystemConfig.Dc.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksDcMasterShift", _subsystemConfig.DcMasterShift.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksDcCheck", _subsystemConfig.DcCheck.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksAutoConfig", _subsystemConfig.AutoConfig.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksHotConnect", _subsystemConfig.HotConnect.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksRedundancy", _subsystemConfig.Redundancy.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksActualVelocity", _subsystemConfig.ActualVelocity.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksActualTorque", _subsystemConfig.ActualTorque.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksActualCurrent", _subsystemConfig.ActualCurrent.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksTorqueOffset", _subsystemConfig.TorqueOffset.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksFollowingError", _subsystemConfig.FollowingError.ConfigValue));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksProfilePosition", _subsystemConfig.ProfilePosition.ConfigValue));
            // These three are written with fixed values. On read their cases match but change
            // nothing.
            stringBuilder.Append(StHelper.GetAssignmentCode("ksDcReferenceIndex", 0));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksMaxTorque", false));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksMaxCurrent", false));
            // ksConfiguredIoCount and ksConfiguredAxesCount are not cases in readSubsystemProps,
            // so on read they fall through to readIoModules and match none of its branches.
            stringBuilder.Append(StHelper.GetAssignmentCode("ksConfiguredIoCount", getRequestedCount(_modules.GetIoConfigs())));
            stringBuilder.Append(StHelper.GetAssignmentCode("ksConfiguredAxesCount", getRequestedCount(_modules.GetAxisConfigs())));
            // The leading "//" makes this assignment a comment in the script, while
            // readSubsystemProps still matches it by the full name "//ksAllowSimulatedDevices".
            stringBuilder.Append(StHelper.GetAssignmentCode("//ksAllowSimulatedDevices", _subsystemConfig.IsAllowedToCreateSimulatedDevices.ConfigValue));
            stringBuilder.Append("//params: ioCount, axisCount, camCount\n");
            // Example with 2 IO modules, 3 axes and 1 cam: "ksReturn:=KsInitialize(2,3,1);". On
            // read this ksReturn line reaches readIoModules and is skipped because its value does
            // not start with KsConfigureModule.
            stringBuilder.Append(StHelper.GetAssignmentCode("ksReturn", string.Format("{0}({1},{2},{3})", EmbeddedFunc.KsInitialize, _modules.IoModules.Count, _modules.Axes.Count, _camLists.OrderedCams.Count)));

            // IO module lines are appended after the KsInitialize call in the generated text.
            writeIoModules(stringBuilder);
            _alframework.SetObjectSource("KsMain", stringBuilder.ToString());
        }

        /// <summary>
        /// Returns 0 when simulated devices are not allowed or there are no modules. Otherwise it
        /// returns the highest Index plus one, so gaps are counted: indexes 0, 2 and 5 give 6.
        /// </summary>
        private int getRequestedCount(IEnumerable<IModuleConfig> modules)
        {
            if (!_subsystemConfig.IsAllowedToCreateSimulatedDevices.ConfigValue)
                return 0;

            if (modules.Count() == 0)
                return 0;

            return modules.Select(a => a.Index.ConfigValue).Max() + 1;
        }

        /// <summary>
        /// Applies one known subsystem key and returns true, or returns false for any other name so
        /// ReadKsMain passes it on to readIoModules. ksDcReferenceIndex, ksMaxTorque and
        /// ksMaxCurrent return true without any change, which keeps them out of the IO reader.
        /// </summary>
        private bool readSubsystemProps(string varName, string varValue)
        {
            var found = true;

            switch (varName)
            {
                case "ksCycleTime":
                    // The value must be a whole number of microseconds; Int32.Parse throws on text
                    // such as "1000.0".
                    _subsystemConfig.Cycle.SetConfigAndInput(CycleTimeHelper.GetCycleTimeFromMicroSecond(Int32.Parse(varValue)));
                    break;
                case "ksAccessMode":
                    _subsystemConfig.Access.SetConfigAndInput(new AccessModeWrapper((KsAccessMode)int.Parse(varValue)));
                    break;
                case "ksServerLog":
                    // Convert.ToBoolean accepts "True" or "False" in any letter case and throws on
                    // other text such as "1".
                    _subsystemConfig.ServerLog.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksAxisInput":
                    _subsystemConfig.AxisInput.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksAxisOutput":
                    _subsystemConfig.AxisOutput.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksSecondEncoder":
                    _subsystemConfig.SecondEncoder.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksSynchronizedControlMode":
                    _subsystemConfig.SynchronizedControlMode.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksAutoRestart":
                    _subsystemConfig.AutoRestart.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksAutoRepair":
                    _subsystemConfig.AutoRepair.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksDc":
                    _subsystemConfig.Dc.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksDcMasterShift":
                    _subsystemConfig.DcMasterShift.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksDcCheck":
                    _subsystemConfig.DcCheck.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksAutoConfig":
                    _subsystemConfig.AutoConfig.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                // Matched with its "//" prefix because WriteKsMain writes this assignment as a
                // comment.
                case "//ksAllowSimulatedDevices":
                    _subsystemConfig.IsAllowedToCreateSimulatedDevices.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksHotConnect":
                    _subsystemConfig.HotConnect.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksRedundancy":
                    _subsystemConfig.Redundancy.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksActualVelocity":
                    _subsystemConfig.ActualVelocity.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksActualTorque":
                    _subsystemConfig.ActualTorque.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksActualCurrent":
                    _subsystemConfig.ActualCurrent.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksTorqueOffset":
                    _subsystemConfig.TorqueOffset.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksFollowingError":
                    _subsystemConfig.FollowingError.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksProfilePosition":
                    _subsystemConfig.ProfilePosition.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                // Recognised only so that readIoModules never sees these names; their values are
                // discarded.
                case "ksDcReferenceIndex":
                    break;
                case "ksMaxTorque":
                    break;
                case "ksMaxCurrent":
                    break;
                default:
                    found = false;
                    break;
            }
            return found;
        }

        /// <summary>
        /// Fills the IoInfo for the index in the variable name and creates it the first time that
        /// index is seen, so the lines for one module may come in any order. Names that match no
        /// prefix, and ksReturn lines with other calls such as KsInitialize, are ignored.
        /// </summary>
        private void readIoModules(string varName, string varValue, Dictionary<int, IoInfo> ioInfoList)
        {
            // StartsWith is used because the name carries the index, as in "//ksCustomName[3]".
            if (varName.StartsWith("//ksCustomName"))
            {
                var index = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, index);
                // EtherCatIndex is set only here, from the bracket index.
                ioInfoList[index].EtherCatIndex = index;
                ioInfoList[index].CustomName = varValue;
            }
            else if (varName.StartsWith("//DeviceName"))
            {
                var index = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, index);
                ioInfoList[index].DeviceName = varValue;
            }
            else if (varName.StartsWith("//VendorId"))
            {
                var index = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, index);
                // Convert.ToUInt32 throws on negative or non-numeric text and on values above
                // 4294967295. AliasAddress below is limited to 0–65535 by ToUInt16.
                ioInfoList[index].VendorId = Convert.ToUInt32(varValue);
            }
            else if (varName.StartsWith("//ProductCode"))
            {
                var index = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, index);
                ioInfoList[index].ProductCode = Convert.ToUInt32(varValue);
            }
            else if (varName.StartsWith("//RevisionNumber"))
            {
                var index = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, index);
                ioInfoList[index].RevisionNumber = Convert.ToUInt32(varValue);
            }
            else if (varName.StartsWith("//SerialNumber"))
            {
                var index = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, index);
                ioInfoList[index].SerialNumber = Convert.ToUInt32(varValue);
            }
            else if (varName.StartsWith("//AliasAddress"))
            {
                var index = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, index);
                ioInfoList[index].AliasAddress = Convert.ToUInt16(varValue);
            }
            else if (varName == "ksReturn" && varValue.StartsWith(EmbeddedFunc.KsConfigureModule))
            {
                // Example: "KsConfigureModule(2, 4, 8, ADR(%IB2.0), ADR(%QB2.0))" yields "2", "4",
                // "8", "ADR(%IB2.0" and "ADR(%QB2.0". Only the first three are used: index, input
                // length and output length.
                var args = StHelper.GetParameters(EmbeddedFunc.KsConfigureModule, varValue);
                var index = int.Parse(args[0]);
                createIoInfoIfNecessary(ioInfoList, index);
                var m = ioInfoList[index];
                m.InputLength = uint.Parse(args[1]);
                m.OutputLength = uint.Parse(args[2]);
            }
        }

        /// <summary>
        /// Writes the metadata lines with a "//" prefix so they are comments in the script but can
        /// still be read back by readIoModules. Every line is keyed by the module's Index value.
        /// </summary>
        private void writeIoModules(StringBuilder sb)
        {
            var ioConfigs = _modules.GetIoConfigs();
            foreach (var ioConfig in ioConfigs)
            {
                sb.Append(StHelper.GetAssignmentCode("//ksCustomName", ioConfig.Index.ConfigValue, ioConfig.CustomName.ConfigValue));
                sb.Append(StHelper.GetAssignmentCode("//DeviceName", ioConfig.Index.ConfigValue, ioConfig.Name.ConfigValue));
                sb.Append(StHelper.GetAssignmentCode("//VendorId", ioConfig.Index.ConfigValue, ioConfig.VendorId.ConfigValue));
                sb.Append(StHelper.GetAssignmentCode("//ProductCode", ioConfig.Index.ConfigValue, ioConfig.ProductCode.ConfigValue));
                sb.Append(StHelper.GetAssignmentCode("//RevisionNumber", ioConfig.Index.ConfigValue, ioConfig.RevisionNumber.ConfigValue));
                sb.Append(StHelper.GetAssignmentCode("//SerialNumber", ioConfig.Index.ConfigValue, ioConfig.SerialNumber.ConfigValue));
                sb.Append(StHelper.GetAssignmentCode("//AliasAddress", ioConfig.Index.ConfigValue, ioConfig.AliasAddress.ConfigValue));

                sb.Append("//params: index, inputLength, outputLength, inputDatablockAddr, outputDatablockAddr\n");
                // A length of 0 writes ksNULL instead of an address. Example: Index 2, input 4,
                // output 0 gives "ksReturn:=KsConfigureModule(2, 4, 0, ADR(%IB2.0), ksNULL);".
                // GetParameters removes the spaces after the commas on read.
                var inputAddr = ioConfig.InputLength.ConfigValue > 0 ? string.Format("ADR(%IB{0}.0)", ioConfig.Index.ConfigValue) : "ksNULL";
                var outputAddr = ioConfig.OutputLength.ConfigValue > 0 ? string.Format("ADR(%QB{0}.0)", ioConfig.Index.ConfigValue) : "ksNULL";
                sb.Append(StHelper.GetAssignmentCode("ksReturn",
                    string.Format("{0}({1}, {2}, {3}, {4}, {5})", EmbeddedFunc.KsConfigureModule, ioConfig.Index.ConfigValue,
                        ioConfig.InputLength.ConfigValue, ioConfig.OutputLength.ConfigValue, inputAddr, outputAddr)));
            }
        }

        /// <summary>
        /// Adds an empty IoInfo only when the index is absent, so fields already stored for that
        /// index are kept.
        /// </summary>
        private static void createIoInfoIfNecessary(Dictionary<int, IoInfo> ioInfoList, int index)
        {
            IoInfo val;
            if (!ioInfoList.TryGetValue(index, out val))
                ioInfoList.Add(index, new IoInfo());
        }

        /// <summary>
        /// Mutable collector for one IO module while the script is parsed; any field whose line
        /// never appears stays 0 or null.
        /// </summary>
        private class IoInfo
        {
            public int EtherCatIndex { get; set; }
            public UInt32 InputLength { get; set; }
            public UInt32 OutputLength { get; set; }
            public string CustomName { get; set; }
            public string DeviceName { get; set; }
            public UInt32 VendorId { get; set; }
            public UInt32 ProductCode { get; set; }
            public UInt32 RevisionNumber { get; set; }
            public UInt32 SerialNumber { get; set; }
            public UInt16 AliasAddress { get; set; }
        }

        /// <summary>
        /// Takes the text after the last "[" and strips trailing "]" and "/": "//VendorId[12]"
        /// gives "12]", then 12. Without a "[" LastIndexOf returns -1, the whole name is parsed,
        /// and int.Parse throws.
        /// </summary>
        private static int getArrayIndex(string varName)
        {
            return int.Parse(varName.Substring(varName.LastIndexOf('[') + 1).TrimEnd(']', '/'));
        }
    }

    /// <summary>
    /// Parses and builds the "name:=value;" lines of the KsMain script.
    /// </summary>
    public static class StHelper
    {
        /// <summary>
        /// Trims trailing semicolons and splits at ":="; a line without ":=" returns false with
        /// both outputs empty. "//DeviceName[1]:=Dev1;" gives name "//DeviceName[1]" and value
        /// "Dev1". No whitespace is trimmed, so "ksDc := True" yields the name "ksDc ".
        /// </summary>
        public static bool GetVariableNameAndValueFromLine(string variableAssignmentLine, out string varName, out string varValue)
        {
            var variableAssignment = variableAssignmentLine.TrimEnd(';').Split(new[] { ":=" }, StringSplitOptions.None);
            if (variableAssignment.Length < 2)
            {
                varName = varValue = string.Empty;
                return false;
            }
            varName = variableAssignment[0];
            varValue = variableAssignment[1];
            return true;
        }

        /// <summary>
        /// Removes every occurrence of the function name, strips leading "(" and trailing ")",
        /// splits at commas and trims spaces from each part. A comma inside an argument therefore
        /// splits that argument.
        /// </summary>
        public static List<string> GetParameters(string functionName, string functionCall)
        {
            return functionCall.Replace(functionName, "").TrimStart('(').TrimEnd(')').Split(',').ToList().Select(a => a.Trim(' ')).ToList();
        }

        /// <summary>
        /// Produces "name[index]:=value;\n"; ("//VendorId", 2, 7) gives "//VendorId[2]:=7;\n".
        /// </summary>
        public static string GetAssignmentCode(string variableName, int variableArrayIndex, object value)
        {
            return string.Format("{0}[{1}]:={2};{3}", variableName, variableArrayIndex, GetValueString(value), "\n");
        }

        /// <summary>
        /// Produces "name:=value;\n"; ("ksDc", true) gives "ksDc:=True;\n".
        /// </summary>
        public static string GetAssignmentCode(string variableName, object value)
        {
            return variableName + ":=" + GetValueString(value) + ";\n";
        }

        /// <summary>
        /// Doubles and floats always carry a decimal point, so 1.0 is written as "1.0" instead of
        /// "1" and the script sees a real literal. Numbers are written in the invariant culture.
        /// </summary>
        public static string GetValueString(object value)
        {
            // Bools become "True" or "False", the form that readSubsystemProps and the v3
            // "ksTorqueControl:=True;" check expect.
            var valueString = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is double || value is float)
            {
                if (!valueString.Contains(".")) valueString = valueString + ".0";
            }

            return valueString;
        }
    }

    /// <summary>
    /// Rewrites v3 script text into v4 names and values by plain text replacement, before the
    /// script is parsed.
    /// </summary>
    public static class StVersionConversion
    {
        /// <summary>
        /// Renames assignments first, then remaps access modes for torque-controlled scripts, then
        /// appends defaults for keys that are still missing.
        /// </summary>
        public static string KsMainFromV3toV4(string ksMainV3)
        {
            var mainScript = new StringBuilder(ksMainV3);

            var variableRenaming = new List<Mapping>
            {
                new Mapping("ksPeriod", "ksCycleTime"),
                new Mapping("ksVerbosity", "ksServerLog"),
                new Mapping("ksServoInput", "ksAxisInput"),
                new Mapping("ksServoOutput", "ksAxisOutput"),
                new Mapping("ksInternalPosition", "ksSecondEncoder"),
                new Mapping("ksRequestedIoCount", "ksConfiguredIoCount"),
                new Mapping("ksRequestedAxesCount", "ksConfiguredAxesCount")
            };

            // Matching "Old:=" instead of "Old" keeps a rename from touching longer names that
            // start with the same text.
            foreach (var pair in variableRenaming)
                mainScript = mainScript.Replace(pair.Old + ":=", pair.New + ":=");

            // The remap applies only when the exact text "ksTorqueControl:=True;" appears, and
            // only to the exact form "ksAccessMode:=n;". Replacing in sequence is sound because
            // the targets 5 and 6 are never sources: 0 and 3 become 5, 1 and 4 become 6, and other
            // values stay.
            if (mainScript.ToString().Contains("ksTorqueControl:=True;"))
            {
                var accessModeMapping = new List<Mapping>
                {
                    new Mapping("0", "5"),
                    new Mapping("1", "6"),
                    new Mapping("3", "5"),
                    new Mapping("4", "6"),
                };
                foreach (var pair in accessModeMapping)
                    mainScript = mainScript.Replace("ksAccessMode:=" + pair.Old + ";", "ksAccessMode:=" + pair.New + ";");
            }

            // Appends the default only if the property is not assigned anywhere in the script yet.
            void assignDefaultIfNotExists(string propertyName, object defaultValue)
            {
                // The check reads the current builder text, so it sees the renames above. A v3
                // script with no ksDc assignment gets "ksDc:=True;\n" appended.
                if (mainScript.ToString().Contains(propertyName + ":="))
                    return;

                mainScript.Append(StHelper.GetAssignmentCode(propertyName, defaultValue));
            }

            assignDefaultIfNotExists("ksDc", true);
            assignDefaultIfNotExists("ksDcMasterShift", true);
            return mainScript.ToString();
        }

        /// <summary>
        /// Each step works on the text left by the step before, so renames run first. The later
        /// patterns then match either renamed names or names the table does not touch.
        /// </summary>
        public static string KsAxesFromV3toV4(string ksAxesV3)
        {
            var result = new StringBuilder(ksAxesV3);

            var variableRenaming = new List<Mapping>
            {
                new Mapping("TorFeedbackDelay", "FeedbackDelay"),
                new Mapping("VelFeedbackDelay", "FeedbackDelay"),
                new Mapping("MaxVelocitySystem", "VelocityMaximumOutput"),
                new Mapping("MinVelocitySystem", "VelocityMinimumOutput"),
                new Mapping("MaxVelocityApplication", "MaximumVelocity"),
                new Mapping("TorMaximumOutput", "TorqueMaximumOutput"),

                new Mapping("HomeSensorModuleType", "HomeSwitchModuleType"),
                new Mapping("HomeSensorModuleIndex", "HomeSwitchModuleIndex"),
                new Mapping("HomeSensorOffset", "HomeSwitchOffset"),
                new Mapping("InvertHomeSensor", "HomeSwitchInvert"),

                new Mapping("SensorLimitPosModuleType", "PositiveLimitSwitchModuleType"),
                new Mapping("SensorLimitPosModuleIndex", "PositiveLimitSwitchModuleIndex"),
                new Mapping("SensorLimitPosOffset", "PositiveLimitSwitchOffset"),
                new Mapping("InvertSensorLimitPos", "PositiveLimitSwitchInvert"),

                new Mapping("SensorLimitNegModuleType", "NegativeLimitSwitchModuleType"),
                new Mapping("SensorLimitNegModuleIndex", "NegativeLimitSwitchModuleIndex"),
                new Mapping("SensorLimitNegOffset", "NegativeLimitSwitchOffset"),
                new Mapping("InvertSensorLimitNeg", "NegativeLimitSwitchInvert"),

                new Mapping("SoftLimitPositive", "SoftwareLimitPositive"),
                new Mapping("SoftLimitNegative", "SoftwareLimitNegative"),

                new Mapping("EnableSensorLimitPos", "EnablePositiveLimitSwitch"),
                new Mapping("EnableSensorLimitNeg", "EnableNegativeLimitSwitch"),
                new Mapping("EnableSoftLimitPositive", "EnableSoftwareLimitPositive"),
                new Mapping("EnableSoftLimitNegative", "EnableSoftwareLimitNegative"),
                new Mapping("ExtraCountPerUnitNumerator", "SecondaryCountPerUnitNumerator"),
                new Mapping("ExtraCountPerUnitDenominator", "SecondaryCountPerUnitDenominator"),
                new Mapping("ExtraCountPerUnitReverse", "SecondaryCountPerUnitReverse"),
                new Mapping("MinPositionLag", "MinimumFollowingError"),
                new Mapping("MaxPositionLag", "MaximumFollowingError"),
                new Mapping("MaxAcceleration", "Acceleration"),
                new Mapping("MaxDeceleration", "Deceleration"),
                new Mapping("MaxJerk", "Jerk"),
                new Mapping("MaxJolt", "Jolt"),
                new Mapping("Velkp", "VelocityKP"),
                new Mapping("VelKi", "VelocityKI"),
                new Mapping("VelKiLimitPercent", "VelocityKILimitPercent"),
                new Mapping("VelKd", "VelocityKD"),
                new Mapping("VelKv", "VelocityKV"),
                new Mapping("VelKaa", "VelocityKAA"),
                new Mapping("VelKad", "VelocityKAD"),
                new Mapping("VelKj", "VelocityKJ"),
                new Mapping("VelReducedGainsDelay", "VelocityReducedGainsDelay"),
                new Mapping("VelRgFactor", "VelocityRgFactor"),
                new Mapping("VelKiStoppedOnly", "VelocityKIStoppedOnly"),
                new Mapping("VelKdUseInternalPos", "VelocityKDUseSecondEncoder"),
                new Mapping("TorKp", "TorqueKP"),
                new Mapping("TorKi", "TorqueKI"),
                new Mapping("TorKiLimitPercent", "TorqueKILimitPercent"),
                new Mapping("TorKd", "TorqueKD"),
                new Mapping("TorKv", "TorqueKV"),
                new Mapping("TorKaa", "TorqueKAA"),
                new Mapping("TorKad", "TorqueKAD"),
                new Mapping("TorKj", "TorqueKJ"),
                new Mapping("TorReducedGainsDelay", "TorqueReducedGainsDelay"),
                new Mapping("TorRgFactor", "TorqueRgFactor"),
                new Mapping("TorKiStoppedOnly", "TorqueKIStoppedOnly"),
                new Mapping("TorKdUseInternalPos", "TorqueKDUseSecondEncoder")
            };

            // The ":=" suffix keeps names that share a prefix apart: "VelKi:=" does not match
            // "VelKiLimitPercent:=". A name that ends another, such as SoftLimitPositive inside
            // EnableSoftLimitPositive, is rewritten within it, and that still yields
            // EnableSoftwareLimitPositive.
            foreach (var pair in variableRenaming)
                result = result.Replace(pair.Old + ":=", pair.New + ":=");

            var controlModeMapping = new List<Mapping>
            {
                new Mapping("0", "2"),
                new Mapping("1", "7"),
                new Mapping("2", "6"),
                new Mapping("3", "9"),
                new Mapping("4", "3"),
                new Mapping("5", "1"),
                new Mapping("6", "8"),
                new Mapping("7", "4"),
                new Mapping("8", "5")
            };
            // A single Regex.Replace pass maps each digit once, so 0 becomes 2 and is not mapped
            // on to 6. Only one digit from 0 to 8 directly followed by ";" matches. Example:
            // "Axis[1].ControlMode:=4;" becomes "Axis[1].ControlMode:=3;".
            result = new StringBuilder(System.Text.RegularExpressions.Regex.Replace(result.ToString(), @"\.ControlMode:=([0-8]);",
                m => ".ControlMode:=" + controlModeMapping.First(p => p.Old == m.Groups[1].Value).New + ";"));

            // The text "HomingDirection:=" plus one digit is swapped in place, keeping any prefix
            // and the ";": "a.HomingDirection:=1;" becomes "a.RealUnitConversion:=True;".
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(result.ToString(), @"HomingDirection:=[0-9]"))
                result = result.Replace(match.Value, "RealUnitConversion:=True");

            // The same in-place swap: "a.HomingMode:=3;" becomes "a.TorqueMinimumOutput:=0.0;".
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(result.ToString(), @"HomingMode:=[0-9]"))
                result = result.Replace(match.Value, "TorqueMinimumOutput:=0.0");

            // "." does not match a newline, so each match is the text of one line up to its last
            // ";". That text is deleted and the line break stays behind as an empty line.
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(result.ToString(), @".+\.HomingAcceleration:=.+;"))
                result = result.Replace(match.Value, string.Empty);

            // The same line removal applies to HomingDeceleration, MaxHomingVelocity and
            // MinHomingVelocity.
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(result.ToString(), @".+\.HomingDeceleration:=.+;"))
                result = result.Replace(match.Value, string.Empty);

            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(result.ToString(), @".+\.MaxHomingVelocity:=.+;"))
                result = result.Replace(match.Value, string.Empty);

            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(result.ToString(), @".+\.MinHomingVelocity:=.+;"))
                result = result.Replace(match.Value, string.Empty);
            return result.ToString();
        }

        /// <summary>
        /// Immutable old/new text pair used by the replacement tables.
        /// </summary>
        private class Mapping
        {
            public Mapping(string oldText, string newText)
            {
                Old = oldText;
                New = newText;
            }

            public string Old { get; }
            public string New { get; }
        }
    }
}
