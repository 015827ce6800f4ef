/*
 * Checks the text given for a KsError: the English text with the enum name appended, and for a
 * value that has no entry, the unknown-code text.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using Xunit;

namespace AppCore.Tests
{
    [Collection("machine")]
    public class TranslationHelperTests
    {
        /// <summary>
        /// The fixture is taken only so that its constructor sets English as the language before
        /// these tests run.
        /// </summary>
        public TranslationHelperTests(Machine machine)
        {
        }

        [Fact]
        public void AnErrorReadsAsItsLanguageTextAndAnUnmappedOneAsTheExceptionText()
        {
            Assert.Equal("The OPC UA connection is closed (KsError.errOpcDisconnected)", KsError.errOpcDisconnected.ToTranslationWithOriginalValue());
            // 123456 is 0x1E240, shown padded to eight hex digits.
            Assert.Equal("Unknown Error code: 0001E240", ((KsError)123456).ToTranslation());
        }
    }
}
