/*
 * Creates one switch helper from the slaves of the first call and the subsystem info given at
 * construction, and returns that same helper on every later call.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    public class SwitchHelperFactory
    {
        private ISubsystemInfo _subsystemInfo;

        private ISwitchHelper _helper;

        public SwitchHelperFactory(ISubsystemInfo subsystemInfo)
        {
            _subsystemInfo = subsystemInfo;
        }

        public ISwitchHelper Create(ISlaves slaves)
        {
            if (null == _helper)
            {
                _helper = new SwitchHelper(slaves, _subsystemInfo);
            }
            return _helper;
        }
    }
}
