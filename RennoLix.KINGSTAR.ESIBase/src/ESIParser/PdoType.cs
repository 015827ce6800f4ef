/*
 * Models one PDO for XML serialization. It holds boolean and numeric attributes, a list of
 * entries, a list of excluded PDO indexes, an Index object and a Name. Read-only members derive
 * values from Index and Entry, such as IndexValue, GetBitLength and ExcludePdos, and ToString
 * joins the hex index text with the name. AddExcludePdo grows Exclude without duplicates and
 * copies this PDO's slot flags onto each new exclusion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ESIBase;
using PropertyChanged;

namespace ESIParser
{
    [Order(1011)]
    [Serializable]
    public class PdoType : INotifyPropertyChanged
    {
        #region Base
        public PdoType()
        {
            // The field initializer already holds -1, so this assignment meets the equality check
            // and raises no event. Because -1 is also the DefaultValue, XmlSerializer leaves the
            // Sm attribute out until another value is set.
            Sm = -1;
        }
        #endregion

        #region Attributes
        bool _fixed;
        /// <summary>
        /// DefaultValue(false) lets XmlSerializer omit the attribute while the flag is false, so
        /// only true values appear in the output.
        /// </summary>
        [Order(1125)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Fixed
        {
            get => _fixed;
            set
            {
                if (_fixed == value) { return; }
                _fixed = value;
                OnNotifyPropertyChanged();
            }
        }

        bool _mandatory;
        [Order(1137)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Mandatory
        {
            get => _mandatory;
            set
            {
                if (_mandatory == value) { return; }
                _mandatory = value;
                OnNotifyPropertyChanged();
            }
        }

        private bool _virtual;

        [Order(1163)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Virtual
        {
            get => _virtual;
            set
            {
                if (_virtual == value) { return; }
                _virtual = value;
            }
        }

       private bool _overwrittenByModule;
        
        [Order(1171)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool OverwrittenByModule
        {
            get => _overwrittenByModule;
            set
            {
                if (_overwrittenByModule == value) { return; }
                _overwrittenByModule = value;
            }
        }

        /// <summary>
        /// Starts at -1 to match DefaultValue(-1), so the attribute is omitted until another value
        /// is assigned.
        /// </summary>
        int _ksFromSlotIndex = -1;

        [Order(1175)]
        [XmlAttribute]
        [DefaultValue(-1)]
        public int KSFromSlotIndex
        {
            get => _ksFromSlotIndex;
            set
            {
                if (_ksFromSlotIndex == value) { return; }
                _ksFromSlotIndex = value;
            }
        }
        #endregion

        #region Elements
        ObservableCollection<PdoTypeEntry> _entry = new ObservableCollection<PdoTypeEntry>();

        /// <summary>
        /// XmlElement on a collection writes each item as its own Entry element directly under this
        /// one, with no wrapping element. The collection is created up front so Add works on a new
        /// object.
        /// </summary>
        [Order(1043)]
        [XmlElement(IsNullable = true)]
        public ObservableCollection<PdoTypeEntry> Entry
        {
            get => _entry;
            set
            {
                if (Equals(_entry, value)) { return; }
                _entry = value;
                OnNotifyPropertyChanged();
            }
        }

        ObservableCollection<PdoTypeExclude> _exclude = new ObservableCollection<PdoTypeExclude>();

        [Order(1062)]
        [XmlElement(IsNullable = true)]
        public ObservableCollection<PdoTypeExclude> Exclude
        {
            get => _exclude;
            set
            {
                if (Equals(_exclude, value)) { return; }
                _exclude = value;
                OnNotifyPropertyChanged();
            }
        }
        #endregion

        #region Sub-elements

        /// <summary>
        /// Each of these falls back when Index is null: 0 for the number and false for both flags.
        /// </summary>
        public uint IndexValue => Index?.Index ?? 0;
        public bool IndexDependOnSlot => Index?.DependOnSlot ?? false;
        public bool IndexDependOnSlotGroup => Index?.DependOnSlotGroup ?? false;

        public IEnumerable<PdoTypeEntry> Entries => Entry.Get();

        /// <summary>
        /// Adds the BitLen of every entry. Entries of 16, 16 and 32 bits give 64, and an empty list
        /// gives 0.
        /// </summary>
        public int GetBitLength()
        {
            return Entries.Sum(b => b.BitLen);
        }

        public IEnumerable<uint> ExcludePdos => Exclude.Get().Select(b => b.Exclude);

        int _sm = -1;
        [Order(1082)]
        [XmlAttribute]
        [DefaultValue(-1)]
        public int Sm
        {
            get => _sm;
            set
            {
                if (_sm == value) { return; }
                _sm = value;
                OnNotifyPropertyChanged();
            }
        }


        int _excludedSm = -1;

        [Order(1149)]
        public int ExcludedSm
        {
            get => _excludedSm;
            set
            {
                if (_excludedSm == value) { return; }
                _excludedSm = value;
            }
        }

        /// <summary>
        /// Turns the single ExcludedSm into a sequence and treats -1 as none. An ExcludedSm of 2
        /// yields {2}, and -1 yields an empty sequence.
        /// </summary>
        public IEnumerable<int> ExcludedSms => ExcludedSm != -1 ? new[] {ExcludedSm} : Enumerable.Empty<int>();

        PdoTypeIndex _index;

        [Order(1100)]
        public PdoTypeIndex Index
        {
            get => _index;
            set
            {
                if (Equals(_index, value)) { return; }
                _index = value;
                OnNotifyPropertyChanged();
            }
        }

        // ReSharper disable once InconsistentNaming
        // ReSharper disable once IdentifierTypo
        string _name;

        [Order(1114)]
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) { return; }
                _name = value;
                OnNotifyPropertyChanged();
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            var propertyChanged = PropertyChanged;
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // IndexHex is empty when Index is null, so the result then starts with a space
            // followed by the name.
            return $"{IndexHex} {Name}";
        }
        #endregion

        #region Helpers
        public void AddExcludePdo(uint index)
        {
            // If Exclude was set to null, a new empty collection is installed first, raising
            // PropertyChanged for Exclude, so the Add below has a target.
            if (Exclude == null) { Exclude = new ObservableCollection<PdoTypeExclude>(); }

            // Exclusions are unique by index, so calling AddExcludePdo twice with the same value
            // adds only one item.
            if (Exclude.Any(b => b.Exclude == index)) { return; }

            // The slot flags on the new exclusion come from this PDO's own Index, not from the
            // excluded PDO.
            Exclude.Add(new PdoTypeExclude()
            {
                Exclude          = index,
                DependOnSlot      = IndexDependOnSlot,
                DependOnSlotGroup = IndexDependOnSlotGroup
            });
        }
        #endregion

        [DatIgnore]
        [XmlAttribute]
        public string IndexHex
        {
            // Returns the hex text of Index, or an empty string when no Index is set.
            get => Index != null ? Index.IndexText : "";
            set
            {
                if (string.Equals(IndexHex, value, StringComparison.Ordinal)) { return; }
            }
        }
    }
}
