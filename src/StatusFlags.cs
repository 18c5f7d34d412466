/// <summary>
/// Three boolean flags: enabled, visible and locked.
/// </summary>
public struct StatusFlags
{
    public bool IsEnabled;
    public bool IsVisible;
    public bool IsLocked;
}
