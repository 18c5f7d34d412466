/// <summary>
/// Opens the directory of a user with the user's own credentials (ServiceLocator.UserDirectories):
/// binding is the password check, so wrong credentials or an unreachable domain throw the
/// ActiveDirectory exceptions of ActiveDirectoryUserEntryBase.
/// </summary>
public class UserDirectoryConnector
{
    public IUserDirectory Connect(Gardalor.ActiveDirectory.ActiveDirectoryUser user)
    {
        return new ActiveDirectoryUserEntry(user);
    }
}
