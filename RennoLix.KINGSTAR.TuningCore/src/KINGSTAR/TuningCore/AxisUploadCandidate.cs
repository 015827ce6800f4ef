/*
 * Wraps one axis as an upload choice. The index and custom name are read from the axis config when
 * the object is built, and selection starts true. IsSelected notifies listeners only when its
 * value actually changes.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxisUploadCandidate : PropertyChangedBase
    {
        public AxisUploadCandidate(AxisCamp axis)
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
