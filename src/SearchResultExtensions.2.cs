/// <summary>
/// Helpers for reading directory search results. They return a property's first value or a default,
/// and turn the binary objectSid into its string form.
/// </summary>
public static class SearchResultExtensions {
    public const string SidPropertyName = "objectSid";
    
    public static string GetSidString(this System.DirectoryServices.SearchResult searchResult) {
        // SecurityIdentifier reads the SID bytes from offset 0, and ToString gives the S-1-...
        // form.
        return new System.Security.Principal.SecurityIdentifier(searchResult.GetPropertyOrDefault<byte[]>(SidPropertyName), 0).ToString();
    }

    public static T GetPropertyOrDefault<T>(this System.DirectoryServices.SearchResult searchResult, string propertyName, T defaultValue = null) where T : class {
        // For string results, any passed default is replaced by the empty string, so a missing
        // string property never yields null.
        if (typeof(T) == typeof(string)) {
            defaultValue = string.Empty as T;
        }

        if (!searchResult.Properties.Contains(propertyName)) {
            return defaultValue;
        }
        // Only the first value of a multi-valued property is returned, and the cast throws if the
        // stored value is not a T.
        return (T) searchResult.Properties[propertyName][0];
    }
}
