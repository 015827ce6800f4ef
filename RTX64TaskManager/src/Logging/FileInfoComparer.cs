/*
 * Supplies an IComparer<FileInfo> that a sort can use to order files by name, one of three
 * timestamps, or size, either ascending or descending. The key and the direction are fixed at
 * construction and read by Compare on every call. Nulls are settled before the key is looked at.
 * After that, each key's comparison keeps or swaps its two operands to set the direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Logging
{
    /// <summary>
    /// Orders FileInfo objects by one chosen key. A null sorts before any file.
    /// </summary>
    class FileInfoComparer : IComparer<FileInfo>
    {
        readonly CompareBy _compareBy;
        readonly SortOrder _sortOrder;

        public enum CompareBy
        {
            Name,
            LastWriteTime,
            CreationTime,
            LastAccessTime,
            FileSize
        }

        public enum SortOrder
        {
            Ascending,
            Descending
        }

        /// <summary>
        /// Both enums default to their first member, so this compares names case-insensitively in
        /// ascending order.
        /// </summary>
        public FileInfoComparer()
        {

        }

        /// <summary>
        /// The direction defaults to ascending, so new FileInfoComparer(CompareBy.FileSize) puts
        /// the smallest file first.
        /// </summary>
        public FileInfoComparer(CompareBy compareBy, SortOrder sortOrder = SortOrder.Ascending)
        {
            _compareBy = compareBy;
            _sortOrder = sortOrder;
        }

        public int Compare(FileInfo file1, FileInfo file2)
        {
            // These null checks run before the sort direction is applied, so nulls come first even
            // in descending order.
            if ((file1 == null) && (file2 == null))
            {
                return 0;
            }
            if ((file1 != null) && (file2 == null))
            {
                return 1;
            }
            if (file1 == null)
            {
                return -1;
            }

            // Descending order swaps the operands rather than negating the result. For sizes 10
            // and 20, ascending gives 10.CompareTo(20) < 0 and descending gives 20.CompareTo(10) >
            // 0.
            int result;
            switch (_compareBy)
            {
                case CompareBy.LastWriteTime:
                    result = _sortOrder == SortOrder.Ascending
                        ? DateTime.Compare(file1.LastWriteTime, file2.LastWriteTime)
                        : DateTime.Compare(file2.LastWriteTime, file1.LastWriteTime);
                    break;
                case CompareBy.CreationTime:
                    result = _sortOrder == SortOrder.Ascending
                        ? DateTime.Compare(file1.CreationTime, file2.CreationTime)
                        : DateTime.Compare(file2.CreationTime, file1.CreationTime);
                    break;
                case CompareBy.LastAccessTime:
                    result = _sortOrder == SortOrder.Ascending
                        ? DateTime.Compare(file1.LastAccessTime, file2.LastAccessTime)
                        : DateTime.Compare(file2.LastAccessTime, file1.LastAccessTime);
                    break;
                case CompareBy.FileSize:
                    // Sizes are compared directly as long values.
                    result = _sortOrder == SortOrder.Ascending ? file1.Length.CompareTo(file2.Length) : file2.Length.CompareTo(file1.Length);
                    break;
                // Name has no case of its own and is handled here, as would be any value outside
                // the enum.
                default:
                    // CaseInsensitiveComparer compares using the current culture.
                    result = _sortOrder == SortOrder.Ascending ? new CaseInsensitiveComparer().Compare(file1.Name, file2.Name) : new CaseInsensitiveComparer().Compare(file2.Name, file1.Name);
                    break;
            }

            return result;
        }
    }
}
