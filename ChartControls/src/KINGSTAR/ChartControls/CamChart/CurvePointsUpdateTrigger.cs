/*
 * Redraws the curve series over the current visible X range when the equations change, when the
 * visible X range changes, or when a point flagged as last is removed. All three paths end in
 * ICurvePointsUpdater.UpdatePoints with MinVisibleX and MaxVisibleX read at that moment.
 * StartListening must be called once after construction, since each call adds another set of
 * handlers and each trigger would then redraw again.
 */
using System;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class CurvePointsUpdateTrigger : ICurvePointsUpdateTrigger
    {
        private readonly IPoly5EquationUpdater _poly5Updater;
        private readonly IXVisibleRangeChangeNotifier _xChangeNotifier;
        private readonly IPointsChangeNotifier _pointsChangeNotifier;
        private readonly ICurvePointsUpdater _curvePointsUpdater;

        public CurvePointsUpdateTrigger(
            IPoly5EquationUpdater poly5Updater,
            IXVisibleRangeChangeNotifier xVisibleRangeChangeNotifier,
            IPointsChangeNotifier pointsChangeNotifier,
            ICurvePointsUpdater curvePointsUpdater)
        {
            _poly5Updater = poly5Updater ?? throw new ArgumentNullException();
            _xChangeNotifier = xVisibleRangeChangeNotifier ?? throw new ArgumentNullException();
            _pointsChangeNotifier = pointsChangeNotifier ?? throw new ArgumentNullException();
            _curvePointsUpdater = curvePointsUpdater ?? throw new ArgumentNullException();
        }

        public void StartListening()
        {
            _poly5Updater.EquationUpdated += (s, e) => { UpdatePoints(); };
            _xChangeNotifier.XVisibleRangeChanged += (s, e) => { UpdatePoints(); };
            // Only removals flagged IsLastPoint redraw from here; Poly5EquationUpdater's
            // pointRemoved returns without raising EquationUpdated when the removed index lies
            // past the remaining last index.
            _pointsChangeNotifier.PointRemoved += (s, e) =>
            { 
                if (e.IsLastPoint)
                {
                    UpdatePoints();
                }
            };
        }

        private void UpdatePoints()
        {
            _curvePointsUpdater.UpdatePoints(_xChangeNotifier.MinVisibleX, _xChangeNotifier.MaxVisibleX);
        }
    }
}
