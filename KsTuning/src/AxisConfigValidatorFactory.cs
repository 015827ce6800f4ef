namespace KsTuning
{
    public class AxisConfigValidatorFactory
    {
        private IAxisConfigValidator _validator;
        private IAxisConfig _axisConfig;
        private ISlaves _slaves;

        public AxisConfigValidatorFactory(ISlaves slaves)
        {
            _slaves = slaves;
        }

        /// <summary>
        /// The validator is made on the first call and reused while the same axisConfig is passed;
        /// a different axisConfig gets a new validator.
        /// </summary>
        public IAxisConfigValidator Create(IAxisConfig axisConfig)
        {
            if (_validator == null || _axisConfig != axisConfig) {
                _validator = new AxisConfigValidator(axisConfig, _slaves);
                _axisConfig = axisConfig;
            }
            return _validator;
        }

    }
}
