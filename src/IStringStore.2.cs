/// <summary>
/// Stores strings and answers whether a given string has been stored.
/// </summary>
public interface IStringStore
{
    void Store(string value);

    bool IsStored(string value);
}
