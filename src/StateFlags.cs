/// <summary>
/// Groups three booleans for enabled, locked and visible state, and each defaults to false.
/// </summary>
public struct StateFlags
{
    public bool IsEnabled;
    public bool IsLocked;
    public bool IsVisible;
}
