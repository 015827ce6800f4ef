/*
 * Supplies validation messages for the numeric fields of one axis configuration. Most Validate_
 * methods read the current input value from _axisConfig, convert it to double?, and return the
 * first error reported by RuleResultHelper.FirstError. Several rules compare two fields with each
 * other (soft limits, homing velocities, velocity limits), so changing one field can change
 * whether the other is valid. For that reason, the TriggerValidations_ methods rerun
 * ValidateInputAndSetToConfig on every field of such a group.
 */
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace KsTuning
{
    public class AxisConfigValidator : IAxisConfigValidator
    {
        private IAxisConfig _axisConfig;
        private ISlaves _slaves;


        public AxisConfigValidator(IAxisConfig axisConfig, ISlaves slaves)
        {
            _axisConfig = axisConfig;
            _slaves = slaves;
        }
        #region IG_AxisControlling_Unit
        /// <summary>
        /// Numerator and denominator are checked the same way: a value is required, 0 is the lower
        /// bound, there is no upper bound (null), and IncludeLimit.None is passed.
        /// </summary>
        public string Validate_UnitNumerator(string textInput)
        {
            return RuleResultHelper.FirstError(
               RuleResultHelper.AssertBetween_andNotNull(this.ToNullableDouble(_axisConfig.Unit.Numerator.TextInputValue), 0, null, IncludeLimit.None)
               );
        }
        public string Validate_UnitDenominator(string textInput)
        {
            return RuleResultHelper.FirstError(
               RuleResultHelper.AssertBetween_andNotNull(this.ToNullableDouble(_axisConfig.Unit.Denominator.TextInputValue), 0, null, IncludeLimit.None)
               );
        }
        #endregion

        #region IG_AxisControlling_PosVelRatio
        /// <summary>
        /// The only difference from the unit checks is that IncludeLimit.Right is passed instead of
        /// None.
        /// </summary>
        public string Validate_PosToVelRatio(string textInput)
        {
            return RuleResultHelper.FirstError(
              RuleResultHelper.AssertBetween_andNotNull(this.ToNullableDouble(_axisConfig.PosToVelRatio.TextInputValue), 0, null, IncludeLimit.Right)
              );
        }
        #endregion

        #region IG_AxisControlling_PositiveAndNegativeSoftLimit
        /// <summary>
        /// Returns null whenever the positive limit is disabled, whatever its text holds. When the
        /// negative limit is enabled and has a value, the positive limit must exist and be strictly
        /// greater. With a negative limit of -10, a positive limit of -10 returns
        /// VAL_MUST_LARGER_THAN_MIN_LIMIT and 5 returns null. Otherwise only presence is checked.
        /// </summary>
        public string Validate_PositiveSoftLimit(string textInput)
        {
            var positiveLimit = this.ToNullableDouble(_axisConfig.PositiveSoftLimit.TextInputValue);
            if(_axisConfig.EnablePositiveSoftLimit.ConfigValue == false)
                return null;

            //Compare between positive and negative is supported only when both enabled, otherwise no comparison
            if(_axisConfig.EnableNegativeSoftLimit.ConfigValue && _axisConfig.NegativeSoftLimit.TextInputValue.HasValue)
            {
                if(positiveLimit == null) return RuleResultHelper.FirstError(RuleResultHelper.AssertNotNull(positiveLimit));
                if(positiveLimit <= _axisConfig.NegativeSoftLimit.TextInputValue.Value) return KsLanguage.LAN.VAL_MUST_LARGER_THAN_MIN_LIMIT;
                return null;
            }
            else
            {
                return RuleResultHelper.FirstError(RuleResultHelper.AssertNotNull(positiveLimit));
            }
        }

        /// <summary>
        /// Mirror of Validate_PositiveSoftLimit: the negative limit must be strictly smaller than
        /// an enabled, present positive limit. A negative limit of 20 against a positive limit of
        /// 20 returns VAL_MUST_SMALLER_THAN_MAX_LIMIT.
        /// </summary>
        public string Validate_NegativeSoftLimit(string textInput)
        {
            var negativeLimit = this.ToNullableDouble(_axisConfig.NegativeSoftLimit.TextInputValue);
            if(_axisConfig.EnableNegativeSoftLimit.ConfigValue == false)
                return null;

            //Compare between positive and negative is supported only when both enabled, otherwise no comparison
            if(_axisConfig.EnablePositiveSoftLimit.ConfigValue && _axisConfig.PositiveSoftLimit.TextInputValue.HasValue)
            {
                if(negativeLimit == null) return RuleResultHelper.FirstError(RuleResultHelper.AssertNotNull(negativeLimit));
                if(negativeLimit >= _axisConfig.PositiveSoftLimit.TextInputValue.Value) return KsLanguage.LAN.VAL_MUST_SMALLER_THAN_MAX_LIMIT;
                return null;
            }
            else
            {
                return RuleResultHelper.FirstError(RuleResultHelper.AssertNotNull(negativeLimit));
            }
        }
        #endregion

        #region IG_AxisControlling_Homing
        /// <summary>
        /// The maximum homing velocity uses the minimum as its lower bound, and
        /// Validate_Homing_MinVelocity uses the maximum as its upper bound. The pair therefore has
        /// to be revalidated together through TriggerValidations_MaxMinHomingVelocity after either
        /// one changes.
        /// </summary>
        public string Validate_Homing_MaxVelocity(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.HomingMaximumVelocity.TextInputValue),
                ToNullableDouble(_axisConfig.HomingMinimumVelocity.TextInputValue), null, IncludeLimit.None)
                );
        }
        public string Validate_Homing_MinVelocity(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.HomingMinimumVelocity.TextInputValue),
                0, this.ToNullableDouble(_axisConfig.HomingMaximumVelocity.TextInputValue), IncludeLimit.None)
                );
        }
        /// <summary>
        /// Acceleration and deceleration each need a value, with 0 as the lower bound and no upper
        /// bound.
        /// </summary>
        public string Validate_Homing_Acceleration(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.HomingAcceleration.TextInputValue), 0, null, IncludeLimit.None)
                );
        }
        public string Validate_Homing_Deceleration(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.HomingDeceleration.TextInputValue), 0, null, IncludeLimit.None)
                );
        }
        /// <summary>
        /// Only presence is checked. The integer mode goes through ToNullableInt to obtain the
        /// double? passed to AssertNotNull.
        /// </summary>
        public string Validate_Homing_SlaveHomingMode(string textInput)
        {
            return RuleResultHelper.FirstError(
               RuleResultHelper.AssertNotNull(ToNullableInt(_axisConfig.SlaveHomingMode.TextInputValue))
               );
        }
        #endregion

        #region IG_AxisControlling_TorqueAndVelocityLimit
        /// <summary>
        /// Runs two checks and returns the first failure. MaxVelocity is checked first against
        /// MinVelocity as its lower bound, then against 0 with MaxVelocityPid as upper bound and
        /// IncludeLimit.Right. With MinVelocity 10 and MaxVelocityPid 100, a MaxVelocity of 5 fails
        /// the first check and 150 fails the second.
        /// </summary>
        public string Validate_MaxVelocity(string textInput)
        {
            string err = RuleResultHelper.FirstError(
               RuleResultHelper.AssertBetween_andNotNull(this.ToNullableDouble(_axisConfig.MaxVelocity.TextInputValue),
               ToNullableDouble(_axisConfig.MinVelocity.TextInputValue), null, IncludeLimit.None)
               );
            // An empty string counts as no error here, just like null, so the second check then
            // runs.
            if (!string.IsNullOrEmpty(err))
                return err;

            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(this.ToNullableDouble(_axisConfig.MaxVelocity.TextInputValue),
                0, this.ToNullableDouble(_axisConfig.MaxVelocityPid.TextInputValue), IncludeLimit.Right)
                );
        }
        /// <summary>
        /// The upper bound is the smaller of MaxVelocity and MaxVelocityPid as returned by
        /// KMath.Min. With 80 and 100, MinVelocity must lie between 0 and 80, and the lower bound
        /// uses IncludeLimit.Left.
        /// </summary>
        public string Validate_MinVelocity(string textInput)
        {
            var maxLimitAmongPidAndMaxVelocity = KMath.Min(ToNullableDouble(_axisConfig.MaxVelocity.TextInputValue), ToNullableDouble(_axisConfig.MaxVelocityPid.TextInputValue));
            return RuleResultHelper.FirstError(
               RuleResultHelper.AssertBetween_andNotNull(this.ToNullableDouble(_axisConfig.MinVelocity.TextInputValue), 0, maxLimitAmongPidAndMaxVelocity, IncludeLimit.Left)
               );
        }

        /// <summary>
        /// Torque, acceleration, deceleration, jerk and jolt limits share one rule: a value is
        /// required, 0 is the lower bound with IncludeLimit.Left, and there is no upper bound.
        /// </summary>
        public string Validate_MaxTorquePid(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MaxTorquePid.TextInputValue), 0, null, IncludeLimit.Left)
                );
        }

        public string Validate_MaxAcceleration(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MaxAcceleration.TextInputValue), 0, null, IncludeLimit.Left)
                );
        }

        public string Validate_MaxDeceleration(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MaxDeceleration.TextInputValue), 0, null, IncludeLimit.Left)
                );
        }

        public string Validate_MaxJerk(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MaxJerk.TextInputValue), 0, null, IncludeLimit.Left)
                );
        }

        public string Validate_MaxJolt(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MaxJolt.TextInputValue), 0, null, IncludeLimit.Left)
                );
        }
        #endregion

        #region IG_AxisControlling_AxisPid
        /// <summary>
        /// Checks MaxVelocityPid first against MinVelocity, then against MaxVelocity, both as lower
        /// bounds with IncludeLimit.Left, and returns the first failure. This is the counterpart of
        /// the upper bound that Validate_MaxVelocity takes from MaxVelocityPid.
        /// </summary>
        public string Validate_MaxVelocityPid(string textInput)
        {
            string err = RuleResultHelper.FirstError(
               RuleResultHelper.AssertBetween_andNotNull(this.ToNullableDouble(_axisConfig.MaxVelocityPid.TextInputValue),
               ToNullableDouble(_axisConfig.MinVelocity.TextInputValue), null, IncludeLimit.Left)
               );
            if (!string.IsNullOrEmpty(err))
                return err;

            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(
               this.ToNullableDouble(_axisConfig.MaxVelocityPid.TextInputValue),
               ToNullableDouble(_axisConfig.MaxVelocity.TextInputValue), null, IncludeLimit.Left)
                );
        }

        /// <summary>
        /// Position lag and in-target range follow the same rule as the maximum limits above: a
        /// value is required and 0 is the lower bound with IncludeLimit.Left.
        /// </summary>
        public string Validate_MaxPositionLag(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.MaxPositionLag.TextInputValue), 0, null, IncludeLimit.Left)
                );
        }
        public string Validate_IntargetRange(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertBetween_andNotNull(ToNullableDouble(_axisConfig.IntargetRange.TextInputValue), 0, null, IncludeLimit.Left)
                );
        }
        #endregion

        #region PosTuning/VelTuning/TorTuning
        public string Validate_PidInputValue(string textInput)
        {
            return RuleResultHelper.FirstError(
                RuleResultHelper.AssertEqualOrLarger0(textInput.ToDouble())             
                );
        }

     
        #endregion


        //Trigger Validation
        public void TriggerValidations_PositiveAndNegativeSoftLimit()
        {
            // Both soft limits are revalidated because each one's rule reads the other's enable
            // flag and value.
            _axisConfig.PositiveSoftLimit.ValidateInputAndSetToConfig();
            _axisConfig.NegativeSoftLimit.ValidateInputAndSetToConfig();
        }
        public void TriggerValidations_MaxMinHomingVelocity()
        {
            // Both homing velocities are revalidated since each one bounds the other.
            _axisConfig.HomingMaximumVelocity.ValidateInputAndSetToConfig();
            _axisConfig.HomingMinimumVelocity.ValidateInputAndSetToConfig();
        }
        public void TriggerValidations_MaxMinVelocity()
        {
            _axisConfig.MaxVelocity.ValidateInputAndSetToConfig();
            _axisConfig.MaxVelocityPid.ValidateInputAndSetToConfig();//this must after MaxVelocity
            _axisConfig.MinVelocity.ValidateInputAndSetToConfig(); //this must be the last one, due to it is depended by others
        }

        #region private about convert class
        /// <summary>
        /// Unwraps a KNullable&lt;double&gt; into double?, giving null when HasValue is false.
        /// </summary>
        private double? ToNullableDouble(KNullable<double> knullableDouble)
        {
            if(!knullableDouble.HasValue)
                return null;
            return knullableDouble.Value;
        }

        /// <summary>
        /// Returns a double so that the value can be compared with other double values without mixing 'double' and 'int'.
        /// </summary>
        private double? ToNullableInt(KNullable<int> knullableInt)
        {
            // Goes through int? first, then widens a present value to double: 3 becomes 3.0, and
            // an absent value stays null.
            var nullableDouble = (!knullableInt.HasValue) ? (int?)null : knullableInt.Value;
            if(nullableDouble == null)
                return null;
            return (double)nullableDouble.Value;
        }
        #endregion
    }
}
