namespace KsTuning
{
    /// <summary>
    /// The validator is made on the first call and reused while the same module config is passed.
    /// A different module config gets a new validator; the slaves come from the constructor.
    /// </summary>
    public class ModuleConfigValidatorFactory
    {
        private IModuleConfigValidator _validator;
        private IModuleConfig _moduleConfig;
        private ISlaves _slaves;

        public ModuleConfigValidatorFactory(ISlaves slaves)
        {
            _slaves = slaves;
        }

        public IModuleConfigValidator Create(IModuleConfig moduleConfig)
        {
            if(_validator == null || _moduleConfig != moduleConfig)
            {
                _validator = new ModuleConfigValidator(moduleConfig, _slaves);
                _moduleConfig = moduleConfig;
            }
            return _validator;
        }
    }
}
