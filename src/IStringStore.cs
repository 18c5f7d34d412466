/// <summary>
/// String store with exactly two operations: a presence check by key and a setter.
/// </summary>
public interface IStringStore
{
    bool HasValue(string key);
    void SetValue(string key, string value);
}
