/// <summary>
/// Looks up and tests entries by category and key, and checks a key's validity alone.
/// </summary>
internal interface IEntryLookup
{
    LookupEntry Lookup(string category, string key);
    bool Contains(string category, string key);
    bool IsValid(string key);
}
