/*
 * Reports the runtime as installed only when EnvironmentVariablesGetter.IsKINGSTARDirEnvVarExists
 * returns true and the file at KsRuntimeInfo.OPTIONAL_KSM64_PATH exists; any exception is logged
 * and read as not installed. Multiple instances means KsInstanceRegistryManager.GetKsInstances
 * lists more than one entry.
 */
using System;
using System.IO;
using System.Linq;
using log4net;

namespace RennoLix.KINGSTAR.AppCore {
    public class KsRuntimeDetector : IKsRuntimeDetector {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public bool IsKsRuntimeInstalled() {
            try {
                //判斷KINGSTAR環境變數存在，且KSRUNTIME檔案存在
                return  EnvironmentVariablesGetter.IsKINGSTARDirEnvVarExists() &&
                        File.Exists(KsRuntimeInfo.OPTIONAL_KSM64_PATH);
            } catch (Exception ex) {
                _logger.Error(ex);
                return false;
            }
        }

        public bool IsMultipleInstancesConfigured() {
            var instances = KsInstanceRegistryManager.GetKsInstances().ToList();

            return instances != null && instances.Count() > 1;
        }
    }
}
