/// <summary>
/// Stores string values and answers whether a given string is present.
/// </summary>
public interface IStringValueStore
{
    void SetValue(string value);

    bool Contains(string value);
}
