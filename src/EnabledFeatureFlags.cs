/// <summary>
/// Набор признаков, в котором все возможности включены.
/// </summary>
internal class EnabledFeatureFlags : DisabledFeatures2
{
    /// <summary>
    /// The helper-to-property layout is the same as in DisabledFeatureFlags, but each of the
    /// fourteen helpers here returns the constant true.
    /// </summary>
    public bool IsFeatureEnabled01()
    {
        return true;
    }

    public bool IsFeatureEnabled02()
    {
        return true;
    }

    public bool IsFeatureEnabled03()
    {
        return true;
    }

    public bool IsFeatureEnabled04()
    {
        return true;
    }

    public bool IsFeatureEnabled05()
    {
        return true;
    }

    public bool IsFeatureEnabled06()
    {
        return true;
    }

    public bool IsFeatureEnabled07()
    {
        return true;
    }

    public bool IsFeatureEnabled08()
    {
        return true;
    }

    public bool IsFeatureEnabled09()
    {
        return true;
    }

    public bool IsFeatureEnabled10()
    {
        return true;
    }

    public bool IsFeatureEnabled11()
    {
        return true;
    }

    public bool IsFeatureEnabled12()
    {
        return true;
    }

    public bool IsFeatureEnabled13()
    {
        return true;
    }

    public bool IsFeatureEnabled14()
    {
        return true;
    }

    /// <summary>
    /// Every override forwards to the helper with the same position, so each Is...Disabled property
    /// of this class reads true. For example, IsExportDisabled yields true through
    /// IsFeatureEnabled02, and making that helper return false would change only that one property.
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
    /// IsLicenseCheckDisabled reads true here through IsFeatureEnabled12, so callers asking this
    /// set whether the license check is disabled get true.
    /// </summary>
    public override bool IsLicenseCheckDisabled => IsFeatureEnabled12();

    public override bool IsRemoteAccessDisabled => IsFeatureEnabled13();

    /// <summary>
    /// Helper 14 feeds IsExtendedLogDisabled, which closes the pairing.
    /// </summary>
    public override bool IsExtendedLogDisabled => IsFeatureEnabled14();
}
