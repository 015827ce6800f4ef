using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser43
{
    /// <summary>
    /// Process data settings of one device: the Rx and Tx PDO lists and the runtime
    /// configure/assign flags derived from the configuration type.
    /// </summary>
    [Serializable]
    public class KSProcessData : KSType
    {
        private PdoConfigType _type;
        private bool _pdoConfigByRuntime;
        private bool _pdoAssignByRuntime;
        private SmartCollection<KSPdo> _rxPdo;
        private SmartCollection<KSPdo> _txPdo;
        private SmartCollection<KSSupportedEntryInfo> _availableKsEntries;
        private uint _txPdoForApiType;
        private uint _rxPdoForApiType;

        public KSProcessData()
        {
            // Whenever RxPdo is replaced, every PDO in it and every PDO added later is marked Rx,
            // so Dir never needs to be stored; Dir is excluded from serialization.
            this.DoWhenPropertyChanged(() =>
            {
                if (RxPdo == null)
                    return;
                RxPdo.ForEach<KSPdo>(b => b.Dir = ESIBase43.PdoDir.Rx);
                RxPdo.ItemAddedRemoved += (s, e) =>
                {
                    // The handler stays on a replaced collection, so the sender is checked against
                    // the current RxPdo before anything is changed.
                    if (s == RxPdo)
                        e.NewItems.ForEach(b => b.Dir = ESIBase43.PdoDir.Rx);
                };
            }, "RxPdo");
            this.DoWhenPropertyChanged(() =>
            {
                if (TxPdo == null)
                    return;
                TxPdo.ForEach<KSPdo>(b => b.Dir = ESIBase43.PdoDir.Tx);
                TxPdo.ItemAddedRemoved += (s, e) =>
                {
                    if (s == TxPdo)
                        e.NewItems.ForEach(b => b.Dir = ESIBase43.PdoDir.Tx);
                };
            }, "TxPdo");
        }

        /// <summary>
        /// Union also drops a PDO instance that sits in both lists. Utils.Get is applied to each
        /// list before the union.
        /// </summary>
        public IEnumerable<KSPdo> PDOs => ESIBase43.Utils.Get<KSPdo>(this.RxPdo).Union<KSPdo>((IEnumerable<KSPdo>)ESIBase43.Utils.Get<KSPdo>(this.TxPdo));

        [System.Xml.Serialization.XmlAttribute]
        public PdoConfigType Type
        {
            get => this._type;
            set
            {
                if (this._type == value)
                    return;
                this._type = value;
                this.OnPropertyChanged(nameof(Type));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public bool PdoConfigByRuntime
        {
            get => this._pdoConfigByRuntime;
            set
            {
                if (this._pdoConfigByRuntime == value)
                    return;
                this._pdoConfigByRuntime = value;
                this.OnPropertyChanged(nameof(PdoConfigByRuntime));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public bool PdoAssignByRuntime
        {
            get => this._pdoAssignByRuntime;
            set
            {
                if (this._pdoAssignByRuntime == value)
                    return;
                this._pdoAssignByRuntime = value;
                this.OnPropertyChanged(nameof(PdoAssignByRuntime));
            }
        }

        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public SmartCollection<KSPdo> RxPdo
        {
            get => this._rxPdo;
            set
            {
                if (object.Equals((object)this._rxPdo, (object)value))
                    return;
                this._rxPdo = value;
                // PDOs is computed from RxPdo and TxPdo, so its listeners are notified when either
                // list is replaced.
                this.OnPropertyChanged(nameof(PDOs));
                this.OnPropertyChanged(nameof(RxPdo));
            }
        }

        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public SmartCollection<KSPdo> TxPdo
        {
            get => this._txPdo;
            set
            {
                if (object.Equals((object)this._txPdo, (object)value))
                    return;
                this._txPdo = value;
                this.OnPropertyChanged(nameof(PDOs));
                this.OnPropertyChanged(nameof(TxPdo));
            }
        }

        [System.Xml.Serialization.XmlArrayItem]
        public SmartCollection<KSSupportedEntryInfo> AvailableKSEntries
        {
            get => this._availableKsEntries;
            set
            {
                if (object.Equals((object)this._availableKsEntries, (object)value))
                    return;
                this._availableKsEntries = value;
                this.OnPropertyChanged(nameof(AvailableKSEntries));
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public uint TxPdoForApiType
        {
            get => this._txPdoForApiType;
            set
            {
                if ((int)this._txPdoForApiType == (int)value)
                    return;
                this._txPdoForApiType = value;
                this.OnPropertyChanged(nameof(TxPdoForApiTypeText));
                this.OnPropertyChanged(nameof(TxPdoForApiType));
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlElement("TxPdoForApiType")]
        public string TxPdoForApiTypeText
        {
            get => this.TxPdoForApiType.ToESIHexText();
            set
            {
                if (string.Equals(this.TxPdoForApiTypeText, value, StringComparison.Ordinal))
                    return;
                this.TxPdoForApiType = value.FromESIHexText();
                this.OnPropertyChanged(nameof(TxPdoForApiTypeText));
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public uint RxPdoForApiType
        {
            get => this._rxPdoForApiType;
            set
            {
                if ((int)this._rxPdoForApiType == (int)value)
                    return;
                this._rxPdoForApiType = value;
                this.OnPropertyChanged(nameof(RxPdoForApiTypeText));
                this.OnPropertyChanged(nameof(RxPdoForApiType));
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlElement("RxPdoForApiType")]
        public string RxPdoForApiTypeText
        {
            get => this.RxPdoForApiType.ToESIHexText();
            set
            {
                if (string.Equals(this.RxPdoForApiTypeText, value, StringComparison.Ordinal))
                    return;
                this.RxPdoForApiType = value.FromESIHexText();
                this.OnPropertyChanged(nameof(RxPdoForApiTypeText));
            }
        }

        /// <summary>
        /// Sets the runtime flags from Type. Default and Manual leave both to the configuration.
        /// AccessMode assigns at runtime only. API configures at runtime and assigns only if the
        /// device supports assignment. An MDP I/O device is always assigned at runtime, whatever
        /// the type.
        /// </summary>
        public void UpdateRuntimePdoConfigAndAssign(bool isPdoAssignmentSupported, bool isMdpIO)
        {
            switch (this.Type)
            {
                case PdoConfigType.Default:
                case PdoConfigType.Manual:
                    this.PdoAssignByRuntime = false;
                    this.PdoConfigByRuntime = false;
                    break;
                case PdoConfigType.AccessMode:
                    this.PdoAssignByRuntime = true;
                    this.PdoConfigByRuntime = false;
                    break;
                case PdoConfigType.API:
                    this.PdoAssignByRuntime = isPdoAssignmentSupported;
                    this.PdoConfigByRuntime = true;
                    break;
            }
            if (!isMdpIO)
                return;
            this.PdoAssignByRuntime = true;
        }
    }
}
