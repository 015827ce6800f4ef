using Common.Wpf.Data;
using ESIBase;

namespace ESIImport
{
    /// <summary>
    /// One row of the device's object dictionary in the CoE tab's tree grid: an object at sub-index
    /// 0, with its sub-entries as children.
    /// </summary>
    public class DictionaryItem : TreeGridElement, ITreeElement<DictionaryItem>
    {
        public DictionaryItem(uint index, uint subIndex, bool hasChildren, string name, SdoDataType? sdoType, string typeText, int bitSize, CoeAccessType access)
        {
            Index = index;
            SubIndex = subIndex;
            HasChildren = hasChildren;
            Name = name;
            SdoType = sdoType;
            TypeText = typeText;
            BitSize = bitSize;
            Access = access;
        }

        public static DictionaryItem Create(uint index, uint subIndex, bool hasChildren, SdoObjectInfo objectInfo)
        {
            return new DictionaryItem(index, subIndex, hasChildren, objectInfo.Name, objectInfo.SdoType,
                objectInfo.TypeText, objectInfo.BitSize, objectInfo.Access);
        }

        public uint Index { get; }
        public uint SubIndex { get; }
        public string Name { get; }

        /// <summary>
        /// Null for a type the init commands cannot write, which the dictionary view refuses to add.
        /// </summary>
        public SdoDataType? SdoType { get; }
        public string TypeText { get; }
        public int BitSize { get; }
        public CoeAccessType Access { get; }

        /// <summary>
        /// Hex without padding, e.g. index 0x1A00 and sub-index 1 give "1A00:1".
        /// </summary>
        public string IndexText => string.Format("{0:X}:{1:X}", Index, SubIndex);

        public void AddChild(DictionaryItem child)
        {
            Children.Add(child);
        }
    }
}
