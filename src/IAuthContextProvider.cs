/// <summary>
/// Supplies an auth token and, through GetUserProfile, a request mapper.
/// </summary>
public interface IAuthContextProvider
{
    AuthToken GetAuthToken();

    IRequestMapper GetUserProfile();
}
