/*
 * Holds the parts of one IO module and exposes them through IModuleCamp for code that treats axes
 * and IO modules alike. The parts are its model, configuration, UI state, view models, SDO view
 * model, variable manager and upload view model. IoCampBuilder creates each part and passes them
 * in, and every property here is set only by the constructor.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Diagnostics;

namespace KsTuning
{
    [DebuggerDisplay("#{Index}.{IO.Name}")]
    public class IoCamp : PropertyChangedBase, IModuleCamp
    {
        public IoCamp(IIoModel io, IIoConfig ioConfig, IoVM ioVM, IoUI ioUI, KsTuning.InputOutputVM inputOutputVM, 
            KsTuning.SdoVM sdoVM, RennoTo.IoVarManager ioVarManager, IIoUploadVM ioUploadVM)
        {
            this.IO = io;
            this.IoConfig = ioConfig;
            this.IoVM = ioVM;
            this.IoUI = ioUI;
            this.InputOutputVM = inputOutputVM;
            this.SdoVM = sdoVM;
            this.IoVarManager = ioVarManager;
            this.IoUploadVM = ioUploadVM;
        }

        #region IModuleCamp
        /// <summary>
        /// Read from the configuration on each access rather than cached.
        /// </summary>
        public int Index { get { return this.IoConfig.Index.ConfigValue; } }

        public ModuleType ModuleType { get { return ModuleType.IO; } }

        public IIoModel IO { get; private set; }
        public IIoConfig IoConfig { get; private set; }
        public IoVM IoVM { get; private set; }
        public IoUI IoUI { get; private set; }

        public InputOutputVM InputOutputVM { get; private set; }
        public SdoVM SdoVM { get; private set; }
        /// <summary>
        /// May be null: IoCampBuilder passes null when AppConfig.IsAxelOffline is false.
        /// </summary>
        public RennoTo.IoVarManager IoVarManager { get; private set; }
        public IIoUploadVM IoUploadVM { get; private set; }

        public IModuleVM ModuleVM { get { return this.IoVM; } }
        public IModuleModel Module { get { return IO; } }
        public IModuleConfig ModuleConfig { get { return this.IoConfig; } }
        #endregion
    }
}
