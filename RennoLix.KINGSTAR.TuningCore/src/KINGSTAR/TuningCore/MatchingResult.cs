/*
 * Carries the outcome of a device matching run: the module data, how the run ended, and a flag
 * about project modules. All values are fixed at construction.
 */
using ESIBase;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class MatchingResult
    {
        public ModulesData ModulesData { get; }
        public DeviceMatchingEndedBy EndedBy { get; }
        public bool IsProjectModulesMatchToDifferentOrNone { get; }

        public MatchingResult(DeviceMatchingEndedBy cancelAction, ModulesData modulesData, 
            bool isProjectModulesMatchToDifferentOrNone)
        {
            ModulesData = modulesData;
            EndedBy = cancelAction;
            IsProjectModulesMatchToDifferentOrNone = isProjectModulesMatchToDifferentOrNone;
        }

    }
}
