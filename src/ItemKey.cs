/// <summary>
/// Wraps a long so that two keys with the same Value compare equal and hash alike, which lets it
/// serve as a dictionary or set key.
/// </summary>
public class ItemKey
{
    public long Value;

    public ItemKey(long value)
    {
        Value = value;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is ItemKey))
        {
            return false;
        }

        return Equals((ItemKey)obj);
    }

    protected bool Equals(ItemKey otherObject)
    {
        return Value == otherObject.Value;
    }

    public override int GetHashCode()
    {
        return Value.GetHashCode();
    }
}
