/*
 * Wraps one axis as a selectable entry. The constructor copies the axis's index and custom name
 * from its config once, and IsSelected starts true. A change notification is raised only when the
 * value actually changes.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisSelectionCandidate : PropertyChangedBase
    {
        public AxisSelectionCandidate(AxisCamp axis)
        {
            Index = axis.AxisConfig.IndexConfigVal;
            CustomName = axis.AxisConfig.CustomNameConfigVal;
            Axis = axis;
        }

        private bool _isSelected = true;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public int Index { get; }

        public string CustomName { get; }

        public AxisCamp Axis { get; }
    }
}
