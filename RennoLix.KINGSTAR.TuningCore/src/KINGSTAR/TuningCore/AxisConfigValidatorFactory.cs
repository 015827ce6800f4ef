namespace RennoLix.KINGSTAR.TuningCore {
    public class AxisConfigValidatorFactory {
		/// <summary>
		/// Only the first config passed is used; later calls return the same cached validator.
		/// </summary>
		public IAxisConfigValidator Create(IAxisConfig axisConfig) {
			if (_validator == null) {
				_validator = new AxisConfigValidator(axisConfig);
			}
			return _validator;
		}

		private IAxisConfigValidator _validator;
	}
}
