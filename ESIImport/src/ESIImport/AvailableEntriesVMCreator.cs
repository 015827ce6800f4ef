/*
 * Holds a PDO direction and a shared collection of available entries, and builds a
 * SetAvailableEntryVM from them on request.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class AvailableEntriesVMCreator
    {
        private readonly SmartCollection<KSSupportedEntryInfo> _availableKSEntries;

        public AvailableEntriesVMCreator(ESIBase.PdoDir pdoDir, SmartCollection<KSSupportedEntryInfo> availableKSEntries)
        {
            _availableKSEntries = availableKSEntries;

            PdoDir = pdoDir;
        }

        public ESIBase.PdoDir PdoDir { get; }

        public SetAvailableEntryVM CreateSetAvailableVM()
        {
            // Each call returns a new view model with its own repository, whose factory wraps an
            // entry display info in a SupportedEntryEditVM.
            return new SetAvailableEntryVM(
                PdoDir,
                new EntryDisplayInfoProviderRepository<SupportedEntryEditVM>(
                    PdoDir,
                    entryDisplayInfo => new SupportedEntryEditVM(entryDisplayInfo)),
                _availableKSEntries);
        }
    }
}
