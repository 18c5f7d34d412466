/// <summary>
/// Internal contract that opens sessions by module and language, authenticates, and checks whether
/// a session exists.
/// </summary>
internal interface ISessionStore
{
    SessionHandle OpenSession(string moduleName, string language);

    bool TryAuthenticate(string moduleName, string language);

    bool HasSession(string moduleName);
}
