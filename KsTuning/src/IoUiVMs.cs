/*
 * Holds the two view models of an I/O module workspace and, through PropertyChangedBase, notifies
 * bindings whenever either reference is replaced.
 */
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    /// <summary>
    /// Groups the view models of one I/O module workspace.
    /// </summary>
    public class IoUiVMs : PropertyChangedBase
    {
        private InputOutputVM _inputOutputVM;
        private SdoVM _sdoVM;

        public IoUiVMs(InputOutputVM inputOutputVM, SdoVM sdoVM)
        {
            // Assigned through the setters, so each non-null argument raises PropertyChanged once
            // during construction.
            InputOutputVM = inputOutputVM;
            SdoVM = sdoVM;
        }

        public InputOutputVM InputOutputVM
        {
            get { return _inputOutputVM; }
            set
            {
                // Assigning the instance already held raises no notification.
                if (Equals(_inputOutputVM, value)) return;
                _inputOutputVM = value;
                RaisePropertyChanged(nameof(InputOutputVM));
            }
        }

        public SdoVM SdoVM
        {
            get { return _sdoVM; }
            set
            {
                // Same guard as InputOutputVM: reassigning the instance already held is a no-op
                // with no notification.
                if (Equals(_sdoVM, value)) return;
                _sdoVM = value;
                RaisePropertyChanged(nameof(SdoVM));
            }
        }
    }

    
}
