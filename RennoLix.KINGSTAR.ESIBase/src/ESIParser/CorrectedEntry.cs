/*
 * Holds one corrected entry as a set of XML attributes: object index, subindex, name, entry
 * description, offset and bit length. Every setter returns early when the new value equals the
 * stored one and otherwise just stores it, so the class keeps no other state and needs no call
 * order. The index reaches XML only through a hex text form, not as a number.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESIParser
{
    /// <summary>
    /// (Serialisation ONLY) Used to serialise corrected entry in the KummulativeSettings
    /// </summary>
    public class CorrectedEntry : KSType
    {
        /// <summary>
        /// Backing fields start at their type defaults: zero for the numeric fields and null for
        /// _name.
        /// </summary>
        private uint _index;
        private uint _subIndex;
        private string _name;
        private KSSupportedEntry _entry;
        private int _offset;
        private int _bitLen;

        /// <summary>
        /// Object index
        /// </summary>
        [XmlIgnore]
        public uint Index
        {
            get { return _index; }
            set
            {
                if (_index == value)
                    return;

                _index = value;
            }
        }

        /// <summary>
        /// (Serialisation convenience method) 
        /// </summary>
        [DatIgnore]
        [XmlAttribute(nameof(Index))]
        [DefaultValue(0)]
        public string IndexText
        {
            // Index carries XmlIgnore, so this text property is what fills the Index attribute.
            // Reading converts the current uint with ToESIHexText, and writing parses the text
            // back through FromESIHexText into Index.
            get { return Index.ToESIHexText(); }
            set
            {
                // Comparing against the current text skips the parse when the same text is written
                // back.
                if (string.Equals(IndexText, value))
                    return;

                Index = XmlExtensions.FromESIHexText(value);
            }
        }

        /// <summary>
        /// SubIndex of the objet
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public uint SubIndex
        {
            get { return _subIndex; }
            set
            {
                if (_subIndex == value)
                    return;

                _subIndex = value;
            }
        }

        /// <summary>
        /// Name of the entry
        /// </summary>
        [XmlAttribute]
        [DefaultValue(null)]
        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value))
                    return;

                _name = value;
            }
        }

        /// <summary>
        /// Complete entry description
        /// </summary>
        [XmlAttribute]
        public KSSupportedEntry Entry
        {
            get { return _entry; }
            set
            {
                if (_entry == value)
                    return;

                _entry = value;
            }
        }

        /// <summary>
        /// Offset from beginning of the given transition
        /// </summary>
        [XmlAttribute]
        public int Offset
        {
            get { return _offset; }
            set
            {
                if (_offset == value)
                    return;

                _offset = value;
            }
        }

        /// <summary>
        /// Bit length of entry
        /// </summary>
        [XmlAttribute]
        public int BitLen
        {
            get { return _bitLen; }
            set
            {
                if (_bitLen == value)
                    return;

                _bitLen = value;
            }
        }
    }
}
