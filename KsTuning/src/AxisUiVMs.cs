/*
 * Holds the view models for one axis's UI and raises PropertyChanged whenever any of them is
 * replaced. CurrentTuningVM is computed on each read from the control mode manager's selected
 * simple control mode. It returns the position, velocity or torque tuning view model. The
 * constructor ties a mode change to a CurrentTuningVM notification. The three tuning setters also
 * announce CurrentTuningVM, so bindings to it are refreshed when either the mode or the selected
 * instance changes.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System;

namespace KsTuning
{
    public class AxisUiVMs : PropertyChangedBase
    {
        /// <summary>
        /// Kept only so CurrentTuningVM can read the selected mode; it is not exposed as a
        /// property.
        /// </summary>
        private readonly IAxisUiControlModeManager _controlModeMgr;
        private SdoVM _sdoVM;
        /// <summary>
        /// Backing field for AxisIoVM; the constructor fills it from its axisInputVM argument.
        /// </summary>
        private AxisIoVM _axisInputVM;
        private FeedbackVM _feedbackVM;
        private SafetyVM _safetyVM;
        private HomingVM _homingVM;
        private MotionVM _motionVM;
        private PosTuningVM _posTuningVM;
        private TorTuningVM _torTuningVM;
        private VelTuningVM _velTuningVM;
        private AxisTestingVM _axisTestingVM;
        private AxisStatusVM _axisStatusVM;

        public AxisUiVMs(IAxisUiControlModeManager controlModeMgr, SdoVM sdoVM, 
            AxisIoVM axisInputVM, FeedbackVM feedbackVM, SafetyVM safetyVM, 
            HomingVM homingVM, MotionVM motionVM, PosTuningVM posTuningVM, 
            TorTuningVM torTuningVM, VelTuningVM velTuningVM, AxisTestingVM axisTestingVM,
            AxisStatusVM axisStatusVM)
        {
            _controlModeMgr = controlModeMgr;

            // Assigning through the setters rather than the fields means each value that differs
            // from the null field is stored and raises its own PropertyChanged.
            SdoVM = sdoVM;
            AxisIoVM = axisInputVM;
            FeedbackVM = feedbackVM;
            SafetyVM = safetyVM;
            HomingVM = homingVM;
            MotionVM = motionVM;
            PosTuningVM = posTuningVM;
            TorTuningVM = torTuningVM;
            VelTuningVM = velTuningVM;
            AxisTestingVM = axisTestingVM;
            AxisStatusVM = axisStatusVM;

            // Passes the manager, the name of its SelectedSimpleControlModeVal property and the
            // name of CurrentTuningVM, so that a mode change can be announced as a CurrentTuningVM
            // change.
            this.RaiseNotificationWhenValueChanged(controlModeMgr, nameof(controlModeMgr.SelectedSimpleControlModeVal), nameof(CurrentTuningVM));
        }

        public SdoVM SdoVM
        {
            get { return _sdoVM; }
            set
            {
                // Equals(object, object) returns early when the same view model, or null over
                // null, is assigned, so a no-op set raises no notification.
                if (Equals(_sdoVM, value)) return;
                _sdoVM = value;
                RaisePropertyChanged(nameof(SdoVM));
            }
        }

        public AxisIoVM AxisIoVM
        {
            get { return _axisInputVM; }
            set
            {
                if (Equals(_axisInputVM, value)) return;
                _axisInputVM = value;
                RaisePropertyChanged(nameof(AxisIoVM));
            }
        }

        public FeedbackVM FeedbackVM
        {
            get { return _feedbackVM; }
            set
            {
                if (Equals(_feedbackVM, value)) return;
                _feedbackVM = value;
                RaisePropertyChanged(nameof(FeedbackVM));
            }
        }

        public SafetyVM SafetyVM
        {
            get { return _safetyVM; }
            set
            {
                if (Equals(_safetyVM, value)) return;
                _safetyVM = value;
                RaisePropertyChanged(nameof(SafetyVM));
            }
        }

        public HomingVM HomingVM
        {
            get { return _homingVM; }
            set
            {
                if (Equals(_homingVM, value)) return;
                _homingVM = value;
                RaisePropertyChanged(nameof(HomingVM));
            }
        }

        public MotionVM MotionVM
        {
            get { return _motionVM; }
            set
            {
                if (Equals(_motionVM, value)) return;
                _motionVM = value;
                RaisePropertyChanged(nameof(MotionVM));
            }
        }

        public PosTuningVM PosTuningVM
        {
            get { return _posTuningVM; }
            set
            {
                if (Equals(_posTuningVM, value)) return;
                _posTuningVM = value;
                // CurrentTuningVM is raised as well because it returns this instance whenever the
                // mode is Position; the velocity and torque setters do the same for their modes.
                RaisePropertyChanged(nameof(CurrentTuningVM));
                RaisePropertyChanged(nameof(PosTuningVM));
            }
        }

        public TorTuningVM TorTuningVM
        {
            get { return _torTuningVM; }
            set
            {
                if (Equals(_torTuningVM, value)) return;
                _torTuningVM = value;
                RaisePropertyChanged(nameof(CurrentTuningVM));
                RaisePropertyChanged(nameof(TorTuningVM));
            }
        }

        public VelTuningVM VelTuningVM
        {
            get { return _velTuningVM; }
            set
            {
                if (Equals(_velTuningVM, value)) return;
                _velTuningVM = value;
                RaisePropertyChanged(nameof(CurrentTuningVM));
                RaisePropertyChanged(nameof(VelTuningVM));
            }
        }

        public AxisTuningVM CurrentTuningVM
        {
            get
            {
                // Nothing is cached: with the mode set to Velocity a read returns VelTuningVM, and
                // after a switch to Torque the next read returns TorTuningVM.
                switch (_controlModeMgr.SelectedSimpleControlModeVal)
                {
                    case SimpleControlMode.Position:
                        return PosTuningVM;
                    case SimpleControlMode.Velocity:
                        return VelTuningVM;
                    case SimpleControlMode.Torque:
                        return TorTuningVM;
                    default:
                        // Any mode other than the three handled, including an undefined enum
                        // value, makes the getter throw.
                        throw new NotSupportedException();
                }
            }
        }

        public AxisTestingVM AxisTestingVM
        {
            get { return _axisTestingVM; }
            set
            {
                if (Equals(_axisTestingVM, value)) return;
                _axisTestingVM = value;
                RaisePropertyChanged(nameof(AxisTestingVM));
            }
        }

        public AxisStatusVM AxisStatusVM
        {
            get { return _axisStatusVM; }
            set
            {
                if (Equals(_axisStatusVM, value)) return;
                _axisStatusVM = value;
                RaisePropertyChanged(nameof(AxisStatusVM));
            }
        }
    }
}
