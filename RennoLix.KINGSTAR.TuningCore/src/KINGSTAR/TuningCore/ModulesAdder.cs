/*
 * Builds offline axis and IO camps through the factories, picking index, alias and default name
 * from the configs already present. The configs are read from IModuleConfigs on every call rather
 * than cached. New camps are appended to the mutable lists obtained through
 * IModulesInternalAccess. CanAddNewAxis and CanAddNewIO run the same index check the add methods
 * use before throwing.
 */
using RennoLix.KINGSTAR.Base.Class;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Creates offline axes and IoModules with the next free index and alias and a generated name, then
    /// adds them to the shared lists.
    /// </summary>
    public class ModulesAdder : IModulesAdder
    {
        private readonly IModuleConfigs _modulesConfigs;
        private readonly IModulesInternalAccess _modulesInternalAccess;
        private readonly IVariableNameValidator _variableNameValidator;
        private readonly IAxisCampFactory _axisCampFactory;
        private readonly IIoCampFactory _ioCampFactory;

        public ModulesAdder(IModuleConfigs moduleConfigs,
                            IModulesInternalAccess slavesInternalAccess,
                            IVariableNameValidator variableNameValidator,
                            IAxisCampFactory axisCampFactory,
                            IIoCampFactory ioCampFactory)
        {
            _modulesConfigs = moduleConfigs;
            _modulesInternalAccess = slavesInternalAccess;
            _variableNameValidator = variableNameValidator;
            _axisCampFactory = axisCampFactory;
            _ioCampFactory = ioCampFactory;
        }

        /// <summary>
        /// Steps run in order: find a free index (or throw), take the next alias, choose the name,
        /// create the camp, set its control mode and axis mode, then add it. Because the camp is
        /// configured before it is added, handlers of the list's change event see the modes already
        /// set.
        /// </summary>
        public AxisCamp AddOfflineAxis(AxisMode axisMode, uint vendorId, uint productCode, uint revision, uint serialNumber,
            string deviceName, bool simulation, string customName = null, uint? resolution = null)
        {
            // Throw exception if new axis is NOT addable.
            var newAxisIndex = CampBuilderHelper.GetNewModuleIndex(_modulesConfigs.GetAxisConfigs());
            // A null index is treated as the axis limit being reached. The exception is thrown
            // before anything is created or added.
            if (newAxisIndex == null)
                throw new Exception("Upper limit for axes has been reached");
            // If GetNewModuleAlias returns null, Value throws InvalidOperationException.
            int newAxisAlias = CampBuilderHelper.GetNewModuleAlias(_modulesConfigs.GetAxisConfigs()).Value;

            // A name is generated only when customName is null, with true selecting the axis
            // variant. An empty string is kept as given. Generated names are checked against both
            // axis and IO configs.
            var campForNewAxis = _axisCampFactory.CreateCampForOfflineAxis(
                customName ?? CampBuilderHelper.GetNewModuleCustomName(true, _modulesConfigs.GetModuleConfigs(), _variableNameValidator),
                newAxisIndex.Value, newAxisAlias, vendorId, productCode, revision, serialNumber, deviceName, simulation, resolution);

            // Set: control mode, axis mode
            campForNewAxis.Axis.SetControlMode(AxisModeHelper.GetDefaultControlMode(axisMode))
                          .WaitAsync().Wait();
            campForNewAxis.AxisConfig.SetAxisModeConfigValue(axisMode);

            _modulesInternalAccess.AxesInternal.Add(campForNewAxis);
            return campForNewAxis;
        }

        /// <summary>
        /// Follows the same index, alias, name, create and add sequence as AddOfflineAxis, without
        /// the mode setup. The name generator is given false for the IO variant.
        /// </summary>
        public IoCamp AddOfflineIO(uint vendorId, uint productCode, uint revision, uint serialNumber,
            string deviceName, bool simulation, string customName = null)
        {
            // Throw exception if new io is NOT addable.
            var newIoIndex = CampBuilderHelper.GetNewModuleIndex(_modulesConfigs.GetIoConfigs());
            // A null index means no free IO index. The exception is raised before any camp is
            // created.
            if (newIoIndex == null)
                throw new Exception("Upper limit for GalvoDor has been reached");
            int newIoAlias = CampBuilderHelper.GetNewModuleAlias(_modulesConfigs.GetIoConfigs()).Value;

            var campForNewIO = _ioCampFactory.CreateCampForOfflineIO(
                customName ?? CampBuilderHelper.GetNewModuleCustomName(false, _modulesConfigs.GetModuleConfigs(), _variableNameValidator),
                newIoIndex.Value, newIoAlias, vendorId, productCode, revision, serialNumber, deviceName, simulation);

            _modulesInternalAccess.IoModulesInternal.Add(campForNewIO);
            return campForNewIO;
        }

        /// <summary>
        /// True here means AddOfflineAxis will not hit the limit exception, as long as the axis
        /// configs do not change between the two calls.
        /// </summary>
        public bool CanAddNewAxis() => CampBuilderHelper.GetNewModuleIndex(_modulesConfigs.GetAxisConfigs()) != null;
        public bool CanAddNewIO() => CampBuilderHelper.GetNewModuleIndex(_modulesConfigs.GetIoConfigs()) != null;
    }
}
