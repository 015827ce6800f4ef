/*
 * Checks that LanManager fills LAN's strings: the default language, parsed back from its name,
 * gives English text, and zh_tw still gives the English text for LAN.ZH_TW.
 */
using System;
using KsLanguage;
using Xunit;

namespace KsLanguage.Tests
{
    public class LanManagerTests
    {
        [Fact]
        public void InitializeWithTheDefaultLanguageGivesEnglishText()
        {
            // The way the Scope starts: the default language's name parsed back into the enum.
            LanManager.Initialize((LanManager.SupportedLanguages)Enum.Parse(typeof(LanManager.SupportedLanguages), LanManager.GetDefaultLanguage()));

            Assert.Equal("KINGSTAR Scope", LAN.KINGSTAR_SCOPE);
            // The message has two placeholders, filled here with 1 and 5.
            Assert.Equal("The value must be between 1 and 5.", string.Format(LAN.VALUE_BETWEEN_MSG, 1, 5));
        }

        [Fact]
        public void LanguageWithoutTableFallsBackToEnglish()
        {
            LanManager.Initialize(LanManager.SupportedLanguages.zh_tw);

            Assert.Equal("Traditional Chinese", LAN.ZH_TW);
        }
    }
}
