/*
 * Reports whether a RuleResult carries at least one error by counting its Errors.
 */
using System.Linq;
using MvvmValidation;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class RuleResultExtension
    {
        public static bool HasError(this RuleResult result)
        {
            return result.Errors.Count() > 0;
        }
    }
}
