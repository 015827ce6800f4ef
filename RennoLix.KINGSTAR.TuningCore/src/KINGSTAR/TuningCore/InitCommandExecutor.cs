/*
 * Runs the SDO init commands stored in module configurations against the EtherCAT slaves, grouped
 * by the transition they belong to. For each of IP, PS and SO in that order, the slaves owning
 * modules with commands for that transition are moved into the state before it and the commands
 * run. For PS and SO the slaves are then moved on to the following state. All slaves with
 * non-prohibited modules are finally requested to go to OP. Error texts from every step are
 * collected and returned as one message, or an empty string when nothing failed.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class InitCommandExecutor : IInitCommandExecutor
    {
        private readonly IModules _modules;
        private readonly ISubsystemModel _subsystemModel;

        /// <summary>
        /// Timeout (ms) for state change requests during init command setup.
        /// </summary>
        private const int REQUEST_STATE_TIMEOUT = 30000;

        public InitCommandExecutor(IModules modules, ISubsystemModel subsystemModel)
        {
            _modules = modules;
            _subsystemModel = subsystemModel;
        }

        public async Task<string> ExecuteInitCommands()
        {
            // Axis and IO configs are merged with Union, which drops duplicates, and prohibited
            // modules are left out of every later step.
            var moduleConfigs = _modules.Axes.Select(a => (IModuleConfig)a.AxisConfig)
                .Union(_modules.IoModules.Select(a => a.IoConfig))
                .Where(a => !a.Prohibited.ConfigValue)
                .ToList();

            // Slaves must change state and execute in order, so only slaves with modules are considired.
            var ipErrors = await ChangeStateAndRunCommands("IP", moduleConfigs);
            var psErrors = await ChangeStateAndRunCommands("PS", moduleConfigs);
            var soErrors = await ChangeStateAndRunCommands("SO", moduleConfigs);
            var operationalErrors = await ChangeStateConcurrently(moduleConfigs, EthercatState.ecatOP);//to be sure all is operational at the end

            var allErrors = ipErrors.Concat(psErrors).Concat(soErrors).Concat(operationalErrors);
            // The header line is added only when at least one error exists, so callers can test
            // the result with IsNullOrEmpty.
            return allErrors.Any() ? LAN.INIT_CMD_ERRORS + System.Environment.NewLine + string.Join(System.Environment.NewLine, allErrors) : "";
        }

        private async Task<List<string>> ChangeStateAndRunCommands(string targetTransition, List<IModuleConfig> moduleConfigs)
        {
            // Only modules that own a command for this transition take part; if none do, no states
            // change and no commands run.
            List<IModuleConfig> targetModules = moduleConfigs
                .Where(a => a.SdoInitCommands.Any(cmd => cmd.Transition == targetTransition))
                .ToList();
            EthercatState targetState;
            EthercatState? postState;
            switch (targetTransition)
            {
                case "IP":
                    targetState = EthercatState.ecatPreOP;
                    postState = null;
                    break;
                case "PS":
                    targetState = EthercatState.ecatPreOP;
                    postState = EthercatState.ecatSafeOP;
                    break;
                case "SO":
                    targetState = EthercatState.ecatSafeOP;
                    postState = EthercatState.ecatOP;
                    break;
                default:
                    throw new System.NotSupportedException();
            }

            List<string> errors = new List<string>();
            errors.AddRange(await ChangeStateConcurrently(targetModules, targetState));
            errors.AddRange(await RunCommandsConcurrently(targetModules, targetTransition));
            // IP has no post state; for example PS moves slaves to PreOP, runs the PS commands,
            // then requests SafeOP.
            if (postState != null)
                errors.AddRange(await ChangeStateConcurrently(targetModules, postState.Value));
            return errors;
        }

        /// <summary>
        /// Change states of a list of moduleConfigs. Only relevent slaves are affected.
        /// </summary>
        private async Task<List<string>> ChangeStateConcurrently(List<IModuleConfig> moduleConfigs, EthercatState state)
        {
            // Several modules can sit on one slave, so slave ids are made distinct and each slave
            // gets a single request; slaves already in the target state are not asked again.
            var slaveIndexes = moduleConfigs.Select(a => a.SlaveId.ConfigValue).Distinct().ToList();
            var slaves = _subsystemModel.Slaves.Where(a => slaveIndexes.Contains(a.Index)).ToList();

            // Requests run in parallel tasks, so errors go into a ConcurrentBag and their order in
            // the result is not fixed.
            ConcurrentBag<string> errors = new ConcurrentBag<string>();
            await Task.WhenAll(
                from slave in slaves
                select Task.Run(async () =>
                {
                    try
                    {
                        if (slave.State != state)
                        {
                            await slave.RequestState(state).WaitAsync(REQUEST_STATE_TIMEOUT, true); //ignore is not required, because it could switch from Init to Operational
                        }
                    }
                    catch (System.Exception ex)
                    {
                        errors.Add(string.Format(LAN.SWITCH_STATE_FAILED, slave.Index, state.ToTranslation()) + ex.Message);
                    }
                }));

            return errors.ToList();
        }

        private static async Task<List<string>> RunCommandsConcurrently(List<IModuleConfig> moduleConfigs, string targetTransition)
        {
            ConcurrentBag<string> errors = new ConcurrentBag<string>();
            await Task.WhenAll(
                from module in moduleConfigs
                select Task.Run(async () =>
                {
                    // Each module gets one task in which its commands run one after another in
                    // list order; different modules run in parallel.
                    foreach (var cmd in module.SdoInitCommands)
                    {
                        if (cmd.Transition == targetTransition)
                        {
                            string error = await cmd.Execute();
                            if (!string.IsNullOrEmpty(error))
                                errors.Add(string.Format("{0} {1} {2} {3:X}:{4:X} {5}", LAN.SLAVE, cmd.OwnerModule.SlaveId, LAN.COMMAND, cmd.ObjectIndex, cmd.SubIndex, error));
                        }
                    }
                }));
            return errors.ToList();
        }
    }
}
