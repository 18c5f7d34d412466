/// <summary>
/// Handler contract with a CanHandle test and a Handle action on ClientCredentials, plus a display
/// name and a description.
/// </summary>
public interface ICredentialsHandler
{
    bool CanHandle(ClientCredentials logSaveableItem);

    void Handle(ClientCredentials logSaveableItem);

    string DisplayName { get; }

    string Description { get; }
}
