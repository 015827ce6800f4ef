/*
 * Lazily builds a single IAxisCampBuilder from the services given to the constructor and returns
 * that same instance from every later Create call. The constructor only stores its arguments;
 * nothing is built until Create first runs.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    public class AxisCampBuilderFactory
    {
        private Subsystem _apiSubsystem;
        private TuningEsiParser _esiParser;
        private ISdoFactory _sdoFactory;
        private ISubsystemInfo _subsystemInfo;
        private SwitchHelperFactory _switchHelperFactory;
        private IAxisCampBuilder _builder;

        public AxisCampBuilderFactory(SwitchHelperFactory switchHelperFactory, ISubsystemInfo subsystemInfo, ISdoFactory sdoFactory, TuningEsiParser esiParser, Subsystem apiSubsystem)
        {
            _switchHelperFactory = switchHelperFactory;
            _subsystemInfo = subsystemInfo;
            _sdoFactory = sdoFactory;
            _esiParser = esiParser;
            _apiSubsystem = apiSubsystem;
        }

        // slaves may create multiple times, they are still the same slave information both in ini sequence and online sequence 
        public IAxisCampBuilder Create(ISlaves slaves)
        {
            // Only the first call's slaves reach the builder and the switch helper. Later calls
            // return the cached builder and ignore their slaves argument.
            if (_builder == null) {
                _builder = new AxisCampBuilder(slaves, _switchHelperFactory.Create(slaves), _subsystemInfo, _sdoFactory, _esiParser, _apiSubsystem);
            }
            return _builder;
        }
    }
}
