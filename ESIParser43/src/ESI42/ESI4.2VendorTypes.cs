/*
 * Models vendor data for XML serialization as observable classes: a vendor record with attribute,
 * element and nested vendor-specific members, plus small wrappers that each hold one string. Every
 * setter follows the same sequence: return if the value is unchanged, store it, raise
 * PropertyChanged with a cached argument from PropertyChangedArgs, then raise it again through
 * OnNotifyPropertyChanged. The vendor identifier is held as a number that XmlSerializer ignores.
 * It is read and written through a text property that converts with ToHexText and FromHexText, so
 * changing either one notifies listeners of both.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESI42
{
	[Serializable]
	public class VendorSpecificType : INotifyPropertyChanged
	{
		protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			this.PropertyChanged?.Invoke(this, eventArgs);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private string _vendorSpecific;

		public string VendorSpecific
		{
			get
			{
				return this._vendorSpecific;
			}
			set
			{
				VendorSpecificType vendorSpecificType = this;
				// Ordinal, case-sensitive match; a null stored value and a null argument count as
				// equal, so no event fires.
				if (string.Equals(this._vendorSpecific, value, StringComparison.Ordinal))
				{
					return;
				}
				this._vendorSpecific = value;
				vendorSpecificType.RaisePropertyChanged(PropertyChangedArgs.VendorSpecificChanged);
				this.OnNotifyPropertyChanged("VendorSpecific");
			}
		}
	}
    [Serializable]
    public class VendorType : INotifyPropertyChanged
    {
        /// <summary>
        /// Copies the delegate to a local before testing it, so a handler removed on another thread
        /// between the check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler propertyChanged;
            if ((propertyChanged = PropertyChanged) != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises the event with a cached argument supplied by the caller instead of allocating
        /// one, using the same local-copy pattern as above.
        /// </summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChangedEventHandler propertyChanged;
            if ((propertyChanged = PropertyChanged) != null)
            {
                propertyChanged(this, eventArgs);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private int _fileVersion;

        private string _uniqueName;

        private string _comment;

        private string _descriptionURL;

        private uint _id;

        private string _image16x14;

        private string _imageData16x14;

        private string _imageFile16x14;

        private string _name;

        private string _uRL;

        private VendorSpecificType _vendorSpecific;

        /// <summary>
        /// Serialized as an attribute. With DefaultValue(0), XmlSerializer omits the attribute when
        /// the value is 0, and an absent attribute on read leaves the int at its default of 0.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int FileVersion
        {
            get
            {
                return this._fileVersion;
            }
            set
            {
                VendorType vendorType = this;
                if (this._fileVersion == value)
                {
                    return;
                }
                this._fileVersion = value;
                // Each real change produces two FileVersion notifications: one from this cached
                // argument and one from OnNotifyPropertyChanged.
                vendorType.RaisePropertyChanged(PropertyChangedArgs.FileVersionChanged);
                this.OnNotifyPropertyChanged("FileVersion");
            }
        }

        /// <summary>
        /// Written as an XML attribute rather than a child element.
        /// </summary>
        [XmlAttribute]
        public string UniqueName
        {
            get
            {
                return this._uniqueName;
            }
            set
            {
                VendorType vendorType = this;
                if (string.Equals(this._uniqueName, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._uniqueName = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.UniqueNameChanged);
                this.OnNotifyPropertyChanged("UniqueName");
            }
        }

        public string Comment
        {
            get
            {
                return this._comment;
            }
            set
            {
                VendorType vendorType = this;
                if (string.Equals(this._comment, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._comment = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.CommentChanged);
                this.OnNotifyPropertyChanged("Comment");
            }
        }

        public string DescriptionURL
        {
            get
            {
                return this._descriptionURL;
            }
            set
            {
                VendorType vendorType = this;
                if (string.Equals(this._descriptionURL, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._descriptionURL = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.DescriptionURLChanged);
                this.OnNotifyPropertyChanged("DescriptionURL");
            }
        }

        /// <summary>
        /// Excluded from XML; only IdText carries this value into and out of the document.
        /// </summary>
        [XmlIgnore]
        public uint Id
        {
            get
            {
                return this._id;
            }
            set
            {
                VendorType vendorType = this;
                if (this._id == value)
                {
                    return;
                }
                // After storing, announces IdText first because its getter is derived from this
                // field. It then announces Id through the cached argument and again through
                // OnNotifyPropertyChanged, for three events in total.
                this._id = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.IdTextChanged);
                vendorType.RaisePropertyChanged(PropertyChangedArgs.IdChanged);
                this.OnNotifyPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Serialized under the element name Id, so that XML element maps to this text form while
        /// the numeric Id stays hidden from XmlSerializer.
        /// </summary>
        [XmlElement("Id")]
        public string IdText
        {
            get
            {
                // Computed on every read from the stored number; there is no separate text field.
                return this.Id.ToHexText();
            }
            set
            {
                VendorType vendorType = this;
                // Compares against the text regenerated from the current Id. Input that differs as
                // a string goes on to conversion, and if it decodes to the same number, the Id
                // setter returns early and only the IdTextChanged below fires.
                if (string.Equals(this.IdText, value, StringComparison.Ordinal))
                {
                    return;
                }
                // Routes through Id so the numeric change and its notifications happen in one
                // place; whatever FromHexText does with malformed or null text applies here.
                this.Id = value.FromHexText();
                // Raised even after Id already raised IdTextChanged, so a real change yields
                // IdTextChanged twice.
                vendorType.RaisePropertyChanged(PropertyChangedArgs.IdTextChanged);
            }
        }

        public string Image16x14
        {
            get
            {
                return this._image16x14;
            }
            set
            {
                VendorType vendorType = this;
                if (string.Equals(this._image16x14, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._image16x14 = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.Image16x14Changed);
                this.OnNotifyPropertyChanged("Image16x14");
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
                VendorType vendorType = this;
                if (string.Equals(this._imageData16x14, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._imageData16x14 = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.ImageData16x14Changed);
                this.OnNotifyPropertyChanged("ImageData16x14");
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
                VendorType vendorType = this;
                if (string.Equals(this._imageFile16x14, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._imageFile16x14 = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.ImageFile16x14Changed);
                this.OnNotifyPropertyChanged("ImageFile16x14");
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
                VendorType vendorType = this;
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                {
                    return;
                }
                // Shares NameChanged with UnitTypeType.Name, since both report the property name
                // Name.
                this._name = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.NameChanged);
                this.OnNotifyPropertyChanged("Name");
            }
        }

        public string URL
        {
            get
            {
                return this._uRL;
            }
            set
            {
                VendorType vendorType = this;
                if (string.Equals(this._uRL, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._uRL = value;
                vendorType.RaisePropertyChanged(PropertyChangedArgs.URLChanged);
                this.OnNotifyPropertyChanged("URL");
            }
        }

        public VendorSpecificType VendorSpecific
        {
            get
            {
                return this._vendorSpecific;
            }
            set
            {
                VendorType vendorType = this;
                // VendorSpecificType does not override Equals, so this is a reference comparison.
                // Assigning a different instance with the same VendorSpecific text still stores it
                // and notifies, while null over null does not.
                if (object.Equals(this._vendorSpecific, value))
                {
                    return;
                }
                this._vendorSpecific = value;
                // Only the reference is kept, so later edits inside the assigned
                // VendorSpecificType raise events on that object, not on this one.
                vendorType.RaisePropertyChanged(PropertyChangedArgs.VendorSpecificChanged);
                this.OnNotifyPropertyChanged("VendorSpecific");
            }
        }
    }
    /// <summary>
    /// Holds one string and notifies with the same compare, store and raise sequence as the other
    /// types.
    /// </summary>
    [Serializable]
    public class VoE : INotifyPropertyChanged
    {
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            this.PropertyChanged?.Invoke(this, eventArgs);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string _voEData;

        public string VoEData
        {
            get
            {
                return this._voEData;
            }
            set
            {
                VoE vOE = this;
                // Ordinal comparison, so differences in case or whitespace count as changes.
                if (string.Equals(this._voEData, value, StringComparison.Ordinal))
                {
                    return;
                }
                this._voEData = value;
                vOE.RaisePropertyChanged(PropertyChangedArgs.VoEDataChanged);
                this.OnNotifyPropertyChanged("VoEData");
            }
        }
    }
    /// <summary>
    /// Wraps a single string named Xml; the class itself neither parses nor validates that content.
    /// </summary>
    [Serializable]
    public class XmlType : INotifyPropertyChanged
    {
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            this.PropertyChanged?.Invoke(this, eventArgs);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string _xml;

        public string Xml
        {
            get
            {
                return this._xml;
            }
            set
            {
                XmlType xmlType = this;
                if (string.Equals(this._xml, value, StringComparison.Ordinal))
                {
                    return;
                }
                // Stored as given; listeners receive XmlChanged from the cached argument and then
                // a second Xml notification.
                this._xml = value;
                xmlType.RaisePropertyChanged(PropertyChangedArgs.XmlChanged);
                this.OnNotifyPropertyChanged("Xml");
            }
        }
    }
}
