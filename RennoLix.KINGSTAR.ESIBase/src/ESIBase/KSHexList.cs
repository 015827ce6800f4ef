/*
 * Stores a list of unsigned values that XML serialization sees only as one comma-separated Values
 * attribute, because Items is XmlIgnore. Parsing Values rebuilds Items, and reading Values formats
 * Items on the fly, so the two never drift apart. Either setter raises change notifications
 * through NotifyChange.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using ESIParser;

namespace ESIBase
{
    public class KSHexList : KSType
    {
        public KSHexList()
        {

        }

        public KSHexList(IEnumerable<uint> items)
        {
            Items = new SmartCollection<uint>(items);
        }

        SmartCollection<uint> _items = new SmartCollection<uint>();
        [XmlIgnore]
        public SmartCollection<uint> Items
        {
            get { return _items; }
            set
            {
                // Static object.Equals: the same instance, or both null, skips the update and its
                // notifications.
                if (Equals(_items, value))
                    return;
                _items = value;
                this.NotifyChange(KSHexListValues.Values);
                this.NotifyChange(KSHexListValues.Items);
            }
        }

        [XmlAttribute]
        public string Values
        {
            get
            {
                return String.Join(", ", Items.Select(x => x.ToHexString()));
            }
            set
            {
                // Ordinal comparison with the current formatted text avoids re-parsing, and
                // notifying, an unchanged value.
                if (string.Equals(Values, value, StringComparison.Ordinal))
                    return;
                // Empty tokens are dropped, each token is trimmed, and a "#x" prefix is removed
                // before hex parsing: "#x1600, #x1A00," gives {0x1600, 0x1A00}. A token that is
                // not valid hex, or that exceeds 32 bits, throws before Items is replaced.
                Items = new SmartCollection<uint>(Array.ConvertAll(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                                                                    s => uint.Parse(s.Trim().Replace("#x", ""), NumberStyles.HexNumber)));
                this.NotifyChange(KSHexListValues.Values);
            }
        }
    }
}
