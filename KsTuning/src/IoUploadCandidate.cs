using System;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    /// <summary>
    /// The IO upload candidate.
    /// </summary>
    public class IoUploadCandidate : PropertyChangedBase
    {
        /// <summary>
        /// The is selected.
        /// </summary>
        private bool _isSelected = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="IoUploadCandidate"/> class.
        /// </summary>
        /// <param name="io">
        /// The IO that this model is for.
        /// </param>
        public IoUploadCandidate(IoCamp io)
        {
            // Index and CustomName are copied at construction and do not follow later edits to the
            // module config.
            Index = io.ModuleConfig.IndexConfigVal;
            CustomName = io.ModuleConfig.CustomNameConfigVal;
            IO = io;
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
                // Returns early on an unchanged value so bound views are not notified needlessly.
                if (_isSelected == value) return;

                // The field starts true, so every IO module is preselected when the dialog opens.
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
        /// Gets the IO that this upload candidate is for.
        /// </summary>
        public IoCamp IO { get; }
    }
}
