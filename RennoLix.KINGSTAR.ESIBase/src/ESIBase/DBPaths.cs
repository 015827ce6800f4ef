/*
 * Builds the file and folder paths of the ESI database layout. The root folder is resolved at
 * every access: it is "bin\ESI Database" under the KINGSTAR directory from the environment when
 * that folder exists, and the desktop otherwise. Under a root, each DBType gets a subfolder. A
 * database folder holds Database.esidb, AutoConfig.dat and an AuxiliaryData folder with
 * _index.json and the numbered aux files. Most methods only join strings, and none creates or
 * checks files, except the existence check in the root lookup.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.IO;
using System.Xml.Serialization;

namespace ESIBase
{
    public static class DBPaths
    {
        private const string DB_DIR_IZ_DEVICES = "RennoLixDevices";
        private const string DB_DIR_USER_DEVICES = "UserDevices";
        private const string DB_ROOT_DIR = "ESI Database";

        private const string AUTO_CONFIG_DAT = "AutoConfig.dat";  //FENBEVEL 3.X 이하 버전에서 사용되었던 하위 호환용 파일명.

#region For ESI and Aux Data
        private const string AUX_INDEX_FILE = "_index.json";
        private const string AUX_DATA_DIR = "AuxiliaryData"; 

        // ex) ~\_Default\AuxiliaryData\_index.json
        public static string GetAuxIndexFilePath(string dbDirPath)
        {
            return Path.Combine(dbDirPath, AUX_DATA_DIR, AUX_INDEX_FILE);
        }  

        // ex) ~\_Default\AuxiliaryData\
        public static string GetAuxDataDir(string dbDirPath)
        {
            return Path.Combine(dbDirPath, AUX_DATA_DIR);
        }

        // ex) ~\_Default\AuxiliaryData\AUX_001.dat
        public static string GetAuxDataFilePath(string dbDirPath, string auxDataFileName)
        {
            return Path.Combine(dbDirPath, AUX_DATA_DIR, auxDataFileName);
        }

        public static string GetESIDBFilePath(DBType type, string esiDatabasesDir)
        {
            // GetDBDir ends with a backslash, and Path.Combine accepts that without doubling the
            // separator.
            return Path.Combine(GetDBDir(type, esiDatabasesDir), "Database.esidb");
        }

        public static string GetESIDBFilePath(string dbDirPath)
        {
            return Path.Combine(dbDirPath, "Database.esidb");
        }
#endregion

        public static string GetDatPath(string dbDirPath)
        {
            return Path.Combine(dbDirPath, AUTO_CONFIG_DAT);
        }

        public static string GetRuntimeESIDBFilePath(DBType type)
        {
            // For example, IZDevices gives "<root>\RennoLixDevices\Database.esidb".
            return GetESIDBFilePath(type, DEFAULT_ESI_DATABASES_DIR);
        }

        public static string GetDBDir(DBType type, string esiDatabasesDir)
        {
            // Joined by hand with backslashes, unlike the Path.Combine methods, and it keeps a
            // trailing separator.
            return esiDatabasesDir + @"\" + GetDBName(type) + @"\";
        }

        public static string GetDBDir(string esidbFilePath)
        {
            // Given a file path such as "...\UserDevices\Database.esidb", Parent yields the folder
            // that holds the file.
            return (new DirectoryInfo(esidbFilePath)).Parent.FullName;
        }

        public static string GetDBName(DBType type)
        {
            // Any DBType other than IZDevices maps to the user devices folder.
            return type == DBType.IZDevices ? DB_DIR_IZ_DEVICES : DB_DIR_USER_DEVICES;
        }

        public static string DEFAULT_ESI_DATABASES_DIR
        {
            // A property, not a cached value, so a change to the environment variable or the
            // folder shows up on the next read.
            get { return GetDirInFenbevelBin(DB_ROOT_DIR); }
        }

        private static string GetDirInFenbevelBin(string innerFolderName = null)
        {
            // The desktop is the fallback for every failure path below.
            var defaultDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            if (!EnvironmentVariablesGetter.IsKINGSTARDirEnvVarExists())
                return defaultDir;

            try
            {
                // Any exception from reading the directory or combining paths falls to the catch
                // and returns the desktop.
                var fenbeVelBinDirPath = Path.Combine(EnvironmentVariablesGetter.GetKINGSTARDir(), "bin");
                var foundDir = (innerFolderName == null) ? fenbeVelBinDirPath : Path.Combine(fenbeVelBinDirPath, innerFolderName);
                
                // A KINGSTAR directory whose bin lacks the requested subfolder also falls back to
                // the desktop.
                return Directory.Exists(foundDir) ? foundDir : defaultDir;
            }
            catch (Exception)
            {
                return defaultDir;
            }
        }
    }
}
