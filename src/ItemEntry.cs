/// <summary>
/// Pairs a frame message with the key it is stored under.
/// </summary>
public class ItemEntry
{
    public FrameMessage Item;
    public ItemKey Key;
}
