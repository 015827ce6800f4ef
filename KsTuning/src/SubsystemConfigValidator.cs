/*
 * Checks the text entered for the requested axis and IO counts. Each check converts the text to a
 * number, applies a non-null range rule from 0 to the matching KPublicConstants maximum, and
 * returns the first error that rule reports.
 */
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public class SubsystemConfigValidator : ISubsystemConfigValidator
    {
        public string Validate_RequestedAxisCount(string textInput)
        {
            return RuleResultHelper.AssertBetween_andNotNull(textInput.ToInt(), 0, KPublicConstants.MaxAxesCount).FirstError();
        }

        public string Validate_RequestedIoCount(string textInput)
        {
            // Accepted range is from 0 to KPublicConstants.MaxGalvodorCount.
            return RuleResultHelper.AssertBetween_andNotNull(textInput.ToInt(), 0, KPublicConstants.MaxGalvodorCount).FirstError();
        }
    }
}
