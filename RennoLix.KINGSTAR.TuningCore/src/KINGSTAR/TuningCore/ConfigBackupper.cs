/*
 * Takes a snapshot of the current configuration so it can be restored later. CreateBackup pairs
 * the subsystem data produced by the data generator with the project's dirty flag at that moment.
 * ConfigStateBackup holds both values read-only.
 */
using RennoLix.KINGSTAR.ProjectLoader;
namespace RennoLix.KINGSTAR.TuningCore
{
    public class ConfigBackupper : IConfigBackupper
    {
        private readonly IDataGenerator _dataGenerator;
        private readonly IProjectDirtyMarker _projectDirtyMarker;

        public ConfigBackupper(IDataGenerator dataGenerator, IProjectDirtyMarker projectDirtyMarker)
        {
            _dataGenerator = dataGenerator;
            _projectDirtyMarker = projectDirtyMarker;
        }

        public ConfigStateBackup CreateBackup()
        {
            return new ConfigStateBackup(_dataGenerator.ToSubsystemData(), _projectDirtyMarker.IsDirty);
        }
    }

    public class ConfigStateBackup
    {
        public ConfigStateBackup(SubsystemData subsystemData, bool dirtyState)
        {
            SubsystemData = subsystemData;
            DirtyState = dirtyState;
        }

        public SubsystemData SubsystemData { get; }

        /// <summary>
        /// Builds a new ModulesData from the stored subsystem data on every access, so each read
        /// returns a separate instance.
        /// </summary>
        public ModulesData ModulesData => new ModulesData(SubsystemData);

        public bool DirtyState { get; }
    }
}
