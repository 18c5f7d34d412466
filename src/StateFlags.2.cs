/// <summary>
/// Internal value type with two flags, IsPrimary and IsSecondary, both false by default.
/// </summary>
internal struct StateFlags
{
    public bool IsPrimary;
    public bool IsSecondary;
}
