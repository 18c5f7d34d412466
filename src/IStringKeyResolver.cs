/*
 * Internal resolver that validates keys, matches key-value pairs and resolves them to a
 * ResolvedKey.
 */
using Gardalor.Config;

internal interface IStringKeyResolver
{
    ResolvedKey Resolve(string key, string value);
    bool IsMatch(string key, string value);
    bool IsValid(string key);
}
