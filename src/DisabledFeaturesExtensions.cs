/*
 * Merges per-source feature restrictions into one DisabledFeatures value and compares two
 * DisabledFeatures2 values field by field. Both methods walk the same fourteen flags, so a flag
 * added to DisabledFeatures2 must be added to each method before it is merged or compared.
 */
using System.Collections.Generic;
using System.Linq;

public static class DisabledFeaturesExtensions
{
    /// <summary>
    /// Each flag is the logical OR over all inputs, so a feature counts as disabled when at least
    /// one element disables it. An empty sequence gives every flag false, because Any over no
    /// elements is false. For example, {Export=true, Video=false} and {Export=false, Video=false}
    /// yield Export=true, Video=false.
    /// </summary>
    public static DisabledFeatures GetDisabledFeatures(
        this IEnumerable<DisabledFeatures2> featureInfos)
    {
        // The sequence is enumerated once per flag, fourteen times in all, so a deferred query
        // passed in is re-run for each property.
        return new DisabledFeatures
        {
            IsAdvancedReportingDisabled = featureInfos.Any(x => x.IsAdvancedReportingDisabled),
            IsExportDisabled = featureInfos.Any(x => x.IsExportDisabled),
            IsArchiveAccessDisabled = featureInfos.Any(x => x.IsArchiveAccessDisabled),
            IsUserManagementDisabled = featureInfos.Any(x => x.IsUserManagementDisabled),
            IsVideoDisabled = featureInfos.Any(x => x.IsVideoDisabled),
            IsMapDisabled = featureInfos.Any(x => x.IsMapDisabled),
            IsJuniorAdminDisabled = featureInfos.Any(x => x.IsJuniorAdminDisabled),
            IsSchedulingDisabled = featureInfos.Any(x => x.IsSchedulingDisabled),
            IsReportDesignerDisabled = featureInfos.Any(x => x.IsReportDesignerDisabled),
            IsConfigurableAccessToPlansDisabled = featureInfos.Any(x => x.IsConfigurableAccessToPlansDisabled),
            IsConfigurableAccessToAnaliticsDisabled = featureInfos.Any(x => x.IsConfigurableAccessToAnaliticsDisabled),
            IsLicenseCheckDisabled = featureInfos.Any(x => x.IsLicenseCheckDisabled),
            IsRemoteAccessDisabled = featureInfos.Any(x => x.IsRemoteAccessDisabled),
            IsExtendedLogDisabled = featureInfos.Any(x => x.IsExtendedLogDisabled),
        };
    }

    /// <summary>
    /// Returns true only when all fourteen flags match, and stops at the first flag that differs.
    /// </summary>
    public static bool Equal(this DisabledFeatures2 a, DisabledFeatures2 b)
    {
        return a.IsAdvancedReportingDisabled == b.IsAdvancedReportingDisabled &&
            a.IsExportDisabled == b.IsExportDisabled &&
            a.IsArchiveAccessDisabled == b.IsArchiveAccessDisabled &&
            a.IsUserManagementDisabled == b.IsUserManagementDisabled &&
            a.IsVideoDisabled == b.IsVideoDisabled &&
            a.IsMapDisabled == b.IsMapDisabled &&
            a.IsJuniorAdminDisabled == b.IsJuniorAdminDisabled &&
            a.IsSchedulingDisabled == b.IsSchedulingDisabled &&
            a.IsReportDesignerDisabled == b.IsReportDesignerDisabled &&
            a.IsConfigurableAccessToPlansDisabled == b.IsConfigurableAccessToPlansDisabled &&
            a.IsConfigurableAccessToAnaliticsDisabled == b.IsConfigurableAccessToAnaliticsDisabled &&
            a.IsLicenseCheckDisabled == b.IsLicenseCheckDisabled &&
            a.IsRemoteAccessDisabled == b.IsRemoteAccessDisabled &&
            a.IsExtendedLogDisabled == b.IsExtendedLogDisabled;
    }
}
