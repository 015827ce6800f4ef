/*
 * Shared file names, counts and sizes for the ESI database and its aux files.
 */
using RennoLix.KINGSTAR.AppCore;

namespace ESIBase
{
    public static class DBConstants
    {
        public static readonly string ESIDB_FILE_FILTER = "ESI database (*." + ESIDB_FILE_EXT + ")|*." + ESIDB_FILE_EXT;
        public const string ESIDB_FILE_EXT = "esidb";
        public const string ESIDB_FILE = "Database." + ESIDB_FILE_EXT;

        /// <summary>
        /// {0:000} pads the index to three digits, so index 7 gives AUX_007 and the 100 files run
        /// from AUX_000 to AUX_099.
        /// </summary>
        public const string AUX_DATA_FILE_PATTERN = "AUX_{0:000}";
        public const int AUX_FILE_COUNT = 100;
        public const double AUX_FILE_MIN_EXPECTED_SIZE_IN_BYTES = 102400 * 2; // 200 KB
    }
}
