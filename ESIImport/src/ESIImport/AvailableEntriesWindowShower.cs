using RennoLix.KINGSTAR.AppCore;
using ESIParser;


namespace ESIImport
{
    /// <summary>
    /// Holds the direction and the shared list of available entries, so each call creates a new
    /// dialog view model that edits the same collection.
    /// </summary>
    public class AvailableEntriesWindowShower
    {
        private readonly SmartCollection<KSSupportedEntryInfo> _availableKSEntries;

        public AvailableEntriesWindowShower(ESIBase.PdoDir pdoDir, SmartCollection<KSSupportedEntryInfo> availableKSEntries)
        {
            _availableKSEntries = availableKSEntries;
            PdoDir = pdoDir;
        }

        public ESIBase.PdoDir PdoDir { get; }

        public SetAvailableEntryVM CreateSetAvailableVM()
        {
            // A new repository is built on every call, so entry edit state is not carried over
            // between dialogs.
            return new SetAvailableEntryVM(PdoDir, new EntryDisplayInfoProviderRepository<SupportedEntryEditVM>(PdoDir, d => new SupportedEntryEditVM(d)), _availableKSEntries);
        }
    }
}
