/*
 * Keeps the LogicLab project's data in step with the application's config-change handlers.
 * InitializeEnvironment starts those handlers listening and arranges the application datablock for
 * I/O devices. ResetProjectData reloads the ST scripts, cam table files, Modbus slave variables
 * and I/O variables, pausing the relevant handler reactions around each reload.
 * WriteStScriptsIfNecessary generates the main script when it is missing, and the main and axis
 * scripts when the project is older than 4.0.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore.LogicLab;

namespace RennoLix.KINGSTAR.TuningCore {
	public class LogicLabProjectInitializer : ILogicLabProjectInitializer {

		public LogicLabProjectInitializer(
			IKLabSlavesConfigChangeHandler slavesConfigChangeHandler, IKLabSubsystemConfigChangeHandler subsystemConfigChangeHandler, 
			IKLabCamProfileChangeHandler camProfileChangeHandler, ICamTableDataSerializer camTableDataSerializer,
			IKLabModbusSlaveVarChangeHandler modbusSlaveVarChangeHandler, IModbusSlaveVariableRepository modbusSlaveVariableRepository, 
			IKLabCamTablePointsChangeHandler camTablePointsChangeHandler,
			AlFramework alFramework, IModules modules, IIoVarFactory ioVarFactory,
			IStProcessor stProcessor, IApplicationDatablockArranger datablockArranger,
			IModbusSlaveVarLoader modbusSlaveVarLoader, ILogicLabProjectVersion logicLabProjectVersion,
			ISwitchChangeHandler switchChangeHandler) {

			_slavesConfigChangeHandler = slavesConfigChangeHandler;
			_subsystemConfigChangeHandler = subsystemConfigChangeHandler;
			_camProfileChangeHandler = camProfileChangeHandler;
			_camTableDataSerializer = camTableDataSerializer;
			_modbusSlaveVarChangeHandler = modbusSlaveVarChangeHandler;
			_modbusSlaveVariableRepository = modbusSlaveVariableRepository;
			_camTablePointsChangeHandler = camTablePointsChangeHandler;
			_alFramework = alFramework;
			_modules = modules;
			_ioVarFactory = ioVarFactory;
			_stProcessor = stProcessor;
			_datablockArranger = datablockArranger;
			_modbusSlaveVarLoader = modbusSlaveVarLoader;
			_logicLabProjectVersion = logicLabProjectVersion;
			_switchChangeHandler = switchChangeHandler;
		}

		/// <summary>
		/// The datablock arrangement is reset first and the scripts are read next. Cam table
		/// binaries load after that, then the Modbus slave variables. The I/O variables are
		/// recreated from the global PLC variables last.
		/// </summary>
		public void ResetProjectData() {
			_datablockArranger.Reset();

			// Handler reactions are paused while scripts are read, so reading does not re-trigger
			// config-change handling; they resume even when reading throws.
			PauseConfigChangeHandler();
			try {
				_stProcessor.ReadStScripts();
			}
			finally {
				ResumeConfigChangeHandler();
			}

			_camTableDataSerializer.LoadCamTableBinFiles();

			// Only the Modbus slave variable handler is paused here, and only while the repository
			// is cleared and refilled from the global variables.
			_modbusSlaveVarChangeHandler.PauseReactionsForLogicLab();
			_modbusSlaveVariableRepository.Clear();
			_modbusSlaveVarLoader.LoadVariablesFromGlobalVariables();
			_modbusSlaveVarChangeHandler.ResumeReactionsForLogicLab();

			// The framework object is passed for both of the first two parameters.
			IoHelper.RecreateIoVars_ByGlobalPlcVars(_alFramework, _alFramework, _modules, _ioVarFactory);
		}

		/// <summary>
		/// Resumes the same four handlers that PauseConfigChangeHandler pauses, in a different
		/// order. The Modbus and switch handlers are not part of this pair.
		/// </summary>
		private void ResumeConfigChangeHandler() {
			_slavesConfigChangeHandler.ResumeReactionsForLogicLab();
			_subsystemConfigChangeHandler.ResumeReactionsForLogicLab();
			_camProfileChangeHandler.ResumeReactionsForLogicLab();
			_camTablePointsChangeHandler.ResumeReactionForLogicLab();
		}
		private void PauseConfigChangeHandler() {
			_slavesConfigChangeHandler.PauseReactionsForLogicLab();
			_subsystemConfigChangeHandler.PauseReactionsForLogicLab();
			_camTablePointsChangeHandler.PauseReactionForLogicLab();
			_camProfileChangeHandler.PauseReactionsForLogicLab();
		}

		/// <summary>
		/// Starts all six handlers listening before arranging the application datablock for the I/O
		/// devices.
		/// </summary>
		public void InitializeEnvironment() {
			_slavesConfigChangeHandler.StartListening();
			_subsystemConfigChangeHandler.StartListening();
			_camProfileChangeHandler.StartListening();
			_modbusSlaveVarChangeHandler.StartListening();
			_camTablePointsChangeHandler.StartListening();
			_switchChangeHandler.StartListening();

			_datablockArranger.ArrangeApplicationDatablockForIoDevices();
		}

		/// <summary>
		/// A null or empty KsMain source causes KsMain to be written. A project version below 4.0
		/// writes both KsMain and KsAxes, so an old project with no KsMain has KsMain written
		/// twice. Version 4.0 itself skips the second step.
		/// </summary>
		public void WriteStScriptsIfNecessary() {
			// 如果没有主扫描程序，自动为我们写入
			if (string.IsNullOrEmpty(_alFramework.GetObjectSource("KsMain"))) {
				_stProcessor.WriteKsMain();
			}

			// 项目版本低于4.0时需要升级
			if (_logicLabProjectVersion.ReadProjectVersion() < new System.Version(4, 0)) {
				_stProcessor.WriteKsMain();
				_stProcessor.WriteKsAxes();
			}
		}

		private readonly IKLabSlavesConfigChangeHandler _slavesConfigChangeHandler;
		private readonly IKLabSubsystemConfigChangeHandler _subsystemConfigChangeHandler;
		private readonly IKLabCamProfileChangeHandler _camProfileChangeHandler;
		private readonly ICamTableDataSerializer _camTableDataSerializer;
		private readonly IKLabModbusSlaveVarChangeHandler _modbusSlaveVarChangeHandler;
		private readonly IModbusSlaveVariableRepository _modbusSlaveVariableRepository;
		private readonly IKLabCamTablePointsChangeHandler _camTablePointsChangeHandler;
		private readonly AlFramework _alFramework;
		private readonly IModules _modules;
		private readonly IIoVarFactory _ioVarFactory;
		private readonly IStProcessor _stProcessor;
		private readonly IApplicationDatablockArranger _datablockArranger;
		private readonly IModbusSlaveVarLoader _modbusSlaveVarLoader;
		private readonly ILogicLabProjectVersion _logicLabProjectVersion;
		private readonly ISwitchChangeHandler _switchChangeHandler;
	}
}
