/*
 * Returns the folder of the file the assembly containing this code was loaded from.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System.IO;
    using System.Reflection;

    public static class AssemblyHelper
    {
        public static string GetCurrentAssemblyFolder()
        {
            return (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        }
    }
}
