/*
 * Holds one slot's definition as a change-notifying object. That definition covers instance
 * limits, a slot group number, four unsigned increment values, a tree view string, three image
 * strings, and ModuleClass and ModuleIdent objects. Every setter follows the same steps: compare
 * with the stored value, return early if equal, otherwise store and raise PropertyChanged with the
 * property's name. Numbers compare by value, strings ordinally, and the two object members through
 * object.Equals. The eight members marked XmlAttribute are written as attributes of the slot
 * element, and the image strings and module objects are written as child elements.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser43
{
    [Serializable]
    public class SlotType : INotifyPropertyChanged
    {
        /// <summary>
        /// The instance limits are stored independently. Nothing here checks MinInstances against
        /// MaxInstances, so a pair such as 3 and 1 is accepted as given.
        /// </summary>
        [XmlAttribute]
        public UInt32 MaxInstances
        {
            get { return _maxInstances; }
            set
            {
                if (_maxInstances == value)
                    return;
                _maxInstances = value;
                OnNotifyPropertyChanged(nameof(MaxInstances));
            }
        }
        private UInt32 _maxInstances;
        [XmlAttribute]
        public UInt32 MinInstances
        {
            get { return _minInstances; }
            set
            {
                if (_minInstances == value)
                    return;
                _minInstances = value;
                OnNotifyPropertyChanged(nameof(MinInstances));
            }
        }
        private UInt32 _minInstances;
        [XmlAttribute]
        public UInt32 SlotGroup
        {
            get { return _slotGroup; }
            set
            {
                if (_slotGroup == value)
                    return;
                _slotGroup = value;
                OnNotifyPropertyChanged(nameof(SlotGroup));
            }
        }
        private UInt32 _slotGroup;
        [XmlAttribute]
        public UInt32 SlotGroupIndexIncrement
        {
            get { return _slotGroupIndexIncrement; }
            set
            {
                if (_slotGroupIndexIncrement == value)
                    return;
                _slotGroupIndexIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotGroupIndexIncrement));
            }
        }
        private UInt32 _slotGroupIndexIncrement;
        [XmlAttribute]
        public UInt32 SlotGroupPdoIncrement
        {
            get { return _slotGroupPdoIncrement; }
            set
            {
                if (_slotGroupPdoIncrement == value)
                    return;
                _slotGroupPdoIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotGroupPdoIncrement));
            }
        }
        private UInt32 _slotGroupPdoIncrement;
        [XmlAttribute]
        public UInt32 SlotIndexIncrement
        {
            get { return _slotIndexIncrement; }
            set
            {
                if (_slotIndexIncrement == value)
                    return;
                _slotIndexIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotIndexIncrement));
            }
        }
        private UInt32 _slotIndexIncrement;
        [XmlAttribute]
        public UInt32 SlotPdoIncrement
        {
            get { return _slotPdoIncrement; }
            set
            {
                if (_slotPdoIncrement == value)
                    return;
                _slotPdoIncrement = value;
                OnNotifyPropertyChanged(nameof(SlotPdoIncrement));
            }
        }
        private UInt32 _slotPdoIncrement;
        /// <summary>
        /// With XmlSerializer a null string attribute is not written at all, so an unset TreeView
        /// leaves no attribute on the element.
        /// </summary>
        [XmlAttribute]
        public String TreeView
        {
            get { return _treeView; }
            set
            {
                if (String.Equals(_treeView, value, StringComparison.Ordinal))
                    return;
                _treeView = value;
                OnNotifyPropertyChanged(nameof(TreeView));
            }
        }
        private String _treeView;
        public String Image16x14
        {
            get { return _image16x14; }
            set
            {
                if (String.Equals(_image16x14, value, StringComparison.Ordinal))
                    return;
                _image16x14 = value;
                OnNotifyPropertyChanged(nameof(Image16x14));
            }
        }
        private String _image16x14;
        public String ImageData16x14
        {
            get { return _imageData16x14; }
            set
            {
                if (String.Equals(_imageData16x14, value, StringComparison.Ordinal))
                    return;
                _imageData16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageData16x14));
            }
        }
        private String _imageData16x14;
        public String ImageFile16x14
        {
            get { return _imageFile16x14; }
            set
            {
                if (String.Equals(_imageFile16x14, value, StringComparison.Ordinal))
                    return;
                _imageFile16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageFile16x14));
            }
        }
        private String _imageFile16x14;
        /// <summary>
        /// object.Equals matches the same instance or two nulls. Changes made inside the held
        /// ModuleClass are not reported through this class's event.
        /// </summary>
        public ModuleClass ModuleClass
        {
            get { return _moduleClass; }
            set
            {
                if (Equals(_moduleClass, value))
                    return;
                _moduleClass = value;
                OnNotifyPropertyChanged(nameof(ModuleClass));
            }
        }
        private ModuleClass _moduleClass;
        public ModuleIdent ModuleIdent
        {
            get { return _moduleIdent; }
            set
            {
                if (Equals(_moduleIdent, value))
                    return;
                _moduleIdent = value;
                OnNotifyPropertyChanged(nameof(ModuleIdent));
            }
        }
        private ModuleIdent _moduleIdent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is read once by the null-conditional invoke, so an instance with no
        /// subscribers ignores every notification.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
