/*
 * Creates a single IO camp builder from the slaves of the first call plus the SDO factory and ESI
 * parser held since construction; every later call returns that builder, whatever slaves it is
 * given.
 */
using RennoLix.KINGSTAR.TuningCore;
namespace KsTuning
{
    public class IoCampBuilderFactory
    {
        private ISdoFactory _sdoFactory;
        private TuningEsiParser _esiParser;

        private IIoCampBuilder _builder;

        public IoCampBuilderFactory(ISdoFactory sdoFactory, TuningEsiParser esiParser)
        {
            _sdoFactory = sdoFactory;
            _esiParser = esiParser;
        }

        public IIoCampBuilder Create(ISlaves slaves)
        {
            if (_builder == null)
                _builder = new IoCampBuilder(slaves, _sdoFactory, _esiParser);
            return _builder;
        }
    }
}
