/*
 * Reads category names from a named real-time shared memory region split into 128-byte slots and
 * caches the non-empty ones as CategoryInfo values. A background loop started in the constructor
 * re-reads the slots every 5 seconds while continuous updating is on. It broadcasts
 * CategoryListChangedMessage through the MVVM Light messenger when the new list differs from the
 * cache. An ApplicationClosingMessage ends the loop. Slot reads share one buffer under a lock.
 */
using RennoLix.RTX64.RTAPI.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using System.Collections;
using KsLanguage;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class CategoryMemory : ICategoryMemory
    {
        private const int CATEGORY_COUNT = 64;
        /// <summary>
        /// Only the first half of the 64 slots is scanned; see AllPossibleCategoryIndexes.
        /// </summary>
        public const int CATEGORY_UPPER_LIMIT = CATEGORY_COUNT / 2 - 1;
        private const int CATEGORY_SIZE = 128;
        private const string SHARED_MEMORY_NAME = "KsCategoryBuffer";
        private const int CACHE_UPDATE_MS = 5000;

        public CategoryMemory()
        {
            // The region size is 64 × 128 = 8192 bytes.
            _categoryMemory = new RTSharedMemory(CATEGORY_COUNT * CATEGORY_SIZE, SHARED_MEMORY_NAME);
            // The cache is filled once, synchronously, so CategoriesCache is usable before polling
            // is turned on.
            _categoryInfosCache = GetCategories();
            Messenger.Default.Register<ApplicationClosingMessage>(this, (msg) =>
            {
                _appRunning = false;
            });

            // The loop wakes every 5 s even while updating is off, so it can take up to 5 s to
            // notice the closing message.
            Task.Run(async () =>
            {
                while (_appRunning)
                {
                    if (_updateContinuously)
                    {
                        var newCategories = GetCategories();
                        // Compares element by element using CategoryInfo equality on name and
                        // index, so a message goes out only on a real change, not on every poll.
                        var isCacheChanged = !newCategories.SequenceEqual(_categoryInfosCache);
                        _categoryInfosCache = newCategories;
                        //data update
                        if (isCacheChanged)
                        {
                            Messenger.Default.Send(new CategoryListChangedMessage());
                        }
                    }
                    await Task.Delay(CACHE_UPDATE_MS); //5 seconds update
                }

            });

        }

        public IEnumerable<CategoryInfo> CategoriesCache => _categoryInfosCache;

        private List<CategoryInfo> GetCategories()
        {
            // Slots with an empty name are skipped, so the cache holds only named categories in
            // ascending index order.
            return AllPossibleCategoryIndexes.Select(GetCategoryInfo).Where(d => d != null).ToList();
        }

        private CategoryInfo GetCategoryInfo(short index)
        {
            var name = GetCategoryName(index);
            if (string.IsNullOrEmpty(name)) return null;

            return new CategoryInfo(index, name);
        }


        public string GetCategoryName(short index)
        {
            // The poller and UI-thread callers both seek the shared stream and fill the one
            // buffer, so each Seek and Read pair must not interleave.
            lock (_readlock)
            {
                // Example: index 3 reads bytes 384 to 511.
                _categoryMemory.Seek(index * CATEGORY_SIZE, SeekOrigin.Begin);
                _categoryMemory.Read(_buffer, 0, CATEGORY_SIZE);

                // All 128 bytes are decoded with Constants.Encoding before the name is cut.
                string str = Constants.Encoding.GetString(_buffer);
                // The name ends at the first NUL; if the slot has no NUL, the whole slot is the
                // name.
                int end = str.IndexOf('\0');
                return end < 0 ? str : str.Substring(0, end);
            }
        }

        /// <summary>
        /// 开始持续不断的查询CategoryInfo
        /// </summary>
        public void UpdateCategoriesCacheContinuously()
        {
            _updateContinuously = true;
        }

        /// <summary>
        /// 停止持续不断的查询CategoryInfo (如果没有开始，则无效)
        /// </summary>
        public void StopUpdatingCategoriesCache()
        {
            _updateContinuously = false;
        }

        public static IEnumerable<short> AllPossibleCategoryIndexes => Enumerable.Range(0, CATEGORY_COUNT / 2).Select(d => (short)d);

        private readonly RTSharedMemory _categoryMemory;
        private bool _updateContinuously = false;
        private readonly byte[] _buffer = new byte[CATEGORY_SIZE];
        private readonly object _readlock = new object();
        private List<CategoryInfo> _categoryInfosCache = new List<CategoryInfo>();
        private bool _appRunning = true;
    }

    public class CategoryInfo : IEquatable<CategoryInfo>
    {
        public CategoryInfo(short index, string name)
        {
            Index = index;
            Name = name;
        }
        public short Index { get; }
        public string Name { get; }

        /// <summary>
        /// Appends the localized LAN.INDEX_COMMENT text, formatted with Index, after the name.
        /// </summary>
        public string FullName => $"{Name} {string.Format(LAN.INDEX_COMMENT, Index)}";

        public bool Equals(CategoryInfo other)
        {
            if (other is null) return false;
            return Name == other.Name && Index == other.Index;
        }

        public override bool Equals(object obj) => Equals(obj as CategoryInfo);
        /// <summary>
        /// The hash combines the same two fields that Equals compares.
        /// </summary>
        public override int GetHashCode() => (Name, Index).GetHashCode();
    }

    /// <summary>
    /// Carries no data; receivers re-read CategoriesCache.
    /// </summary>
    public class CategoryListChangedMessage
    {
    }
}
