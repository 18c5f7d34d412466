/// <summary>
/// Supplies an ISearchFilter through GetCredentials and an IPatternMatcher through GetSession.
/// </summary>
public interface IAuthContext
{
    ISearchFilter GetCredentials();
    IPatternMatcher GetSession();
}
