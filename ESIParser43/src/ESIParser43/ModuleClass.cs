/*
 * Carries a name, a class string, three image-related strings and a uint vendor id for a module.
 * Every property follows the same pattern: compare with the stored value, store it, then raise
 * PropertyChanged. Nothing here checks or links the values, so callers must keep the image strings
 * consistent themselves. None of the members has an XML attribute, so XmlSerializer writes each
 * public property as a child element named after it.
 */
namespace ESIParser {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    [Serializable]
    public class ModuleClass : INotifyPropertyChanged
    {
        private string _class;
        private string _image16x14;
        private string _imageData16x14;
        private string _imageFile16x14;
        private string _name;
        private uint _vendorId;

        public string Class
        {
            get
            {
                return this._class;
            }
            set
            {
                // The comparison is ordinal and case-sensitive: changing "abc" to "ABC" raises the
                // event, while setting null over null does not.
                if ((string.Equals(this._class, value, System.StringComparison.Ordinal)))
                {
                    return;
                }
                this._class = value;
                OnNotifyPropertyChanged(nameof(Class));
            }
        }

        /// <summary>
        /// Image16x14, ImageData16x14 and ImageFile16x14 are stored separately. Setting one leaves
        /// the other two unchanged.
        /// </summary>
        public string Image16x14
        {
            get
            {
                return this._image16x14;
            }
            set
            {
                if ((string.Equals(this._image16x14, value, System.StringComparison.Ordinal)))
                {
                    return;
                }
                this._image16x14 = value;
                OnNotifyPropertyChanged(nameof(Image16x14));
            }
        }

        public string ImageData16x14
        {
            get
            {
                return this._imageData16x14;
            }
            set
            {
                if ((string.Equals(this._imageData16x14, value, System.StringComparison.Ordinal)))
                {
                    return;
                }
                this._imageData16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageData16x14));
            }
        }

        public string ImageFile16x14
        {
            get
            {
                return this._imageFile16x14;
            }
            set
            {
                if ((string.Equals(this._imageFile16x14, value, System.StringComparison.Ordinal)))
                {
                    return;
                }
                this._imageFile16x14 = value;
                OnNotifyPropertyChanged(nameof(ImageFile16x14));
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if ((string.Equals(this._name, value, System.StringComparison.Ordinal)))
                {
                    return;
                }
                this._name = value;
                OnNotifyPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The value is a uint, so an element holding a negative or non-numeric value fails to
        /// deserialize instead of being clamped.
        /// </summary>
        public uint VendorId
        {
            get
            {
                return this._vendorId;
            }
            set
            {
                if ((this._vendorId == value))
                {
                    return;
                }
                this._vendorId = value;
                OnNotifyPropertyChanged(nameof(VendorId));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name only when no argument is given. Every setter
        /// here passes nameof explicitly, so a renamed property keeps a matching event name.
        /// Subclasses can override this method to react to every change.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
