/*
 * Zooms the chart to fit after each reset of the points. The zoom runs asynchronously through the
 * UI action invoker. The zoomer is read from its owner at that moment, so a zoomer set after
 * StartListening is still used; with no zoomer set, nothing happens.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using RennoLix.KINGSTAR.AppCore;

    public class ZoomToFitTrigger : IZoomToFitTrigger
    {
        private readonly IChartZoomerOwner _chartZoomerOwner;
        private readonly IPointsChangeNotifier _pointsChangeNotifier;
        private readonly IUiActionInvoker _uiActionInvoker;
        private bool _started;

        public ZoomToFitTrigger(
            IChartZoomerOwner chartZoomerOwner,
            IPointsChangeNotifier pointsChangeNotifier,
            IUiActionInvoker uiActionInvoker)
        {
            _chartZoomerOwner = chartZoomerOwner;
            _pointsChangeNotifier = pointsChangeNotifier;
            _uiActionInvoker = uiActionInvoker;
        }

        public void StartListening()
        {
            // The flag keeps repeated calls from subscribing a second handler.
            if (_started)
            {
                return;
            }

            _started = true;
            // The zoom is queued for the UI side rather than run inside the event.
            _pointsChangeNotifier.PointsReset += (s, e) => 
                _uiActionInvoker.InvokeAsync(() => _chartZoomerOwner.ChartZoomer?.ZoomToFit());
        }
    }
}
