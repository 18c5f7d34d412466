/// <summary>
/// Checks key/value entries: look up a pair, match a pair, or test a key.
/// </summary>
internal interface IEntryChecker
{
    LookupResult Lookup(string key, string value);
    bool Matches(string key, string value);
    bool Exists(string key);
}
