/// <summary>
/// Three independent flags for enabled, paused and selected states.
/// </summary>
public struct StatusFlags
{
    public bool IsEnabled;
    public bool IsPaused;
    public bool IsSelected;
}
