/*
 * Validates the text typed for the three numeric subsystem settings, returning an error message
 * string or null when it passes.
 */
using System;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{

    public class SubsystemConfigValidator : ISubsystemConfigValidator
    {
        /// <summary>
        /// Both count validators accept integers from 0 to 256 inclusive; for example "256" passes,
        /// while "300" or non-numeric text yields an error.
        /// </summary>
        public string Validate_RequestedAxisCount(string textInput)
        {
            Nullable<int> axisCountValue = textInput.ToInt();
            return RuleResultHelper.FirstErrorOrNull(
                RuleResultHelper.AssertBetween_andNotNull(axisCountValue, 0.0, 256.0, IncludeLimit.MinAndMax));
        }
        public string Validate_RequestedIoCount(string textInput)
        {
            Nullable<int> ioCountValue = textInput.ToInt();
            return RuleResultHelper.FirstErrorOrNull(
                RuleResultHelper.AssertBetween_andNotNull(ioCountValue, 0.0, 256.0, IncludeLimit.MinAndMax));
        }
        /// <summary>
        /// The timeout only has to parse as an integer, with no range.
        /// </summary>
        public string Validate_ConnectionTimeoutSecond(string textInput)
        {
            return RuleResultHelper.FirstErrorOrNull(
                RuleResultHelper.AssertNotNull(textInput.ToInt()));
        }
    }
}
