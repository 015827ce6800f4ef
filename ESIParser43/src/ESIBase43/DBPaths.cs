/*
 * Builds the paths of the device database: a type-specific folder under a root, the esidb file and
 * aux data folder inside it, and the aux index and data files inside that folder. Overloads take
 * either a ready database folder or a type plus root; the latter go through GetDBDirPath. The
 * default root is a folder under the KINGSTAR bin directory, or else the desktop.
 */
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.IO;

namespace ESIBase43
{
    public static class DBPaths
    {
        public static string GetAuxIndexFilePath(string dbDirPath)
        {
            return Path.Combine(dbDirPath, DBConstants.AUX_DATA_DIR, DBConstants.AUX_INDEX_FILE);
        }

        public static string GetAuxDataDirPath(string dbDirPath)
        {
            return Path.Combine(dbDirPath, DBConstants.AUX_DATA_DIR);
        }

        public static string GetAuxDataFilePath(string dbDirPath, string auxDataFileName)
        {
            return Path.Combine(dbDirPath, DBConstants.AUX_DATA_DIR, auxDataFileName);
        }
        public static string GetESIDBFilePath(DBType type, string esidbDir)
        {
            return Path.Combine(DBPaths.GetDBDirPath(type, esidbDir), DBConstants.ESIDB_FILE);
        }

        public static string GetAuxIndexFilePath(DBType type, string esidbDir)
        {
            return Path.Combine(DBPaths.GetAuxDataDirPath(type, esidbDir), DBConstants.AUX_INDEX_FILE);
        }

        public static string GetAuxDataDirPath(DBType type, string esidbDir)
        {
            return Path.Combine(DBPaths.GetDBDirPath(type, esidbDir), DBConstants.AUX_DATA_DIR);
        }

        /// <summary>
        /// Always ends with a backslash. Signed vendor devices and user devices are kept in
        /// separate subfolders.
        /// </summary>
        public static string GetDBDirPath(DBType type, string esidbDir)
        {
            // Any type other than IZDevices maps to the user-devices folder.
            string dbDirName = type == DBType.IZDevices ? DBConstants.DB_DIR_IZ_DEVICES : DBConstants.DB_DIR_USER_DEVICES;
            // Built by concatenation, not Path.Combine, so the trailing backslash is kept; root
            // "C:\db" gives "C:\db\<dir>\".
            return esidbDir + "\\" + dbDirName + "\\";
        }

        /// <summary>
        /// Expression-bodied, so the folder lookup and existence check run again on every read.
        /// </summary>
        public static string DefaultESIDBDir => GetDirInKingstarBin(DBConstants.DB_ROOT_DIR);
        
        /// <summary>
        /// Falls back to the desktop when the KINGSTAR directory cannot be read or the folder does
        /// not exist, so a path is always returned.
        /// </summary>
        private static string GetDirInKingstarBin(string innerFolderName = null)
        {
            string fallback = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            try
            {
                // Any exception from looking up the directory or combining the path is caught
                // below and falls back to the desktop.
                string kstarBinDir = Path.Combine(EnvironmentVariablesGetter.GetKINGSTARDir(), "bin");
                string fullPath = innerFolderName == null ? kstarBinDir : Path.Combine(kstarBinDir, innerFolderName);
                // Directory.Exists returns false instead of throwing, so a missing folder also
                // gives the desktop.
                return Directory.Exists(fullPath) ? fullPath : fallback;
            }
            catch (Exception)
            {
                return fallback;
            }
        }
    }
}
