/*
 * Decides whether two license parameter sets are compatible by product edition and disabled
 * features.
 */
using Gardalor.Config;

public static class LicParamsComparer
    {
        public static bool AreLicParamsCompatible(LicParams firstLicParams, LicParams secondLicParams)
        {
            var firstEdition = firstLicParams.ProductEdition;
            var firstDisabledFeaturesInfo = firstLicParams.GetDisabledFeaturesInfo();
            var secondEdition = secondLicParams.ProductEdition;
            var secondDisabledFeaturesInfo = secondLicParams.GetDisabledFeaturesInfo();
            // Because && binds tighter than ||, the result is true when editions and disabled
            // features both match, or when each edition is Ultra or Ultra2019. For example, Ultra
            // against Ultra2019 with different features is compatible.
            return firstEdition == secondEdition && DisabledFeaturesExtensions.AreEqual(firstDisabledFeaturesInfo, secondDisabledFeaturesInfo) ||  ((firstEdition == ProductEditions.Ultra || firstEdition == ProductEditions.Ultra2019) && (secondEdition == ProductEditions.Ultra || secondEdition == ProductEditions.Ultra2019));
        }
    }
