/// <summary>
/// Internal value type with two public boolean flags, both false by default.
/// </summary>
internal struct StateFlags
{
    public bool IsActive;

    public bool IsPending;
}
