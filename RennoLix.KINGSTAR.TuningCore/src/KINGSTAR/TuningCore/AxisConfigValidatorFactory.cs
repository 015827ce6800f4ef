namespace RennoLix.KINGSTAR.TuningCore {
    public class AxisConfigValidatorFactory {
		/// <summary>
		/// The validator is made on the first call and reused while the same config is passed;
		/// a different config gets a new validator.
		/// </summary>
		public IAxisConfigValidator Create(IAxisConfig axisConfig) {
			if (_validator == null || _axisConfig != axisConfig) {
				_validator = new AxisConfigValidator(axisConfig);
				_axisConfig = axisConfig;
			}
			return _validator;
		}

		private IAxisConfigValidator _validator;
		private IAxisConfig _axisConfig;
	}
}
