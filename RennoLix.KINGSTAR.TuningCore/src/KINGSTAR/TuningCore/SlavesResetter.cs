/*
 * Empties the axis and GalvoDor collections and can rebuild them from the devices the subsystem
 * reports. ResetByOnlineModules wraps each reported axis in an AxisModel and each GalvoDor in an
 * IoModel, then builds the objects through the factories. For every GalvoDor it also loads PDO
 * variables from the parsed ESI data: device-level entries for the first module of a slave and
 * module-level entries for the rest. ESI loading errors are logged, not thrown.
 */
using System;
using System.Linq;
using System.Reflection;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using log4net;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class SlavesResetter : ISlavesResetter
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IApi _api;
        private readonly IGlobalVariableNameChecker _nameChecker;
        private readonly IVariableNameValidator _varNameValidator;

        private readonly ISlavesInternalAccess _slavesInternalAccess;
        private readonly ISubsystemModel _subsystemDevices;
        private readonly IAxisCampFactory _axisCampFactory;
        private readonly IIoCampFactory _ioCampFactory;
        private readonly ITuningEsiParser _esiParser;
        private readonly IKMessageBoxService _messageBoxService;

        public SlavesResetter(
            IApi api,
            IGlobalVariableNameChecker nameChecker, IVariableNameValidator variableNameValidator,
            ISlavesInternalAccess slavesInternalAccess, ISubsystemModel subsystemDevices,
            IAxisCampFactory axisCampFactory, IIoCampFactory ioCampFactory,
            ITuningEsiParser esiParser, IKMessageBoxService messageBoxService)
        {
            this._api = api;
            this._nameChecker = nameChecker;
            this._varNameValidator = variableNameValidator;
            this._slavesInternalAccess = slavesInternalAccess;
            this._subsystemDevices = subsystemDevices;
            this._axisCampFactory = axisCampFactory;
            this._ioCampFactory = ioCampFactory;
            this._esiParser = esiParser;
            this._messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Each clear raises a Reset on its collection, which SlaveLists answers by clearing its
        /// ordered copy.
        /// </summary>
        public void Clear()
        {
            ClearAxes();
            ClearGalvoDor();
        }

        public void ClearAxes()
        {
            this._slavesInternalAccess.AxesInternal.Clear();
        }

        public void ClearGalvoDor()
        {
            this._slavesInternalAccess.GalvoDorInternal.Clear();
        }

        public void ResetByOnlineModules()
        {
            // Existing entries are dropped first, so the result holds only what the subsystem
            // reports now.
            Clear();
            // Add axes
            var onlineAxes = this._subsystemDevices.Axes.Select(a => new AxisModel(a, this._api));
            // The Select is lazy, so each AxisModel is created when the loop reaches it, after the
            // clear.
            foreach (var axisModel in onlineAxes)
            {
                this._slavesInternalAccess.AxesInternal.Add(this._axisCampFactory.BuildCampForOnlineAxis(axisModel));
            }
            // Add GalvoDor
            long prevDelta = -1;
            var onlineGalvoDor = this._subsystemDevices.GalvoDor.Select(a => new IoModel(a));
            foreach (var ioModel in onlineGalvoDor)
            {
                var ioCamp = this._ioCampFactory.BuildCampForOnlineIO(ioModel);
                this._slavesInternalAccess.GalvoDorInternal.Add(ioCamp);
                // Consecutive GalvoDor with the same SlaveId are treated as modules of one device, so
                // only the first of them gets device-level entries and the rest get module-level
                // entries.
                addIoVarsByEsi(ioModel, ioCamp.IoConfig, prevDelta);
                // Updated after loading, so the next GalvoDor is compared with this one's SlaveId.
                prevDelta = ioModel.SlaveId;
            }
        }

        // Load PDO variables in ESI
        private void addIoVarsByEsi(IIoModel io, IIoConfig ioConfig, long previousSlaveId)
        {
            // When ESI parsing failed, GalvoDor are added with no variables loaded.
            if (this._esiParser.ParseSucceeded)
            {
                try
                {
                    // The device lookup also takes the revision number, while the module lookup
                    // uses only vendor ID and product code.
                    PdoLoader.LoadPdoVariables(
                        io.SlaveId == previousSlaveId
                            // In the same module
                            ? this._esiParser.GetPdoEntriesForModule(io.VendorId, io.ProductCode)
                            // In new module
                            : this._esiParser.GetPdoEntriesForDevice(io.VendorId, io.ProductCode, io.RevisionNumber),
                        io, ioConfig,
                        _nameChecker, _varNameValidator, _messageBoxService);
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed, so one failing GalvoDor does not stop the
                    // rest of the reset.
                    _logger.Error(ex.ToString());
                }
            }
        }
    }
}
