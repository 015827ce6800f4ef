namespace RennoLix.KINGSTAR.TuningCore {
    public class ModuleConfigValidatorFactory {
		public ModuleConfigValidatorFactory(IModules modules) {
			_modules = modules;
		}

		/// <summary>
		/// Only the first module config passed is used; every later call returns that cached
		/// validator whatever config is passed.
		/// </summary>
		public IModuleConfigValidator Create(IModuleConfig moduleConfig) {
			if (_validator == null) {
				_validator = new ModuleConfigValidator(moduleConfig, _modules);
			}
			return _validator;
		}

		private IModuleConfigValidator _validator;
		private readonly IModules _modules;
	}
}
