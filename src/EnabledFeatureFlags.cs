/// <summary>
/// Набор признаков, в котором все возможности включены.
/// </summary>
internal class EnabledFeatureFlags : DisabledFeatures2
{
    /// <summary>
    /// Each check always returns true, so every one of the fourteen features is reported as on.
    /// </summary>
    public bool IsFeatureEnabled01()
    {
        // A hard-coded constant, not read from any configuration.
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
}
