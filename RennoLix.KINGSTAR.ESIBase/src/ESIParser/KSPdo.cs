/*
 * Models one configured PDO and the entries mapped into it as objects that XmlSerializer can read
 * and write, and that report property changes through NotifyChanged. Each setter returns early
 * when the new value equals the old one, so a notification is raised only on a real change. A PDO
 * holds three entry lists: manual, default and applied. UpdateAppliedEntriesAndBitLengths points
 * the applied list at one of the other two and then sums its bit lengths. Index is held as a
 * number but written to XML as ESI hex text through IndexText, and runtime-only members are marked
 * XmlIgnore so they stay out of XML.
 */
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace ESIParser
{
    /// <summary>
    /// Serializable, with a public parameterless constructor as well, so XmlSerializer can create
    /// instances when loading.
    /// </summary>
    [Serializable]
    public class KSPdo : KSType, IEntryCorrectionInfo
    {
        /// <summary>
        /// Runtime flags telling whether the applied, manual and default entries have been read;
        /// their properties are XmlIgnore, so a loaded PDO starts with all three false.
        /// </summary>
        private bool isAppliedEntriesRead;
        private bool isManualEntriesRead;
        private bool isDefaultEntriesRead;
        private PdoDir dir;
        private uint index;
        private bool isFixed;
        private string name;
        private int maxEntryCount;
        private SmartCollection<CorrectedEntry> entriesCorrection;
        private SmartCollection<SelectedEntry> entriesSelection;
        private int correctedBitLen;
        private int appliedBitLen;
        private bool isVirtual;
        private bool isExcludedFromDriveChannel;
        private bool isMandatory;
        private KSAccessModeSm accessModeSm = new KSAccessModeSm();
        /// <summary>
        /// -1 is the starting value and matches DefaultValue(-1) on DefaultSm and ManualSm, so
        /// XmlSerializer leaves those attributes out while the value is -1.
        /// </summary>
        private int defaultSm = -1;
        private int manualSm = -1;
        /// <summary>
        /// The entry collections and exclusion lists start empty rather than null, so GetEntry and
        /// ExcludedSmSingleValue work on a fresh instance before anything is loaded.
        /// </summary>
        private SmartCollection<AppliedEntry> appliedEntries = new SmartCollection<AppliedEntry>();
        private KSHexList excludePdos = new KSHexList();
        private SmartCollection<int> excludedSms = new SmartCollection<int>();
        private SmartCollection<AppliedEntry> manualEntries = new SmartCollection<AppliedEntry>();
        private SmartCollection<AppliedEntry> defaultsEntries = new SmartCollection<AppliedEntry>();

        /// <summary>
        /// Dir goes through its setter, which notifies only if the value differs from the field's
        /// default.
        /// </summary>
        public KSPdo(PdoDir dir)
        {
            Dir = dir;
        }

        [DatIgnore, XmlIgnore]
        public bool IsAppliedEntriesRead
        {
            get => isAppliedEntriesRead;
            set
            {
                if (isAppliedEntriesRead == value)
                    return;
                isAppliedEntriesRead = value;
                NotifyChanged(KSEntryValues.IsAppliedEntriesRead);
            }
        }

        [DatIgnore, XmlIgnore]
        public bool IsManualEntriesRead
        {
            get => isManualEntriesRead;
            set
            {
                if (isManualEntriesRead == value)
                    return;
                isManualEntriesRead = value;
                NotifyChanged(KSEntryValues.IsManualEntriesRead);
            }
        }

        [DatIgnore, XmlIgnore]
        public bool IsDefaultEntriesRead
        {
            get => isDefaultEntriesRead;
            set
            {
                if (isDefaultEntriesRead == value)
                    return;
                isDefaultEntriesRead = value;
                NotifyChanged(KSEntryValues.IsDefaultEntriesRead);
            }
        }

        /// <summary>
        /// Parameterless constructor for XmlSerializer; because Dir is XmlIgnore, loading from XML
        /// never sets it, so it keeps the field's default.
        /// </summary>
        public KSPdo() { }

        /// <summary>
        /// The ESI PDO with the same index, linked after loading; runtime state only.
        /// </summary>
        [DatIgnore, XmlIgnore]
        public PdoType EsiPdo { get; set; }

        /// <summary>
        /// Returns the first applied entry with this index, or null when none matches. SubIndex is
        /// not compared, so when several entries share an index, only the first in list order is
        /// found.
        /// </summary>
        public AppliedEntry GetEntry(UInt32 index)
        {
            return AppliedEntries.FirstOrDefault(b => b.Index == index);
        }

        [DatIgnore, XmlIgnore]
        public PdoDir Dir
        {
            get => dir;
            set
            {
                if (dir == value)
                    return;
                dir = value;
                NotifyChanged(KSEntryValues.Dir);
            }
        }

        public KSAccessModeSm AccessModeSm
        {
            get => accessModeSm;
            set
            {
                // Compared with object.Equals, so whether an equal but different KSAccessModeSm
                // instance counts as a change depends on how that type defines Equals.
                if (Equals(accessModeSm, value))
                    return;
                accessModeSm = value;
                NotifyChanged(KSEntryValues.AccessModeSm);
            }
        }
        /// <summary>
        /// The number itself is not written to XML; IndexText carries it under the attribute name
        /// Index. The setter also notifies IndexText because that property is computed from this
        /// value.
        /// </summary>
        [XmlIgnore]
        public uint Index
        {
            get => index;
            set
            {
                if (index == value)
                    return;
                index = value;   
                NotifyChanged(KSEntryValues.IndexText);
                NotifyChanged(KSEntryValues.Index);
            }
        }

        [DatIgnore, XmlAttribute(nameof(Index))]
        public string IndexText
        {
            // Converts the number to ESI hex text on every read; nothing is cached.
            get => Index.ToESIHexText();
            set
            {
                // Compares against the current text before parsing. When the parsed index differs,
                // IndexText is notified twice: once from the Index setter and once more below.
                if (string.Equals(IndexText, value, StringComparison.Ordinal))
                    return;
                Index = value.FromESIHexText();
                NotifyChanged(KSEntryValues.IndexText);
            }
        }

        [XmlAttribute]
        public bool Fixed
        {
            get => isFixed;
            set
            {
                if (isFixed == value)
                    return;
                isFixed = value;
                NotifyChanged(KSEntryValues.Fixed);
            }
        }

        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                NotifyChanged(KSEntryValues.Name);
            }
        }

        [XmlAttribute, DefaultValue(-1)]
        public int DefaultSm
        {
            get => defaultSm;
            set
            {
                if (defaultSm == value)
                    return;
                defaultSm = value;
                NotifyChanged(KSEntryValues.DefaultSm);
            }
        }

        [XmlAttribute, DefaultValue(-1)]
        public int ManualSm
        {
            get => manualSm;
            set
            {
                if (manualSm == value)
                    return;
                manualSm = value;
                NotifyChanged(KSEntryValues.ManualSm);
            }
        }

        [XmlAttribute]
        public int MaxEntryCount
        {
            get => maxEntryCount;
            set
            {
                if (maxEntryCount == value)
                    return;
                maxEntryCount = value;
                NotifyChanged(KSEntryValues.MaxEntryCount);
            }
        }

        [Obsolete]
        public SmartCollection<CorrectedEntry> EntriesCorrection
        {
            get => entriesCorrection;
            set
            {
                if (Equals(entriesCorrection, value))
                    return;
                entriesCorrection = value;
                NotifyChanged(KSEntryValues.EntriesCorrection);
            }
        }

        [Obsolete]
        public SmartCollection<SelectedEntry> EntriesSelection
        {
            get => entriesSelection;
            set
            {
                if (Equals(entriesSelection, value))
                    return;
                entriesSelection = value;
                NotifyChanged(KSEntryValues.EntriesSelection);
            }
        }

        /// <summary>
        /// Replacing this collection does not recompute AppliedBitLen or CorrectedBitLen;
        /// UpdateBitLen has to run afterwards to bring the sums in line.
        /// </summary>
        public SmartCollection<AppliedEntry> AppliedEntries
        {
            get => appliedEntries;
            set
            {
                if (Equals(appliedEntries, value))
                    return;
                appliedEntries = value;
                NotifyChanged(KSEntryValues.AppliedEntries);
            }
        }

        /// <summary>
        /// Unlike AppliedBitLen, this is a public read-write property without XmlIgnore, so it is
        /// serialized; UpdateBitLen overwrites it with the applied sum.
        /// </summary>
        public int CorrectedBitLen
        {
            get => correctedBitLen;
            set
            {
                if (correctedBitLen == value)
                    return;
                correctedBitLen = value;
                NotifyChanged(KSEntryValues.CorrectedBitLen);
            }
        }

        /// <summary>
        /// AppliedBitLen is not serialized and is set through UpdateBitLen (or, converting an old
        /// database, ESIConvert's UpdateAppliedEntriesAndBitLen), so after loading it stays 0
        /// until one of them runs.
        /// </summary>
        [XmlIgnore, DatIgnore]
        public int AppliedBitLen
        {
            get => appliedBitLen;
            // Only code in this assembly can set it, so outside callers get a new value only
            // through UpdateBitLen or UpdateAppliedEntriesAndBitLengths.
            internal set
            {
                if (appliedBitLen == value)
                    return;
                appliedBitLen = value;
                NotifyChanged(KSEntryValues.AppliedBitLen);
            }
        }

        [XmlAttribute, DefaultValue(false)]
        public bool Virtual
        {
            get => isVirtual;
            set
            {
                if (isVirtual == value)
                    return;
                isVirtual = value;
                NotifyChanged(KSEntryValues.Virtual);
            }
        }

        /// <summary>
        /// Has no XmlAttribute, so XmlSerializer writes it as a child element rather than an
        /// attribute.
        /// </summary>
        public bool ExcludedFromDriveChannel
        {
            get => isExcludedFromDriveChannel;
            set
            {
                if (isExcludedFromDriveChannel == value)
                    return;
                isExcludedFromDriveChannel = value;
                NotifyChanged(KSEntryValues.ExcludedFromDriveChannel);
            }
        }

        [XmlAttribute, DefaultValue(false)]
        public bool Mandatory
        {
            get => isMandatory;
            set
            {
                if (isMandatory == value)
                    return;
                isMandatory = value;
                NotifyChanged(KSEntryValues.Mandatory);
            }
        }

        public KSHexList ExcludePdos
        {
            get => excludePdos;
            set
            {
                if (Equals(excludePdos, value))
                    return;
                excludePdos = value;
                NotifyChanged(KSEntryValues.ExcludePdos);
            }
        }

        public SmartCollection<int> ExcludedSms
        {
            get => excludedSms;
            set
            {
                if (Equals(excludedSms, value))
                    return;
                excludedSms = value;
                // ExcludedSmSingleValue is derived from this collection, so it is notified too.
                // Adding or removing items inside the collection bypasses this setter and raises
                // neither notification here.
                NotifyChanged(KSEntryValues.ExcludedSmSingleValue);
                NotifyChanged(KSEntryValues.ExcludedSms);
            }
        }

        /// <summary>
        /// Yields the first excluded value, or -1 when the list is empty; for example [2, 3] gives
        /// 2.
        /// </summary>
        public int ExcludedSmSingleValue => ExcludedSms.Any() ? ExcludedSms.First() : -1;

        public SmartCollection<AppliedEntry> ManualEntries
        {
            get => manualEntries;
            set
            {
                if (Equals(manualEntries, value))
                    return;
                manualEntries = value;
                NotifyChanged(KSEntryValues.ManualEntries);
            }
        }

        public SmartCollection<AppliedEntry> DefaultEntries
        {
            get => defaultsEntries;
            set
            {
                if (Equals(defaultsEntries, value))
                    return;
                defaultsEntries = value;
                NotifyChanged(KSEntryValues.DefaultEntries);
            }
        }

        public void UpdateAppliedEntriesAndBitLengths(PdoConfigType type)
        {
            // Picks ManualEntries when type is Manual and DefaultEntries for every other value.
            // Going through the AppliedEntries setter means a notification fires only when a
            // different collection is chosen than the one already applied.
            AppliedEntries = type == PdoConfigType.Manual ? ManualEntries : DefaultEntries;
            UpdateBitLen();
        }

        public void UpdateBitLen()
        {
            // Sums BitLen over the applied entries, or yields 0 when AppliedEntries is null. For
            // example, entries of 16, 8 and 8 bits give 32, and an empty list gives 0.
            AppliedBitLen = AppliedEntries?.Sum(b => b.BitLen) ?? 0;
            // CorrectedBitLen is reset to the same sum, dropping any value set on it earlier.
            CorrectedBitLen = AppliedBitLen;
        }

        /// <summary>
        /// Prints the hex index text, a space and the name; a null Name leaves the index text
        /// followed by a trailing space.
        /// </summary>
        public override string ToString() => IndexText + " " + Name;
    }

    /// <summary>
    /// One entry of a PDO, identified by Index and SubIndex, with its Offset, BitLen and an
    /// optional Name and DataType. It reports changes the same way KSPdo does.
    /// </summary>
    [Serializable]
    public class AppliedEntry : KSType
    {
        private KSSupportedEntry entry;
        private uint index;
        private uint subIndex;
        private int offset;
        private int bitLen;
        private string name;
        private string dataType;

        [XmlAttribute]
        public KSSupportedEntry Entry
        {
            get => entry;
            set
            {
                if (entry == value)
                    return;
                entry = value;
                NotifyChanged(KSEntryValues.Entry);
            }
        }

        /// <summary>
        /// Same split as in KSPdo: the number is XmlIgnore, and IndexText carries it in XML under
        /// the attribute name Index.
        /// </summary>
        [XmlIgnore]
        public uint Index
        {
            get => index;
            set
            {
                if (index == value)
                    return;
                index = value;
                NotifyChanged(KSEntryValues.IndexText);
                NotifyChanged(KSEntryValues.Index);
            }
        }

        [DatIgnore, XmlAttribute(nameof(Index))]
        public string IndexText
        {
            get => Index.ToESIHexText();
            set
            {
                if (string.Equals(IndexText, value, StringComparison.Ordinal))
                    return;
                // Parses the hex text into Index, which notifies both names when the value
                // changes; the extra IndexText notice below follows it.
                Index = value.FromESIHexText();
                NotifyChanged(KSEntryValues.IndexText);
            }
        }

        [XmlAttribute]
        public uint SubIndex
        {
            get => subIndex;
            set
            {
                if (subIndex == value)
                    return;
                subIndex = value;
                NotifyChanged(KSEntryValues.SubIndex);
            }
        }

        [XmlAttribute]
        public int Offset
        {
            get => offset;
            set
            {
                if (offset == value)
                    return;
                offset = value;
                NotifyChanged(KSEntryValues.Offset);
            }
        }

        [XmlAttribute]
        public int BitLen
        {
            get => bitLen;
            set
            {
                if (bitLen == value)
                    return;
                bitLen = value;
                NotifyChanged(KSEntryValues.BitLen);
            }
        }

        /// <summary>
        /// DefaultValue(null) on Name and DataType lets XmlSerializer leave those attributes out
        /// when they are null.
        /// </summary>
        [XmlAttribute, DefaultValue(null)]
        public string Name
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                NotifyChanged(KSEntryValues.Name);
            }
        }

        [XmlAttribute, DefaultValue(null)]
        public string DataType
        {
            get => dataType;
            set
            {
                if (string.Equals(dataType, value, StringComparison.Ordinal))
                    return;
                dataType = value;
                NotifyChanged(KSEntryValues.DataType);
            }
        }

        /// <summary>
        /// True only when both the index and the sub-index equal those of the ESI entry. The index
        /// is compared against pdoEntry's IndexValue, not its text, and pdoEntry must not be null.
        /// </summary>
        public bool IndexSubIndexMatch(PdoTypeEntry pdoEntry)
        {
            return Index == pdoEntry.IndexValue && SubIndex == pdoEntry.SubIndex;
        }

        /// <summary>
        /// Returns a new entry holding the same seven values, so the copy's own fields can be
        /// changed without touching this entry's fields.
        /// </summary>
        public AppliedEntry Copy()
        {
            return new AppliedEntry
            {
                Index = Index,
                SubIndex = SubIndex,
                Name = Name,
                Entry = Entry,
                Offset = Offset,
                BitLen = BitLen,
                DataType = DataType
            };
        }
    }
}
