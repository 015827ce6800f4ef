/*
 * Builds a two-level tree from grouped SDO entries. Each inner list becomes one root item made
 * from its first entry, with the remaining entries as its children, and every item is created
 * through the caller's factory delegate.
 */
using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public class DictionaryTreeItemCreator
    {
        public delegate T CreateItemDelegate<out T>(uint index, uint subIndex, bool hasChildren, SdoObjectInfo objectInfo);

        public static List<T> GetTreeItems<T>(List<List<SdoObjectInfo>> sdoObjectLists, CreateItemDelegate<T> createItem) where T : ITreeElement<T>
        {
            var treeItems = new List<T>();
            foreach (var sdoObjectInfoList in sdoObjectLists)
            {
                // An empty inner list makes First throw, so callers must pass groups that are not
                // empty.
                var firstSdoObjectInfo = sdoObjectInfoList.First();
                var index = firstSdoObjectInfo.Index;
                var normalItem = createItem(index, 0, sdoObjectInfoList.Count > 1, firstSdoObjectInfo);

                for (int i = 1; i < sdoObjectInfoList.Count; ++i)
                {
                    var subIndexInfo = sdoObjectInfoList[i];
                    // Children reuse the parent's index and pass only their own subindex.
                    normalItem.AddChild(createItem(index, subIndexInfo.SubIndex, false, subIndexInfo));
                }
                treeItems.Add(normalItem);
            }

            return treeItems;
        }
    }
}
