/*
 * Converts the subsystem, IO module and axis settings held by ISubsystemConfig and ISlaves to and
 * from two generated script sources, KsMain and KsAxes, which are stored through AlFramework. Both
 * scripts are lists of name:=value; statements separated by \n, and each reader recognises the
 * names its writer emits, so a change to a name or format has to be made on both sides.
 * ReadStScripts reads the saved project version, parses KsMain into subsystem settings and offline
 * IO modules, then parses KsAxes into offline axes and disables sensor references to modules that
 * do not exist. WriteKsMain and WriteKsAxes regenerate the scripts and record version data, and
 * both do nothing while a read is in progress.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Media3D;
using RennoLix.KINGSTAR.API;
using KsLanguage;
using KsTuning._00_Shared;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Keeps no parsed data between calls; the only state is the three collaborators and the two
    /// reading flags, so each read builds its own temporary dictionaries.
    /// </summary>
    public class RennoToData : IKLabData
    {
        /// <summary>
        /// Collaborators supplied by the constructor: _alframework stores script sources, global
        /// variables, project data and HMI tree elements, _slaves owns the IO module and axis
        /// lists, and _subsystemConfig holds the subsystem-wide settings that go into KsMain.
        /// </summary>
        private AlFramework _alframework;
        private ISlaves _slaves;
        private ISubsystemConfig _subsystemConfig;

        /// <summary>
        /// Object names passed to GetObjectSource and SetObjectSource; KsMain holds the subsystem
        /// settings and IO modules, and KsAxes holds one block of AxisConfig lines per axis.
        /// </summary>
        public const string SCRIPT_KSMAIN = "KsMain";
        private const string SCRIPT_KSAXES = "KsAxes";

        /// <summary>
        /// Set for the duration of ReadKsMain and ReadKsAxes and checked through isReading, so
        /// WriteKsMain and WriteKsAxes return without writing while a script is being parsed and
        /// the configuration is only partly loaded.
        /// </summary>
        private bool _isReadingMain;
        private bool _isReadingAxes;

        /// <summary>
        /// Used both to end every generated statement and to split a script into lines when
        /// reading, so writers must finish each statement with this exact string.
        /// </summary>
        private const string NEW_LINE = "\n";


        /// <summary>
        /// Prefix of the per-axis global variable names and of every property line in KsAxes,
        /// followed by the axis's position in _slaves.Axes, as in AxisConfig0.VelKp; readAxes
        /// strips it to recover that position.
        /// </summary>
        public const string AXIS_CONFIG = "AxisConfig";

        /// <summary>
        /// Stored by writeVersionInfo after each write. PROJECT_VERSION is what getProjectVersion
        /// reads back on the next load, so a project saved here is not subject to the pre-3.7 DC
        /// settings override in ReadKsMain.
        /// </summary>
        private const string MIN_SUPPORTED_VERSION = "3.5";
        
        private const string PROJECT_VERSION = "3.8.2.5114";

        /// <summary>
        /// Only stores the collaborators; nothing is read or written until ReadStScripts or one of
        /// the Write methods is called.
        /// </summary>
        public RennoToData(ISubsystemConfig subsystemConfig, ISlaves slaves, AlFramework alframework)
        {
            _alframework = alframework;
            _slaves = slaves;
            _subsystemConfig = subsystemConfig;
        }

        /// <summary>
        /// KsMain is read before KsAxes. Sensor references in axes are checked against the GalvoDor
        /// already added from KsMain, so reversing the order would drop every sensor that points at
        /// an IO module.
        /// </summary>
        public void ReadStScripts()
        {
            _alframework.DataGet(XmlPath.MinimumSupportedVersion, 0);
            // The project version has to be known before KsMain is parsed, because ReadKsMain uses
            // it after parsing to decide whether to override the DC settings.
            var projectVersion = getProjectVersion();

            ReadKsMain(projectVersion);
            ReadKsAxes();
        }
        
        /// <summary>
        /// Parses KsMain line by line. Subsystem settings are applied as soon as their line is
        /// seen, IO module lines are collected per module index, and the offline IO modules are
        /// created only after the whole script has been read, so a module's lines may appear in any
        /// order. A null or empty source leaves everything unchanged.
        /// </summary>
        private void ReadKsMain(Version projectVersion)
        {
            // Cleared in the finally block even if a malformed line throws, so a failed read does
            // not leave WriteKsMain disabled afterwards.
            _isReadingMain = true;
            try
            {

            var scriptBody = _alframework.GetObjectSource(SCRIPT_KSMAIN);
            if (string.IsNullOrEmpty(scriptBody))
            {
                _isReadingMain = false;
                return;
            }
            // Keyed by the module index taken from the [n] suffix of the commented lines or from
            // the first KsConfigureModule argument; all lines with the same index fill the same
            // IoInfo.
            var ioInfoList = new Dictionary<int, IoInfo>();

            // StringSplitOptions.None keeps empty lines; they and the //params lines contain no :=
            // and are rejected by getNameValueFromLine.
            var chunks = scriptBody.Split(new string[] { NEW_LINE }, StringSplitOptions.None);
            foreach (var chunk in chunks)
            {
                string varName, varValue;
                if (!getNameValueFromLine(chunk, out varName, out varValue))
                    continue;
                // A line consumed as a subsystem setting is not passed on; every other line,
                // including ksReturn lines, is offered to readGalvoDor, which ignores the ones it
                // does not recognise.
                if (readSubsystemProps(varName, varValue))
                    continue;

                readGalvoDor(varName, varValue, ioInfoList);
            }

            // Each collected module becomes one offline IO module in _slaves plus one HMI tree
            // node labelled with its custom name.
            foreach (var ioInfo in ioInfoList.Values)
            {
                var io = _slaves.AddOfflineIO(ioInfo.VendorId, ioInfo.ProductCode, ioInfo.RevisionNumber, ioInfo.SerialNumber, ioInfo.DeviceName, null);
                // EtherCatIndex is set only by the //ksCustomName line, so a module whose script
                // lacks that line keeps the default index 0 here even when its other lines use a
                // different bracket index.
                io.IoConfig.Index.SetConfigAndInput(ioInfo.EtherCatIndex);
                io.IoConfig.InputLength.SetConfigAndInput(ioInfo.InputLength);
                io.IoConfig.OutputLength.SetConfigAndInput(ioInfo.OutputLength);
                io.IoConfig.EthercatAlias.SetConfigAndInput(ioInfo.EthercatAlias);
                io.IoConfig.CustomName.SetConfigAndInput(ioInfo.CustomName);

                _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_IO, ElementPath.GalvoDor, ioInfo.CustomName, "", 0);
            }

            // Runs after parsing, so for a project saved with a version below 3.7, or with no
            // readable version (getProjectVersion then returns 0.0), the parsed ksDcMasterShift
            // and ksDcCheck values are overwritten with false and true. Example: a stored 3.6.1
            // compares below 3.7 and the override applies, while 3.8.2.5114 skips it.
            if (projectVersion < new Version("3.7"))
            {
                _subsystemConfig.DcMasterShift.SetConfigAndInput(false);
                _subsystemConfig.DcCheck.SetConfigAndInput(true);
            }
            }
            finally
            {
                _isReadingMain = false;
            }
        }


        /// <summary>
        /// Regenerates the whole KsMain source from the current configuration: the header, one
        /// assignment per subsystem setting, the requested device counts, the KsInitialize call
        /// with the actual counts, then one block per IO module. The stored source is replaced in a
        /// single SetObjectSource call, after which the version data is recorded.
        /// </summary>
        public void WriteKsMain()
        {
            // No-op during ReadKsMain or ReadKsAxes, so a call made while settings are being
            // applied one by one cannot replace the stored script with a half-loaded
            // configuration.
            if (isReading())
                return;


            var sb = new StringBuilder();
            sb.Append("//" + LAN.AUTO_GEN_CODE_DO_NOT_MODIFY + NEW_LINE);

            // Enum-backed settings are written as their integer values and parsed back with
            // int.Parse and a cast in readSubsystemProps; boolean settings pass through
            // getValueString as True or False, which Convert.ToBoolean accepts on read.
            sb.Append(getCode("ksPeriod", (int)_subsystemConfig.Cycle.ConfigValue.Value));
            sb.Append(getCode("ksAccessMode", (int) _subsystemConfig.Access.ConfigValue.Value));
            sb.Append(getCode("ksVerbosity", _subsystemConfig.Verbosity.ConfigValue));
            sb.Append(getCode("ksServoInput", _subsystemConfig.ServoInput.ConfigValue));
            sb.Append(getCode("ksServoOutput", _subsystemConfig.ServoOutput.ConfigValue));
            sb.Append(getCode("ksInternalPosition", _subsystemConfig.InternalPosition.ConfigValue));
            sb.Append(getCode("ksTorqueControl", _subsystemConfig.Torque.ConfigValue));
            sb.Append(getCode("ksSynchronizedControlMode", _subsystemConfig.SynchronizedControlMode.ConfigValue));
            sb.Append(getCode("ksAutoRestart", _subsystemConfig.AutoRestart.ConfigValue));
            sb.Append(getCode("ksAutoRepair", _subsystemConfig.AutoRepair.ConfigValue));
            sb.Append(getCode("ksDcMasterShift", _subsystemConfig.DcMasterShift.ConfigValue));
            sb.Append(getCode("ksDcCheck", _subsystemConfig.DcCheck.ConfigValue));
            // These two counts are recomputed from getRequestedCount on every write;
            // readSubsystemProps has no case for them and readGalvoDor ignores them, so they are
            // not parsed back.
            sb.Append(getCode("ksRequestedIoCount", getRequestedCount(_slaves.GetIoConfigs())));
            sb.Append(getCode("ksRequestedAxesCount", getRequestedCount(_slaves.GetAxisConfigs())));
            sb.Append(getCode("ksAutoConfig", _subsystemConfig.AutoConfig.ConfigValue));

            // Written as a commented-out assignment whose name includes the //; readSubsystemProps
            // matches the name with the // included, so the setting still survives a save and
            // reload.
            sb.Append(getCode("//ksAllowSimulatedDevices", _subsystemConfig.IsAllowedToCreateSimulatedDevices.ConfigValue));

            sb.Append(string.Format("//params: ioCount, axisCount{0}", NEW_LINE));
            // Produces, for example, ksReturn:=KsInitialize(2,3); for two IO modules and three
            // axes. readGalvoDor receives this line on read but ignores it because its value does
            // not start with KsConfigureModule.
            sb.Append(getCode("ksReturn", string.Format("{0}({1},{2})", "KsInitialize", _slaves.GalvoDor.Count, _slaves.Axes.Count)));


            writeGalvoDor(sb);

            _alframework.SetObjectSource(SCRIPT_KSMAIN, sb.ToString());
            writeVersionInfo();
        }

        /// <summary>
        /// Returns how many device slots to request: zero unless simulated devices are allowed,
        /// otherwise the highest configured index plus one, so gaps in the index sequence are
        /// counted. Example: indices 0, 2 and 5 give 5 + 1 = 6, and an empty list gives 0.
        /// </summary>
        private int getRequestedCount(IEnumerable<IModuleConfig> modules)
        {
            if(_subsystemConfig.IsAllowedToCreateSimulatedDevices.ConfigValue)
            {
                if(modules.Count() != 0)
                {
                    // The Count check above is what keeps Max from throwing
                    // InvalidOperationException on an empty sequence; Count and Max each enumerate
                    // modules.
                    return modules.Select(d => d.Index.ConfigValue).Max()+1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
            
        }


        /// <summary>
        /// Parses KsAxes into one AxisInfo per axis position, takes each axis's EtherCAT index from
        /// its ksConfigureAxis call, creates the offline axes in _slaves, and then disables sensor
        /// settings that reference a module not present in _slaves. Like ReadKsMain, it does
        /// nothing when the source is null or empty.
        /// </summary>
        private void ReadKsAxes()
        {
            // Cleared in the finally block, so an exception from a malformed line does not block
            // later WriteKsAxes calls.
            _isReadingAxes = true;
            try
            {

            var scriptBody = _alframework.GetObjectSource(SCRIPT_KSAXES);
            if (string.IsNullOrEmpty(scriptBody))
            {
                _isReadingAxes = false;
                return;
            }

            // Keyed by the number after AxisConfig in each line, which is the axis's position in
            // _slaves.Axes at the time the script was written, not its EtherCAT index.
            var axisInfoList = new Dictionary<int, AxisInfo>();

            var chunks = scriptBody.Split(new string[] { NEW_LINE }, StringSplitOptions.None);
            foreach (var chunk in chunks)
            {
                string varName, varValue;
                if (!getNameValueFromLine(chunk, out varName, out varValue))
                    continue;
                // readAxes returns at once for ksReturn lines, so the ksConfigureAxis call is
                // handled only by the block below.
                readAxes(varName, varValue, axisInfoList);

                //
                // axis 감지를 위해서, ksConfigureAxis의 파라미터를 확인해 본다
                //
                if (varName == "ksReturn" && varValue.StartsWith("ksConfigureAxis"))
                {
                    // Trace for ksReturn:=ksConfigureAxis(3,ADR(AxisConfig1)): getParameters
                    // yields 3 and ADR(AxisConfig1, the digit filter turns the second into 1, and
                    // entry 1 gets EtherCatIndex 3. The entry must already exist, which holds for
                    // generated scripts because writeAxis emits every property line of an axis
                    // before that axis's call.
                    var pars = getParameters("ksConfigureAxis", varValue);
                    int newEthercatPos = int.Parse(pars[0]);
                    int axisConfigArrIndex = int.Parse(new string(pars[1].Where(Char.IsDigit).ToArray()));
                    axisInfoList[axisConfigArrIndex].EtherCatIndex = newEthercatPos;
                }
            }

            // Axes are created only after the whole script has been parsed, so each AxisInfo is
            // complete when configureAxis copies it onto the new axis's configuration and control
            // mode manager.
            foreach (var axisInfo in axisInfoList.Values)
            {
                var axis = _slaves.AddOfflineAxis(axisInfo.VendorId, axisInfo.ProductCode, axisInfo.RevisionNumber, axisInfo.SerialNumber, axisInfo.DeviceName, null);
                configureAxis(axisInfo, axis.AxisConfig, axis.AxisUiControlModeManager);

                _alframework.HMIAddElement(ElementDef.tree1, ElementDef.node_Axis, ElementPath.Axes, axis.AxisVM.CustomName, "", 0);
            }

            // Must follow the creation loop: a limit or home sensor may reference another axis,
            // and that axis has to be in _slaves.Axes before the existence check runs.
            foreach (var axis in _slaves.Axes)
            {
                removeIfNotExistsInSlaves(axis.AxisConfig.HomingSwitch);
                removeIfNotExistsInSlaves(axis.AxisConfig.PositiveLimit);
                removeIfNotExistsInSlaves(axis.AxisConfig.NegativeLimit);
            }
            
            
            }
            finally
            {
                _isReadingAxes = false;
            }
        }

        /// <summary>
        /// Disables a sensor whose module reference (type plus index) matches no module in _slaves;
        /// sensors without a module setting are left untouched.
        /// </summary>
        private void removeIfNotExistsInSlaves(SensorConfig sensor)
        {
            if (sensor.IsModuleSettingExist.ConfigValue)
            {
                if (!isExistsInSlaves(sensor))
                {
                    sensor.RemoveSensorAndDisable();
                }
            }
        }

        /// <summary>
        /// Matches purely by index within the list chosen by ModuleType: Axis references search
        /// _slaves.Axes and any other type searches _slaves.GalvoDor. Example: an Io-type sensor
        /// with index 4 counts as existing only if some entry in GalvoDor has Index 4. A sensor
        /// without a module setting is reported as not existing.
        /// </summary>
        private bool isExistsInSlaves(SensorConfig sensor)
        {
            if (sensor.IsModuleSettingExist.ConfigValue)
            {
                if (sensor.ModuleType.ConfigValue.Value == ModuleType.Axis)
                {
                    return _slaves.Axes.Any(d => d.Index == sensor.Index.ConfigValue);
                }
                else
                {
                    return _slaves.GalvoDor.Any(d => d.Index == sensor.Index.ConfigValue);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Regenerates KsAxes from _slaves.Axes in list order and keeps the global variables in
        /// step: one KS_AXIS_CONF variable AxisConfigN per axis position N. Both the variable names
        /// and the script lines use the list position, while the EtherCAT index travels separately
        /// in each ksConfigureAxis call.
        /// </summary>
        public void WriteKsAxes()
        {
            if (isReading())
                return;

            var sb = new StringBuilder();
            sb.Append("//" + LAN.AUTO_GEN_CODE_DO_NOT_MODIFY + NEW_LINE);

            for (int i = 0; i < _slaves.Axes.Count; i++)
            {
                // The variable name uses the list position i, matching the ADR(AxisConfig<i>)
                // argument that writeAxis emits for the same axis.
                var varName = AXIS_CONFIG + i.ToString();
                // An existing variable is reused rather than added again, so repeated writes do
                // not create duplicates.
                if (_alframework.GetGlobalVariable(varName) == null)
                    _alframework.AddGlobalVariable(varName, "KS_AXIS_CONF", "", "KINGSTAR_Internal", 0, "", PlcVarAttribute.None, LAN.AUTO_GEN_VAR_DO_NOT_MODIFY);

                writeAxis(sb, _slaves.Axes[i].AxisConfig, _slaves.Axes[i].AxisUiControlModeManager, i);
            }

            //
            // 개수가 _slaves.Axes.Count으로 줄어든 경우에는, 추가된 축설정 전역변수 제거
            //
            var obsoleteAxisConfigName = AXIS_CONFIG + _slaves.Axes.Count.ToString();
            // Example: with two axes, AxisConfig0 and AxisConfig1 are ensured in the loop and
            // AxisConfig2 is deleted here if it exists.
            if (_alframework.GetGlobalVariable(obsoleteAxisConfigName) != null)
                _alframework.DeleteGlobalObject(obsoleteAxisConfigName);

            // The source is replaced only after every axis block has been built; if
            // getMasterInterpolationControlMode throws for an axis, the previous KsAxes source
            // stays in place, while variables added earlier in the loop remain.
            _alframework.SetObjectSource(SCRIPT_KSAXES, sb.ToString());
            writeVersionInfo();
        }

        /// <summary>
        /// Stamps the project data with the minimum supported version and PROJECT_VERSION; called
        /// at the end of both Write methods, so either write leaves the same two values.
        /// </summary>
        private void writeVersionInfo()
        {
            _alframework.DataSet(XmlPath.MinimumSupportedVersion, 0, MIN_SUPPORTED_VERSION);
            _alframework.DataSet(XmlPath.ProjectVersion, 0, PROJECT_VERSION);
        }

        /// <summary>
        /// Applies one KsMain subsystem setting and returns true when varName is a known setting
        /// name; false tells ReadKsMain to offer the line to readGalvoDor instead. A malformed
        /// value throws from int.Parse or Convert.ToBoolean and aborts the read.
        /// </summary>
        private bool readSubsystemProps(string varName, string varValue)
        {
            var b = true;

            switch (varName)
            {
                case "ksPeriod":
                    // The integer written by WriteKsMain is cast back to the enum and wrapped; the
                    // cast does not check that the number is a defined enum member.
                    _subsystemConfig.Cycle.SetConfigAndInput(new CycleTimeWrapper((CycleTime)int.Parse(varValue)));
                    break;
                case "ksAccessMode":
                    _subsystemConfig.Access.SetConfigAndInput(new AccessModeWrapper((AccessMode)int.Parse(varValue)));
                    break;
                case "ksVerbosity":
                    // Convert.ToBoolean accepts True or False in any letter case, which covers
                    // what getValueString writes for booleans, and throws FormatException for
                    // anything else.
                    _subsystemConfig.Verbosity.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksServoInput":
                    _subsystemConfig.ServoInput.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksServoOutput":
                    _subsystemConfig.ServoOutput.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksInternalPosition":
                    _subsystemConfig.InternalPosition.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksTorqueControl":
                    _subsystemConfig.Torque.SetConfigAndInput(Convert.ToBoolean(varValue));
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
                case "ksDcMasterShift":
                    _subsystemConfig.DcMasterShift.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksDcCheck":
                    _subsystemConfig.DcCheck.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "ksAutoConfig":
                    _subsystemConfig.AutoConfig.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                case "//ksAllowSimulatedDevices":
                    _subsystemConfig.IsAllowedToCreateSimulatedDevices.SetConfigAndInput(Convert.ToBoolean(varValue));
                    break;
                default:
                    b = false;
                    break;
            }

            return b;
        }

        /// <summary>
        /// Collects one IO module line into ioInfoList. Identity lines are commented assignments
        /// such as //VendorId[2]:=1234; whose [n] suffix selects the module, and the
        /// KsConfigureModule call supplies input and output lengths under its first argument. Lines
        /// that match none of the patterns are ignored.
        /// </summary>
        private void readGalvoDor(string varName, string varValue, Dictionary<int, IoInfo> ioInfoList)
        {
            // None of the tested prefixes is a prefix of another, so at most one branch matches a
            // given line.
            if (varName.StartsWith("//ksCustomName"))
            {
                var him = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, him);
                // The custom name line is the only place EtherCatIndex is set, using the same
                // bracket index that keys the dictionary.
                ioInfoList[him].EtherCatIndex = him;
                ioInfoList[him].CustomName = varValue;
            }
            else if (varName.StartsWith("//DeviceName"))
            {
                var him = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, him);
                ioInfoList[him].DeviceName = varValue;
            }
            else if (varName.StartsWith("//VendorId"))
            {
                var him = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, him);
                ioInfoList[him].VendorId = Convert.ToUInt32(varValue);
            }
            else if (varName.StartsWith("//ProductCode"))
            {
                var him = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, him);
                ioInfoList[him].ProductCode = Convert.ToUInt32(varValue);
            }
            else if (varName.StartsWith("//RevisionNumber"))
            {
                var him = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, him);
                ioInfoList[him].RevisionNumber = Convert.ToUInt32(varValue);
            }
            else if (varName.StartsWith("//SerialNumber"))
            {
                var him = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, him);
                ioInfoList[him].SerialNumber = Convert.ToUInt32(varValue);
            }
            else if (varName.StartsWith("//EthercatAlias"))
            {
                var him = getArrayIndex(varName);
                createIoInfoIfNecessary(ioInfoList, him);
                ioInfoList[him].EthercatAlias = Convert.ToUInt16(varValue);
            }
            else if (varName == "ksReturn" && varValue.StartsWith("KsConfigureModule"))
            {
                // Example: KsConfigureModule(2, 8, 0, ADR(%IB2.0), ksNULL) parses to 2, 8, 0,
                // ADR(%IB2.0) and ksNULL; only the first three are used, giving module 2 an input
                // length of 8 and an output length of 0. The address arguments are regenerated on
                // write, not read.
                var pars = getParameters("KsConfigureModule", varValue);

                var index = int.Parse(pars[0]);
                // An entry is created here too, so a call whose index has no commented lines still
                // yields a module, with default identity values.
                createIoInfoIfNecessary(ioInfoList, index);
                var ioInfo = ioInfoList[index];
                
                ioInfo.InputLength = uint.Parse(pars[1]);
                ioInfo.OutputLength = uint.Parse(pars[2]);
            }
        }

        /// <summary>
        /// For each IO module, writes its identity as commented assignments followed by one
        /// KsConfigureModule call. The index in the commented lines and the first call argument
        /// must agree, because readGalvoDor keys both by them.
        /// </summary>
        private void writeGalvoDor(StringBuilder sb)
        {
            foreach (var ioConfig in _slaves.GetIoConfigs())
            {
                // Each identity value is written as //name[index]:=value; using the module's
                // Index, for example //VendorId[2]:=1234;, which getArrayIndex reverses on read.
                sb.Append(getCode("//ksCustomName", ioConfig.CustomName.ConfigValue, ioConfig.Index.ConfigValue));
                sb.Append(getCode("//DeviceName", ioConfig.Name.ConfigValue, ioConfig.Index.ConfigValue));
                sb.Append(getCode("//VendorId", ioConfig.VendorId.ConfigValue, ioConfig.Index.ConfigValue));
                sb.Append(getCode("//ProductCode", ioConfig.ProductCode.ConfigValue, ioConfig.Index.ConfigValue));
                sb.Append(getCode("//RevisionNumber", ioConfig.RevisionNumber.ConfigValue, ioConfig.Index.ConfigValue));
                sb.Append(getCode("//SerialNumber", ioConfig.SerialNumber.ConfigValue, ioConfig.Index.ConfigValue));
                sb.Append(getCode("//EthercatAlias", ioConfig.EthercatAlias.ConfigValue, ioConfig.Index.ConfigValue));
                
                
                sb.Append(string.Format("//params: index, inputLength, outputLength, inputDatablockAddr, outputDatablockAddr{0}", NEW_LINE));

                // These hold the address arguments of the call: ADR(%IB<index>.0) or
                // ADR(%QB<index>.0) when the matching length is positive, otherwise ksNULL.
                // Example: index 2 with lengths 8 and 0 produces ksReturn:=KsConfigureModule(2, 8,
                // 0, ADR(%IB2.0), ksNULL);.
                var inputLength = ioConfig.InputLength.ConfigValue > 0 ? string.Format("ADR(%IB{0}.0)", ioConfig.Index.ConfigValue) : "ksNULL";
                var outputLength = ioConfig.OutputLength.ConfigValue > 0 ? string.Format("ADR(%QB{0}.0)", ioConfig.Index.ConfigValue) : "ksNULL";
                sb.Append(getCode("ksReturn", string.Format("{0}({1}, {2}, {3}, {4}, {5})", "KsConfigureModule", ioConfig.Index.ConfigValue, ioConfig.InputLength.ConfigValue, ioConfig.OutputLength.ConfigValue, inputLength, outputLength)));
            }
        }

        /// <summary>
        /// Copies a parsed AxisInfo onto a newly created axis. Several script names map to
        /// differently named axis properties (MaxVelocitySystem to MaxVelocityPid, TorMaximumOutput
        /// to MaxTorquePid, MinPositionLag to IntargetRange, MaxVelocityApplication to
        /// MaxVelocity), mirroring the pairs used by writeAxis; a change on either side has to keep
        /// these pairs aligned.
        /// </summary>
        private static void configureAxis(AxisInfo axisInfo, IAxisConfig axis, IAxisUiControlModeManager axisUiControlModeMgr)
        {
            axis.Index.SetConfigAndInput(axisInfo.EtherCatIndex);
            axis.CustomName.SetConfigAndInput(axisInfo.CustomName);
            axis.EthercatAlias.SetConfigAndInput(axisInfo.EthercatAlias);
            // The script stores a full ControlMode integer, which SimpleControlModeHelper reduces
            // to the simple mode the UI manager holds; writeAxis expands it again through
            // getMasterInterpolationControlMode.
            axisUiControlModeMgr.SetSelectedSimpleControlMode(SimpleControlModeHelper.ToSimpleControlMode(axisInfo.ControlMode));

            axis.PositiveSoftLimit.SetConfigAndInput(axisInfo.SoftLimitPositive);
            axis.NegativeSoftLimit.SetConfigAndInput(axisInfo.SoftLimitNegative);
            axis.EnablePositiveSoftLimit.SetConfigAndInput(axisInfo.EnableSoftLimitPositive);
            axis.EnableNegativeSoftLimit.SetConfigAndInput(axisInfo.EnableSoftLimitNegative);

            axis.NegativeLimit.BitOffset.SetConfigAndInput(axisInfo.SensorLimitNegOffset);
            axis.NegativeLimit.Invert.SetConfigAndInput(axisInfo.InvertSensorLimitNeg);
            axis.NegativeLimit.Enabled.SetConfigAndInput(axisInfo.EnableSensorLimitNeg);

            // A module setting exists exactly when the script supplied an index other than
            // DEFAULT_MODULE_INDEX; because writeAxis omits the index and type lines for sensors
            // without a module setting, those sensors read back with the default and stay without
            // one.
            axis.NegativeLimit.IsModuleSettingExist.SetConfigAndInput(!(axisInfo.SensorLimitNegModuleIndex == SensorConfig.DEFAULT_MODULE_INDEX));
            // The boolean module type is true for an axis and false for an IO module, the same
            // encoding writeAxis produces.
            axis.NegativeLimit.ModuleType.SetConfigAndInput(new ModuleTypeWrapper(axisInfo.SensorLimitNegModuleType ? ModuleType.Axis : ModuleType.Io));
            axis.NegativeLimit.Index.SetConfigAndInput(axisInfo.SensorLimitNegModuleIndex);

            axis.PositiveLimit.BitOffset.SetConfigAndInput(axisInfo.SensorLimitPosOffset);
            axis.PositiveLimit.Invert.SetConfigAndInput(axisInfo.InvertSensorLimitPos);
            axis.PositiveLimit.Enabled.SetConfigAndInput(axisInfo.EnableSensorLimitPos);

            axis.PositiveLimit.IsModuleSettingExist.SetConfigAndInput(!(axisInfo.SensorLimitPosModuleIndex == SensorConfig.DEFAULT_MODULE_INDEX));
            axis.PositiveLimit.ModuleType.SetConfigAndInput(new ModuleTypeWrapper(axisInfo.SensorLimitPosModuleType ? ModuleType.Axis : ModuleType.Io));
            axis.PositiveLimit.Index.SetConfigAndInput(axisInfo.SensorLimitPosModuleIndex);

            axis.HomingSwitch.BitOffset.SetConfigAndInput(axisInfo.HomeSensorOffset);
            axis.HomingSwitch.Invert.SetConfigAndInput(axisInfo.InvertHomeSensor);

            axis.HomingSwitch.IsModuleSettingExist.SetConfigAndInput(!(axisInfo.HomeSensorModuleIndex == SensorConfig.DEFAULT_MODULE_INDEX));
            axis.HomingSwitch.ModuleType.SetConfigAndInput(new ModuleTypeWrapper(axisInfo.HomeSensorModuleType ? ModuleType.Axis : ModuleType.Io));
            axis.HomingSwitch.Index.SetConfigAndInput(axisInfo.HomeSensorModuleIndex);

            axis.HomingDirection.SetConfigAndInput(new MC_DirectionWrapper(axisInfo.HomingDirection));
            axis.HomingMode.SetConfigAndInput(new HomingModeWrapper(axisInfo.HomingMode));
            axis.SlaveHomingMode.SetConfigAndInput(axisInfo.SlaveHomingMode);

            axis.MaxVelocityPid.SetConfigAndInput(axisInfo.MaxVelocitySystem);
            axis.MaxTorquePid.SetConfigAndInput(axisInfo.TorMaximumOutput);
            axis.MaxPositionLag.SetConfigAndInput(axisInfo.MaxPositionLag);
            axis.IntargetRange.SetConfigAndInput(axisInfo.MinPositionLag);
            axis.MotionProfileType.SetConfigAndInput(new MotionProfileTypeWrapper(axisInfo.MotionProfileType));

            axis.HomingAcceleration.SetConfigAndInput(axisInfo.HomingAcceleration);
            axis.HomingDeceleration.SetConfigAndInput(axisInfo.HomingDeceleration);
            axis.HomingMinimumVelocity.SetConfigAndInput(axisInfo.MinHomingVelocity);
            axis.HomingMaximumVelocity.SetConfigAndInput(axisInfo.MaxHomingVelocity);


            axis.MinVelocity.SetConfigAndInput(axisInfo.MinVelocitySystem);
            axis.MaxVelocity.SetConfigAndInput(axisInfo.MaxVelocityApplication);
            axis.MaxAcceleration.SetConfigAndInput(axisInfo.MaxAccelerationApplication);
            axis.MaxDeceleration.SetConfigAndInput(axisInfo.MaxDecelerationApplication);
            axis.MaxJerk.SetConfigAndInput(axisInfo.MaxJerkApplication);
            // MaxJolt is not read from the script; it is set to 0 to agree with the fixed MaxJolt
            // 0.0 line that writeAxis emits.
            axis.MaxJolt.SetConfigAndInput(0d);


            axis.Unit.Numerator.SetConfigAndInput(axisInfo.CountPerUnitNumerator);
            axis.Unit.Denominator.SetConfigAndInput(axisInfo.CountPerUnitDenominator);
            axis.Unit.Reverse.SetConfigAndInput(axisInfo.CountPerUnitReverse);
            // Unit conversion is enabled unconditionally, matching the fixed RealUnitConversion
            // True line in writeAxis.
            axis.Unit.Enable.SetConfigAndInput(true);
            axis.TorqueReverse.SetConfigAndInput(axisInfo.TorquePolarityReverse);

            axis.InternalUnit.Numerator.SetConfigAndInput(axisInfo.ExtraCountPerUnitNumerator);
            axis.InternalUnit.Denominator.SetConfigAndInput(axisInfo.ExtraCountPerUnitDenominator);
            axis.InternalUnit.Reverse.SetConfigAndInput(axisInfo.ExtraCountPerUnitReverse);


            axis.PosToVelRatio.SetConfigAndInput(axisInfo.PosToVelRatio);

            axis.VelocityPid.ProportionalGain.SetConfigAndInput(axisInfo.VelKp);
            axis.VelocityPid.IntegralGain.SetConfigAndInput(axisInfo.VelKi);
            axis.VelocityPid.DerivativeGain.SetConfigAndInput(axisInfo.VelKd);
            axis.VelocityPid.AccelerationFeedforwardGain.SetConfigAndInput(axisInfo.VelKaa);
            axis.VelocityPid.DecelerationFeedforwardGain.SetConfigAndInput(axisInfo.VelKad);
            axis.VelocityPid.VelocityFeedforwardGain.SetConfigAndInput(axisInfo.VelKv);
            axis.VelocityPid.ReducedGainDelay.SetConfigAndInput(axisInfo.VelReducedGainsDelay);
            axis.VelocityPid.ReducedGainFactor.SetConfigAndInput(axisInfo.VelRgFactor);

            axis.VelocityPid.IntegralErrorLimit.SetConfigAndInput(axisInfo.VelKiLimitPercent);
            axis.VelocityPid.FeedbackDelay.SetConfigAndInput(axisInfo.VelFeedbackDelay);

            axis.VelocityPid.IntegralGainReducedOnly.SetConfigAndInput(axisInfo.VelKiStoppedOnly);
            axis.VelocityPid.DerivativeUseInternalPosition.SetConfigAndInput(axisInfo.VelKdUseInternalPos);


            axis.TorquePid.ProportionalGain.SetConfigAndInput(axisInfo.TorKp);
            axis.TorquePid.IntegralGain.SetConfigAndInput(axisInfo.TorKi);
            axis.TorquePid.DerivativeGain.SetConfigAndInput(axisInfo.TorKd);
            axis.TorquePid.AccelerationFeedforwardGain.SetConfigAndInput(axisInfo.TorKaa);
            axis.TorquePid.DecelerationFeedforwardGain.SetConfigAndInput(axisInfo.TorKad);
            axis.TorquePid.VelocityFeedforwardGain.SetConfigAndInput(axisInfo.TorKv);
            axis.TorquePid.ReducedGainDelay.SetConfigAndInput(axisInfo.TorReducedGainsDelay);
            axis.TorquePid.ReducedGainFactor.SetConfigAndInput(axisInfo.TorRgFactor);

            axis.TorquePid.IntegralErrorLimit.SetConfigAndInput(axisInfo.TorKiLimitPercent);
            axis.TorquePid.FeedbackDelay.SetConfigAndInput(axisInfo.TorFeedbackDelay);

            axis.TorquePid.IntegralGainReducedOnly.SetConfigAndInput(axisInfo.TorKiStoppedOnly);
            axis.TorquePid.DerivativeUseInternalPosition.SetConfigAndInput(axisInfo.TorKdUseInternalPos);
        }

        /// <summary>
        /// True while either script is being parsed; used as the guard at the top of both Write
        /// methods.
        /// </summary>
        private bool isReading()
        {
            return _isReadingAxes || _isReadingMain;
        }

        /// <summary>
        /// Stores one KsAxes property line into the AxisInfo for its axis position. The name is
        /// split at the first dot into an axis part and a property; properties without a case
        /// below, such as the fixed EnablePosLagMonitoring or InterpolationTime lines, fall into
        /// default and are ignored.
        /// </summary>
        private void readAxes(string varName, string varValue, Dictionary<int, AxisInfo> axisInfoList)
        {
            if (varName.StartsWith("ksReturn"))
                return;

            // Example: //AxisConfig1.CustomName splits into //AxisConfig1 and CustomName, and
            // removing AxisConfig and // leaves 1. A name without a dot makes IndexOf return -1
            // and Substring throw, which is why ksReturn lines are filtered out first.
            var axis = varName.Substring(0, varName.IndexOf('.'));
            var axisProp = varName.Substring(varName.IndexOf('.') + 1);

            var uiSequence = int.Parse(axis.Replace(AXIS_CONFIG, "").Replace("//", ""));
            createAxisInfoIfNecessary(axisInfoList, uiSequence);

            switch (axisProp)
            {
                case "CustomName":
                    axisInfoList[uiSequence].CustomName = varValue;
                    break;
                case "DeviceName":
                    axisInfoList[uiSequence].DeviceName = varValue;
                    break;
                case "VendorId":
                    axisInfoList[uiSequence].VendorId = Convert.ToUInt32(varValue);
                    break;
                case "ProductCode":
                    axisInfoList[uiSequence].ProductCode = Convert.ToUInt32(varValue);
                    break;
                case "RevisionNumber":
                    axisInfoList[uiSequence].RevisionNumber = Convert.ToUInt32(varValue);
                    break;
                case "SerialNumber":
                    axisInfoList[uiSequence].SerialNumber = Convert.ToUInt32(varValue);
                    break;
                case "EthercatAlias":
                    axisInfoList[uiSequence].EthercatAlias = Convert.ToUInt16(varValue);
                    break;
                case "ControlMode":
                    // Enum values are stored as integers and cast back here without range
                    // checking.
                    axisInfoList[uiSequence].ControlMode = (RennoLix.KINGSTAR.API.ControlMode)Convert.ToInt32(varValue);
                    break;
                case "MaxVelocitySystem":
                    axisInfoList[uiSequence].MaxVelocitySystem = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "EnableSoftLimitPositive":
                    axisInfoList[uiSequence].EnableSoftLimitPositive = Convert.ToBoolean(varValue);
                    break;
                case "EnableSoftLimitNegative":
                    axisInfoList[uiSequence].EnableSoftLimitNegative = Convert.ToBoolean(varValue);
                    break;
                case "SensorLimitNegModuleIndex":
                    axisInfoList[uiSequence].SensorLimitNegModuleIndex = Convert.ToInt32(varValue);
                    break;
                case "SensorLimitNegModuleType":
                    axisInfoList[uiSequence].SensorLimitNegModuleType = Convert.ToBoolean(varValue);
                    break;
                case "SensorLimitNegOffset":
                    axisInfoList[uiSequence].SensorLimitNegOffset = Convert.ToInt32(varValue);
                    break;
                case "InvertSensorLimitNeg":
                    axisInfoList[uiSequence].InvertSensorLimitNeg = Convert.ToBoolean(varValue);
                    break;
                case "EnableSensorLimitNeg":
                    axisInfoList[uiSequence].EnableSensorLimitNeg = Convert.ToBoolean(varValue);
                    break;
                case "SensorLimitPosModuleIndex":
                    axisInfoList[uiSequence].SensorLimitPosModuleIndex = Convert.ToInt32(varValue);
                    break;
                case "SensorLimitPosModuleType":
                    axisInfoList[uiSequence].SensorLimitPosModuleType = Convert.ToBoolean(varValue);
                    break;
                case "SensorLimitPosOffset":
                    axisInfoList[uiSequence].SensorLimitPosOffset = Convert.ToInt32(varValue);
                    break;
                case "InvertSensorLimitPos":
                    axisInfoList[uiSequence].InvertSensorLimitPos = Convert.ToBoolean(varValue);
                    break;
                case "EnableSensorLimitPos":
                    axisInfoList[uiSequence].EnableSensorLimitPos = Convert.ToBoolean(varValue);
                    break;
                case "HomeSensorModuleIndex":
                    axisInfoList[uiSequence].HomeSensorModuleIndex = Convert.ToInt32(varValue);
                    break;
                case "HomeSensorModuleType":
                    axisInfoList[uiSequence].HomeSensorModuleType = Convert.ToBoolean(varValue);
                    break;
                case "HomeSensorOffset":
                    axisInfoList[uiSequence].HomeSensorOffset = Convert.ToInt32(varValue);
                    break;
                case "HomingMode":
                    axisInfoList[uiSequence].HomingMode = (RennoLix.KINGSTAR.API.HomingMode)Convert.ToInt32(varValue);
                    break;
                case "SlaveHomingMode":
                    axisInfoList[uiSequence].SlaveHomingMode = Convert.ToInt32(varValue);
                    break;
                case "HomingDirection":
                    axisInfoList[uiSequence].HomingDirection = (RennoLix.KINGSTAR.API.MC_Direction)Convert.ToInt32(varValue);
                    break;
                case "MaxHomingVelocity":
                    axisInfoList[uiSequence].MaxHomingVelocity = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MinHomingVelocity":
                    axisInfoList[uiSequence].MinHomingVelocity = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "HomingAcceleration":
                    axisInfoList[uiSequence].HomingAcceleration = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "HomingDeceleration":
                    axisInfoList[uiSequence].HomingDeceleration = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "InvertHomeSensor":
                    axisInfoList[uiSequence].InvertHomeSensor = Convert.ToBoolean(varValue);
                    break;
                case "SoftLimitPositive":
                    axisInfoList[uiSequence].SoftLimitPositive = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "SoftLimitNegative":
                    axisInfoList[uiSequence].SoftLimitNegative = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MaxVelocityApplication":
                    axisInfoList[uiSequence].MaxVelocityApplication = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MaxAcceleration":
                    axisInfoList[uiSequence].MaxAccelerationApplication = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MaxDeceleration":
                    axisInfoList[uiSequence].MaxDecelerationApplication = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MaxJerk":
                    axisInfoList[uiSequence].MaxJerkApplication = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorMaximumOutput":
                    axisInfoList[uiSequence].TorMaximumOutput = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MinVelocitySystem":
                    axisInfoList[uiSequence].MinVelocitySystem = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MaxPositionLag":
                    axisInfoList[uiSequence].MaxPositionLag = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MinPositionLag":
                    axisInfoList[uiSequence].MinPositionLag = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "CountPerUnitNumerator":
                    axisInfoList[uiSequence].CountPerUnitNumerator = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "CountPerUnitDenominator":
                    axisInfoList[uiSequence].CountPerUnitDenominator = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "CountPerUnitReverse":
                    axisInfoList[uiSequence].CountPerUnitReverse = Convert.ToBoolean(varValue);
                    break;
                case "TorquePolarityReverse":
                    axisInfoList[uiSequence].TorquePolarityReverse = Convert.ToBoolean(varValue);
                    break;
                case "ExtraCountPerUnitNumerator":
                    axisInfoList[uiSequence].ExtraCountPerUnitNumerator = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "ExtraCountPerUnitDenominator":
                    axisInfoList[uiSequence].ExtraCountPerUnitDenominator = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "ExtraCountPerUnitReverse":
                    axisInfoList[uiSequence].ExtraCountPerUnitReverse = Convert.ToBoolean(varValue);
                    break;
                case "PosToVelRatio":
                    axisInfoList[uiSequence].PosToVelRatio = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "MotionProfileType":
                    axisInfoList[uiSequence].MotionProfileType = (RennoLix.KINGSTAR.API.MotionProfileType)int.Parse(varValue);
                    break;
                case "VelKp":
                    axisInfoList[uiSequence].VelKp = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelKi":
                    axisInfoList[uiSequence].VelKi = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelKd":
                    axisInfoList[uiSequence].VelKd = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelKaa":
                    axisInfoList[uiSequence].VelKaa = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelKad":
                    axisInfoList[uiSequence].VelKad = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelKv":
                    axisInfoList[uiSequence].VelKv = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelReducedGainsDelay":
                    axisInfoList[uiSequence].VelReducedGainsDelay = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelRgFactor":
                    axisInfoList[uiSequence].VelRgFactor = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelKiLimitPercent":
                    axisInfoList[uiSequence].VelKiLimitPercent = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelFeedbackDelay":
                    axisInfoList[uiSequence].VelFeedbackDelay = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "VelKiStoppedOnly":
                    axisInfoList[uiSequence].VelKiStoppedOnly = Convert.ToBoolean(varValue);
                    break;
                case "VelKdUseInternalPos":
                    axisInfoList[uiSequence].VelKdUseInternalPos = Convert.ToBoolean(varValue);
                    break;
                case "TorKp":
                    axisInfoList[uiSequence].TorKp = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorKi":
                    axisInfoList[uiSequence].TorKi = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorKd":
                    axisInfoList[uiSequence].TorKd = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorKaa":
                    axisInfoList[uiSequence].TorKaa = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorKad":
                    axisInfoList[uiSequence].TorKad = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorKv":
                    axisInfoList[uiSequence].TorKv = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorReducedGainsDelay":
                    axisInfoList[uiSequence].TorReducedGainsDelay = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorRgFactor":
                    axisInfoList[uiSequence].TorRgFactor = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorKiLimitPercent":
                    axisInfoList[uiSequence].TorKiLimitPercent = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorFeedbackDelay":
                    axisInfoList[uiSequence].TorFeedbackDelay = Convert.ToDouble(varValue, CultureInfo.InvariantCulture);
                    break;
                case "TorKiStoppedOnly":
                    axisInfoList[uiSequence].TorKiStoppedOnly = Convert.ToBoolean(varValue);
                    break;
                case "TorKdUseInternalPos":
                    axisInfoList[uiSequence].TorKdUseInternalPos = Convert.ToBoolean(varValue);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Emits one axis block: seven commented identity lines, fixed values not taken from the
        /// axis configuration, the configurable properties, sensor module references only where
        /// set, and finally the ksConfigureAxis call that binds the EtherCAT index to this axis's
        /// AxisConfigN variable. uiSequence is the axis's position in _slaves.Axes.
        /// </summary>
        private void writeAxis(StringBuilder sb, IAxisConfig axis, IAxisUiControlModeManager axisUiControlModeManager, int uiSequence)
        {
            // The // prefix turns these into comments in the generated script, yet readAxes still
            // parses them because it removes // from the axis part of the name.
            sb.Append("//" + assignAxisProp(uiSequence, "CustomName", axis.CustomName.ConfigValue));
            sb.Append("//" + assignAxisProp(uiSequence, "DeviceName", axis.Name.ConfigValue));
            sb.Append("//" + assignAxisProp(uiSequence, "VendorId", axis.VendorId.ConfigValue));
            sb.Append("//" + assignAxisProp(uiSequence, "ProductCode", axis.ProductCode.ConfigValue));
            sb.Append("//" + assignAxisProp(uiSequence, "RevisionNumber", axis.RevisionNumber.ConfigValue));
            sb.Append("//" + assignAxisProp(uiSequence, "SerialNumber", axis.SerialNumber.ConfigValue));
            sb.Append("//" + assignAxisProp(uiSequence, "EthercatAlias", axis.EthercatAlias.ConfigValue));
            
            // These lines are the same on every save; readAxes has no case for them, and
            // configureAxis sets the matching MaxJolt and unit enable values itself.
            sb.Append(assignAxisProp(uiSequence, "EnablePosLagMonitoring", true));
            sb.Append(assignAxisProp(uiSequence, "MaxJolt", "0.0"));
            sb.Append(assignAxisProp(uiSequence, "SlaveHomeOffset", "0.0"));
            sb.Append(assignAxisProp(uiSequence, "SlaveControlLimit", false));
            // The interpolation time follows the subsystem cycle setting, written as the same
            // integer as ksPeriod in KsMain.
            sb.Append(assignAxisProp(uiSequence, "InterpolationTime", (int)_subsystemConfig.Cycle.ConfigValue.Value));

            // The axis stores only a simple control mode; it is expanded here to closed-loop
            // position, closed-loop velocity or torque control, and any other value throws.
            sb.Append(assignAxisProp(uiSequence, "ControlMode", (int)(getMasterInterpolationControlMode(axisUiControlModeManager.SelectedSimpleControlModeVal))));


            sb.Append(assignAxisProp(uiSequence, "SoftLimitPositive", axis.PositiveSoftLimit.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "SoftLimitNegative", axis.NegativeSoftLimit.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "EnableSoftLimitPositive", axis.EnablePositiveSoftLimit.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "EnableSoftLimitNegative", axis.EnableNegativeSoftLimit.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "SensorLimitNegOffset", axis.NegativeLimit.BitOffset.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "InvertSensorLimitNeg", axis.NegativeLimit.Invert.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "EnableSensorLimitNeg", axis.NegativeLimit.Enabled.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "SensorLimitPosOffset", axis.PositiveLimit.BitOffset.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "InvertSensorLimitPos", axis.PositiveLimit.Invert.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "EnableSensorLimitPos", axis.PositiveLimit.Enabled.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "HomeSensorOffset", axis.HomingSwitch.BitOffset.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "InvertHomeSensor", axis.HomingSwitch.Invert.ConfigValue));


            
            // Omitted for sensors without a module reference; on the next read the absent index
            // leaves the AxisInfo default in place, which configureAxis reads as no module
            // setting.
            if (axis.NegativeLimit.IsModuleSettingExist.ConfigValue)
            {
                sb.Append(assignAxisProp(uiSequence,
                    "SensorLimitNegModuleType",
                    (axis.NegativeLimit.ModuleType.ConfigValue.Value == ModuleType.Axis)
                ));
                sb.Append(assignAxisProp(uiSequence,
                    "SensorLimitNegModuleIndex",
                    axis.NegativeLimit.Index.ConfigValue
                ));
            }

            if (axis.PositiveLimit.IsModuleSettingExist.ConfigValue)
            {
                sb.Append(assignAxisProp(uiSequence,
                    "SensorLimitPosModuleType",
                    (axis.PositiveLimit.ModuleType.ConfigValue.Value == ModuleType.Axis)
                ));
                sb.Append(assignAxisProp(uiSequence,
                    "SensorLimitPosModuleIndex",
                    axis.PositiveLimit.Index.ConfigValue
                ));
            }

            if (axis.HomingSwitch.IsModuleSettingExist.ConfigValue)
            {
                sb.Append(assignAxisProp(uiSequence,
                    "HomeSensorModuleType",
                    (axis.HomingSwitch.ModuleType.ConfigValue.Value == ModuleType.Axis)
                ));
                sb.Append(assignAxisProp(uiSequence,
                    "HomeSensorModuleIndex",
                    axis.HomingSwitch.Index.ConfigValue
                ));
            }

            sb.Append(assignAxisProp(uiSequence, "MinHomingVelocity", axis.HomingMinimumVelocity.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MaxHomingVelocity", axis.HomingMaximumVelocity.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "HomingAcceleration", axis.HomingAcceleration.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "HomingDeceleration", axis.HomingDeceleration.ConfigValue));
            // Enum-valued properties are written as integers and cast back in readAxes.
            sb.Append(assignAxisProp(uiSequence, "HomingDirection", (int)axis.HomingDirection.ConfigValue.Value));
            sb.Append(assignAxisProp(uiSequence, "HomingMode", (int) axis.HomingMode.ConfigValue.Value));
            sb.Append(assignAxisProp(uiSequence, "SlaveHomingMode", axis.SlaveHomingMode.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MotionProfileType", (int) axis.MotionProfileType.ConfigValue.Value));

            sb.Append(assignAxisProp(uiSequence, "TorMaximumOutput", axis.MaxTorquePid.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MaxVelocitySystem", axis.MaxVelocityPid.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MinVelocitySystem", axis.MinVelocity.ConfigValue));
            // MaxVelocityApplication is written from MaxVelocity; configureAxis maps it back.
            sb.Append(assignAxisProp(uiSequence, "MaxVelocityApplication", axis.MaxVelocity.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MaxAcceleration", axis.MaxAcceleration.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MaxDeceleration", axis.MaxDeceleration.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MaxJerk", axis.MaxJerk.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MaxPositionLag", axis.MaxPositionLag.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "MinPositionLag", axis.IntargetRange.ConfigValue));


            sb.Append(assignAxisProp(uiSequence, "RealUnitConversion", true));
            sb.Append(assignAxisProp(uiSequence, "CountPerUnitNumerator", axis.Unit.Numerator.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "CountPerUnitDenominator", axis.Unit.Denominator.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "CountPerUnitReverse", axis.Unit.Reverse.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorquePolarityReverse", axis.TorqueReverse.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "ExtraCountPerUnitNumerator", axis.InternalUnit.Numerator.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "ExtraCountPerUnitDenominator", axis.InternalUnit.Denominator.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "ExtraCountPerUnitReverse", axis.InternalUnit.Reverse.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "PosToVelRatio", axis.PosToVelRatio.ConfigValue));
            
            sb.Append(assignAxisProp(uiSequence, "VelKp", axis.VelocityPid.ProportionalGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelKi", axis.VelocityPid.IntegralGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelKd", axis.VelocityPid.DerivativeGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelKaa", axis.VelocityPid.AccelerationFeedforwardGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelKad", axis.VelocityPid.DecelerationFeedforwardGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelKv", axis.VelocityPid.VelocityFeedforwardGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelReducedGainsDelay", axis.VelocityPid.ReducedGainDelay.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelRgFactor", axis.VelocityPid.ReducedGainFactor.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "VelKiLimitPercent", axis.VelocityPid.IntegralErrorLimit.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelFeedbackDelay", axis.VelocityPid.FeedbackDelay.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "VelKiStoppedOnly", axis.VelocityPid.IntegralGainReducedOnly.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "VelKdUseInternalPos", axis.VelocityPid.DerivativeUseInternalPosition.ConfigValue));


            sb.Append(assignAxisProp(uiSequence, "TorKp", axis.TorquePid.ProportionalGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorKi", axis.TorquePid.IntegralGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorKd", axis.TorquePid.DerivativeGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorKaa", axis.TorquePid.AccelerationFeedforwardGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorKad", axis.TorquePid.DecelerationFeedforwardGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorKv", axis.TorquePid.VelocityFeedforwardGain.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorReducedGainsDelay", axis.TorquePid.ReducedGainDelay.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorRgFactor", axis.TorquePid.ReducedGainFactor.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "TorKiLimitPercent", axis.TorquePid.IntegralErrorLimit.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorFeedbackDelay", axis.TorquePid.FeedbackDelay.ConfigValue));

            sb.Append(assignAxisProp(uiSequence, "TorKiStoppedOnly", axis.TorquePid.IntegralGainReducedOnly.ConfigValue));
            sb.Append(assignAxisProp(uiSequence, "TorKdUseInternalPos", axis.TorquePid.DerivativeUseInternalPosition.ConfigValue));



            // The //params line contains no := and is skipped on read.
            sb.Append(string.Format("//params: EtherCatIndex, axisConfigVarAddr{0}", NEW_LINE));
            // Produces, for example, ksReturn:=ksConfigureAxis(3,ADR(AxisConfig1)); for EtherCAT
            // index 3 at list position 1; ReadKsAxes takes the first argument as the index and the
            // digits of the second as the position.
            sb.Append(getCode("ksReturn", string.Format("{0}({1},ADR({2}{3}))", "ksConfigureAxis", axis.Index.ConfigValue, AXIS_CONFIG, uiSequence)));
        }

        /// <summary>
        /// Maps the simple control mode held by the UI manager to the ControlMode written into
        /// KsAxes; only Position, Velocity and Torque are accepted.
        /// </summary>
        private ControlMode getMasterInterpolationControlMode(SimpleControlMode simpleMode)
        {
            switch (simpleMode)
            {
                case SimpleControlMode.Position:
                    return ControlMode.PositionControlClosedLoop;
                case SimpleControlMode.Velocity:
                    return ControlMode.VelocityControlClosedLoop;
                case SimpleControlMode.Torque:
                    return ControlMode.TorqueControl;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Ensures an entry exists for index so callers can use the indexer right afterwards; an
        /// existing entry is kept, so all lines for the same module accumulate in one IoInfo.
        /// </summary>
        private static void createIoInfoIfNecessary(Dictionary<int, IoInfo> ioInfoList, int index)
        {
            IoInfo tmp;
            if (!ioInfoList.TryGetValue(index, out tmp))
                ioInfoList.Add(index, new IoInfo());
        }

        /// <summary>
        /// Same pattern as createIoInfoIfNecessary, for axis entries keyed by list position.
        /// </summary>
        private static void createAxisInfoIfNecessary(Dictionary<int, AxisInfo> axisInfoList, int uiSequence)
        {
            AxisInfo tmp;
            if (!axisInfoList.TryGetValue(uiSequence, out tmp))
                axisInfoList.Add(uiSequence, new AxisInfo());
        }

        /// <summary>
        /// Reads the number inside the last [...] of a name. Example: //ksCustomName[3] gives the
        /// substring 3], TrimEnd removes ] and /, and int.Parse returns 3. A name without [ makes
        /// LastIndexOf return -1, so the whole name reaches int.Parse, which throws.
        /// </summary>
        private static int getArrayIndex(string varName)
        {
            return int.Parse(varName.Substring(varName.LastIndexOf('[') + 1).TrimEnd(new char[] { ']','/' }));
        }

        /// <summary>
        /// Splits a call's argument list into trimmed strings. Example: KsConfigureModule(2, 8, 0,
        /// ADR(%IB2.0), ADR(%QB2.0)) loses the function name and leading (, TrimEnd strips both
        /// closing parentheses, and the split gives 2, 8, 0, ADR(%IB2.0) and ADR(%QB2.0, so the
        /// last argument keeps an unbalanced parenthesis. A comma inside an argument would split it
        /// further.
        /// </summary>
        private List<string> getParameters(string functionName, string functionCall)
        {
            return functionCall.Replace(functionName, "")
                .TrimStart(new char[] {'('})
                .TrimEnd(new char[] { ')' })
                .Split(new char[] { ',' })
                .ToList()
                .Select(d => d.Trim(new char[] { ' ' }))
                .ToList();

        }

        /// <summary>
        /// Formats an indexed assignment, for example //VendorId with value 1234 and index 2 gives
        /// //VendorId[2]:=1234; followed by NEW_LINE.
        /// </summary>
        private string getCode(string varName, object varValue, int arrayIndex)
        {
            return string.Format("{0}[{1}]:={2};{3}", varName, arrayIndex.ToString(), getValueString(varValue), NEW_LINE);
        }

        /// <summary>
        /// Formats a plain assignment, for example ksAutoRestart with true gives
        /// ksAutoRestart:=True; followed by NEW_LINE.
        /// </summary>
        private string getCode(string varName, object varValue)
        {
            return string.Format("{0}:={1};{2}", varName, getValueString(varValue), NEW_LINE);
        }

        /// <summary>
        /// Formats one axis property line, for example position 0, VelKp and 1.5 give
        /// AxisConfig0.VelKp:=1.5; followed by NEW_LINE.
        /// </summary>
        private string assignAxisProp(int axisUiSequence, string propertyName, object propertyValue)
        {
            return string.Format("{0}{1}.{2}:={3};{4}", AXIS_CONFIG, axisUiSequence, propertyName, getValueString(propertyValue), NEW_LINE);
        }

        /// <summary>
        /// Converts a value to script text: booleans become True or False, integers and strings are
        /// written as they are, and doubles or floats get a decimal point when their text lacks
        /// one.
        /// </summary>
        private string getValueString(object value)
        {
            // Formatted with the invariant culture, so decimals always use a dot.
            var str = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is double || value is float)
            {
                //
                // 1이라고 적으면, 형식을 따지는 언어에서 실수형이 아닌 정수형으로 인식하기 때문에
                // .0추가
                //
                if (!str.Contains("."))
                    str += ".0";
            }

            // Example: 2.0 is formatted as 2 and returned as 2.0, while 0.25 is returned
            // unchanged.
            return str;
        }

        /// <summary>
        /// Splits a statement into name and value at :=, after removing trailing semicolons.
        /// Example: ksPeriod:=1000; gives ksPeriod and 1000. Lines without :=, including empty
        /// lines and //params lines, return false with both outputs empty. If a line holds a second
        /// :=, the value stops before it.
        /// </summary>
        private static bool getNameValueFromLine(string line, out string varName, out string varValue)
        {
            var ckunks = line.TrimEnd(new char[] { ';' }).Split(new string[] { ":=" }, StringSplitOptions.None);
            if (ckunks.Length < 2)
            {
                varName = varValue = string.Empty;
                return false;
            }

            varName = ckunks[0];
            varValue = ckunks[1];
            return true;
        }

        /// <summary>
        /// Parses the stored project version; any exception from DataGet or the Version constructor
        /// yields 0.0, which ReadKsMain treats as older than 3.7.
        /// </summary>
        private Version getProjectVersion()
        {
            try
            {
                return new Version(_alframework.DataGet(XmlPath.ProjectVersion, 0));
            }
            catch (Exception)
            {
                return new Version(0, 0);
            }
        }

        /// <summary>
        /// Temporary record for one IO module while KsMain is parsed; filled field by field from
        /// separate lines and turned into an offline IO module at the end of ReadKsMain.
        /// </summary>
        private class IoInfo
        {
            public int EtherCatIndex { get; set; }
            public uint InputLength { get; set; }
            public uint OutputLength { get; set; }
            public string CustomName { get; set; }
            public string DeviceName { get; set; }
            public uint VendorId { get; set; }
            public uint ProductCode { get; set; }
            public uint RevisionNumber { get; set; }
            public uint SerialNumber { get; set; }
            public ushort EthercatAlias { get; set; }
        }

        /// <summary>
        /// Temporary record for one axis while KsAxes is parsed. Fields absent from the script keep
        /// their defaults, which configureAxis then applies to the new axis; for example, a script
        /// without a VelKp line leaves that gain at 0.
        /// </summary>
        private class AxisInfo
        {
            public int EtherCatIndex { get; set; }


            public double SoftLimitPositive { get; set; }
            public double SoftLimitNegative { get; set; }

            public bool EnableSoftLimitPositive { get; set; }
            public bool EnableSoftLimitNegative { get; set; }

            /// <summary>
            /// Module indexes start at DEFAULT_MODULE_INDEX because writeAxis omits the index line
            /// for sensors without a module, and configureAxis decides whether a module setting
            /// exists by comparing against that default.
            /// </summary>
            public int SensorLimitNegModuleIndex { get; set; } = SensorConfig.DEFAULT_MODULE_INDEX;
            public bool SensorLimitNegModuleType { get; set; }
            public int SensorLimitNegOffset { get; set; } = SensorConfig.DEFAULT_BIT_OFFSET;
            public bool InvertSensorLimitNeg { get; set; }
            public bool EnableSensorLimitNeg { get; set; }

            public int SensorLimitPosModuleIndex { get; set; } = SensorConfig.DEFAULT_MODULE_INDEX;
            public bool SensorLimitPosModuleType { get; set; }
            public int SensorLimitPosOffset { get; set; } = SensorConfig.DEFAULT_BIT_OFFSET;
            public bool InvertSensorLimitPos { get; set; }
            public bool EnableSensorLimitPos { get; set; }

            public int HomeSensorModuleIndex { get; set; } = SensorConfig.DEFAULT_MODULE_INDEX;
            public bool HomeSensorModuleType { get; set; }
            public int HomeSensorOffset { get; set; } = SensorConfig.DEFAULT_BIT_OFFSET;
            public bool InvertHomeSensor { get; set; }

            public double MinHomingVelocity { get; set; }
            public double MaxHomingVelocity { get; set; }
            public double HomingAcceleration { get; set; }
            public double HomingDeceleration { get; set; }


            public MC_Direction HomingDirection { get; set; }
            public HomingMode HomingMode { get; set; }
            public int SlaveHomingMode { get; set; }

            public MotionProfileType MotionProfileType { get; set; }

            public double MaxVelocitySystem { get; set; }
            public double TorMaximumOutput { get; set; }


            public double MinVelocitySystem { get; set; }
            public double MaxVelocityApplication { get; set; }
            public double MaxAccelerationApplication { get; set; }
            public double MaxDecelerationApplication { get; set; }
            public double MaxJerkApplication { get; set; }

            public double MaxPositionLag { get; set; }
            public double MinPositionLag { get; set; }

            public double CountPerUnitNumerator { get; set; }
            public double CountPerUnitDenominator { get; set; }
            public bool CountPerUnitReverse { get; set; }
            public bool TorquePolarityReverse { get; set; }

            public double ExtraCountPerUnitNumerator { get; set; }
            public double ExtraCountPerUnitDenominator { get; set; }
            public bool ExtraCountPerUnitReverse { get; set; }

            public double PosToVelRatio { get; set; }

            public string CustomName { get; set; }
            public string DeviceName { get; set; }
            public uint VendorId { get; set; }
            public uint ProductCode { get; set; }
            public uint RevisionNumber { get; set; }
            public uint SerialNumber { get; set; }
            public ushort EthercatAlias { get; set; }
            public ControlMode ControlMode { get; set; }



            public double VelFeedbackDelay { get; set; }
            public double VelKp { get; set; }
            public double VelKi { get; set; }
            public double VelKiLimitPercent { get; set; }
            public double VelKd { get; set; }
            public double VelKv { get; set; }
            public double VelKaa { get; set; }
            public double VelKad { get; set; }
            public double VelKj { get; set; }
            public double VelReducedGainsDelay { get; set; }
            public double VelRgFactor { get; set; }
            public bool VelKiStoppedOnly { get; set; }
            public bool VelKdUseInternalPos { get; set; }

            public double TorFeedbackDelay { get; set; }
            public double TorKp { get; set; }
            public double TorKi { get; set; }
            public double TorKiLimitPercent { get; set; }
            public double TorKd { get; set; }
            public double TorKv { get; set; }
            public double TorKaa { get; set; }
            public double TorKad { get; set; }
            public double TorKj { get; set; }
            public double TorReducedGainsDelay { get; set; }
            public double TorRgFactor { get; set; }
            public bool TorKiStoppedOnly { get; set; }
            public bool TorKdUseInternalPos { get; set; }
        }
    }
}
