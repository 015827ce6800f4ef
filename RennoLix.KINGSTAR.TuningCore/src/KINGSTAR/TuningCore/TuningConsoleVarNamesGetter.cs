/*
 * Gathers the names the tuning console should know: the custom names of axis and I/O modules, the
 * input and output variable names of the I/O modules, cam profile names and any names the caller
 * adds. All of these are merged into one sequence with duplicates removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace RennoLix.KINGSTAR.TuningCore
{
    public class TuningConsoleVarNamesGetter : ITuningConsoleVarNamesGetter
    {
        private readonly IModuleConfigs _modulesConfigs;
        private readonly ICamObjectRepository _camObjectRepository;

        /// <summary>
        /// These extra names are merged into the result of GetAllNames. The default is an empty
        /// array, so the final Union has a second sequence to read even if no caller sets this.
        /// </summary>
        public IEnumerable<string> AdditionalNames { get; set; } = Array.Empty<string>();

        public TuningConsoleVarNamesGetter(IModuleConfigs moduleConfigs, ICamObjectRepository camObjectRepository)
        {
            _modulesConfigs = moduleConfigs;
            _camObjectRepository = camObjectRepository;
        }

        public IEnumerable<string> GetAllNames()
        {
            var axesNames = _modulesConfigs.GetAxisConfigs().Select(a => a.CustomName.ConfigValue);
            var ioModulesNames = _modulesConfigs.GetIoConfigs().Select(a => a.CustomName.ConfigValue);
            var moduleNames = axesNames.Union(ioModulesNames);

            var inputVarsNames = _modulesConfigs.GetIoConfigs().SelectMany(a => a.InputVariables).Select(a => a.Name);
            var outputVarsNames = _modulesConfigs.GetIoConfigs().SelectMany(a => a.OutputVariables).Select(a => a.Name);

            var camsNames = _camObjectRepository.CamObjects.Select(a => a.CamProfile.Name);

            // Union is deferred, so the configs and cams are only read when the caller enumerates
            // the result. It drops exact duplicates using case-sensitive string equality. For
            // example, an axis and a cam both named X appear once, but X and x both appear.
            return moduleNames.Union(inputVarsNames).Union(outputVarsNames).Union(camsNames).Union(AdditionalNames);
        }
    }
}
