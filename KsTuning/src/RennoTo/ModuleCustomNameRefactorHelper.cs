/*
 * Picks the axis or IO rename helper for a module config and forwards a refactor or a plain rename
 * to it. A new helper is built on each call, so no state carries over between renames. IAxisConfig
 * is tested first, so a config implementing both interfaces takes the axis path.
 */
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.AppCore;
using KScope;
using KsLanguage;
using System;
using System.Linq;

namespace KsTuning.RennoTo
{
    public static class ModuleCustomNameRefactorHelper
    {
        public static bool RefactorCustomName(AlFramework alframework, IKLabData rennotoData, ISlaves slaves, IModuleConfig moduleConfig, string newName)
        {
            if (moduleConfig is IAxisConfig)
            {
                var axisCustomNameRefactorHelper = new AxisCustomNameRefactorHelper(alframework, slaves, rennotoData, (IAxisConfig)moduleConfig);

                return axisCustomNameRefactorHelper.RefactorCustomName(newName);
            }

            else if (moduleConfig is IIoConfig)
            {
                // The IO helper also needs the IoVarManager of the GalvoDor entry whose Index
                // equals the config's IndexConfigVal; Single throws if there is no such entry or
                // more than one.
                var ioCustomNameRefactorHelper = new IoCustomNameRefactorHelper(
                    alframework,
                    slaves,
                    rennotoData,
                    (IIoConfig)moduleConfig,
                    slaves.GalvoDor.Single(d => d.Index == moduleConfig.IndexConfigVal).IoVarManager);

                return ioCustomNameRefactorHelper.RefactorCustomName(newName);
            }

            // Any other config type reaches KDebugger.ThrowExceptionIfDebugOrUnitTest; if that
            // returns, the rename is reported as failed.
            KDebugger.ThrowExceptionIfDebugOrUnitTest();
            return false;
        }

        public static void RenameCustomName(AlFramework alframework, IKLabData rennotoData, ISlaves slaves, IModuleConfig moduleConfig, string newName)
        {
            if (moduleConfig is IAxisConfig)
            {
                var axisCustomNameRefactorHelper = new AxisCustomNameRefactorHelper(alframework, slaves, rennotoData, (IAxisConfig)moduleConfig);

                axisCustomNameRefactorHelper.RenameCustomName(newName);
            }

            else if (moduleConfig is IIoConfig)
            {
                var ioCustomNameRefactorHelper = new IoCustomNameRefactorHelper(
                    alframework,
                    slaves,
                    rennotoData,
                    (IIoConfig)moduleConfig,
                    slaves.GalvoDor.Single(d => d.Index == moduleConfig.IndexConfigVal).IoVarManager);

                ioCustomNameRefactorHelper.RenameCustomName(newName);
            }

            else
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
        }
    }
}
