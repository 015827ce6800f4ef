/*
 * Holds a log filter made of two 32-bit bitmaps, for message types and sources, and five 64-bit
 * words. Each word packs up to four 16-bit indexes for slaves, modules, axes, groups or cams. The
 * getters unpack a word into an "all selected" flag plus the valid indexes, and the setters pack
 * the reverse way and raise PropertyChanged. When built from a LogSelectionData, every
 * PropertyChanged writes all seven values back into that object, keeping it in step with changes
 * made here. The parameterless constructor leaves Data null and does no write-back.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogSelection : PropertyChangedBase, ILogSelectionManager
    {
        public const ulong ALL_INDEXES = 0xFFFFFFFFFFFFFFFF;
        public const uint FULL_MAP = 0xFFFFFFFF;
        public const uint EMPTY_MAP = 0;
        /// <summary>
        /// A DISABLE_FILTER value in the first slot means no index filtering; EMPTY_INDEX pads
        /// slots that hold no index.
        /// </summary>
        const short DISABLE_FILTER = -1;
        const short EMPTY_INDEX = -2;
        public const int INDEX_COUNT = 4;
        /// <summary>
        /// On reading, any slot below MIN_INDEX is dropped, which covers both markers.
        /// </summary>
        const int MIN_INDEX = 0;    //0 is a valid index, so use -1 as an invalid index.
        /// <summary>
        /// Four two-byte slots fill exactly the eight bytes of a ulong.
        /// </summary>
        const int INDEX_BYTE_LENGTH = 2;

        uint _messageTypeMap;
        uint _sourceMap;
        ulong _slaveIndexes;
        ulong _moduleIndexes;
        ulong _axisIndexes;
        ulong _groupIndexes;
        ulong _camIndexes;

        public LogSelection()
        { }

        /// <summary>
        /// The index fields are set directly because their properties have no setters. The
        /// write-back handler is attached only after loading, so construction does not write back
        /// into Data.
        /// </summary>
        public LogSelection(LogSelectionData logSelectionData)
        {
            Data = logSelectionData;
            MessageTypeMap = Data.MessageTypeMap;
            SourceMap = Data.SourceMap;
            _axisIndexes = Data.AxisIndexes;
            _camIndexes = Data.CamIndexes;
            _groupIndexes = Data.GroupIndexes;
            _moduleIndexes = Data.ModuleIndexes;
            _slaveIndexes = Data.SlaveIndexes;

            // Every change copies all seven values, not just the one named in the event.
            PropertyChanged += (s, e) =>
            {
                Data.MessageTypeMap = MessageTypeMap;
                Data.SourceMap = SourceMap;
                Data.AxisIndexes = _axisIndexes;
                Data.CamIndexes = _camIndexes;
                Data.GroupIndexes = _groupIndexes;
                Data.ModuleIndexes = _moduleIndexes;
                Data.SlaveIndexes = _slaveIndexes;
            };
        }

        public LogSelectionData Data { get; }

        public uint MessageTypeMap
        {
            get { return _messageTypeMap; }
            set
            {
                if (_messageTypeMap == value)
                    return;
                _messageTypeMap = value;
                RaisePropertyChanged(nameof(MessageTypeMap));
            }
        }

        public uint SourceMap
        {
            get { return _sourceMap; }
            set
            {
                if (_sourceMap == value)
                    return;
                _sourceMap = value;
                RaisePropertyChanged(nameof(SourceMap));
            }
        }

        public ulong SlaveIndexes
        {
            get { return _slaveIndexes; }
        }

        public ulong ModuleIndexes
        {
            get { return _moduleIndexes; }
        }

        public ulong AxisIndexes
        {
            get { return _axisIndexes; }
        }

        public ulong GroupIndexes
        {
            get { return _groupIndexes; }
        }

        public ulong CamIndexes
        {
            get { return _camIndexes; }
        }

        public bool IsInTypeMap(DbgMsgType type)
        {
            // True when any bit of the type's bitmap is also set in the map.
            return (MessageTypeMap & type.GetBitMap()) != 0;
        }

        public void SetTypeMap(IEnumerable<DbgMsgType> types)
        {
            // An empty sequence gives 0, which matches no type; the whole map is replaced in one
            // setter call.
            uint v = 0;
            foreach (var t in types)
                v |= t.GetBitMap();
            MessageTypeMap = v;
        }

        public bool IsInSourceMap(KsLogSource source)
        {
            return (SourceMap & source.GetBitMap()) != 0;
        }
        public void SetSourceMap(IEnumerable<KsLogSource> sources)
        {
            uint v = 0;
            foreach (var s in sources)
                v |= s.GetBitMap();
            SourceMap = v;
        }

        public (bool allSelected, List<short> indexes) GetSlaveIndexes()
        {
            var indexes = GetIndexes(SlaveIndexes);
            return indexes;
        }

        public (bool allSelected, List<short> indexes) GetModuleIndexes()
        {
            var indexes = GetIndexes(ModuleIndexes);
            return indexes;
        }

        public (bool allSelected, List<short> indexes) GetAxisIndexes()
        {
            var indexes = GetIndexes(AxisIndexes);
            return indexes;
        }

        public (bool allSelected, List<short> indexes) GetGroupIndexes()
        {
            var indexes = GetIndexes(GroupIndexes);
            return indexes;
        }

        public (bool allSelected, List<short> indexes) GetCamIndexes()
        {
            var indexes = GetIndexes(CamIndexes);
            return indexes;
        }

        /// <summary>
        /// Slot k is read from bytes 2k and 2k+1 in machine byte order. Example: packed slots 3, 7,
        /// -2, -2 return (false, [3, 7]), and a first slot of -1 returns (true, []). A word of 0
        /// reads as four zero slots, giving (false, [0, 0, 0, 0]).
        /// </summary>
        static (bool unlimited, List<short> indexes) GetIndexes(ulong indexes)
        {

            var bytes = BitConverter.GetBytes(indexes);
            var i0 = BitConverter.ToInt16(bytes, 0 * INDEX_BYTE_LENGTH);
            var i1 = BitConverter.ToInt16(bytes, 1 * INDEX_BYTE_LENGTH);
            var i2 = BitConverter.ToInt16(bytes, 2 * INDEX_BYTE_LENGTH);
            var i3 = BitConverter.ToInt16(bytes, 3 * INDEX_BYTE_LENGTH);
            if (i0 == DISABLE_FILTER)
                return (true, new List<short>());
            // Duplicates and zeros are kept; only negative slots are removed.
            var validIndexes = new List<short>() { i0, i1, i2, i3 }.Where(d => d >= MIN_INDEX);   //Get valid indexes.
            return (false, validIndexes.ToList());
        }

        public void SetSlaveIndexes(bool allIndexes, List<short> indexes)
        {
            SetIndexes(ref _slaveIndexes, allIndexes, indexes, nameof(SlaveIndexes));
        }

        public void SetModuleIndexes(bool allIndexes, List<short> indexes)
        {
            SetIndexes(ref _moduleIndexes, allIndexes, indexes, nameof(ModuleIndexes));
        }

        public void SetAxisIndexes(bool allIndexes, List<short> indexes)
        {
            SetIndexes(ref _axisIndexes, allIndexes, indexes, nameof(AxisIndexes));
        }

        public void SetGroupIndexes(bool allIndexes, List<short> indexes)
        {
            SetIndexes(ref _groupIndexes, allIndexes, indexes, nameof(GroupIndexes));
        }

        public void SetCamIndexes(bool allIndexes, List<short> indexes)
        {
            SetIndexes(ref _camIndexes, allIndexes, indexes, nameof(CamIndexes));
        }

        /// <summary>
        /// Unlike the map setters, this raises PropertyChanged even when the packed value is
        /// unchanged.
        /// </summary>
        void SetIndexes(ref ulong target, bool allIndexes, List<short> indexes, string propertyName)
        {
            if (allIndexes)
            {
                // On a little-endian machine, -1 followed by three -2 slots packs to
                // 0xFFFEFFFEFFFEFFFF; only the first slot decides "all selected" on reading.
                var allBytes = BitConverter.GetBytes(DISABLE_FILTER).ToList();
                for (int i = 0; i < (INDEX_COUNT - 1); i++)
                    allBytes.AddRange(BitConverter.GetBytes(EMPTY_INDEX));
                target = BitConverter.ToUInt64(allBytes.ToArray(), 0);
                RaisePropertyChanged(propertyName);
                return;
            }

            // Four indexes fill all slots. An empty list packs as four EMPTY_INDEX slots, which
            // reads back as filtering on with nothing selected.
            if (indexes.Count > INDEX_COUNT)
                throw new ArgumentException($"Index count should be equal or less than {INDEX_COUNT}");
            var l = new List<byte>();
            // Indexes are stored in list order without range checks. A negative index is dropped
            // on reading, and a -1 given first reads back as all selected.
            foreach (var i in indexes)
                l.AddRange(BitConverter.GetBytes(i));
            for (int i = 0; i < (INDEX_COUNT - indexes.Count); i++)
                l.AddRange(BitConverter.GetBytes(EMPTY_INDEX));
            target = BitConverter.ToUInt64(l.ToArray(), 0);
            RaisePropertyChanged(propertyName);
            return;
            
        }

        public IEnumerable<DbgMsgType> GetTypes()
        {
            // Every enum value is checked against the current map each time the sequence is
            // enumerated, so later map changes show up on re-enumeration.
            foreach (DbgMsgType e in Enum.GetValues(typeof(DbgMsgType)))
                if (IsInTypeMap(e))
                    yield return e;
        }
        public IEnumerable<KsLogSource> GetSources()
        {
            foreach (KsLogSource e in Enum.GetValues(typeof(KsLogSource)))
                if (IsInSourceMap(e))
                    yield return e;
        }

        public bool IsEqualTo(ILogSelectionInfo logSelection)
        {
            // Index words are compared as packed values, so the same indexes given in a different
            // order compare unequal.
            return this.MessageTypeMap == logSelection.MessageTypeMap &&
                this.SourceMap == logSelection.SourceMap &&
                this.AxisIndexes == logSelection.AxisIndexes &&
                this.CamIndexes == logSelection.CamIndexes &&
                this.GroupIndexes == logSelection.GroupIndexes &&
                this.ModuleIndexes == logSelection.ModuleIndexes &&
                this.SlaveIndexes == logSelection.SlaveIndexes;
        }

        /// <summary>
        /// Index fields are assigned directly and then announced through PropertyChanged, so Data
        /// is resynced once every value has been copied.
        /// </summary>
        public void CopyDataFrom(ILogSelectionInfo logSelection)
        {
            // The map setters may raise PropertyChanged here while the index fields still hold old
            // values. The five raises below are sent whether or not anything changed.
            this.MessageTypeMap = logSelection.MessageTypeMap;
            this.SourceMap = logSelection.SourceMap;
            this._axisIndexes = logSelection.AxisIndexes;
            this._camIndexes = logSelection.CamIndexes;
            this._groupIndexes = logSelection.GroupIndexes;
            this._moduleIndexes = logSelection.ModuleIndexes;
            this._slaveIndexes = logSelection.SlaveIndexes;
            RaisePropertyChanged(nameof(AxisIndexes));
            RaisePropertyChanged(nameof(CamIndexes));
            RaisePropertyChanged(nameof(GroupIndexes));
            RaisePropertyChanged(nameof(ModuleIndexes));
            RaisePropertyChanged(nameof(SlaveIndexes));
        }
    }
}
