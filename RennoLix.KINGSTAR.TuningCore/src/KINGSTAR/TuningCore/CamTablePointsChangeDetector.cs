/*
 * Collapses chart point changes from every cam profile into one CamTablePointsChanged event.
 * StartDetecting runs only once; it hooks PointsChanged on each profile's ChartPointRepository. On
 * any change to the CamObjects collection, it raises the event and then hooks the repositories of
 * whatever profiles are present at that point.
 */
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class CamTablePointsChangeDetector : ICamTablePointsChangeDetector
    {
        private readonly ICamObjectRepository _camObjectRepository;
        private bool _isStarted;

        public event EventHandler CamTablePointsChanged;

        public CamTablePointsChangeDetector(ICamObjectRepository camObjectRepository)
        {
            // No null check here, so a null repository fails only when StartDetecting reads
            // CamObjects.
            _camObjectRepository = camObjectRepository;
        }

        public void StartDetecting()
        {
            if (_isStarted)
                return;
            _isStarted = true;

            registerPointsChangedEvents();

            ((System.Collections.Specialized.INotifyCollectionChanged)_camObjectRepository.CamObjects).CollectionChanged += (s, e) =>
            {
                // Any collection action counts as a points change, because profiles, and with them
                // their points, came or went.
                RaiseCamTablePointsChanged();
                registerPointsChangedEvents();
            };
        }

        private void registerPointsChangedEvents()
        {
            var chartPointRepositories
                        = _camObjectRepository.CamObjects.Select(a => a.CamProfile.ChartPointRepository);
            foreach (var chartPointObj in chartPointRepositories)
            {
                // Removing before adding keeps each repository at one subscription from this
                // detector, even though this method runs again after every collection change;
                // removing a handler that is not attached does nothing.
                chartPointObj.PointsChanged -= PointsChanged;
                chartPointObj.PointsChanged += PointsChanged;
            }
        }

        private void PointsChanged(object sender, EventArgs e)
        {
            RaiseCamTablePointsChanged();
        }

        private void RaiseCamTablePointsChanged()
        {
            CamTablePointsChanged?.Invoke(this, new EventArgs());
        }
    }
}
