/*
 * Builds the executor for one manual tuning move. It passes the caller's move, expander view
 * model, control mode and section name through unchanged, and resolves the axis, window,
 * downloader, download-prompt and mode-switch services from the shared IoC container.
 */
using RennoLix.KINGSTAR.Base;


namespace KsTuning
{
	public class ManualTuneExecutorFactory : IManualTuneExecutorFactory
	{
		public ITuningMoveExecutor Create(ITuningMove tuningMove, IExpanderVM expanderVM, McControlMode controlMode, string expandSectionName)
		{
			var container = CompositionRoot.Ioc;
			return new TuningMoveExecutor(
				tuningMove,
				expanderVM,
				controlMode,
				expandSectionName,
				container.GetInstance<RennoLix.KINGSTAR.TuningCore.IAxisModel>(),
				container.GetInstance<RennoLix.KINGSTAR.AppCore.IWindow>(),
				container.GetInstance<RennoLix.KINGSTAR.TuningCore.IAxisDownloader>(),
				container.GetInstance<RennoLix.KINGSTAR.TuningCore.IAskForDownloadForActionService>(),
				container.GetInstance<RennoLix.KINGSTAR.TuningCore.IControlModeSwitcher>()
			);
		}
	}
}
