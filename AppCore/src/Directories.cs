using System;
using System.Reflection;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Provides various methods for computing file paths
    /// </summary>
    public static class Directories
    {
        public static string GetKingstarCommonApplicationDataFolder()
        {
            // The shared per-machine data folder with RennoLix\KINGSTAR appended, for example
            // C:\ProgramData\RennoLix\KINGSTAR.
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RennoLix", "KINGSTAR");
        }

        /// <summary>
        /// This is the folder of the assembly that holds this code, which need not be the started
        /// executable.
        /// </summary>
        public static string GetCurrentAssemblyFolder()
        {
            var dirName = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return dirName;
        }

        public static string GetPath(string filePathRelativeToProjectRoot)
        {
            // Joined with a forward slash and not normalized.
            return GetCurrentAssemblyFolder() + "/" + filePathRelativeToProjectRoot;
        }
    }
}
