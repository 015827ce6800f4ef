/*
 * Attaches to each data series entry and carries a selection flag, which the point repository sets
 * and clears by index. The flag raises change notification only when its value actually flips.
 */
using RennoLix.KINGSTAR.AppCore;
using SciChart.Charting.Model.DataSeries;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class SelectedPointMetadata : PropertyChangedBase, IPointMetadata
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }
    }
}
