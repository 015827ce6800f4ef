/*
 * Describes one module type as a bindable object that XmlSerializer can read and write, and adds
 * derived read-only views over its parts. ModuleIdent and ModuleClass come from Type, the
 * dictionary views from Profile, the init command views from the first CoE entry of Mailbox, and
 * PDOs from RxPdo and TxPdo. The setters of those source properties raise PropertyChanged for each
 * derived name before their own, so bindings to derived values refresh when a source object is
 * replaced. Clone round-trips the object through ESIDataWriter and ESIDataReader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser
{
    [Serializable]
    public class ModuleType : INotifyPropertyChanged, IBasicEsiModuleInfo
    {
        private bool _SRA_ParameterSupported;
        private string _DcOpModeName;
        private string _Image16x14;
        private string _ImageData16x14;
        private string _ImageFile16x14;
        private ModuleTypeMailbox _Mailbox;
        private string _Name;
        private ProfileType _Profile;
        private ObservableCollection<PdoType> _RxPdo;
        private ObservableCollection<PdoType> _SafetyParaMapping;
        private ObservableCollection<PdoType> _TxPdo;
        private ModuleTypeType _Type;

        /// <summary>
        /// The explicit interface member forwards to the public ModuleIdent, so both report the
        /// same value.
        /// </summary>
        uint IBasicEsiModuleInfo.ModuleIdent => ModuleIdent;
        /// <summary>
        /// Falls back to 0 when Type is null; ModuleClass likewise falls back to an empty string.
        /// </summary>
        public uint ModuleIdent => Type?.ModuleIdent ?? 0u;
        public string ModuleClass => Type?.ModuleClass ?? "";

        /// <summary>
        /// A missing link anywhere in the Profile chain makes the expression null before Get() is
        /// applied to it.
        /// </summary>
        public IEnumerable<ObjectType> DictionaryObjects => (Profile?.Dictionary?.Objects?.Object).Get();
        public IEnumerable<DataTypeType> DictionaryTypes => (Profile?.Dictionary?.DataTypes?.DataType).Get();

        /// <summary>
        /// Null when Mailbox, its first CoE entry or that entry's command list is missing, so
        /// callers must test for null.
        /// </summary>
        [XmlIgnore]
        [DatIgnore]
        public SmartCollection<ModuleMailboxCoEInitCmd> InitCmds => Mailbox?.CoeInstance?.InitCmd;
        /// <summary>
        /// Splits InitCmds by a fixed marker string in Comment. This view keeps every command whose
        /// Comment differs from the marker, including a null Comment, and the next view keeps exact
        /// ordinal matches. As a result, each command lands in exactly one of the two.
        /// </summary>
        public IEnumerable<ModuleMailboxCoEInitCmd> DefaultAndUserInitCmds => (InitCmds?.Where(cmd => cmd.Comment != "KS_Generated_ProcessDataInitCmds_HWAOFV9K")).Get();
        public IEnumerable<ModuleMailboxCoEInitCmd> KsProcessDataInitCmds => (InitCmds?.Where(cmd => cmd.Comment == "KS_Generated_ProcessDataInitCmds_HWAOFV9K")).Get();

        public void RemoveDefaultAndUserInitCmds()
        {
            // Returns early when there is no command list, so a module without a CoE entry is left
            // untouched.
            if (InitCmds == null)
                return;

            // ToList takes a snapshot first, so removing from InitCmds does not alter the filtered
            // sequence while it is being walked. Afterwards only the marker-tagged commands
            // remain.
            foreach (var cmd in DefaultAndUserInitCmds.ToList())
                InitCmds.Remove(cmd);
        }

        /// <summary>
        /// Union drops duplicates by Equals and keeps order with Rx first. A PdoType instance held
        /// in both lists appears once, at its RxPdo position.
        /// </summary>
        public IEnumerable<PdoType> PDOs => RxPdo.Get().Union(TxPdo.Get());

        [XmlAttribute]
        public bool SRA_ParameterSupported
        {
            get { return this._SRA_ParameterSupported; }
            set
            {
                if (_SRA_ParameterSupported == value)
                    return;

                this._SRA_ParameterSupported = value;
                OnNotifyPropertyChanged();
            }
        }

        public string DcOpModeName
        {
            get { return this._DcOpModeName; }
            set
            {
                if (string.Equals(_DcOpModeName, value, StringComparison.Ordinal))
                    return;

                this._DcOpModeName = value;
                OnNotifyPropertyChanged();
            }
        }

        #region Vendor Specific 
        public string Image16x14
        {
            get { return this._Image16x14; }
            set
            {
                if (string.Equals(_Image16x14, value, StringComparison.Ordinal))
                    return;

                this._Image16x14 = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ImageData16x14
        {
            get { return this._ImageData16x14; }
            set
            {
                if (string.Equals(_ImageData16x14, value, StringComparison.Ordinal))
                    return;

                this._ImageData16x14 = value;
                OnNotifyPropertyChanged();
            }
        }

        public string ImageFile16x14
        {
            get { return this._ImageFile16x14; }
            set
            {
                if (string.Equals(_ImageFile16x14, value, StringComparison.Ordinal))
                    return;

                this._ImageFile16x14 = value;
                OnNotifyPropertyChanged();
            }
        }
        #endregion

        public ModuleTypeMailbox Mailbox
        {
            get { return this._Mailbox; }
            set
            {
                if (Equals(_Mailbox, value))
                    return;

                this._Mailbox = value;
                // All three init command views read through Mailbox, so replacing it announces
                // them before Mailbox itself.
                OnNotifyPropertyChanged(nameof(InitCmds));
                OnNotifyPropertyChanged(nameof(DefaultAndUserInitCmds));
                OnNotifyPropertyChanged(nameof(KsProcessDataInitCmds));
                OnNotifyPropertyChanged();
            }
        }
        public string Name
        {
            get { return this._Name; }
            set
            {
                if (string.Equals(_Name, value, StringComparison.Ordinal))
                    return;

                this._Name = value;
                OnNotifyPropertyChanged();
            }
        }
        public ProfileType Profile
        {
            get { return this._Profile; }
            set
            {
                if (Equals(_Profile, value))
                    return;

                this._Profile = value;
                OnNotifyPropertyChanged(nameof(DictionaryObjects));
                OnNotifyPropertyChanged(nameof(DictionaryTypes));
                OnNotifyPropertyChanged();
            }
        }
        [XmlElement(IsNullable = true)]
        public ObservableCollection<PdoType> RxPdo
        {
            get { return this._RxPdo; }
            set
            {
                if (Equals(_RxPdo, value))
                    return;

                this._RxPdo = value;
                // PDOs is built from RxPdo, so it is announced too. SafetyParaMapping feeds no
                // derived view and raises only its own name.
                OnNotifyPropertyChanged(nameof(PDOs));
                OnNotifyPropertyChanged();
            }
        }
        [XmlElement(IsNullable = true)]
        public ObservableCollection<PdoType> SafetyParaMapping
        {
            get { return this._SafetyParaMapping; }
            set
            {
                if (Equals(_SafetyParaMapping, value))
                    return;

                this._SafetyParaMapping = value;
                OnNotifyPropertyChanged();
            }
        }
        [XmlElement(IsNullable = true)]
        public ObservableCollection<PdoType> TxPdo
        {
            get { return this._TxPdo; }
            set
            {
                if (Equals(_TxPdo, value))
                    return;

                this._TxPdo = value;
                OnNotifyPropertyChanged(nameof(PDOs));
                OnNotifyPropertyChanged();
            }
        }
        public ModuleTypeType Type
        {
            get { return this._Type; }
            set
            {
                if (Equals(_Type, value))
                    return;

                this._Type = value;
                // Only replacing the whole Type object is announced here. Setting ModuleIdent or
                // ModuleClass on the existing Type raises events on that object but not on this
                // one.
                OnNotifyPropertyChanged(nameof(ModuleIdent));
                OnNotifyPropertyChanged(nameof(ModuleClass));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Starts with a non-null KSModuleInfo so that KS works on a new instance. KS reads
        /// VendorSpecific without a null check, so VendorSpecific must be non-null whenever KS is
        /// read.
        /// </summary>
        private KSVendorSpecificType _vendorSpecific = new KSVendorSpecificType { KSModuleInfo = new KSModuleInfo() };
        public KSVendorSpecificType VendorSpecific
        {
            get { return this._vendorSpecific; }
            set
            {
                if (Equals(_vendorSpecific, value))
                    return;

                this._vendorSpecific = value;
                OnNotifyPropertyChanged(nameof(KS));
                OnNotifyPropertyChanged();
            }
        }

        public KSModuleInfo KS => VendorSpecific.KSModuleInfo;

        public ModuleType Clone()
        {
            // Builds a separate instance by writing this object to bytes and reading them back as
            // a module type with ReadModuleTypeCore at DB_VERSION. That writer and reader decide
            // which members carry over.
            return (ModuleType)ESIDataReader.BytesToClass(ESIDataWriter.ClassToBytes(this, 0).ToArray(), ESIDataDefinitions.DataType.dataModuleType, ESIDataSwitchReader.ReadModuleTypeCore, ESIDBIndex.DB_VERSION);
        }

        public override string ToString()
        {
            // With Type null, the ident part is the hex text of 0, followed by a space and Name.
            return ModuleIdent.ToUiHexText() + " " + Name;
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
