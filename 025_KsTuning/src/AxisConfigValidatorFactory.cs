namespace KsTuning
{
    public class AxisConfigValidatorFactory
    {
        private IAxisConfigValidator _validator;
        private ISlaves _slaves;

        public AxisConfigValidatorFactory(ISlaves slaves)
        {
            _slaves = slaves;
        }

        /// <summary>
        /// The first axisConfig passed in is bound to the cached validator; later calls ignore
        /// their argument and get that same instance.
        /// </summary>
        public IAxisConfigValidator Create(IAxisConfig axisConfig)
        {
            if (_validator == null) {
                _validator = new AxisConfigValidator(axisConfig, _slaves);
            }
            return _validator;
        }

    }
}
