/*
 * Extends PdoType with a bit length, an access mode and an observable collection of
 * KSPdoAssignmentEntry items. A string indexer finds an entry in that collection by name. Setters
 * skip unchanged values and otherwise report through RaisePropertyChanged and
 * OnNotifyPropertyChanged. Replacing the collection also reports the Item key, because the indexer
 * reads from it.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ESI42
{
    /// <summary>
    /// 从XML文件转换过来的Pdo类
    /// </summary>
    [Serializable]
    public class KSPdoType : PdoType
    {
        private int _bitLen;
        private int _accessMode;
        private ObservableCollection<KSPdoAssignmentEntry> _assignmentEntry;

        /// <summary>
        /// Pdo数据位长
        /// </summary>
        public int BitLen
        {
            get
            {
                return _bitLen;
            }
            set
            {
                // Equal values return early, so assigning 16 when BitLen is already 16 raises
                // neither notification.
                if (_bitLen == value) return;
                this._bitLen = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.BitLen);
                OnNotifyPropertyChanged("BitLen");
            }
        }

        /// <summary>
        /// 数据访问模式
        /// </summary>
        public int AccessMode
        {
            get
            {
                return _accessMode;
            }
            set
            {
                if (_accessMode == value) return;
                this._accessMode = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.AccessMode);
                OnNotifyPropertyChanged("AccessMode");
            }
        }

        /// <summary>
        /// PDO分配项
        /// </summary>
        [XmlElement(IsNullable = true)]
        public ObservableCollection<KSPdoAssignmentEntry> AssignmentEntry
        {
            get
            {
                return _assignmentEntry;
            }
            set
            {
                // ObservableCollection keeps object's reference equality, so adding or removing
                // items in the current collection raises none of these events; only assigning a
                // different instance, or null, does.
                if (Equals(_assignmentEntry, value)) return;
                this._assignmentEntry = value;
                // Item is reported as well because every indexer lookup scans whichever collection
                // is stored here.
                this.RaisePropertyChanged(KSPropertyChangedArgs.Item);
                this.RaisePropertyChanged(KSPropertyChangedArgs.AssignmentEntry);
                OnNotifyPropertyChanged("AssignmentEntry");
            }
        }

        /// <summary>
        /// 根据名字查找子对象
        /// </summary>
        /// <param name="pdoEntryName"></param>
        /// <returns></returns>
        public KSPdoAssignmentEntry this[string pdoEntryName]
        {
            get
            {
                // A null collection gives null, the same result as a name that is not found, so
                // callers cannot tell the two apart.
                if (AssignmentEntry == null) return null;

                // Scans in order and returns the first match, so with duplicate names the earlier
                // entry wins; the comparison ignores case under the current culture, so
                // "StatusWord" matches "statusword", and a null key matches an entry whose Name is
                // null.
                foreach (KSPdoAssignmentEntry obj in AssignmentEntry)
                {
                    // 如果发现了就返回
                    if (string.Compare(obj.Name, pdoEntryName, StringComparison.CurrentCultureIgnoreCase) == 0) return obj;
                }

                // 没发现返回空
                return null;
            }
        }
    }
}
