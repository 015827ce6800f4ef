/*
 * Builds MvvmValidation RuleResult values for common input checks: null or empty values, string
 * length, numeric ranges and hex strings with a "#x" prefix. Each Assert method returns a valid
 * result when its check passes, and otherwise one carrying localized text from KsLanguage.LAN. The
 * range checks share ValidateMinLimit and ValidateMaxLimit for the comparisons, and GetErrorMsg
 * picks one message that describes the whole allowed range. AssertHex builds on
 * AssertHexWithoutLengthLimit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using MvvmValidation;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class RuleResultHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A null or empty error yields a valid result, so callers can pass an optional message
        /// straight through.
        /// </summary>
        public static RuleResult CreateResult(string error)
        {
            var result = new RuleResult();

            if (!string.IsNullOrEmpty(error))
            {
                result.AddError(error);
            }

            return result;
        }

        /// <summary>
        /// For a non-nullable value type the null test is never true, so the result is always
        /// valid.
        /// </summary>
        public static RuleResult AssertNotNull<T>(this T value)
        {
            var result = new RuleResult();

            if (value == null)
                result.AddError(KsLanguage.LAN.VALUE_EMPTY_OR_UNACCEPTABLE);

            return result;
        }

        public static RuleResult AssertNotNullOrEmpty(this string value)
        {
            var result = new RuleResult();

            if (string.IsNullOrEmpty(value))
                result.AddError(KsLanguage.LAN.VALUE_EMPTY_OR_UNACCEPTABLE);

            return result;
        }

        /// <summary>
        /// The reverse of AssertNotNullOrEmpty: any non-empty text, even whitespace, is an error.
        /// </summary>
        public static RuleResult AssertIsNullOrEmpty(string value)
        {
            var result = new RuleResult();

            if (!string.IsNullOrEmpty(value))
                result.AddError(KsLanguage.LAN.VALUE_SHOULD_BE_EMPTY);

            return result;
        }

        /// <summary>
        /// Example with maxLength 5: "abc" passes, "abcdef" gets the length error, and null or ""
        /// gets only the empty-value error, because that check returns first.
        /// </summary>
        public static RuleResult AssertStringIsNotEmptyAndNotExceedMaxLength(string value, int maxLength)
        {
            var result = AssertNotNullOrEmpty(value);

            if (result.HasError())
                return result;

            if (value.Length > maxLength)
            {
                result.AddError(string.Format(KsLanguage.LAN.TEXT_LENGTH_EXCEED_LIMIT, maxLength));
                return result;
            }

            return new RuleResult();
        }

        public static RuleResult AssertBetween_andNotNull(KNullable<double> value, double? min, double? max,
            IncludeLimit includeLimit)
        {
            // A KNullable without a value becomes null, which the overload below reports as empty.
            double? asNullable = null;
            if (value.HasValue)
                asNullable = value.Value;
            return AssertBetween_andNotNull(asNullable, min, max, includeLimit);
        }

        /// <summary>
        /// Null gets the empty-value message. Otherwise each bound is checked only if given, and is
        /// inclusive only on the sides includeLimit names. Example: min 0, max 10 with
        /// IncludeLimit.Min accepts 0 and rejects 10; without includeLimit both bounds are inclusive.
        /// Any failure reports one message describing the whole range.
        /// </summary>
        public static RuleResult AssertBetween_andNotNull(this double? value, double? min = null, double? max = null,
            IncludeLimit includeLimit = IncludeLimit.MinAndMax)
        {
            // A null value gets only the empty-value error from AssertNotNull, and the range is
            // not checked.
            if (!value.HasValue)
                return AssertNotNull(value);

            if (!ValidateMinLimit(value, min, includeLimit) || !ValidateMaxLimit(value, max, includeLimit))
            {
                var result = new RuleResult();
                result.AddError(GetErrorMsg(min, max, includeLimit));
                return result;
            }

            return new RuleResult();
        }

        /// <summary>
        /// Only exact zero is rejected; negative values pass.
        /// </summary>
        public static RuleResult AssertNotNullAndNot0(double? value)
        {
            if (!value.HasValue)
                return AssertNotNull(value);

            var result = new RuleResult();

            if (value.Value == 0)
            {
                result.AddError(KsLanguage.LAN.VAL_SHOULD_NOT_BE_0);
            }

            return result;
        }

        /// <summary>
        /// Exclusive lower bound 0 with no upper bound: 0 fails and 0.001 passes.
        /// </summary>
        public static RuleResult AssertLarger0(double? value)
        {
            return AssertBetween_andNotNull(value, 0, null, IncludeLimit.None);
        }

        /// <summary>
        /// Inclusive lower bound 0: 0 passes and any negative value fails.
        /// </summary>
        public static RuleResult AssertEqualOrLarger0(double? value)
        {
            return AssertBetween_andNotNull(value, 0, null, IncludeLimit.Min);
        }

        /// <summary>
        /// Null and empty text pass; only text longer than maxLength is an error.
        /// </summary>
        public static RuleResult AssertStringLength(string value, int maxLength)
        {
            if (value != null && value.Length > maxLength)
            {
                var result = new RuleResult();
                result.AddError(string.Format(KsLanguage.LAN.INPUT_EXCEED_MAX_LENGTH, maxLength));
                return result;
            }

            return new RuleResult();
        }

        public static RuleResult AssertHex(string value, ulong maxValue = ulong.MaxValue)
        {
            // The prefix and digit checks run first with empty input disallowed, so value is known
            // to start with "#x" before Substring.
            var result = AssertHexWithoutLengthLimit(value, false);

            if (result.HasError())
                return result;

            var hex = value.Substring("#x".Length);

            // More than 16 digits gets the exceed error, but parsing still runs, so a second error
            // can follow when the digits overflow ulong.
            if (hex.Count() > 16)
            {
                result.AddError(string.Format(KsLanguage.LAN.EXCEED_MAX_IN_HEX, "#x", maxValue.ToString("X")));
            }

            if (!ulong.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var intVal))
            {
                result.AddError(KsLanguage.LAN.NOT_VALID_HEX);
                return result;
            }

            // Example with uint.MaxValue as the limit: "#xFFFFFFFF" passes, and "#x100000000" gets
            // the exceed message, which shows the limit as FFFFFFFF.
            if (intVal > maxValue)
                result.AddError(string.Format(KsLanguage.LAN.EXCEED_MAX_IN_HEX, "#x", maxValue.ToString("X")));
            return result;
        }

        public static RuleResult AssertUintHex(string value)
        {
            return AssertHex(value, uint.MaxValue);
        }

        public static RuleResult AssertHexWithoutLengthLimit(string value, bool allowEmpty)
        {
            var result = new RuleResult();

            // allowEmpty excuses only null or ""; a bare "#x" still fails below because its digit
            // part is empty.
            if (string.IsNullOrEmpty(value) && allowEmpty)
                return result;

            // The prefix test is case-sensitive, so "#X" is rejected.
            if (string.IsNullOrEmpty(value) || !value.StartsWith("#x"))
            {
                result.AddError(string.Format(KsLanguage.LAN.SHOULD_START_WITH_0X, "#x"));
                return result;
            }

            var hex = value.Substring("#x".Length);
            // IsHex returns true for an empty sequence, so the length check is what rejects "#x"
            // with no digits.
            if (!IsHex(hex) || hex.Length==0)
            {
                result.AddError(KsLanguage.LAN.NOT_VALID_HEX);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Accepts 0-9 and a-f in either case; any other character, including whitespace or a sign,
        /// returns false.
        /// </summary>
        public static bool IsHex(IEnumerable<char> chars)
        {
            foreach (var c in chars)
            {
                bool isHex = ((c >= '0' && c <= '9') ||
                              (c >= 'a' && c <= 'f') ||
                              (c >= 'A' && c <= 'F'));

                if (!isHex)
                    return false;
            }

            return true;
        }

        private static string GetErrorMsg(double? min, double? max, IncludeLimit includeLimit)
        {
            // With one bound, only IncludeLimit.Min (for a minimum) or IncludeLimit.Max (for a
            // maximum) selects the "equal or" wording; every other value selects the strict
            // wording.
            if (min.HasValue)
            {
                if (max.HasValue)
                {
                    return GetErrorMsg(min.Value, max.Value, includeLimit);
                }

                if (includeLimit != IncludeLimit.Min)
                    return string.Format(KsLanguage.LAN.VALUE_LARGER_MSG, min);
                else
                    return string.Format(KsLanguage.LAN.EQUAL_OR_GREATER, min);
            }

            if (max.HasValue)
            {
                if (includeLimit != IncludeLimit.Max)
                    return string.Format(KsLanguage.LAN.VALUE_SMALLER_MSG, max);
                else
                    return string.Format(KsLanguage.LAN.EQUAL_OR_LESS, max);
            }

            // Neither bound is set. AssertBetween_andNotNull never reaches this, because with no
            // bounds both limit checks pass.
            KDebugger.ThrowExceptionIfDebugOrUnitTest();
            return string.Empty;
        }

        private static string GetErrorMsg(double min, double max, IncludeLimit includeLimit)
        {
            switch (includeLimit)
            {
                case IncludeLimit.MinAndMax:
                    // Equal inclusive bounds allow exactly one value, so the message names it; for
                    // example, min 5 and max 5 accepts only 5.
                    if (min == max)
                    {
                        return string.Format(KsLanguage.LAN.VALUE_SHOULD_BE, min);
                    }

                    return string.Format(KsLanguage.LAN.VALUE_BETWEEN_MSG, min, max);
                case IncludeLimit.Min:
                    return string.Format(KsLanguage.LAN.EQUAL_TO_OR_GREATER_THAN_0_AND_LESS_THAN_1, min, max);
                case IncludeLimit.Max:
                    return string.Format(KsLanguage.LAN.GREATER_THAN_0_AND_EQUAL_TO_OR_LESS_THAN_1, min, max);
                case IncludeLimit.None:
                    return string.Format(KsLanguage.LAN.GREATER_THAN_0_AND_LESS_THAN_1, min, max);
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return "";
            }
        }

        private static bool ValidateMaxLimit(double? value, double? max , IncludeLimit includeLimit)
        {
            // Only MinAndMax and Max make the upper bound inclusive; a null max imposes no limit.
            var includeMax = includeLimit == IncludeLimit.MinAndMax || includeLimit == IncludeLimit.Max;

            if (max == null)
                return true;
            else
            {
                if (includeMax)
                    return value <= max;
                return value < max;
            }
        }

        private static bool ValidateMinLimit(double? value, double? min, IncludeLimit includeLimit)
        {
            // Only MinAndMax and Min make the lower bound inclusive; a null min imposes no limit.
            var includeMin = includeLimit == IncludeLimit.MinAndMax || includeLimit == IncludeLimit.Min;

            if (min == null)
                return true;
            else
            {
                if (includeMin)
                    return value >= min;
                return value > min;
            }
        }

        public static string FirstErrorOrNull(this RuleResult result)
        {
            // Gives null for a valid result, otherwise the first error text.
            return result.IsValid ? null : result.Errors.First();
        }
    }



}
