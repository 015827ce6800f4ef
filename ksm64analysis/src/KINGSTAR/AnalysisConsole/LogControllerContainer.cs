/*
 * Builds two log controllers, standard and trace, each from its own read worker, save worker and
 * save-to-file info, resolved from the default SimpleIoc container along with the message box
 * service.
 */
using RennoLix.KINGSTAR.AppCore;
using GalaSoft.MvvmLight.Ioc;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogControllerContainer : ILogControllerContainer
    {
        public LogControllerContainer()
        {
            // Dependencies are resolved at construction time, so they must already be registered
            // in SimpleIoc before this container is created.
            StandardLogController = new LogController(
                SimpleIoc.Default.GetInstance<StdReadWorker>(),
                SimpleIoc.Default.GetInstance<StdSaveWorker>(),
                SimpleIoc.Default.GetInstance<ISaveToFileInfoContainer>().StdSaveToFileInfo,
                SimpleIoc.Default.GetInstance<IKMessageBoxService>());

            TraceLogController = new LogController(
                SimpleIoc.Default.GetInstance<TraceReadWorker>(),
                SimpleIoc.Default.GetInstance<TraceSaveWorker>(),
                SimpleIoc.Default.GetInstance<ISaveToFileInfoContainer>().TraceSaveToFileInfo,
                SimpleIoc.Default.GetInstance<IKMessageBoxService>());
        }

        public ILogController StandardLogController { get; }
        public ILogController TraceLogController { get; }
    }
}
