/// <summary>
/// Набор признаков, в котором все возможности отключены.
/// </summary>
internal class DisabledFeatureFlags : DisabledFeatures2
{
    /// <summary>
    /// Each of the fourteen numbered helpers in this class returns the constant false, and the
    /// overrides below read them one by one in order: helper 01 feeds the first property and helper
    /// 14 feeds the last.
    /// </summary>
    public bool IsFeatureEnabled01()
    {
        return false;
    }

    public bool IsFeatureEnabled02()
    {
        return false;
    }

    public bool IsFeatureEnabled03()
    {
        return false;
    }

    public bool IsFeatureEnabled04()
    {
        return false;
    }

    public bool IsFeatureEnabled05()
    {
        return false;
    }

    public bool IsFeatureEnabled06()
    {
        return false;
    }

    public bool IsFeatureEnabled07()
    {
        return false;
    }

    public bool IsFeatureEnabled08()
    {
        return false;
    }

    public bool IsFeatureEnabled09()
    {
        return false;
    }

    public bool IsFeatureEnabled10()
    {
        return false;
    }

    public bool IsFeatureEnabled11()
    {
        return false;
    }

    public bool IsFeatureEnabled12()
    {
        return false;
    }

    public bool IsFeatureEnabled13()
    {
        return false;
    }

    public bool IsFeatureEnabled14()
    {
        return false;
    }

    /// <summary>
    /// Every override forwards to the helper with the matching position, so each Is...Disabled
    /// property of this class reads false. Changing one helper changes exactly one property: if
    /// IsFeatureEnabled05 returned true, only IsVideoDisabled would become true.
    /// </summary>
    public override bool IsAdvancedReportingDisabled => IsFeatureEnabled01();

    public override bool IsExportDisabled => IsFeatureEnabled02();

    public override bool IsArchiveAccessDisabled => IsFeatureEnabled03();

    public override bool IsUserManagementDisabled => IsFeatureEnabled04();

    public override bool IsVideoDisabled => IsFeatureEnabled05();

    public override bool IsMapDisabled => IsFeatureEnabled06();

    public override bool IsJuniorAdminDisabled => IsFeatureEnabled07();

    public override bool IsSchedulingDisabled => IsFeatureEnabled08();

    public override bool IsReportDesignerDisabled => IsFeatureEnabled09();

    public override bool IsConfigurableAccessToPlansDisabled => IsFeatureEnabled10();

    public override bool IsConfigurableAccessToAnaliticsDisabled => IsFeatureEnabled11();

    /// <summary>
    /// IsLicenseCheckDisabled also reads false here, through IsFeatureEnabled12, so code that asks
    /// this set whether the license check is disabled gets false.
    /// </summary>
    public override bool IsLicenseCheckDisabled => IsFeatureEnabled12();

    public override bool IsRemoteAccessDisabled => IsFeatureEnabled13();

    /// <summary>
    /// Helper 14 feeds IsExtendedLogDisabled, which completes the one-to-one pairing of fourteen
    /// helpers with fourteen properties.
    /// </summary>
    public override bool IsExtendedLogDisabled => IsFeatureEnabled14();
}
