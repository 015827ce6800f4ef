/*
 * Presents one input/output slave to the user interface as a ModuleVM whose axis flag is always
 * false. The constructor passes the slave, the index and alias settings and the dialogue services
 * to ModuleVM. It then stores the model and config that ModuleVM's commands need, and pairs each
 * overridden property with a property of the model or config. Each setter stores a value and
 * raises a change notification only when the value differs. DeviceState is read directly from the
 * model.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 输入/输出类型的从站视图模型
    /// </summary>
    public class IoVM : ModuleVM
    {
        private readonly IIoModel _io;
        private bool _isOnline;
        private bool _isOffline;
        private int _index;
        private int _aliasActual;
        private int _aliasConfig;
        private string _customName;

        /// <summary>
        /// The base constructor runs before this body, so ModuleConfig and Module are still unset
        /// while ModuleVM builds SlaveState and binds the index and alias settings.
        /// </summary>
        public IoVM(IIoModel io, IIoConfig ioConfig, IRenameModuleDialogueService renameModuleDialogueService, IFoeUploadDialogueService foeUploadDialogueService, IFoeDonwloadDialogueService foeDonwloadDialogueService, IWindowService windowService)
            :base(io.Slave,
                ioConfig.Index,
                ioConfig.Alias, 
                renameModuleDialogueService, 
                foeUploadDialogueService,
                foeDonwloadDialogueService, windowService)
        {
            _io           = io;
            // ModuleConfig and Module must be assigned here because ModuleVM's rename, prohibit,
            // upload and download commands read them when they execute.
            ModuleConfig  = ioConfig;
            Module        = io;

            // Each call pairs a property of this view model with the source object and the source
            // property it mirrors.
            this.SyncFromSource(nameof(IsOnline), io, nameof(io.IsOnline));
            this.SyncFromSource(nameof(IsOffline), io, nameof(io.IsOffline));

            this.SyncFromSource(nameof(Index), ioConfig, nameof(ioConfig.IndexConfigVal));
            this.SyncFromSource(nameof(AliasActual), ioConfig, nameof(ioConfig.AliasActualVal));
            this.SyncFromSource(nameof(AliasConfig), ioConfig, nameof(ioConfig.AliasConfigVal));
            this.SyncFromSource(nameof(CustomName), ioConfig, nameof(ioConfig.CustomNameConfigVal));
            // DeviceState has no setter and raises no notification of its own, so this call ties
            // changes of the model's IsOffline and IsOp to a DeviceState notification.
            this.RaiseNotificationWhenValueChanged(_io, new[] { nameof(_io.IsOffline), nameof(_io.IsOp) }, new[] { nameof(DeviceState) });
        }

        public override bool IsAxis => false;

        public override bool IsOnline
        {
            get { return _isOnline; }
            protected set
            {
                // Returning on an equal value skips PropertyChanged, and with it ModuleVM's
                // re-raising of AliasActualOrConfig.
                if (_isOnline == value)
                {
                    return;
                }
                _isOnline = value;
                RaisePropertyChanged();
            }
        }

        public override bool IsOffline
        {
            get { return _isOffline; }
            protected set
            {
                if (_isOffline == value)
                {
                    return;
                }
                _isOffline = value;
                RaisePropertyChanged();
            }
        }

        public override int Index
        {
            get { return _index; }
            protected set
            {
                if (_index == value)
                {
                    return;
                }
                _index = value;
                RaisePropertyChanged();
            }
        }

        public override int AliasActual
        {
            get { return _aliasActual; }
            protected set
            {
                if (_aliasActual == value)
                {
                    return;
                }
                _aliasActual = value;
                RaisePropertyChanged();
            }
        }

        public override int AliasConfig
        {
            get { return _aliasConfig; }
            protected set
            {
                if (_aliasConfig == value)
                {
                    return;
                }
                _aliasConfig = value;
                RaisePropertyChanged();
            }
        }

        public override string CustomName
        {
            get { return _customName; }
            protected set
            {
                // Ordinal comparison treats two nulls as equal and is case-sensitive, so only a
                // real text change raises a notification.
                if (string.Equals(_customName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _customName = value;
                RaisePropertyChanged();
            }
        }

        public override DeviceState DeviceState
        {
            get
            {
                // Only IsOp decides the state, so a model that is online but not in IsOp still
                // reports Offline.
                if (_io.IsOp)
                {
                    return DeviceState.Connected;
                }
                return DeviceState.Offline;
            }
        }
    }
}
