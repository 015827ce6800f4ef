using System;
using System.Globalization;

namespace Rtx64ControlPanel
{
    using static RennoLix.RTX64.Config.Product;

    // Priority of licenses is defined as:
    // - VALID is more valuable than everything else
    // - INVALID_DONGLE is more valuable than anything else that is not VALID
    // - EXPIRED is more valuable than INVALID
    // - INVALID is less valuable than the others
    //
    // For two VALID licenses, non-OEM licenses are more valuable than
    // OEM licenses.
    //
    // For two VALID licenses with equal states of "OEM-ity," the
    // valuation favours the most recent issue date.
    //
    // These rules are encapsulated and formalized in the following procedures.

    internal class BestLicense
    {
        enum FeatureRank
        {
            FEATURE_RANK_INVALID = 0,
            FEATURE_RANK_EXPIRED = 1,
            FEATURE_RANK_INVALID_DONGLE = 2,
            FEATURE_RANK_VALID = 3,
        }

        /// <summary>
        /// Returns the index of the best license for the feature and major version, or -1 when the
        /// name is empty, the array is empty or nothing matches.
        /// </summary>
        public static int PickBestLicense(string featureName, RT_LICENSE_INFO[] licenseInfo, int majorVersion)
        {
            var numLicenses = licenseInfo.Length;
            var bestRank = FeatureRank.FEATURE_RANK_INVALID;
            var bestIndex = -1;

            if (string.IsNullOrEmpty(featureName) || numLicenses <= 0)
            {
                return bestIndex;
            }

            // A major version of zero is treated as version 4.
            var major = majorVersion == 0 ? 4 : majorVersion;

            for (var lic = 0; lic < numLicenses; lic++)
            {
                if (string.Compare(featureName,
                        licenseInfo[lic].featureName, 
                        StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    continue;
                }

                // The version is cast to ulong and back to long; for values that fit in a long
                // this is a plain comparison.
                var licFileVersion = (ulong)licenseInfo[lic].majorVersion;
                if ((long)licFileVersion != major)
                {
                    continue;
                }

                // The first match is taken as best whatever its rank; later matches replace it
                // only by the rules below.
                if (-1 == bestIndex)
                {
                    // This is the first time through the loop; this is our
                    // best choice so far.
                    bestIndex = lic;
                    // bestRank is kept in step with bestIndex here and inside
                    // LicenseIsBetterChoice, which updates it by reference.
                    bestRank = ComputeLicenseRank(licenseInfo[bestIndex]);
                }
                else if (LicenseIsBetterChoice(
                             ref bestRank,
                             licenseInfo[bestIndex],
                             licenseInfo[lic]))
                {
                    bestIndex = lic;
                }
            }

            return bestIndex;
        }

        static FeatureRank ComputeLicenseRank(RT_LICENSE_INFO theLicenseInfo)
        {
            // Both valid status codes rank equally.
            if (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID == theLicenseInfo.status ||
                RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID_MVSR_UNCHK == theLicenseInfo.status)
            {
                return FeatureRank.FEATURE_RANK_VALID;
            }
            
            if (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_NOT_PRESENT == theLicenseInfo.status)
            {
                // In this context, "invalid dongle" means "not found," as
                // lessee licenses/dongles are a value-added feature.
                return FeatureRank.FEATURE_RANK_INVALID_DONGLE;
            }
            
            if (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_NO_LICENSE == theLicenseInfo.status)
            {
                // In this context, "invalid dongle" means "no valid lease,"
                // as lessee licenses/dongles are a value-added feature.
                return FeatureRank.FEATURE_RANK_INVALID_DONGLE;
            }
            
            if (RT_FEATURE_LICENSE_STATUS.RT_FEATURE_EXPIRED == theLicenseInfo.status)
            {
                return FeatureRank.FEATURE_RANK_EXPIRED;
            }

            // Any status not named above ranks lowest.
            return FeatureRank.FEATURE_RANK_INVALID;
        }

        /// <summary>
        /// Updates rank only when the new license wins, so the caller's rank always belongs to its
        /// chosen index.
        /// </summary>
        static bool LicenseIsBetterChoice(
            ref FeatureRank  rank,
            RT_LICENSE_INFO oldLicenseInfo,
            RT_LICENSE_INFO newLicenseInfo)
        {
            var newRank = ComputeLicenseRank(newLicenseInfo);

            var valueDetermined = IsNewLicenseBetter(
                rank,
                IsLicenseOEM(oldLicenseInfo),
                newRank,
                IsLicenseOEM(newLicenseInfo),
                LicenseIssueDateIsMoreRecent(
                    oldLicenseInfo.issueDate,
                    newLicenseInfo.issueDate)
            );

            if (valueDetermined)
            {
                rank = newRank;
            }
    
            return valueDetermined;
        }

        static bool IsNewLicenseBetter(
            FeatureRank oldRank,
            bool oldLicenseIsOEM,
            FeatureRank newRank,
            bool newLicenseIsOEM,
            bool newIssueDateMoreRecent)
        {
            // If the old license rank is less than VALID, then the new
            // license is better only if its rank is higher.
            if ((int)oldRank < (int)FeatureRank.FEATURE_RANK_VALID)
            {
                // Below VALID, equal ranks keep the old license; issue date and OEM status are
                // ignored.
                return ((int)newRank > (int)oldRank);
            }

            // If the new license rank is something other than VALID,
            // then it's no better (it's at best equal to the old license).
            if (FeatureRank.FEATURE_RANK_VALID != newRank)
            {
                return false;
            }
    
            // Here, the new license rank must be VALID, and the old license
            // rank is VALID.

            // If the new license is not OEM, but the old one is, then the
            // new one is better.
            if (!newLicenseIsOEM)
            {
                if (oldLicenseIsOEM)
                {
                    return true;
                }
            }

            // If the new license is OEM, but the old one is not, then the
            // new one can't be better.
            if (newLicenseIsOEM)
            {
                if (!oldLicenseIsOEM)
                {
                    return false;
                }
            }
            
            // We've eliminated the cases where the OEM-ity status is unequal,
            // which means that they are the same.  Thus, the final measure
            // of "better" is the issue date.  If the new one has a more
            // recent issue date, then it's better.
            return newIssueDateMoreRecent;
        }
        
        static bool IsOptionsFromOEMLicense(string options)
        {
            // If this string "OEM=1" is in the options, then this is an OEM
            // license.  Otherwise, it's not.  The options search string is
            // located within a semi-colon delimited series like this:
            //     p=1;m=1;n=2;s=11111111-111111;oem=1;v=v9.9.9;b=0;r=r9.9.9
            // If the form of this series changes, then this code will need
            // to change as well.
            // This code's approach to this is to (a) convert everything to
            // to lower case, as this applies to the "oem" value; and (b)
            // to search for the target string.  We don't need to actually
            // break up the options string.

            var options_to_search = options.ToLower(CultureInfo.CurrentCulture);
            // Substring match, so "oem=10" would also count as OEM; a null options string throws.
            return options_to_search.Contains("oem=1");
        }

        static bool IsLicenseOEM(RT_LICENSE_INFO licenseInfo)
        {
            // Detect whether this is an OEM license by looking for the 'oem'
            // option in the options string.
            return IsOptionsFromOEMLicense(licenseInfo.options.Raw);
        }

        static bool LicenseIssueDateIsMoreRecent(RT_LICENSE_ISSUE_DATE date1, RT_LICENSE_ISSUE_DATE date2)
        {
            // Strictly newer wins, so an equal date keeps the earlier index.
            return (RT_LICENSE_ISSUE_DATE_Wrapper)date2 > (RT_LICENSE_ISSUE_DATE_Wrapper)date1;
        }
    }
}
