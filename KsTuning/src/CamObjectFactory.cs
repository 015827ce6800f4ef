/*
 * Builds a complete cam object: one fresh chart data store and position mode, with the repository,
 * view models, exporter and profile wired around them. Shared services such as message boxes and
 * the cam repository come from the application container. Each Create call makes new chart data,
 * so cam objects never share points.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.ChartControls;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using RennoLix.KINGSTAR.TuningCore;
using SimpleInjector;

namespace KsTuning
{
    public class CamObjectFactory : ICamObjectFactory
    {
        private readonly Container _ioc;
        private readonly AppConfigForCam _appConfigForCam;

        public CamObjectFactory(AppConfigForCam appConfigForCam)
        {
            _ioc = CompositionRoot.Ioc;
            _appConfigForCam = appConfigForCam;
        }

        public CamObject Create()
        {
            var chartData = new ChartData();

            // Master and slave positions are both absolute, and this one instance goes to the
            // repository, exporter, editor and profile so that all of them read coordinates the
            // same way.
            var positionMode = new CamTablePositionMode { IsMasterAbsolute = true, IsSlaveAbsolute = true };


            var pointRepository = new ChartPointRepository(chartData, positionMode);
            var chartVM = new ChartControlVM(chartData, _appConfigForCam.CamChartAntiAliasing, _appConfigForCam.CamPositionDecimalPlaceCount);

            var csvExporter = new CsvExporter(positionMode, pointRepository, pointRepository);

            var exportTableDataVM = new ExportTableDataVM(_ioc.GetInstance<IKMessageBoxService>(), csvExporter, _ioc.GetInstance<IAppUiSuspender>());
            // The chart view model fills several constructor slots, so the editor talks to one
            // chart through several interfaces.
            var positionEditorVM = new PositionEditorVM(chartVM, pointRepository, chartVM, chartVM, chartVM, exportTableDataVM, positionMode);
            // A new profile starts as a curve, not a straight line.
            var camProfile = new CamProfile(_ioc.GetInstance<ICamObjectRepository>(), pointRepository, _ioc.GetInstance<IRenameCamDialogueService>(), positionMode) { IsStraightLine = false };

            return new CamObject(camProfile, new CamEditorVM(positionEditorVM, camProfile, _ioc.GetInstance<ICamObjectRepository>(), _ioc.GetInstance<IUiActionInvoker>()));
        }
    }
}
