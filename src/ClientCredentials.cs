/// <summary>
/// The credentials a client connected with, as the authentication and client-session
/// interfaces pass them along. No code reads their contents yet.
/// </summary>
public class ClientCredentials
{
}
