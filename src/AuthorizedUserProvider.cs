/// <summary>
/// Picks the configuration user for a login. When peer-to-peer is enabled and the login matches the
/// cloud account, it returns the peer-to-peer user; otherwise it returns the first entry of users,
/// or null if the list is empty.
/// </summary>
public class AuthorizedUserProvider
{
    public Gardalor.Config.User GetAuthorizedUser(Gardalor.AuthInfo authInfo, Gardalor.CloudIntegration.CloudSettings cloudSettings, System.Collections.Generic.IList<Gardalor.Config.User> users)
    {
        Gardalor.Config.User peerUser;
        if (cloudSettings.PeerToPeerSettings.IsPeerToPeerEnabled && TryGetPeerToPeerAuthorizedUser(authInfo, cloudSettings, out peerUser))
        {
            return peerUser;
        }
        return System.Linq.Enumerable.FirstOrDefault(users);
    }

    private bool TryGetPeerToPeerAuthorizedUser(Gardalor.AuthInfo authInfo, Gardalor.CloudIntegration.CloudSettings cloudSettings, out Gardalor.Config.User peerAuthorizedUser)
    {
        peerAuthorizedUser = null;
        Gardalor.CloudIntegration.CloudAccountCredentials credentials = cloudSettings.CloudAccountCredentials;
        bool isSameUser = authInfo.UserName == credentials.UserEmail;
        string passwordHash = Gardalor.MD5Helper.MD5HashWithCheckEmpty(credentials.Password);
        // The supplied password is compared with the MD5 form of the stored cloud password, so it
        // matches only if AuthInfo.Password already holds that hash. The user name must match as
        // well.
        if (!(authInfo.Password == passwordHash & isSameUser))
        {
            return false;
        }
        peerAuthorizedUser = cloudSettings.PeerToPeerSettings.PeerToPeerUser;
        return true;
    }
}
