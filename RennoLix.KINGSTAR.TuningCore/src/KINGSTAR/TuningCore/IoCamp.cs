/*
 * Bundles what one IO module needs (model, configuration, view model, UI, downloader,
 * download/upload view model and an IO variable manager) behind IModuleCamp. The constructor is
 * the only place the seven parts are set, because their setters are private. Each setter ignores
 * an equal value and otherwise raises notifications for itself and for every IModuleCamp property
 * derived from it. Module, ModuleConfig and ModuleVM return the IO-typed parts, and Index comes
 * from the configuration. UiVMs and Disposer have public setters, so UI view models and a disposer
 * can be attached after construction.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    using System;
    using AppCore;
    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Class;

    public class IoCamp : PropertyChangedBase, IModuleCamp
    {
        #region Fields

        private IIoModel io;
        private IIoConfig ioConfig;
        private IoVM ioVM;
        private IoUI ioUI;
        private IIoDownloader ioDownloader;
        private IIoDownloadUploadVM ioDownloadUploadVM;
        private IoVarManager ioVarManager;
        private object uiVMs;
        private IDisposable disposer;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Routes every argument through its property setter so notifications fire. A null argument
        /// matches the still-null field and is skipped silently.
        /// </summary>
        public IoCamp(IIoModel iO, IIoConfig ioConfig, IoVM ioVM, IoUI ioUI, IIoDownloader ioDownloader, IIoDownloadUploadVM ioDonwloadUploadVM, IoVarManager ioVarManager)
        {
            this.IO = iO;
            this.IoConfig = ioConfig;
            this.IoVM = ioVM;
            this.IoUI = ioUI;
            this.IoDownloader = ioDownloader;
            this.IoDownloadUploadVM = ioDonwloadUploadVM;
            this.IoVarManager = ioVarManager;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Taken from the configuration's index. It throws a NullReferenceException while IoConfig
        /// is null, and it reports ModuleType.IO for every instance.
        /// </summary>
        public int Index { get { return this.IoConfig.Index.ConfigValue; } }
        public ModuleType ModuleType { get { return ModuleType.IO; } }

        public IIoModel IO
        {
            get { return this.io; }
            private set
            {
                if (object.Equals(this.io, value)) return;
                this.io = value;
                // Module returns this field, so it is announced before IO itself.
                this.RaisePropertyChanged(nameof(this.Module));
                this.RaisePropertyChanged(nameof(this.IO));
            }
        }

        public IIoConfig IoConfig
        {
            get { return this.ioConfig; }
            private set
            {
                if (object.Equals(this.ioConfig, value)) return;
                this.ioConfig = value;
                // Index and ModuleConfig both read this field, so they are announced along with
                // IoConfig.
                this.RaisePropertyChanged(nameof(this.Index));

                this.RaisePropertyChanged(nameof(this.ModuleConfig));
                this.RaisePropertyChanged(nameof(this.IoConfig));
            }
        }

        public IoVM IoVM
        {
            get { return this.ioVM; }
            private set
            {
                if (object.Equals(this.ioVM, value)) return;
                this.ioVM = value;
                // ModuleVM returns this field, so listeners bound through IModuleCamp are told as
                // well.
                this.RaisePropertyChanged(nameof(this.ModuleVM));
                this.RaisePropertyChanged(nameof(this.IoVM));
            }
        }

        public IoUI IoUI
        {
            get { return this.ioUI; }
            private set
            {
                if (object.Equals(this.ioUI, value)) return;
                this.ioUI = value;
                this.RaisePropertyChanged(nameof(this.IoUI));
            }
        }

        public IIoDownloader IoDownloader
        {
            get { return this.ioDownloader; }
            private set
            {
                if (object.Equals(this.ioDownloader, value)) return;
                this.ioDownloader = value;
                this.RaisePropertyChanged(nameof(this.IoDownloader));
            }
        }

        public IIoDownloadUploadVM IoDownloadUploadVM
        {
            get { return this.ioDownloadUploadVM; }
            private set
            {
                if (object.Equals(this.ioDownloadUploadVM, value)) return;
                this.ioDownloadUploadVM = value;
                this.RaisePropertyChanged(nameof(this.IoDownloadUploadVM));
            }
        }

        /// <summary>
        /// This part has no counterpart in the IModuleCamp properties, so only its own name is
        /// announced.
        /// </summary>
        public IoVarManager IoVarManager
        {
            get { return this.ioVarManager; }
            private set
            {
                if (object.Equals(this.ioVarManager, value)) return;
                this.ioVarManager = value;
                this.RaisePropertyChanged(nameof(this.IoVarManager));
            }
        }
        #endregion Properties

        #region Properties -ModuleCampProperties

        public IModuleVM ModuleVM { get { return this.IoVM; } }

        public IModuleModel Module { get { return this.IO; } }

        public IModuleConfig ModuleConfig { get { return this.IoConfig; } }
        #endregion ModuleCampProperties
        #region Properties -IModuleUiCampProperties

        /// <summary>
        /// Public setter with an untyped value. Setting the same instance again is ignored, and any
        /// other value replaces it and notifies.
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
        /// Stores a disposer supplied from outside; nothing in this class disposes it, so its owner
        /// must.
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
    }
}
