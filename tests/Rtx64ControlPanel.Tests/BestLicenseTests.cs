/*
 * Checks BestLicense.PickBestLicense, which returns the index of the chosen licence in the array,
 * or -1 when none matches the feature and major version. Lic fills an RT_LICENSE_INFO with
 * defaults (options "p=1;m=1", issued 1 January 2024, feature RTX64, major 4), so each test varies
 * only what it checks.
 */
using Rtx64ControlPanel;
using Xunit;
using static RennoLix.RTX64.Config.Product;

namespace Rtx64ControlPanel.Tests
{
    // BestLicense.PickBestLicense: the HomePage's choice of the licence to show for a feature.
    public class BestLicenseTests
    {
        static RT_LICENSE_INFO Lic(RT_FEATURE_LICENSE_STATUS status, string options = "p=1;m=1", uint year = 2024, string feature = "RTX64", uint major = 4)
        {
            return new RT_LICENSE_INFO
            {
                featureName = feature,
                majorVersion = major,
                status = status,
                options = new RT_LICENSE_OPTIONS { Raw = options },
                issueDate = new RT_LICENSE_ISSUE_DATE { issueDateYear = year, issueDateMonth = 1, issueDateDay = 1 }
            };
        }

        /// <summary>
        /// In each row the second status outranks the first. Swapping the order moves the result
        /// from index 1 to 0, so rank decides, not position. The lowercase "rtx64" still matches
        /// RTX64, so the feature name is compared without regard to case.
        /// </summary>
        [Theory]
        [InlineData(RT_FEATURE_LICENSE_STATUS.RT_FEATURE_NOT_PRESENT, RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID)]
        [InlineData(RT_FEATURE_LICENSE_STATUS.RT_FEATURE_EXPIRED, RT_FEATURE_LICENSE_STATUS.RT_FEATURE_NO_LICENSE)]
        [InlineData(RT_FEATURE_LICENSE_STATUS.RT_FEATURE_INVALID, RT_FEATURE_LICENSE_STATUS.RT_FEATURE_EXPIRED)]
        public void HigherRankWins(RT_FEATURE_LICENSE_STATUS worse, RT_FEATURE_LICENSE_STATUS better)
        {
            Assert.Equal(1, BestLicense.PickBestLicense("rtx64", new[] { Lic(worse), Lic(better) }, 4));
            Assert.Equal(0, BestLicense.PickBestLicense("rtx64", new[] { Lic(better), Lic(worse) }, 4));
        }

        [Fact]
        public void AmongValidNonOemThenNewerIssueDateWins()
        {
            // All three licences are valid. The OEM one loses despite its newer 2025 date, and
            // among the others 2023 beats 2020, giving index 2.
            var oemNewer = Lic(RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID, "p=1;OEM=1", 2025);
            var retailOlder = Lic(RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID, "p=1", 2020);
            var retailNewer = Lic(RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID, "p=1", 2023);
            Assert.Equal(1, BestLicense.PickBestLicense("RTX64", new[] { oemNewer, retailOlder }, 4));
            Assert.Equal(2, BestLicense.PickBestLicense("RTX64", new[] { oemNewer, retailOlder, retailNewer }, 4));
        }

        [Fact]
        public void OtherFeatureOrMajorVersionIsNotPicked()
        {
            // Index 0 has another feature and index 1 major version 3. Asking for 4 finds none,
            // asking for 3 finds index 1, and an empty feature name finds none.
            var licenses = new[] { Lic(RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID, feature: "TCP64"), Lic(RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID, major: 3) };
            Assert.Equal(-1, BestLicense.PickBestLicense("RTX64", licenses, 4));
            Assert.Equal(1, BestLicense.PickBestLicense("RTX64", licenses, 3));
            Assert.Equal(-1, BestLicense.PickBestLicense("", licenses, 4));
        }
    }
}
