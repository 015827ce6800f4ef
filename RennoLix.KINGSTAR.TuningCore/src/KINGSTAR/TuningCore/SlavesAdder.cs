/*
 * Creates offline axes and IO modules and appends them to the shared internal collections. Each
 * add first asks CampBuilderHelper for a free Index among the existing configs of that kind and
 * throws when none is left. It then builds the object through the matching factory, using either
 * the given name or a generated one. The CanAdd methods run the same index check without adding
 * anything.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SlavesAdder : ISlavesAdder
    {
        private readonly ISlaveConfigs _slaveConfigs;
        private readonly ISlavesInternalAccess _slavesInternalAccess;
        private readonly IVariableNameValidator _variableNameValidator;
        private readonly IAxisCampFactory _axisCampFactory;
        private readonly IIoCampFactory _ioCampFactory;

        public SlavesAdder(
            ISlaveConfigs slaveConfigs, ISlavesInternalAccess slavesInternalAccess,
            IVariableNameValidator variableNameValidator,
            IAxisCampFactory axisCampFactory, IIoCampFactory ioCampFactory)
        {
            this._slaveConfigs = slaveConfigs;
            this._slavesInternalAccess = slavesInternalAccess;
            this._variableNameValidator = variableNameValidator;
            this._axisCampFactory = axisCampFactory;
            this._ioCampFactory = ioCampFactory;
        }

        public AxisCamp AddOfflineAxis(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, string customName = null)
        {
            // Null means no free index remains; checking CanAddNewAxis first avoids this
            // exception.
            var newIndexStorage = CampBuilderHelper.GetNewModuleIndex(_slaveConfigs.GetAxisConfigs());
            if (newIndexStorage == null)
            {
                throw new Exception("Upper limit for axes has been reached");
            }
            // When customName is null, a name is generated and checked against every module
            // config, axes and IO alike; the flag is true here for axes and false in the IO path.
            var axisCamp = _axisCampFactory.BuildCampForOfflineAxis(
                customName ?? CampBuilderHelper.GetNewModuleCustomName(true, _slaveConfigs.GetModuleConfigs(), _variableNameValidator),
                newIndexStorage.Value,
                vendorId, productCode, revision, serialNumber, deviceName);
            // Adding to the internal list raises its change event, which SlaveLists mirrors by
            // appending and re-sorting by Index.
            _slavesInternalAccess.AxesInternal.Add(axisCamp);
            return axisCamp;
        }

        public IoCamp AddOfflineIO(uint vendorId, uint productCode, uint revision, uint serialNumber, string deviceName, string customName = null)
        {
            var newIndexStorage = CampBuilderHelper.GetNewModuleIndex(_slaveConfigs.GetIoConfigs());
            if (newIndexStorage == null)
            {
                throw new Exception("Upper limit for GalvoDor has been reached");
            }
            var ioCamp = _ioCampFactory.BuildCampForOfflineIO(
                customName ?? CampBuilderHelper.GetNewModuleCustomName(false, _slaveConfigs.GetModuleConfigs(), _variableNameValidator),
                newIndexStorage.Value,
                vendorId, productCode, revision, serialNumber, deviceName);
            _slavesInternalAccess.GalvoDorInternal.Add(ioCamp);
            return ioCamp;
        }

        /// <summary>
        /// Same index check as AddOfflineAxis, with no side effects.
        /// </summary>
        public bool CanAddNewAxis() => CampBuilderHelper.GetNewModuleIndex(_slaveConfigs.GetAxisConfigs()).HasValue;

        public bool CanAddNewIO() => CampBuilderHelper.GetNewModuleIndex(_slaveConfigs.GetIoConfigs()).HasValue;
    }
}
