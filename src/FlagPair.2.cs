/// <summary>
/// Two independent booleans, both false in a default-initialized value, copied as a struct.
/// </summary>
internal struct FlagPair
{
    public bool IsReadOnly;
    public bool IsHidden;
}
