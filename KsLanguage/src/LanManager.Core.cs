using System.IO;
using System.Reflection;
using System.Text;

namespace KsLanguage
{
    public static partial class LanManager
    {
        /// <summary>
        /// The languages a string table can be chosen for. The member names are the ones stored in
        /// the registry and in the settings files, and en_us is the default member.
        /// </summary>
        public enum SupportedLanguages
        {
            en_us,
            zh_tw,
            zh_cn,
        }

        private static readonly object _initLock = new object();

        /// <summary>
        /// The name of the language used when none has been chosen yet.
        /// </summary>
        public static string GetDefaultLanguage()
        {
            return default(SupportedLanguages).ToString();
        }

        /// <summary>
        /// Assigns each LAN field named in the language's string table (Strings/&lt;language&gt;.txt,
        /// one NAME=text line each). A language without a table gets English.
        /// </summary>
        private static void InitializeCore(SupportedLanguages language)
        {
            var assembly = typeof(LanManager).Assembly;
            var stream = assembly.GetManifestResourceStream("KsLanguage.Strings." + language + ".txt")
                         ?? assembly.GetManifestResourceStream("KsLanguage.Strings." + SupportedLanguages.en_us + ".txt");
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int separator = line.IndexOf('=');
                    if (separator <= 0 || line[0] == '#')
                        continue;
                    var field = typeof(LAN).GetField(line.Substring(0, separator), BindingFlags.Public | BindingFlags.Static);
                    field?.SetValue(null, line.Substring(separator + 1));
                }
            }
        }
    }
}
