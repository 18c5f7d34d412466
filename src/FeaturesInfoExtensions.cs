/*
 * Helpers for disabled-feature flag sets. Merge folds many sets into one summary in which a
 * feature is disabled if any input disables it. IsSameAs compares two sets flag by flag. Both list
 * the same thirteen flags, so a new flag must be added to each, or merging drops it and
 * comparisons ignore it.
 */
using System.Collections.Generic;
using System.Linq;

public static class FeaturesInfoExtensions {
    /// <summary>
    /// Each flag is an OR across the inputs. Merging {Feature1 disabled} with {nothing disabled}
    /// gives Feature1 disabled and all the others enabled, and an empty sequence gives every flag
    /// enabled. The sequence is enumerated once per flag, so a lazy query is evaluated thirteen
    /// times.
    /// </summary>
    public static DisabledFeaturesSummary Merge(this IEnumerable<DisabledFeaturesInfo> a) => new DisabledFeaturesSummary {
        IsFeature1Disabled = a.Any(x => x.IsFeature1Disabled),
        IsFeature2Disabled = a.Any(x => x.IsFeature2Disabled),
        IsFeature3Disabled = a.Any(x => x.IsFeature3Disabled),
        IsFeature4Disabled = a.Any(x => x.IsFeature4Disabled),
        IsFeature5Disabled = a.Any(x => x.IsFeature5Disabled),
        IsFeature6Disabled = a.Any(x => x.IsFeature6Disabled),
        IsJuniorAdminDisabled = a.Any(x => x.IsJuniorAdminDisabled),
        IsFeature7Disabled = a.Any(x => x.IsFeature7Disabled),
        IsUserBlockingDisabled = a.Any(x => x.IsUserBlockingDisabled),
        IsConfigurableAccessToPlansDisabled = a.Any(x => x.IsConfigurableAccessToPlansDisabled),
        IsConfigurableAccessToAnaliticsDisabled = a.Any(x => x.IsConfigurableAccessToAnaliticsDisabled),
        IsFeature8Disabled = a.Any(x => x.IsFeature8Disabled),
        IsFeature9Disabled = a.Any(x => x.IsFeature9Disabled)
    };

    /// <summary>
    /// The result is true only when all thirteen flags are equal, and evaluation stops at the first
    /// difference.
    /// </summary>
    public static bool IsSameAs(
        this DisabledFeaturesInfo a,
        DisabledFeaturesInfo b
    ) =>
        a.IsFeature1Disabled == b.IsFeature1Disabled &&
        a.IsFeature2Disabled == b.IsFeature2Disabled &&
        a.IsFeature3Disabled == b.IsFeature3Disabled &&
        a.IsFeature4Disabled == b.IsFeature4Disabled &&
        a.IsFeature5Disabled == b.IsFeature5Disabled &&
        a.IsFeature6Disabled == b.IsFeature6Disabled &&
        a.IsJuniorAdminDisabled == b.IsJuniorAdminDisabled &&
        a.IsFeature7Disabled == b.IsFeature7Disabled &&
        a.IsUserBlockingDisabled == b.IsUserBlockingDisabled &&
        a.IsConfigurableAccessToPlansDisabled == b.IsConfigurableAccessToPlansDisabled &&
        a.IsConfigurableAccessToAnaliticsDisabled == b.IsConfigurableAccessToAnaliticsDisabled &&
        a.IsFeature8Disabled == b.IsFeature8Disabled &&
        a.IsFeature9Disabled == b.IsFeature9Disabled;
}
