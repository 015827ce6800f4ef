/*
 * Restores configuration from a ConfigStateBackup in two independent halves: the non-module data,
 * and the module data, which is cleared and then reloaded asynchronously. Each half also restores
 * the backed-up dirty flag, so putting old data back into the config leaves the project marked as
 * it was when the backup was taken. RevertAll runs the non-module half first and then awaits the
 * module half.
 */
using System.Threading.Tasks;

using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ConfigReverter : IConfigReverter
    {
        private readonly IModulesDataLoader _modulesDataLoader;
        private readonly IDataLoader _dataLoader;
        private readonly IProjectDirtyMarker _projectDirtyMarker;
        private readonly IModulesResetter _modulesResetter;

        public ConfigReverter(
            IModulesDataLoader modulesDataLoader,
            IDataLoader dataLoader,
            IProjectDirtyMarker projectDirtyMarker,
            IModulesResetter modulesResetter)
        {
            _modulesDataLoader = modulesDataLoader;
            _dataLoader = dataLoader;
            _projectDirtyMarker = projectDirtyMarker;
            _modulesResetter = modulesResetter;
        }

        public async Task RevertAll(ConfigStateBackup backup)
        {
            RevertNonModulesAndDirtyChanges(backup);

            await RevertModulesAndDirtyChanges(backup);
        }

        public void RevertNonModulesAndDirtyChanges(ConfigStateBackup backup)
        {
            _dataLoader.LoadNonModuleDataToConfig(backup.SubsystemData);
            _projectDirtyMarker.SetDrityState(backup.DirtyState);
        }

        public async Task RevertModulesAndDirtyChanges(ConfigStateBackup backup)
        {
            // Current modules are cleared before the backed-up ones are loaded, so the result
            // holds only the modules from the backup.
            _modulesResetter.Clear();

            await _modulesDataLoader.LoadModulesDataToConfig(new ModulesData(backup.SubsystemData));

            // Set only after the load has finished, so the final flag is the backed-up one
            // whatever the load changed.
            _projectDirtyMarker.SetDrityState(backup.DirtyState);
        }
    }
}
