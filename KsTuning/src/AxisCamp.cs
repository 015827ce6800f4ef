/*
 * Bundles everything that belongs to one axis module: its model, configuration, UI state,
 * downloader, control-mode manager and the per-page view models. These are exposed through the
 * IModuleCamp members and as typed properties. AxisCampBuilder creates each part and hands all of
 * them to the constructor, so this class only stores and republishes them. The three tuning view
 * models are chosen between by CurrentTuningVM, using the SelectedSimpleControlModeVal of the
 * shared control-mode manager, so that property depends on state held outside this class. The
 * view-model setters raise PropertyChanged only when the reference actually changes.
 */
using RennoLix.KINGSTAR.AppCore;
using KsTuning.ViewModel;
using System;
using System.Diagnostics;

namespace KsTuning
{
    /// <summary>
    /// The debugger shows a camp as '#', the configured index, a dot and the axis name, for example
    /// "#2.X" for index 2 and an axis named X.
    /// </summary>
    [DebuggerDisplay("#{Index}.{Axis.Name}")]
    public sealed class AxisCamp : PropertyChangedBase, IModuleCamp
    {
        /// <summary>
        /// No argument is checked for null here. A null AxisConfig surfaces only when Index is
        /// read, and a null AxisUiControlModeManager surfaces when CurrentTuningVM is read. The
        /// view models are assigned through their setters, so each non-null one raises
        /// PropertyChanged once during construction.
        /// </summary>
        public AxisCamp(IAxisModel axis, IAxisConfig axisConfig, AxisVM axisVM, AxisUI axisUI,
            IAxisDownloader axisDownloader, IAxisUiControlModeManager axisUiControlModeManager, 
            FeedbackVM feedback, SafetyVM safety, HomingVM homing, MotionVM motion,
            PosTuningVM posTuning, TorTuningVM torTuning, VelTuningVM velTuning, AxisTestingVM testing, 
            SdoVM sdo, AxisIoVM axisIO, IAxisDownloadUploadVM axisDownUpVM)
        {
            this.Axis = axis;
            this.AxisVM = axisVM;
            this.AxisConfig = axisConfig;
            this.AxisUI = axisUI;
            this.AxisDownloader = axisDownloader;
            this.AxisUiControlModeManager = axisUiControlModeManager;

            this.FeedbackVM = feedback;
            this.SafetyVM = safety;
            this.HomingVM = homing;
            this.MotionVM = motion;

            this.PosTuningVM = posTuning;
            this.TorTuningVM = torTuning;
            this.VelTuningVM = velTuning;

            this.AxisTestingVM = testing;
            this.SdoVM = sdo;
            this.AxisInputVM = axisIO;
            this.AxisDownloadUploadVM = axisDownUpVM;

            // CurrentTuningVM is computed from the manager's SelectedSimpleControlModeVal, so this
            // passes the manager, that property name and CurrentTuningVM to LinkChanedNotification
            // to tie a mode change to the computed property. It runs last, after the manager
            // property has been set.
            this.LinkChanedNotification(this.AxisUiControlModeManager, "SelectedSimpleControlModeVal", "CurrentTuningVM");
        }



        #region IModuleCamp
        /// <summary>
        /// Read from the configuration on every access rather than cached, so it follows any later
        /// change of the configured index.
        /// </summary>
        public int Index { get { return this.AxisConfig.Index.ConfigValue; } }

        public ModuleType ModuleType { get { return ModuleType.Axis; } }

        public IAxisModel Axis { get; private set; }
        public IAxisConfig AxisConfig { get; private set; }
        public AxisVM AxisVM { get; private set; }
        public AxisUI AxisUI { get; private set; }
        public IAxisDownloader AxisDownloader { get; private set; }
        public IAxisUiControlModeManager AxisUiControlModeManager { get; private set; }
        public IAxisDownloadUploadVM AxisDownloadUploadVM { get; private set; }
        /// <summary>
        /// These three return the same objects as AxisVM, Axis and AxisConfig, typed through the
        /// module-level interfaces used by code that handles any kind of camp.
        /// </summary>
        public IModuleVM ModuleVM { get { return this.AxisVM; } }
        public IModuleModel Module { get { return this.Axis; } }
        public IModuleConfig ModuleConfig { get { return this.AxisConfig; } }
        #endregion

