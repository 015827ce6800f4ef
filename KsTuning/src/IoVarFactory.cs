/*
 * Builds IoVar instances with four services that are resolved once from the IoC container. Every
 * overload hands the same service instances to the IoVar constructor.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Shared by all ioModules to avoid creating too many IIoVarFactory's (each of them has a ioCandiatesFinder that need to traverse all variables in Io manager to locate out which variables could be related to this IO variable's mapping)
    /// </summary>
    public class IoVarFactory : IIoVarFactory
    {
        readonly IVariableNameValidator _variableNameValidator;
        readonly IIoVarTypeSelectorService _ioVarTypeSelectorService;
        readonly RennoLix.KINGSTAR.AppCore.IKMessageBoxService _messageBoxService;
        readonly AlFramework _alframework;

        /// <summary>
        /// The container must already hold registrations for all four types when this runs.
        /// </summary>
        public IoVarFactory()
        {
            var ioc = CompositionRoot.Ioc;
            this._variableNameValidator = ioc.GetInstance<IVariableNameValidator>();
            this._ioVarTypeSelectorService = ioc.GetInstance<IIoVarTypeSelectorService>();
            this._messageBoxService = ioc.GetInstance<RennoLix.KINGSTAR.AppCore.IKMessageBoxService>();
            this._alframework = ioc.GetInstance<AlFramework>();
        }

        /// <summary>
        /// Takes the variable from its individual text fields; the nullable array length is passed
        /// through unchanged.
        /// </summary>
        public IoVar CreateIoVar(string name, string type, int? arrayLenght, string bitRange, string desc, string address, string group)
        {
            return new IoVar(
                name,
                type,
                arrayLenght,
                bitRange,
                desc,
                address,
                group,
                this._variableNameValidator,
                this._ioVarTypeSelectorService,
                this._messageBoxService,
                this._alframework
                );
        }

        /// <summary>
        /// Builds from an existing PLC variable together with the module's I/O length.
        /// </summary>
        public IoVar CreateIoVar(IPlcVar plcVar, uint ioLength)
        {
            return new IoVar(plcVar, ioLength,
               this._variableNameValidator,
               this._ioVarTypeSelectorService,
               this._messageBoxService,
               this._alframework
            );
        }

        /// <summary>
        /// Builds from an existing PLC variable restricted to a bit range.
        /// </summary>
        public IoVar CreateIoVar(IPlcVar plcVar, string bitRange)
        {
            return new IoVar(plcVar,
               bitRange,
               this._variableNameValidator,
               this._ioVarTypeSelectorService,
               this._messageBoxService,
               this._alframework
            );
        }
    }
}
