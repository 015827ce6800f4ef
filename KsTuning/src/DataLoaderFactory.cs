/*
 * Builds one data loader from the first slaves passed in and the SDO factory given to the
 * constructor; later calls return that same loader and ignore their slaves argument.
 */
using RennoLix.KINGSTAR.TuningCore;
namespace KsTuning
{
    public class DataLoaderFactory
    {

        private IDataLoader _loader;
        private ISdoFactory _sdoFactory;

        public DataLoaderFactory(ISdoFactory sdoFactory)
        {
            _sdoFactory = sdoFactory;
        }

        public IDataLoader Create(ISlaves slaves)
        {
            if(_loader == null)
            {
                _loader = new DataLoader(slaves, _sdoFactory);
            }
            return _loader;
        }
    }
}
