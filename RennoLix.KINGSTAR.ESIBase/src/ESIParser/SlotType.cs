/*
 * Describes a slot that modules can be placed in: instance limits, slot-group and increment
 * settings, images, a module class and a list of accepted module idents. IsCompatibleTo decides
 * placement by first looking for the module's ident in ModuleIdentList and then falling back to a
 * match on the module class string. Most properties raise PropertyChanged only on a real change,
 * but ModuleIdentList and the three flags at the end store new values without any event. Those
 * flags are excluded from XML, so they hold state set at runtime that is not written out.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using RennoLix.KINGSTAR.AppCore;
using System.Runtime.CompilerServices;
#pragma warning disable 1591
// ReSharper disable InconsistentNaming

namespace ESIParser
{
    [System.SerializableAttribute()]
    public class SlotType : INotifyPropertyChanged
    {
        private uint _maxInstances;

        private uint _minInstances;

        /// <summary>
        /// The five slot-group and increment fields start at -1, matching their DefaultValue(-1);
        /// XmlSerializer omits each one still at -1, and a missing attribute reads back as -1
        /// because the field initializer runs before deserialization fills in values.
        /// </summary>
        private int _slotGroup = -1;

        private int _slotGroupIndexIncrement = -1;

        private int _slotGroupPdoIncrement = -1;

        private int _slotIndexIncrement = -1;

        private int _slotPdoIncrement = -1;

        private string _treeView;

        private string _image16x14;

        private string _imageData16x14;

        private string _imageFile16x14;

        private ModuleClass _moduleClass;

        private ModuleIdent _moduleIdent;

        private string _name;

        /// <summary>
        /// Created with the instance, so the list is empty rather than null and IsCompatibleTo can
        /// call Any on it directly.
        /// </summary>
        private SmartCollection<ModuleIdent> _moduleIdentList = new SmartCollection<ModuleIdent>();

        /// <summary>
        /// Falls back to an empty string when ModuleClass or its Class is null, so callers compare
        /// strings without null checks; being get-only, it is not written by XmlSerializer.
        /// </summary>
        public string ModuleClassValue => ModuleClass?.Class ?? "";

        /// <summary>
        /// MaxInstances and MinInstances are unsigned and stored as given; nothing here checks that
        /// the minimum is not above the maximum.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MaxInstances
        {
            get
            {
                return _maxInstances;
            }
            set
            {
                if (_maxInstances == value)
                    return;

                _maxInstances = value;
                OnNotifyPropertyChanged(nameof(MaxInstances));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MinInstances
        {
            get
            {
                return _minInstances;
            }
            set
            {
                if (_minInstances == value)
                    return;

                _minInstances = value;
                OnNotifyPropertyChanged(nameof(MinInstances));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int SlotGroup
        {
            get
            {
                return _slotGroup;
            }
            set
            {
                if (_slotGroup == value)
                    return;

                _slotGroup = value;
                OnNotifyPropertyChanged(nameof(SlotGroup));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int SlotGroupIndexIncrement
        {
            get
            {
                return _slotGroupIndexIncrement;
            }
            set
            {
                if (_slotGroupIndexIncrement == value)
                    return;

                _slotGroupIndexIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotGroupIndexIncrement));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int SlotGroupPdoIncrement
        {
            get
            {
                return _slotGroupPdoIncrement;
            }
            set
            {
                if (_slotGroupPdoIncrement == value)
                    return;

                _slotGroupPdoIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotGroupPdoIncrement));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int SlotIndexIncrement
        {
            get
            {
                return _slotIndexIncrement;
            }
            set
            {
                if (_slotIndexIncrement == value)
                    return;

                _slotIndexIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotIndexIncrement));
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(-1)]
        public int SlotPdoIncrement
        {
            get
            {
                return _slotPdoIncrement;
            }
            set
            {
                if (_slotPdoIncrement == value)
                    return;

                _slotPdoIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotPdoIncrement));
            }
        }

        /// <summary>
        /// DefaultValue(null) leaves the attribute out when TreeView is null; an empty string does
        /// not equal null and is still written, as an empty attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute((string)null)]
        public string TreeView
        {
            get
            {
                return _treeView;
            }
            set
            {
                if (string.Equals(_treeView, value, StringComparison.Ordinal))
                    return;

                _treeView = value;
                OnNotifyPropertyChanged(nameof(TreeView));
            }
        }

        /// <summary>
        /// Image16x14, the two other image strings and Name carry no XML marker, so they are child
        /// elements, left out when null per their DefaultValue.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute((string)null)]
        public string Image16x14
        {
            get
            {
                return _image16x14;
            }
            set
            {
                if (string.Equals(_image16x14, value, StringComparison.Ordinal))
                    return;

                _image16x14 = value;
                OnNotifyPropertyChanged(nameof(Image16x14));
            }
        }

        [System.ComponentModel.DefaultValueAttribute((string)null)]
        public string ImageData16x14
        {
            get
            {
                return _imageData16x14;
            }
            set
            {
                if (string.Equals(_imageData16x14, value, StringComparison.Ordinal))
                    return;

                _imageData16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageData16x14));
            }
        }

        [System.ComponentModel.DefaultValueAttribute((string)null)]
        public string ImageFile16x14
        {
            get
            {
                return _imageFile16x14;
            }
            set
            {
                if (string.Equals(_imageFile16x14, value, StringComparison.Ordinal))
                    return;

                _imageFile16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageFile16x14));
            }
        }

        public ModuleClass ModuleClass
        {
            get
            {
                return _moduleClass;
            }
            set
            {
                // object.Equals returns true when both are null and otherwise defers to the stored
                // value's own Equals.
                if (Equals(_moduleClass, value))
                    return;

                _moduleClass = value;
                OnNotifyPropertyChanged(nameof(ModuleClass));
            }
        }

        /// <summary>
        /// IsCompatibleTo reads ModuleIdentList, not this single ident. The data file holds the
        /// idents once, in ModuleIdentList.
        /// </summary>
        [System.Obsolete()]
        [DatIgnore]
        public ModuleIdent ModuleIdent
        {
            get
            {
                return _moduleIdent;
            }
            set
            {
                if (Equals(_moduleIdent, value))
                    return;

                _moduleIdent = value;
                OnNotifyPropertyChanged(nameof(ModuleIdent));
            }
        }

        [System.ComponentModel.DefaultValueAttribute((string)null)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                OnNotifyPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Replacing the list raises no PropertyChanged, so only code that reads the property again
        /// sees the new instance; IsCompatibleTo needs it non-null, since Enumerable.Any throws
        /// ArgumentNullException on a null source.
        /// </summary>
        public SmartCollection<ModuleIdent> ModuleIdentList
        {
            get { return _moduleIdentList; }
            set
            {
                if (Equals(_moduleIdentList, value))
                    return;

                _moduleIdentList = value;
            }
        }

        /// <summary>
        /// IsBuiltInAxisSlot, IsFixedSlot and IsModulesMerged are skipped by XmlSerializer and
        /// change without notification; their backing fields start false.
        /// </summary>
        [XmlIgnore]
        [DatIgnore]
        public bool IsBuiltInAxisSlot
        {
            get { return _isBuiltInAxisSlot; }
            set
            {
                if (_isBuiltInAxisSlot == value)
                    return;

                _isBuiltInAxisSlot = value;
            }
        }

        [XmlIgnore]
        [DatIgnore]
        public bool IsFixedSlot
        {
            get { return _isFixedSlot; }
            set
            {
                if (_isFixedSlot == value)
                    return;

                _isFixedSlot = value;
            }
        }

        [XmlIgnore]
        [DatIgnore]
        public bool IsModulesMerged
        {
            get { return _isModulesMerged; }
            set
            {
                if (_isModulesMerged == value)
                    return;

                _isModulesMerged = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true on the first entry in ModuleIdentList whose Ident equals
        /// module.ModuleIdent, else true when the slot's class string is non-empty and equals
        /// module.ModuleClass, else false. Example: an empty list with ModuleClassValue "" gives
        /// false even if the module's class is also "", because an empty class never counts as a
        /// match. module is dereferenced without a check, so it must not be null.
        /// </summary>
        public bool IsCompatibleTo(ModuleType module)
        {
            // check for direct hit
            if (ModuleIdentList.Any(m => m.Ident == module.ModuleIdent))
                return true;

            // check for class compliance
            if (!string.IsNullOrEmpty(ModuleClassValue) && ModuleClassValue == module.ModuleClass)
                return true;

            // Reached when no ident matched and either the slot has no class or the classes
            // differ, e.g. slot class "A" against module class "a", since string == is ordinal and
            // case-sensitive.
            return false;
        }

        /// <summary>
        /// Backing fields for the three runtime-only flags; declaring them after the methods does
        /// not change behavior.
        /// </summary>
        private bool _isBuiltInAxisSlot;
        private bool _isFixedSlot;
        private bool _isModulesMerged;
    }
}
#pragma warning restore 1591
