using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Api;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using IAxis = RennoLix.KINGSTAR.Base.Class.IAxis;
using IModule = RennoLix.KINGSTAR.Base.Class.IModule;
using IIoModule = RennoLix.KINGSTAR.Base.Class.IIoModule;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Rebuilds the axis and IO lists from the connected devices, keeping custom names unique and
    /// loading IO variables from ESI data.
    /// </summary>
    public class ModulesResetter : IModulesResetter
    {
        public const string MULTIPLE_AXIS_INDEX_PREFIX = "_Axis";
        /// <summary>
        /// The class name is taken by reflection so the logger name follows the declaring type.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IApi _api;
        private readonly IGlobalVariableNameChecker _nameChecker;
        private readonly ITuningConsoleVarNamesGetter _varNamesGetter;
        private readonly IVariableNameValidator _varNameValidator;
        private readonly IModulesInternalAccess _modulesInternalAccess;
        private readonly ISubsystemModel _subsystemDevices;
        private readonly IAxisCampFactory _axisCampFactory;
        private readonly IIoCampFactory _ioCampFactory;
        private readonly IESIData _esiData;
        private readonly IKMessageBoxService _messageBoxService;

        public ModulesResetter(IApi api,
                               IGlobalVariableNameChecker nameChecker,
                               ITuningConsoleVarNamesGetter varNamesGetter,
                               IVariableNameValidator variableNameValidator,
                               IModulesInternalAccess slavesInternalAccess,
                               ISubsystemModel subsystemDevices,
                               IAxisCampFactory axisCampFactory,
                               IIoCampFactory ioCampFactory,
                               IESIData esiData,
                               IKMessageBoxService messageBoxService)
        {
            _api = api;
            _nameChecker = nameChecker;
            _varNamesGetter = varNamesGetter;
            _varNameValidator = variableNameValidator;
            _modulesInternalAccess = slavesInternalAccess;
            _subsystemDevices = subsystemDevices;
            _axisCampFactory = axisCampFactory;
            _ioCampFactory = ioCampFactory;
            _esiData = esiData;
            _messageBoxService = messageBoxService;
        }

        public void Clear()
        {
            ClearAxes();
            ClearIoModules();
        }

        public void ClearAxes()
        {
            _modulesInternalAccess.AxesInternal.Clear();
        }

        public void ClearIoModules()
        {
            _modulesInternalAccess.IoModulesInternal.Clear();
        }

        /// <summary>
        /// Resets axes and IoModules, then recreats them by online axes and IoModules.
        /// </summary>
        public void ResetByOnlineModules()
        {
            // Check names of online axes and IoModules before clear.
            var onlineAxes = _modulesInternalAccess.AxesInternal.Select(x => x.AxisConfig.CustomName.ConfigValue);
            var onlineIoModules = _modulesInternalAccess.IoModulesInternal.Select(x => x.IoConfig.CustomName.ConfigValue);
            _varNamesGetter.AdditionalNames = onlineAxes.Concat(onlineIoModules).ToList();

            Clear();

            // Add axes until no more axes to add
            foreach (var axis in _subsystemDevices.Axes.Select(a => new AxisModel(a, _api)))
            {
                _modulesInternalAccess.AxesInternal.Add(_axisCampFactory.CreateCampForOnlineAxis(axis));
            }
            // Names are only made unique after every axis is added, since drives that share a
            // slave are grouped across the whole list.
            UpdateNamesForMultipleAxisDrives(_modulesInternalAccess.AxesInternal, _varNameValidator);

            // Add variables for IoModules (axes) to name checker by using ESI or EtherCAT
            long previousSlaveId = -1;
            foreach (var io in _subsystemDevices.IoModules.Select(a => new IoModel(a)))
            {
                var camp = _ioCampFactory.CreateCampForOnlineIO(io);
                _modulesInternalAccess.IoModulesInternal.Add(camp);   // Add until no more IoModules to add

                // LoadPdoVariables() cannot work the different device has the same vendorId and productCode.
                // For example, KR-0026 also has the same vendorId and productCode as drive of A5W.
                addIoVarsByEsi(io, camp.IoConfig, previousSlaveId);
                // Consecutive IoModules with the same slave id are treated as modules of one device;
                // this needs the device list ordered so that modules follow their device.
                previousSlaveId = io.SlaveId;
            }

            // The names reserved above are cleared so later name checks no longer see the old
            // modules.
            _varNamesGetter.AdditionalNames = new string[0];
        }

        // This is the default naming rule of drive.
        // The prefix may be duplicated, so we need to modify

        /// <summary>
        /// Example: "CurrentDrive" -> "CurrentDrive_Axis1", "CurrentDrive_Axis2"
        /// </summary>
        private static void UpdateNamesForMultipleAxisDrives(IEnumerable<AxisCamp> axes, IVariableNameValidator variableNameValidator)
        {
            // For "DriveA" and "DriveB" this gives "Drive". If the shorter name is a prefix of the
            // other, it returns the whole shorter name.
            string GetCommonPrefix(string s1, string s2)
            {
                int length = Math.Min(s1.Length, s2.Length);
                int charIndex;
                for (charIndex = 0; charIndex < length; charIndex++)
                    if (s1[charIndex] != s2[charIndex]) break;
                return s1.Substring(0, charIndex);
            }

            var linkedAxesGroup = new Dictionary<int, List<AxisCamp>>();
            foreach (var axis in axes)
            {
                // Simulated axes are left out, so their names are never rewritten.
                if (axis.Axis.Simulation)
                    continue;

                if (!linkedAxesGroup.ContainsKey(axis.Axis.SlaveId))
                    linkedAxesGroup[axis.Axis.SlaveId] = new List<AxisCamp>();
                linkedAxesGroup[axis.Axis.SlaveId].Add(axis);
            }

            foreach (var axisList in linkedAxesGroup.Where(kv => kv.Value.Count > 1).Select(a => a.Value))
            {
                // The prefix comes only from the first two axes in the group, even when the group
                // has three or more.
                string prefix = GetCommonPrefix(axisList[0].AxisVM.CustomName, axisList[1].AxisVM.CustomName);
                string defaultPrefix = VarNameHelper.ToValidVariableName(prefix,
                    name =>
                    {
                        var candidateNames = GetNameListWithPrefixOfDefaultRule(name, axisList.Count);
                        // A prefix is accepted only when every name built from it passes
                        // validation, so no renamed axis in the group clashes with another name.
                        return candidateNames.All(axisName => variableNameValidator.ValidateNewName(axisName, null).IsValid);
                    });
                var names = GetNameListWithPrefixOfDefaultRule(defaultPrefix, axisList.Count);
                for (int i = 0; i < axisList.Count; i++)
                    axisList[i].AxisConfig.CustomName.ConfigValue = names[i];
            }
        }
        /// <summary>
        /// For prefix "Drive" and 3 axes this gives "Drive_Axis1", "Drive_Axis2" and "Drive_Axis3".
        /// The numbers start at 1, and a count of 0 gives an empty list.
        /// </summary>
        internal static List<string> GetNameListWithPrefixOfDefaultRule(string prefix, int axisCount)
        {
            var names = new List<string>();
            for (int i = 0; i < axisCount; i++)
            {
                var name = $"{prefix}{MULTIPLE_AXIS_INDEX_PREFIX}{i + 1}";
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// LoadPdoVariables() cannot work the different device has the same vendorId and productCode.
        /// For example, KR-0026 also has the same vendorId and productCode as drive of A5W.
        /// </summary>
        private void addIoVarsByEsi(IIoModel io, IIoConfig ioConfig, long previousSlaveId)
        {
            try
            {
                // The first IO of a slave gets the PDO entries of the whole device, matched with
                // its revision. Later IoModules of the same slave get entries per module, without the
                // revision.
                var pdoEntryMaps = io.SlaveId == previousSlaveId
                    ? TuningEsiParser.GetPdoEntriesForModule(io.VendorId, io.ProductCode, _esiData.ESI)
                    : TuningEsiParser.GetPdoEntriesForDevice(io.VendorId, io.ProductCode, io.RevisionNumber, _esiData.ESI);

                PdoLoader.LoadPdoVariables(pdoEntryMaps, io, ioConfig, _nameChecker, _varNameValidator, _messageBoxService);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so one bad ESI entry does not stop the other IoModules
                // from being rebuilt.
                _logger.Error(ex.ToString());
            }
        }
    }
}
