/*
 * Holds a device's process data configuration. It covers the chosen PDO configuration type,
 * whether the runtime configures and assigns PDOs, the Rx and Tx PDO lists, the entries offered
 * for selection, and limits on PDO size and entry alignment. Setters raise a property change only
 * on real changes. The constructor keeps each PDO's direction in line with the list holding it,
 * both when a list is replaced and when items are added. The static methods decide which
 * configuration types a device may use, and UpdateRuntimePdoConfigAndAssign derives the two
 * runtime flags from the chosen type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser
{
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
        /// <summary>
        /// Starts as an empty list, unlike AvailableKSEntries, which starts null.
        /// </summary>
        private SmartCollection<KSSupportedEntryInfo> _availableKsEntriesForAllAxes = new SmartCollection<KSSupportedEntryInfo>();
        /// <summary>
        /// Both start at -1 for no sync manager. Unlike the sync manager fields of KSPdo, these
        /// carry no DefaultValue, so XML writes -1 as well.
        /// </summary>
        private int _inputSmForApiType = -1;
        private int _outputSmForApiType = -1;
        private int _pdoEntryAlignmentInBit = 8;
        private bool _pdoFixed8Bytes;
        private int _pdoMaximumBytes;

        public KSProcessData()
        {
            // These actions are tied to the RxPdo and TxPdo property names. When a list is set,
            // every PDO already in it gets the matching direction, and a handler is attached so
            // that items added later get it too.
            this.DoWhenPropertyChanged(() =>
            {
                if (RxPdo == null)
                    return;
                RxPdo.ForEach<KSPdo>(b => b.Dir = ESIBase.PdoDir.Rx);
                RxPdo.ItemAddedRemoved += (s, e) =>
                {
                    // The handler stays on a list even after the list is replaced; the sender
                    // check makes it do nothing once that list is no longer the current one.
                    if (s == RxPdo)
                        e.NewItems.ForEach(b => b.Dir = ESIBase.PdoDir.Rx);
                };
            }, "RxPdo");
            this.DoWhenPropertyChanged(() =>
            {
                if (TxPdo == null)
                    return;
                TxPdo.ForEach<KSPdo>(b => b.Dir = ESIBase.PdoDir.Tx);
                TxPdo.ItemAddedRemoved += (s, e) =>
                {
                    if (s == TxPdo)
                        e.NewItems.ForEach(b => b.Dir = ESIBase.PdoDir.Tx);
                };
            }, "TxPdo");
        }

        /// <summary>
        /// Rx PDOs come first, then Tx PDOs; Union drops a PDO that sits in both lists. PDOs has no
        /// setter, so both list setters raise its change.
        /// </summary>
        public IEnumerable<KSPdo> PDOs => ESIBase.Utils.Get<KSPdo>(this.RxPdo).Union<KSPdo>((IEnumerable<KSPdo>)ESIBase.Utils.Get<KSPdo>(this.TxPdo));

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

        /// <summary>
        /// IsNullable = true makes XmlSerializer write a null list as an element marked xsi:nil
        /// instead of leaving the element out.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        public SmartCollection<KSPdo> RxPdo
        {
            get => this._rxPdo;
            set
            {
                if (object.Equals(this._rxPdo, value))
                    return;
                this._rxPdo = value;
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
                if (object.Equals(this._txPdo, value))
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
                if (object.Equals(this._availableKsEntries, value))
                    return;
                this._availableKsEntries = value;
                this.OnPropertyChanged(nameof(AvailableKSEntries));
            }
        }

        /// <summary>
        /// The available entries with the entries of every further axis channel added (their
        /// object indexes moved by the channel's increment).
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem]
        public SmartCollection<KSSupportedEntryInfo> AvailableKSEntriesForAllAxes
        {
            get => this._availableKsEntriesForAllAxes;
            set
            {
                if (object.Equals(this._availableKsEntriesForAllAxes, value))
                    return;
                this._availableKsEntriesForAllAxes = value;
                this.OnPropertyChanged(nameof(AvailableKSEntriesForAllAxes));
            }
        }

        /// <summary>
        /// Set by the data file reader once the first available-entry list is read, so that the
        /// entries of the second list go to AvailableKSEntriesForAllAxes.
        /// </summary>
        [DatIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public bool IsReadingAvailableKSEntriesForAllAxesStarted { get; set; }

        /// <summary>
        /// Not written to XML itself; TxPdoForApiTypeText carries it as ESI hex text under the same
        /// element name, and the same holds for RxPdoForApiType.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint TxPdoForApiType
        {
            get => this._txPdoForApiType;
            set
            {
                // Comparing the int casts gives the same result as comparing the uints; both the
                // number and its text form are raised.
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
                // Text that matches the current formatting does nothing; otherwise the parsed
                // value goes through TxPdoForApiType, which raises both names.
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
        /// The sync manager that holds the input (output) data the API uses; -1 when none is set.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public int InputSmForApiType
        {
            get => this._inputSmForApiType;
            set
            {
                if (this._inputSmForApiType == value)
                    return;
                this._inputSmForApiType = value;
                this.OnPropertyChanged(nameof(InputSmForApiType));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public int OutputSmForApiType
        {
            get => this._outputSmForApiType;
            set
            {
                if (this._outputSmForApiType == value)
                    return;
                this._outputSmForApiType = value;
                this.OnPropertyChanged(nameof(OutputSmForApiType));
            }
        }

        /// <summary>
        /// The bit boundary PDO entries are aligned on; byte alignment unless a device needs more.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public int PdoEntryAlignmentInBit
        {
            get => this._pdoEntryAlignmentInBit;
            set
            {
                if (this._pdoEntryAlignmentInBit == value)
                    return;
                this._pdoEntryAlignmentInBit = value;
                this.OnPropertyChanged(nameof(PdoEntryAlignmentInBit));
            }
        }

        /// <summary>
        /// Every PDO takes 8 bytes, whatever its entries; no maximum size applies then.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public bool PdoFixed8Bytes
        {
            get => this._pdoFixed8Bytes;
            set
            {
                if (this._pdoFixed8Bytes == value)
                    return;
                this._pdoFixed8Bytes = value;
                this.OnPropertyChanged(nameof(PdoFixed8Bytes));
            }
        }

        /// <summary>
        /// The most bytes a PDO may take; 0 sets no limit.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public int PdoMaximumBytes
        {
            get => this._pdoMaximumBytes;
            set
            {
                if (this._pdoMaximumBytes == value)
                    return;
                this._pdoMaximumBytes = value;
                this.OnPropertyChanged(nameof(PdoMaximumBytes));
            }
        }

        /// <summary>
        /// Default and Manual always; API on a drive whose PDOs can be configured, AccessMode on a
        /// drive whose PDOs can be assigned.
        /// </summary>
        public static IEnumerable<PdoConfigType> GetSupportedPdoConfigTypes(bool isPdoAssignmentSupported, bool isPdoConfigSupported, bool isDrive)
        {
            // For example, a drive that supports configuration but not assignment gets Default,
            // Manual and API, and a device that is not a drive gets only Default and Manual
            // whatever it supports.
            yield return PdoConfigType.Default;
            yield return PdoConfigType.Manual;
            if (isDrive && isPdoConfigSupported)
                yield return PdoConfigType.API;
            if (isDrive && isPdoAssignmentSupported)
                yield return PdoConfigType.AccessMode;
        }

        /// <summary>
        /// True when the type is among those GetSupportedPdoConfigTypes offers for the same flags.
        /// </summary>
        public static bool IsValidType(PdoConfigType type, bool isPdoAssignmentSupported, bool isPdoConfigSupported, bool isDrive)
        {
            // The list is rebuilt on each call, so API is rejected for a device that is not a
            // drive even when configuration is supported.
            return GetSupportedPdoConfigTypes(isPdoAssignmentSupported, isPdoConfigSupported, isDrive).Contains(type);
        }

        /// <summary>
        /// As below, but the runtime configures PDOs only on a device that supports it, and assigns
        /// those of an MDP I/O device only where assignment is supported.
        /// </summary>
        public void UpdateRuntimePdoConfigAndAssign(bool isPdoAssignmentSupported, bool isPdoConfigSupported, bool isMdpIO, bool isMdpPdoAssignmentSupported)
        {
            // The device counts as MDP I/O here only when MDP assignment is also supported.
            // Clearing PdoConfigByRuntime afterwards overrides the true that the API type sets;
            // for example, API without configuration support ends with config false and assign
            // equal to isPdoAssignmentSupported.
            UpdateRuntimePdoConfigAndAssign(isPdoAssignmentSupported, isMdpIO && isMdpPdoAssignmentSupported);
            if (!isPdoConfigSupported)
                this.PdoConfigByRuntime = false;
        }

        public void UpdateRuntimePdoConfigAndAssign(bool isPdoAssignmentSupported, bool isMdpIO)
        {
            // Any type not listed below leaves both flags as they were.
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
                    // Under API the runtime always configures PDOs, but assigns them only when the
                    // device supports assignment.
                    this.PdoAssignByRuntime = isPdoAssignmentSupported;
                    this.PdoConfigByRuntime = true;
                    break;
            }
            // MDP I/O turns runtime assignment on after the switch for every type, so Manual on an
            // MDP I/O device ends with assign true and config false.
            if (!isMdpIO)
                return;
            this.PdoAssignByRuntime = true;
        }
    }
}