        #region MVVM
        private SdoVM _SdoVM;
        public SdoVM SdoVM
        {
            get { return _SdoVM; }
            set
            {
                // object.Equals compares references unless the view model overrides Equals, and it
                // treats two nulls as equal, so re-assigning the same instance, or null over null,
                // raises no event.
                if (object.Equals(_SdoVM, value)) { return; }
                _SdoVM = value;
                RaisePropertyChanged(nameof(SdoVM));
            }
        }

        private AxisIoVM _AxisInputVM;
        public AxisIoVM AxisInputVM
        {
            get { return _AxisInputVM; }
            set
            {
                if (object.Equals(_AxisInputVM, value)) { return; }
                _AxisInputVM = value;
                RaisePropertyChanged(nameof(AxisInputVM));
            }
        }

        private FeedbackVM _FeedbackVM;
        public FeedbackVM FeedbackVM
        {
            get { return _FeedbackVM; }
            set
            {
                if (object.Equals(_FeedbackVM, value)) { return; }
                _FeedbackVM = value;
                RaisePropertyChanged(nameof(FeedbackVM));
            }
        }

        private SafetyVM _SafetyVM;
        public SafetyVM SafetyVM
        {
            get { return _SafetyVM; }
            set
            {
                if (object.Equals(_SafetyVM, value)) { return; }
                _SafetyVM = value;
                RaisePropertyChanged(nameof(SafetyVM));
            }
        }

        private HomingVM _HomingVM;
        public HomingVM HomingVM
        {
            get { return _HomingVM; }
            set
            {
                if (object.Equals(_HomingVM, value)) { return; }
                _HomingVM = value;
                RaisePropertyChanged(nameof(HomingVM));
            }
        }

        private MotionVM _MotionVM;
        public MotionVM MotionVM
        {
            get { return _MotionVM; }
            set
            {
                if (object.Equals(_MotionVM, value)) { return; }
                _MotionVM = value;
                RaisePropertyChanged(nameof(MotionVM));
            }
        }

        private PosTuningVM _PosTuningVM;
        public PosTuningVM PosTuningVM
        {
            get { return _PosTuningVM; }
            set
            {
                if (object.Equals(_PosTuningVM, value)) { return; }
                _PosTuningVM = value;
                // CurrentTuningVM is raised too because its getter returns this field when the
                // selected mode is Position.
                RaisePropertyChanged(nameof(CurrentTuningVM));
                RaisePropertyChanged(nameof(PosTuningVM));
            }
        }
        private TorTuningVM _TorTuningVM;
        public TorTuningVM TorTuningVM
        {
            get { return _TorTuningVM; }
            set
            {
                if (object.Equals(_TorTuningVM, value)) { return; }
                _TorTuningVM = value;
                // Same reason as for PosTuningVM: the getter returns this field when the mode is
                // Torque.
                RaisePropertyChanged(nameof(CurrentTuningVM));
                RaisePropertyChanged(nameof(TorTuningVM));
            }
        }
        private VelTuningVM _VelTuningVM;
        public VelTuningVM VelTuningVM
        {
            get { return _VelTuningVM; }
            set
            {
                if (object.Equals(_VelTuningVM, value)) { return; }
                _VelTuningVM = value;
                // The getter returns this field when the mode is Velocity.
                RaisePropertyChanged(nameof(CurrentTuningVM));
                RaisePropertyChanged(nameof(VelTuningVM));
            }
        }

        public TuningVM CurrentTuningVM
        {
            get 
            {
                // Maps the manager's mode to one tuning view model, for example Velocity returns
                // VelTuningVM. Any other mode value throws NotSupportedException, so a binding
                // that reads this property fails if the manager reports a mode outside these
                // three.
                switch (this.AxisUiControlModeManager.SelectedSimpleControlModeVal)
                {
                    case SimpleControlMode.Position:
                        return this.PosTuningVM;
                    case SimpleControlMode.Velocity:
                        return this.VelTuningVM;
                    case SimpleControlMode.Torque:
                        return this.TorTuningVM;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        private AxisTestingVM _AxisTestingVM;
        public AxisTestingVM AxisTestingVM
        {
            get { return _AxisTestingVM; }
            set
            {
                if (object.Equals(_AxisTestingVM, value)) { return; }
                _AxisTestingVM = value;
                RaisePropertyChanged(nameof(AxisTestingVM));
            }
        }
        #endregion
    }
}
