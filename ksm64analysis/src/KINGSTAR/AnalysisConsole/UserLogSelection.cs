/*
 * Holds a user log selection as two 32-bit masks, one bit per category and one per severity. It
 * exposes them as raw maps and as enumerable index and severity lists whose setters rebuild the
 * masks. Each setter raises notifications for the dependent properties, including the explicitly
 * implemented interface maps by their full names. When built from a UserLogSelectionData, it
 * writes both maps back to that object on every property change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class UserLogSelection : PropertyChangedBase, IUserLogSelectionManager
    {
        uint _categoryMap;
        uint _severityMap;

        public UserLogSelection()
        {
        }

        public UserLogSelection(UserLogSelectionData data)
        {
            CategoryMap = data.CategoryMap;
            SeverityMap = data.SeverityMap;

            // Subscribing after the initial assignment keeps those assignments from writing back
            // into data; after that, any change copies both maps.
            PropertyChanged += (s, e) =>
            {
                data.CategoryMap = CategoryMap;
                data.SeverityMap = SeverityMap;
            };
        }

        #region Severity / Categories

        public bool IsAllCategoriesSelected
        {
            // This is true only when all 32 bits are set, regardless of which categories actually
            // exist.
            get { return _categoryMap == uint.MaxValue; }
        }

        public uint CategoryMap
        {
            get { return _categoryMap; }
            set
            {
                if (_categoryMap == value)
                    return;

                _categoryMap = value;

                RaisePropertyChanged("IsAllCategoriesSelected");
                RaisePropertyChanged("CategoryIndexes");
                // Uses the explicit interface member's full name so listeners to MessageTypeMap,
                // which returns this same field, are notified.
                RaisePropertyChanged("RennoLix.KINGSTAR.AnalysisConsole.ILogSelectionMaps.MessageTypeMap");
                RaisePropertyChanged("CategoryMap");
            }
        }

        public bool IsInCategoryMap(short index)
        {
            return ((CategoryMap & index.GetBitMap()) != 0);
        }

        public IEnumerable<short> CategoryIndexes
        {
            // Lists only indexes from CategoryMemory.AllPossibleCategoryIndexes whose bit is set;
            // set bits outside that list are not reported.
            get { return from d in CategoryMemory.AllPossibleCategoryIndexes where IsInCategoryMap(d) select d; }
            set
            {
                if (Equals(CategoryIndexes, value))
                    return;

                uint newMap = 0;
                // ORing makes duplicate indexes harmless, and an empty sequence yields a map of 0;
                // for example, two indexes whose GetBitMap values are 0x1 and 0x4 give 0x5.
                foreach (short index in value)
                    newMap |= index.GetBitMap();

                CategoryMap = newMap;

                RaisePropertyChanged("CategoryIndexes");
            }
        }



        public uint SeverityMap
        {
            get { return _severityMap; }
            set
            {
                if (_severityMap == value)
                    return;

                _severityMap = value;

                RaisePropertyChanged("Severities");
                RaisePropertyChanged("RennoLix.KINGSTAR.AnalysisConsole.ILogSelectionMaps.SourceMap");
                RaisePropertyChanged("SeverityMap");
            }
        }

        public bool IsInSeverityMap(KsLogSeverity severity)
        {
            return (SeverityMap & severity.GetBitMap()) != 0;
        }

        public IEnumerable<KsLogSeverity> Severities
        {
            // Tests each KsLogSeverity value against the mask and yields those whose bit is set.
            get { return from d in Enum.GetValues(typeof(KsLogSeverity)).OfType<KsLogSeverity>() where IsInSeverityMap(d) select d; }
            set
            {
                if (Equals(Severities, value))
                    return;

                uint newMap = 0;
                foreach (KsLogSeverity severity in value)
                    newMap |= severity.GetBitMap();

                SeverityMap = newMap;

                RaisePropertyChanged("Severities");
            }
        }

        #endregion Severity / Categories
        
        #region ILogSelectionMaps

        uint ILogSelectionMaps.MessageTypeMap => _categoryMap;
        uint ILogSelectionMaps.SourceMap => _severityMap;

        /// <summary>
        /// All bits are set, so this selection places no limit on axis, cam, group, module or slave
        /// indexes.
        /// </summary>
        ulong ILogSelectionMaps.AxisIndexes => ulong.MaxValue;

        ulong ILogSelectionMaps.CamIndexes => ulong.MaxValue;

        ulong ILogSelectionMaps.GroupIndexes => ulong.MaxValue;

        ulong ILogSelectionMaps.ModuleIndexes => ulong.MaxValue;

        ulong ILogSelectionMaps.SlaveIndexes => ulong.MaxValue;

        #endregion ILogSelectionMaps

        #region Utils

        public bool IsEqualTo(UserLogSelection target)
        {
            return CategoryMap == target.CategoryMap && SeverityMap == target.SeverityMap;
        }

        public void CopyDataFrom(UserLogSelection target)
        {
            // Goes through the setters so that change notifications, and any write-back to data,
            // still fire.
            CategoryMap = target.CategoryMap;
            SeverityMap = target.SeverityMap;
        }
        #endregion Utils
    }
}
