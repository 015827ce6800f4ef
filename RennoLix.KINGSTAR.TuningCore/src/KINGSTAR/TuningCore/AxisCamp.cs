/*
 * Groups everything one axis module needs (model, configuration, view model, UI, downloader,
 * control-mode manager and download/upload view model) into one object exposed through
 * IModuleCamp. Only the constructor assigns the seven parts, because their setters are private.
 * Each setter skips equal values and raises change notifications for itself and for every
 * IModuleCamp property that reads it. Module, ModuleConfig and ModuleVM return the axis-typed
 * parts, and Index reads from the configuration. UiVMs and Disposer stay publicly settable, so
 * other code can attach UI view models and a disposer after construction.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    using System;
    using AppCore;
    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Class;

    public sealed class AxisCamp : PropertyChangedBase, IModuleCamp
    {
        #region Fields

        private IAxisModel axis;
        private IAxisConfig axisConfig;
        private IAxisVM axisVM;
        private AxisUI axisUI;
        private IAxisDownloader axisDownloader;
        private IAxisUiControlModeManager axisUiControlModeManager;
        private IAxisDownloadUploadVM axisDownloadUploadVM;
        private object uiVMs;
        private IDisposable disposer;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Assigns through the property setters rather than the fields, so each part raises its
        /// notifications. A null argument equals the still-null field, so the setter returns early
        /// and that part stays null without any notification.
        /// </summary>
        public AxisCamp(IAxisModel axis, IAxisConfig axisConfig, IAxisVM axisVM, AxisUI axisUI, IAxisDownloader axisDownloader, IAxisUiControlModeManager axisUiControlModeManager, IAxisDownloadUploadVM axisDownloadUploadVM)
        {
            this.Axis = axis;
            this.AxisConfig = axisConfig;
            this.AxisVM = axisVM;
            this.AxisUI = axisUI;
            this.AxisDownloader = axisDownloader;
            this.AxisUiControlModeManager = axisUiControlModeManager;
            this.AxisDownloadUploadVM = axisDownloadUploadVM;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Read from the configuration's index, not the model's, so it can differ from the Index
        /// that ToString prints. Reading it while AxisConfig is null throws a
        /// NullReferenceException.
        /// </summary>
        public int Index { get { return this.AxisConfig.Index.ConfigValue; } }

        public ModuleType ModuleType { get { return ModuleType.Axis; } }

        public IAxisModel Axis
        {
            get { return this.axis; }
            private set
            {
                if (object.Equals(this.axis, value)) return;
                this.axis = value;
                // Module returns this field, so listeners bound through IModuleCamp must be told
                // as well as those bound to Axis.
                this.RaisePropertyChanged(nameof(this.Module));
                this.RaisePropertyChanged(nameof(this.Axis));
            }
        }

        public IAxisConfig AxisConfig
        {
            get { return this.axisConfig; }
            private set
            {
                if (object.Equals(this.axisConfig, value)) return;
                this.axisConfig = value;
                // Index, ModuleConfig and AxisConfig all read this field, so all three are
                // announced on every real change.
                this.RaisePropertyChanged(nameof(this.Index));
                this.RaisePropertyChanged(nameof(this.ModuleConfig));
                this.RaisePropertyChanged(nameof(this.AxisConfig));
            }
        }

        public IAxisVM AxisVM
        {
            get { return this.axisVM; }
            private set
            {
                if (object.Equals(this.axisVM, value)) return;
                this.axisVM = value;
                // ModuleVM returns this field, so its listeners are notified too.
                this.RaisePropertyChanged(nameof(this.ModuleVM));
                this.RaisePropertyChanged(nameof(this.AxisVM));
            }
        }

        public AxisUI AxisUI
        {
            get { return this.axisUI; }
            private set
            {
                if (object.Equals(this.axisUI, value)) return;
                this.axisUI = value;
                this.RaisePropertyChanged(nameof(this.AxisUI));
            }
        }


        public IAxisDownloader AxisDownloader
        {
            get { return this.axisDownloader; }
            private set
            {
                if (object.Equals(this.axisDownloader, value)) return;
                this.axisDownloader = value;
                this.RaisePropertyChanged(nameof(this.AxisDownloader));
            }
        }

        public IAxisUiControlModeManager AxisUiControlModeManager
        {
            get { return this.axisUiControlModeManager; }
            private set
            {
                if (object.Equals(this.axisUiControlModeManager, value)) return;
                this.axisUiControlModeManager = value;
                this.RaisePropertyChanged(nameof(this.AxisUiControlModeManager));
            }
        }

        public IAxisDownloadUploadVM AxisDownloadUploadVM
        {
            get { return this.axisDownloadUploadVM; }
            private set
            {
                if (object.Equals(this.axisDownloadUploadVM, value)) return;
                this.axisDownloadUploadVM = value;
                this.RaisePropertyChanged(nameof(this.AxisDownloadUploadVM));
            }
        }

        #endregion Properties

        #region ModuleCampProperties

        /// <summary>
        /// These three return the typed parts under their interface types; they hold no state of
        /// their own, so they change only when the matching setter runs.
        /// </summary>
        public IModuleVM ModuleVM { get { return this.AxisVM; } }

        public IModuleModel Module { get { return this.Axis; } }

        public IModuleConfig ModuleConfig { get { return this.AxisConfig; } }
        #endregion

        #region IModuleUiCampProperties

        /// <summary>
        /// Unlike the parts above, this setter is public and the value is an untyped object. The
        /// equality check means assigning the same instance again raises nothing.
        /// </summary>
        public object UiVMs
        {
            get { return this.uiVMs; }
            set
            {
                if (object.Equals(this.uiVMs, value)) return;
                this.uiVMs = value;
                this.RaisePropertyChanged(nameof(this.UiVMs));
            }
        }

        /// <summary>
        /// Holds whatever the caller wants disposed along with this camp; the class itself never
        /// calls Dispose on it.
        /// </summary>
        public IDisposable Disposer
        {
            get { return this.disposer; }
            set
            {
                if (object.Equals(this.disposer, value)) return;
                this.disposer = value;
                this.RaisePropertyChanged(nameof(this.Disposer));
            }
        }

        #endregion

        #region ToString

        /// <summary>
        /// Uses the model's values through ?. so a null Axis formats each field as empty, giving
        /// "Index: ControlMode: Online:" instead of throwing.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Index:{0} ControlMode:{1} Online:{2}", this.Axis?.Index, this.Axis?.ControlMode, this.Axis?.IsOnline);
        }

        #endregion
    }
}
