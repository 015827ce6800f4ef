namespace RennoLix.KINGSTAR.TuningCore {
    public class ModuleConfigValidatorFactory {
		public ModuleConfigValidatorFactory(IModules modules) {
			_modules = modules;
		}

		/// <summary>
		/// The validator is made on the first call and reused while the same module config is
		/// passed; a different module config gets a new validator.
		/// </summary>
		public IModuleConfigValidator Create(IModuleConfig moduleConfig) {
			if (_validator == null || _moduleConfig != moduleConfig) {
				_validator = new ModuleConfigValidator(moduleConfig, _modules);
				_moduleConfig = moduleConfig;
			}
			return _validator;
		}

		private IModuleConfigValidator _validator;
		private IModuleConfig _moduleConfig;
		private readonly IModules _modules;
	}
}
