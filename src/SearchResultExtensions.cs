using System.DirectoryServices;
using System.Security.Principal;

public static class SearchResultExtensions
{
    /// <summary>
    /// Commonly used active directory object attributes.
    /// </summary>
    public const string ObjectSidPropertyName = "objectSid";

    /// <summary>
    /// Builds the user security identifier.
    /// </summary>
    /// <param name="searchResult">The search result.</param>
    /// <returns></returns>
    public static string GetObjectSidString( this System.DirectoryServices.SearchResult searchResult )
    {
        // Reads the first objectSid value as raw bytes and turns it into the string form of the
        // SID. A missing attribute gives a null array for the SecurityIdentifier constructor.
        return new SecurityIdentifier(GetProperty<byte[]>( searchResult, ObjectSidPropertyName, null ), 0).ToString( );
    }

    /// <summary>
    /// This method returns the user value by the first position only.
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    /// <param name="searchResult">Search result.</param>
    /// <param name="fieldName">Field name.</param>
    /// <param name="fieldsDefault">The default value.</param>
    /// <returns></returns>
    public static T GetProperty<T>( this System.DirectoryServices.SearchResult searchResult, string fieldName, T fieldsDefault = default ) where T : class
    {
        // For strings the given default is always replaced by an empty string, so a string
        // property never comes back null when it is absent.
        if( typeof( T ) == typeof( string ) )
        {
            fieldsDefault = string.Empty as T;
        }

        if( !searchResult.Properties.Contains( fieldName ) )
        {
            return fieldsDefault;
        }

        // Only the first value of a multi-valued attribute is returned, and the cast throws when
        // the stored type is not T.
        return (T)searchResult.Properties[fieldName][ 0 ];
    }
}
