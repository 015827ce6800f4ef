using Microsoft.Win32;
using RennoLix.KINGSTAR.AppCore;
using Xunit;
using SupportedLanguages = KsLanguage.LanManager.SupportedLanguages;

namespace AppCore.Tests
{
    [Collection("machine")]
    public class RegistryHelperTests
    {
        public RegistryHelperTests(Machine machine)
        {
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KingStar").Dispose();
        }

        [Fact]
        public void AffinityIsWrittenAndReadAndAMissingOrNonNumericOneReadsAsZero()
        {
            RegistryHelper.CreateRuntime(1, 3);
            Assert.Equal(3, RegistryHelper.GetAffinity(1));
            RegistryHelper.SetAffinity(1, 5);
            Assert.Equal(5, RegistryHelper.GetAffinity(1));
            Assert.Equal(0, RegistryHelper.GetAffinity(9));

            using (var key = RegistryHelper.GetRuntimeKey(1, true))
                key.SetValue("CoreAffinity", "two");
            Assert.Equal(0, RegistryHelper.GetAffinity(1));
            RegistryHelper.DeleteRuntime(1);
        }

        [Fact]
        public void LanguageIsWrittenAndReadAndAnUnknownOneFallsBackToTheDefault()
        {
            RegistryHelper.SetLanguage(SupportedLanguages.zh_tw);
            Assert.Equal(SupportedLanguages.zh_tw, RegistryHelper.GetLanguage());

            using (var key = RegistryHelper.GetKingstarKey(true))
                key.SetValue("Language", "klingon");
            Assert.Null(RegistryHelper.GetLanguage());
            Assert.Equal(SupportedLanguages.en_us, RegistryHelper.GetLanguageOrDefault());
        }
    }
}
