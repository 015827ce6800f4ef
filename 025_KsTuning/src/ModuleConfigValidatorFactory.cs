namespace KsTuning
{
    /// <summary>
    /// The validator is made on the first call and reused after that. Both the module config and
    /// the slaves come only from that first call.
    /// </summary>
    public class ModuleConfigValidatorFactory
    {
        private IModuleConfigValidator _validator;
        private ISlaves _slaves;

        public ModuleConfigValidatorFactory(ISlaves slaves)
        {
            _slaves = slaves;
        }

        public IModuleConfigValidator Create(IModuleConfig moduleConfig)
        {
            if(_validator == null)
                _validator = new ModuleConfigValidator(moduleConfig, _slaves);
            return _validator;
        }
    }
}
