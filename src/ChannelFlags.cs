/// <summary>
/// Three independent boolean flags for a channel, copied by value because this is a struct.
/// </summary>
public struct ChannelFlags
{
    public bool IsVisible;
    public bool IsLockedFlag;
    public bool IsSelected;
}
