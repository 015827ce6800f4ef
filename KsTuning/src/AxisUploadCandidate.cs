using System;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    /// <summary>
    /// The axis upload candidate.
    /// </summary>
    public class AxisUploadCandidate : PropertyChangedBase
    {
        /// <summary>
        /// The is selected.
        /// </summary>
        private bool _isSelected = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisUploadCandidate"/> class.
        /// </summary>
        /// <param name="axis">
        /// The axis that this model is for.
        /// </param>
        public AxisUploadCandidate(AxisCamp axis)
        {
            // Index and CustomName are read once here, so later changes to the axis config do not
            // show in the dialog row.
            Index = axis.AxisConfig.IndexConfigVal;
            CustomName = axis.AxisConfig.CustomNameConfigVal;
            Axis = axis;
        }

        /// <summary>
        /// Gets a value indicating whether is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                // Skipping equal values keeps PropertyChanged from firing when the binding writes
                // back the same state.
                if (_isSelected == value) return;

                // Candidates start selected, so an untouched dialog uploads every axis it lists.
                _isSelected = value;

                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Gets the custom name.
        /// </summary>
        public string CustomName { get; }

        /// <summary>
        /// Gets the axis that this upload candidate is for.
        /// </summary>
        public AxisCamp Axis { get; }
    }
}
