/*
 * Checks the activation utility's helpers. ActivationStringParser turns whitespace-separated keys
 * into one hyphen-joined string and splits that string back into the keys, and it refuses a
 * malformed key by throwing Exception with its ErrorString. SanitizedDate and ToMonthNumber
 * normalise licence dates. Error.TranslateRlmError turns the licensing tool's messages into text
 * for the user. Every test builds its own input, so no state is shared.
 */
using System;
using WPFActivationUtilityGUI;
using Xunit;

namespace RTX64ActivationGUI.Tests
{
    public class ActivationTests
    {
        private const string KeyRefused = "The Activation and Configuration utility was unable to validate the activation key provided.";

        [Fact]
        public void ParserJoinsGoodKeysForTheTool()
        {
            const string joined = "A_1-123-4567-8901-2345-6789-B2-001-0000-1111-2222-3333";
            // Leading, trailing and tab whitespace is dropped, and the two keys are joined by one
            // hyphen. The key prefixes A_1 and B2 show that an underscore is accepted and that a
            // prefix need not have three characters.
            Assert.Equal(joined, new ActivationStringParser("  A_1-123-4567-8901-2345-6789 \t B2-001-0000-1111-2222-3333 ").ToString());
            // The joined form is read back as the same two keys.
            Assert.Equal(new[] { "A_1-123-4567-8901-2345-6789", "B2-001-0000-1111-2222-3333" }, new ActivationStringParser(joined).GetKeys());
        }

        /// <summary>
        /// Each case breaks one rule: an empty key, a prefix with no groups, a trailing hyphen, a
        /// '!' in the prefix, a digit group that is too short, a letter in a digit group, or too
        /// few groups.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("ABC")]
        [InlineData("ABC-")]
        [InlineData("AB!-123-4567-8901-2345-6789")]
        [InlineData("ABC-12-4567-8901-2345-6789")]
        [InlineData("ABC-123-456-8901-2345-6789")]
        [InlineData("ABC-123-45a7-8901-2345-6789")]
        [InlineData("ABC-123-4567-8901-2345")]
        [InlineData("ABC-123-4567-8901-2345-6789-")]
        public void ParserRejectsMalformedKeys(string key)
        {
            // Calling ToString forces the parse. xUnit's Assert.Throws wants exactly
            // System.Exception, not a subclass.
            var ex = Assert.Throws<Exception>(() => new ActivationStringParser(key).ToString());
            Assert.Equal(ActivationStringParser.ErrorString, ex.Message);
        }

        /// <summary>
        /// The dates of a -extendedvalidate line: a licence whose expiration is not "none" is
        /// shown as "(Eval)", or "(Expired)" when the tool says expired:true.
        /// </summary>
        [Theory]
        [InlineData("17-jun-2030", "17-Jun-2030")]
        [InlineData("none", "None")]
        [InlineData("17-jun", "none")]
        [InlineData("", "none")]
        public void LicenceDatesAreSanitized(string date, string expected)
        {
            // A full date gets a capitalised month ("jun" becomes "Jun"), and "none" becomes
            // "None". A date with no year, or an empty one, becomes lowercase "none".
            Assert.Equal(expected, date.SanitizedDate());
        }

        [Fact]
        public void MonthNamesGiveMonthNumbers()
        {
            Assert.Equal(6, "Jun".ToMonthNumber());
            Assert.Equal(12, " dec ".ToMonthNumber());
            // Whitespace and case are ignored (" dec " gives 12), but only the three-letter form
            // counts: "June" gives -1.
            Assert.Equal(-1, "June".ToMonthNumber());
        }

        [Theory]
        [InlineData("activation key not found", KeyRefused)]
        [InlineData("first line\r\nactivation key not found", KeyRefused)]
        [InlineData("Warning: low count", "\r\n low count")]
        [InlineData("Host unreachable", "Host unreachable")]
        public void TranslateRlmErrorGivesUsersMessage(string rlmError, string expectedStart)
        {
            // Only the start of the text is checked. "activation key not found" is still
            // recognised on a later line, a "Warning:" prefix becomes a line break and a space,
            // and an unknown message is passed through unchanged.
            Assert.StartsWith(expectedStart, Error.TranslateRlmError(rlmError));
        }
    }
}
