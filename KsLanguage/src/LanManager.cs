using System.Threading;
using System.Windows;

namespace KsLanguage
{
    public static partial class LanManager
    {
        /// <summary>
        /// Thread-safe initialization of the necessary objects for KsLanguage
        /// </summary>
        /// <param name="language">The language you want to initialize the library with.</param>
        public static void Initialize(SupportedLanguages language = SupportedLanguages.en_us)
        {
            // Concurrent callers wait here, so InitializeCore never runs on two threads at once.
            lock (_initLock)
            {
                // Repeated calls still run this, one after another.
                InitializeCore(language);
            }
        }
    }
}
