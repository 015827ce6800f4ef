/*
 * Wraps an IModule supplied through Inject and exposes its identity and state fields as notifying
 * properties, along with pass-through async file, restart and EoE address operations. Every getter
 * except Module and IsIncludedForExport reads from the wrapped module. Inject must therefore run
 * before any of those getters is read, and swapping the module raises notices for all of them.
 * Online state comes from SlaveState alone.
 */
#region Using

using System.ComponentModel;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;

#endregion

namespace KsTuning
{
    /// <summary>
    ///   Base class for all online modules.
    /// </summary>
    public abstract class ModuleModel : PropertyChangedBase, IModuleModel
    {
        #region Properties

        private IModule _internalOnlineModule;

        public IModule Module
        {
            get { return _internalOnlineModule; }
            private set
            {
                // Reassigning the same module returns here with no notices. A different module
                // changes every value read through Module, so each of those properties is raised.
                if (object.Equals(_internalOnlineModule, value)) return;

                _internalOnlineModule = value;
                RaisePropertyChanged("InternalOnlineModule");
                RaisePropertyChanged("IsOnline");
                RaisePropertyChanged("IsOffline");
                RaisePropertyChanged("Alias");
                RaisePropertyChanged("EthercatAlias");
                RaisePropertyChanged("Index");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("ProductCode");
                RaisePropertyChanged("RevisionNumber");
                RaisePropertyChanged("SerialNumber");
                RaisePropertyChanged("SlaveState");
                RaisePropertyChanged("VendorId");
                RaisePropertyChanged("SlaveId");
                RaisePropertyChanged("Module");
            }
        }

        #endregion

        #region PublicMembers

        protected void Inject(IModule module)
        {
            // The handler is detached from the previous module first, so a swapped-out module no
            // longer drives notices here. Injecting the same module again removes and then re-adds
            // the handler, which leaves a single subscription.
            if(Module != null)
                Module.PropertyChanged -= Module_PropertyChanged;
            Module = module;
            // module must not be null, because the subscription is made on it right after
            // assignment.
            Module.PropertyChanged += Module_PropertyChanged;
        }

        private void Module_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SlaveState changes are forwarded, as IsOnline and IsOffline, because both are
            // computed from it. Other property changes on the module are not re-raised here.
            if (e.PropertyName == "SlaveState")
            {
                RaisePropertyChanged("IsOnline");
                RaisePropertyChanged("IsOffline");
            }
        }

        public Module InternalOnlineModule
        {
            // Null when the injected IModule is not the concrete Module type.
            get { return Module as Module; }
        }

        public bool IsOnline
        {
            // Only Operational counts as online. Every other slave state makes IsOffline true.
            get { return Module.SlaveState == EcatState.Operational; }
        }

        public bool IsOffline
        {
            get { return !IsOnline; }
        }

        protected override void RaisePropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }

        public int Alias
        {
            get { return Module.Alias; }
            set
            {
                // The comparison goes through the getter, so setting the current alias writes
                // nothing and raises nothing. Otherwise the value is stored on the module itself.
                if (Alias == value) return;
                Module.Alias = value;
                RaisePropertyChanged("Alias");
            }
        }

        public ushort EthercatAlias
        {
            get { return Module.EthercatAlias; }
        }

        public int Index
        {
            get { return Module.Index; }
        }


        public uint ProductCode
        {
            get { return Module.ProductCode; }
        }

        public uint RevisionNumber
        {
            get { return Module.RevisionNumber; }
        }

        public uint SerialNumber
        {
            get { return Module.SerialNumber; }
        }

        public EcatState SlaveState
        {
            get { return Module.SlaveState; }
        }

        public uint VendorId
        {
            get { return Module.VendorId; }
        }

        public uint SlaveId
        {
            get { return Module.SlaveId; }
        }

        public Task ReadFileAsync(bool Bootstrap, string LocalPath, string FileName, uint Password)
        {
            // The module's task is returned unchanged, so callers await the module's own operation
            // and see its faults.
            return Module.ReadFileAsync(Bootstrap, LocalPath, FileName, Password);
        }

        public Task RestartAsync()
        {
            return Module.RestartAsync();
        }

        public Task SetEoEIpAsync(ulong mac, ulong ip, ulong subnet, ulong gateway, ulong dns, string dnsName)
        {
            return Module.SetEoEIpAsync(mac, ip, subnet, gateway, dns, dnsName);
        }

        public Task WriteFileAsync(bool Bootstrap, string LocalPath, string FileName, uint Password)
        {
            return Module.WriteFileAsync(Bootstrap, LocalPath, FileName, Password);
        }

        /// <summary>
        /// Including property (configuration) for export
        /// </summary>
        private bool _isIncludedForExport;

        /// <summary>
        /// The only state kept in this object rather than in the module. Swapping the module leaves
        /// it unchanged, and the Module setter does not raise its notice.
        /// </summary>
        public bool IsIncludedForExport
        {
            get { return _isIncludedForExport; }
            set
            {
                if (_isIncludedForExport == value) return;
                _isIncludedForExport = value;
                RaisePropertyChanged("IsIncludedForExport");
            }
        }

        public string Name
        {
            get { return Module.Name; }
        }

        #endregion
    }
}
