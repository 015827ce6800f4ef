/*
 * Turns grouped SDO object lists into a tree of items. Each inner list's first entry becomes a
 * root at sub-index 0, flagged as having children when the list holds more than one entry. Every
 * later entry becomes a child that shares the root's index and keeps its own sub-index.
 */
using ESIBase;
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SdoItemHelper
    {
        public static List<SdoItem> GetSdoItems(List<List<SdoObjectInfo>> sdoObjectLists)
        {
            var targetList = new List<SdoItem>();

            foreach (var sdoObjectList in sdoObjectLists)
            {
                // An empty inner list makes First throw InvalidOperationException. For example, a
                // list of three objects yields one root with two children.
                var rootSdoObject = sdoObjectList.First();
                var sdoIndex = rootSdoObject.Index;
                var sdoItem = SdoItem.Create(sdoIndex, 0, sdoObjectList.Count > 1, rootSdoObject);

                for (var count = 1; count < sdoObjectList.Count; count++)
                {
                    var childSdoObject = sdoObjectList[count];
                    sdoItem.Children.Add(SdoItem.Create(sdoIndex, childSdoObject.SubIndex, false, childSdoObject));
                }

                targetList.Add(sdoItem);
            }
            return targetList;
        }

    }
}
