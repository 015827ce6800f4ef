using RennoLix.KINGSTAR.AnalysisConsole;
using Xunit;

namespace ksm64analysis.Tests
{
    /// <summary>
    /// The console's start as App does it before the window: the language, then the registrations. The services
    /// are the container's single instances, so the tests that use them run one at a time.
    /// </summary>
    public class Console
    {
        public Console()
        {
            KsLanguage.LanManager.Initialize();
            Locator.Register();
        }
    }

    [CollectionDefinition("console")]
    public class ConsoleCollection : ICollectionFixture<Console>
    {
    }
}
