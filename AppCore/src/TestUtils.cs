/*
 * Resolves file paths against the folder of the executing assembly, and switches on unit-testing
 * mode with the language manager set to en_us.
 */
using KsLanguage;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class TestUtils
    {
        public static string GetPath(string filePathRelativeToProjectRoot)
        {
            // Joins with a forward slash, so folder C:\bin plus data/a.txt gives
            // C:\bin/data/a.txt.
            return GetCurrentAssemblyFolder() + "/" + filePathRelativeToProjectRoot;
        }

        public static string GetCurrentAssemblyFolder()
        {
            return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }
        public static void AssemblyInitialize()
        {
            KDebugger.IsUnitTesting = true;
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
        }
        public static void AssemblyCleanup()
        {
        }
    }
}
