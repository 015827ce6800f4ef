/*
 * Holds one process data object of a device configuration: its direction, the ESI PDO it comes
 * from, its index, its sync manager choices, and three entry lists (corrected, selected and
 * applied). Every setter returns early on an equal value and otherwise raises a property change,
 * so bound views refresh only on real changes. UpdateAppliedEntriesAndBitLen fills the applied
 * entries and applied bit length from one of the other sources. The source is chosen by whether
 * the PDO is fixed, whether PDO configuration is supported and which configuration type is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser43
{
    /// <summary>
    /// Dir and EsiPdo carry XmlIgnore, so an instance read from XML has the default direction and
    /// no ESI PDO until they are assigned.
    /// </summary>
    [Serializable]
    public class KSPdo : KSType, IEntryCorrectionInfo
    {
        private ESIBase43.PdoDir _dir;
        private PdoType _esiPdo;
        /// <summary>
        /// Created non-null, unlike the three entry collections, which stay null until assigned.
        /// </summary>
        private KSAccessModeSm _accessModeSm = new KSAccessModeSm();
        private uint _index;
        private bool _fixed;
        private string _name;
        /// <summary>
        /// -1 stands for no sync manager chosen.
        /// </summary>
        private int _defaultSm = -1;
        private int _manualSm = -1;
        private int _maxEntryCount;
        /// <summary>
        /// Corrected entries are the source when entries can't be selected, selected entries when
        /// they can and the type is Manual; applied entries are always the computed result.
        /// </summary>
        private SmartCollection<CorrectedEntry> _entriesCorrection;
        private SmartCollection<SelectedEntry> _entriesSelection;
        private SmartCollection<AppliedEntry> _appliedEntries;
        private int _correctedBitLen;
        private int _appliedBitLen;
        private bool _virtual;

        public KSPdo(ESIBase43.PdoDir dir)
        {
            this.Dir = dir;
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor; Dir keeps its default value here.
        /// </summary>
        public KSPdo()
        {
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public ESIBase43.PdoDir Dir
        {
            get => this._dir;
            set
            {
                if (this._dir == value)
                    return;
                this._dir = value;
                this.OnPropertyChanged(nameof(Dir));
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public PdoType EsiPdo
        {
            get => this._esiPdo;
            set
            {
                // object.Equals defers to the type's own Equals, so a different but equal instance
                // counts as no change and raises nothing.
                if (object.Equals(this._esiPdo, value))
                    return;
                this._esiPdo = value;
                this.OnPropertyChanged(nameof(EsiPdo));
            }
        }

        public KSAccessModeSm AccessModeSm
        {
            get => this._accessModeSm;
            set
            {
                if (object.Equals(this._accessModeSm, value))
                    return;
                this._accessModeSm = value;
                this.OnPropertyChanged(nameof(AccessModeSm));
            }
        }

        /// <summary>
        /// Index is not written to XML itself; IndexText carries the Index attribute as ESI hex
        /// text.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public uint Index
        {
            get => this._index;
            set
            {
                // Comparing the int casts gives the same result as comparing the uints. Both names
                // are raised so that bindings to either form refresh.
                if ((int)this._index == (int)value)
                    return;
                this._index = value;
                this.OnPropertyChanged(nameof(IndexText));
                this.OnPropertyChanged(nameof(Index));
            }
        }

        [DatIgnore]
        [System.Xml.Serialization.XmlAttribute("Index")]
        public string IndexText
        {
            get => this.Index.ToESIHexText();
            set
            {
                // Text that matches the current formatting does nothing. Otherwise the parsed
                // value goes through Index, which already raises both names, and IndexText is
                // raised once more.
                if (string.Equals(this.IndexText, value, StringComparison.Ordinal))
                    return;
                this.Index = value.FromESIHexText();
                this.OnPropertyChanged(nameof(IndexText));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public bool Fixed
        {
            get => this._fixed;
            set
            {
                if (this._fixed == value)
                    return;
                this._fixed = value;
                this.OnPropertyChanged(nameof(Fixed));
            }
        }

        public string Name
        {
            get => this._name;
            set
            {
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                    return;
                this._name = value;
                this.OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// DefaultValue(-1) makes XmlSerializer omit the attribute while no sync manager is set,
        /// and a missing attribute leaves the field at -1.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(-1)]
        public int DefaultSm
        {
            get => this._defaultSm;
            set
            {
                if (this._defaultSm == value)
                    return;
                this._defaultSm = value;
                this.OnPropertyChanged(nameof(DefaultSm));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(-1)]
        public int ManualSm
        {
            get => this._manualSm;
            set
            {
                if (this._manualSm == value)
                    return;
                this._manualSm = value;
                this.OnPropertyChanged(nameof(ManualSm));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        public int MaxEntryCount
        {
            get => this._maxEntryCount;
            set
            {
                if (this._maxEntryCount == value)
                    return;
                this._maxEntryCount = value;
                this.OnPropertyChanged(nameof(MaxEntryCount));
            }
        }

        public SmartCollection<CorrectedEntry> EntriesCorrection
        {
            get => this._entriesCorrection;
            set
            {
                if (object.Equals(this._entriesCorrection, value))
                    return;
                this._entriesCorrection = value;
                this.OnPropertyChanged(nameof(EntriesCorrection));
            }
        }

        public SmartCollection<SelectedEntry> EntriesSelection
        {
            get => this._entriesSelection;
            set
            {
                if (object.Equals(this._entriesSelection, value))
                    return;
                this._entriesSelection = value;
                this.OnPropertyChanged(nameof(EntriesSelection));
            }
        }

        public SmartCollection<AppliedEntry> AppliedEntries
        {
            get => this._appliedEntries;
            set
            {
                if (object.Equals(this._appliedEntries, value))
                    return;
                this._appliedEntries = value;
                this.OnPropertyChanged(nameof(AppliedEntries));
            }
        }

        public int CorrectedBitLen
        {
            get => this._correctedBitLen;
            set
            {
                if (this._correctedBitLen == value)
                    return;
                this._correctedBitLen = value;
                this.OnPropertyChanged(nameof(CorrectedBitLen));
            }
        }

        /// <summary>
        /// Written only by UpdateAppliedEntriesAndBitLen and not serialized, so it reads 0 until
        /// that method has run.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [DatIgnore]
        public int AppliedBitLen
        {
            get => this._appliedBitLen;
            private set
            {
                if (this._appliedBitLen == value)
                    return;
                this._appliedBitLen = value;
                this.OnPropertyChanged(nameof(AppliedBitLen));
            }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.ComponentModel.DefaultValue(false)]
        public bool Virtual
        {
            get => this._virtual;
            set
            {
                if (this._virtual == value)
                    return;
                this._virtual = value;
                this.OnPropertyChanged(nameof(Virtual));
            }
        }

        /// <summary>
        /// Entries are selectable when the PDO is not fixed and configuration is supported. In that
        /// case Manual uses the user's selected entries, and any other type uses esiPdoEntries, or
        /// the ESI PDO's own entries when that argument is null. When entries are not selectable,
        /// the corrected entries are used whatever the type.
        /// </summary>
        public void UpdateAppliedEntriesAndBitLen(bool isPdoConfigSupported, PdoConfigType configType, Dictionary<KSSupportedEntry, KSSupportedEntryInfo> entryToAvailableEntry, IEnumerable<ESIBase43.IPdoEntryInfo> esiPdoEntries = null)
        {
            // When selectable, not Manual and esiPdoEntries is null, EsiPdo must be set because
            // its Entry list is read here. The chosen sequence is lazy and is enumerated by Sum
            // and then again by the fill below.
            IEnumerable<AppliedEntry> source = IsEntriesSelectable() ? (configType != PdoConfigType.Manual ? GetAppliedFromPdoEntries(esiPdoEntries ?? (IEnumerable<ESIBase43.IPdoEntryInfo>)ESIBase43.Utils.Get<PdoTypeEntry>(this.EsiPdo.Entry), this.Dir) : GetAppliedFromSelected(this.EntriesSelection, entryToAvailableEntry)) : GetAppliedFromCorrected(this.EntriesCorrection);
            // Only the selectable Manual case sums the applied entries; for example, selected
            // entries of 16, 16 and 32 bits give 64. Every other case copies CorrectedBitLen.
            this.AppliedBitLen = IsEntriesSelectable() && configType == PdoConfigType.Manual ? source.Sum<AppliedEntry>((Func<AppliedEntry, int>)(b => b.BitLen)) : this.CorrectedBitLen;
            // A local function, so it can be called above its declaration; it captures
            // isPdoConfigSupported.
            bool IsEntriesSelectable()
            {
                return !this.Fixed && isPdoConfigSupported;
            }
            // An existing collection object is kept and reset with the new entries, so no
            // AppliedEntries property change is raised. A new collection is made only when none
            // exists yet.
            if (this.AppliedEntries == null)
                this.AppliedEntries = source.ToSmartCollection<AppliedEntry>();
            else
                this.AppliedEntries.Reset((IEnumerable<AppliedEntry>)source);
        }

        /// <summary>
        /// Offsets are packed in selection order from 0, so bit lengths 16, 8 and 32 give offsets
        /// 0, 16 and 24. A selection missing from the lookup is skipped and takes no space. Index,
        /// subindex and bit length come from the looked-up available entry, not from the selection.
        /// </summary>
        private static IEnumerable<AppliedEntry> GetAppliedFromSelected(SmartCollection<SelectedEntry> entriesSelection, Dictionary<KSSupportedEntry, KSSupportedEntryInfo> entryToAvailableEntry)
        {
            int currentOffset = 0;
            foreach (SelectedEntry selected in entriesSelection)
            {
                if (!entryToAvailableEntry.TryGetValue(selected.Entry, out KSSupportedEntryInfo availableEntry))
                    continue;
                yield return new AppliedEntry
                {
                    Entry = availableEntry.Entry,
                    Index = availableEntry.Index,
                    SubIndex = availableEntry.SubIndex,
                    BitLen = availableEntry.BitLen,
                    Offset = currentOffset
                };
                currentOffset += availableEntry.BitLen;
            }
        }

        /// <summary>
        /// Bit length and offset are kept as corrected. Index and subindex come from the
        /// supported-entry info when the entry is supported, and from the corrected entry
        /// otherwise.
        /// </summary>
        private static IEnumerable<AppliedEntry> GetAppliedFromCorrected(SmartCollection<CorrectedEntry> entriesCorrection)
        {
            foreach (CorrectedEntry corrected in entriesCorrection)
            {
                SupportedEntryInfo info = KSSupportedEntryExtensions.GetInfo(corrected.Entry);
                bool supported = KSSupportedEntryExtensions.IsSupported(corrected.Entry);
                yield return new AppliedEntry
                {
                    Entry = corrected.Entry,
                    Index = supported ? info.Index : corrected.Index,
                    SubIndex = supported ? info.SubIndex : corrected.SubIndex,
                    BitLen = corrected.BitLen,
                    Offset = corrected.Offset
                };
            }
        }

        /// <summary>
        /// PdoEntriesProcessor turns the ESI entries for the given direction into entry infos; each
        /// info is copied field by field into an AppliedEntry.
        /// </summary>
        private static IEnumerable<AppliedEntry> GetAppliedFromPdoEntries(IEnumerable<ESIBase43.IPdoEntryInfo> esiPdoEntries, ESIBase43.PdoDir dir)
        {
            return ESIBase43.PdoEntriesProcessor<AppliedEntry>.CreateEntries(esiPdoEntries, dir, entryInfo => new AppliedEntry
            {
                Entry = entryInfo.Entry,
                Index = entryInfo.EsiEntryIndex,
                SubIndex = entryInfo.EsiEntrySubIndex,
                BitLen = entryInfo.EsiEntryBitLen,
                Offset = entryInfo.EsiEntryOffset
            });
        }

        public override string ToString()
        {
            // A null name leaves just the hex text followed by a space.
            return this.IndexText + " " + this.Name;
        }
    }
}
