/*
 * Immutable result of loading module data: a CancelAction and the device MatchingResult, both set
 * once in the constructor.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ModulesDataLoadingResult
    {
        public ModulesDataLoadingResult(CancelAction cancelAction, MatchingResult deviceMatchingResult)
        {
            CancelAction = cancelAction;
            DeviceMatchingResult = deviceMatchingResult;
        }

        public CancelAction CancelAction { get; }
        public MatchingResult DeviceMatchingResult{ get; }
    }
}
