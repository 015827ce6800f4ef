using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.OpcUa.Class;

namespace KsTuning
{
    /// <summary>
    /// Creates the runtime's subsystem as the OPC UA client sees it (023's Class.Subsystem) and the
    /// connection that drives it, for one runtime instance.
    /// </summary>
    public class SubsystemFactory : ISubsystemFactory
    {
        private readonly int _updateInterval;

        public SubsystemFactory(int updateInterval)
        {
            _updateInterval = updateInterval;
        }

        public (ISubsystem, ISubsystemOpcUaClient) CreateSubsystem(int runtimeInstance)
        {
            var subsystem = new Subsystem(
                idealProcessor: 0,
                instance: runtimeInstance,
                updateInterval: _updateInterval,
                defaultCertificateLifeTimeInMonths: AppConfigUtils.GetUshort("DefaultCertificateLifeTimeInMonths", 120),
                certificateRecreationThresholdInMonths: AppConfigUtils.GetUshort("CertificateRecreationThresholdInMonths", 60));
            return (subsystem, new SubsystemOpcUaClient(subsystem));
        }
    }
}
