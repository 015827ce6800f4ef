using RennoLix.KINGSTAR.AppCore;
using Xunit;

namespace AppCore.Tests
{
    /// <summary>Hex text typed for a signed SDO or output value, read as the decimal that is written.</summary>
    public class HexDecConverterTests
    {
        [Fact]
        public void SignedHexShorterThanItsTypeIsPositiveAndFullWidthHexKeepsItsSign()
        {
            Assert.Equal("32768", HexDecConverter.HexToDecimal("8000", 4, true));
            Assert.Equal("-32768", HexDecConverter.HexToDecimal("FFFF8000", 4, true));
        }
    }
}
