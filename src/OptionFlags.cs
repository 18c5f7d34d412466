/// <summary>
/// Three independent boolean switches: primary, secondary and tertiary.
/// </summary>
public struct OptionFlags
{
    public bool IsPrimaryEnabled;
    public bool IsSecondaryEnabled;
    public bool IsTertiaryEnabled;
}
