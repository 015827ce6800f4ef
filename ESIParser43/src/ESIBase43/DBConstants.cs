/*
 * Names and values for the on-disk ESI database. They cover its folder and file names, the file
 * extension and open-dialog filter, the database version, and the naming, count and expected
 * minimum size of the auxiliary data files.
 */
namespace ESIBase43
{
    public static class DBConstants
    {
        public const string DB_DIR_IZ_DEVICES = "RennoLixDevices";
        public const string DB_DIR_USER_DEVICES = "UserDevices";
        public const string DB_ROOT_DIR = "ESI Database";
        public const string AUTO_CONFIG_DAT = "AutoConfig.dat";
        public const decimal DB_VERSION = 1;
        public const string ESIDB_FILE_EXT = "esidb";
        public const string ESIDB_FILE = "Database.esidb";
        public const string AUX_INDEX_FILE = "_index.json";
        public const string AUX_DATA_DIR = "AuxiliaryData";
        /// <summary>
        /// Composite format with a zero-padded three-digit number, so 7 gives AUX_007 and 42 gives
        /// AUX_042.
        /// </summary>
        public const string AUX_DATA_FILE_PATTERN = "AUX_{0:000}";
        public const int AUX_FILE_COUNT = 100;
        public static readonly string ESIDB_FILE_FILTER = "ESI database (*.esidb)|*.esidb";
        public const double AUX_FILE_MIN_EXPECTED_SIZE_IN_BYTES = 204800; // 200KB = 204,800 bytes
    }
}
