/// <summary>
/// Stores string values by key and tells whether a key has one.
/// </summary>
public interface IValueStorage
{
    void SetValue(string key, string value);
    bool HasValue(string key);
}
