/*
 * Service for authorization and server lookups: name normalization, picking the authorized user
 * from a list, and channel and server lookup by channel id. It also covers the super user, an
 * edition and license check, rolling log settings, and the client common config for a user and
 * network id.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

#pragma warning disable 1591
#pragma warning disable 1591
/// <summary>
/// Marked obsolete, with a message that forbids adding anything more to this interface.
/// </summary>
[Obsolete("Ни в коем случае сюда ничего не добавлять! Жесточайший костыль!")]
public interface IServerAuthorization :
    IService
{
    string NormalizeName(string name);
    User GetAuthorizedUser(AuthInfo authInfo, IEnumerable<User> users);
    SecChannel GetChannel(Guid channelId);
    SecServer ServerForChannelResolver(Guid channelid);
    User SuperUser { get; }
    User SuperUserFromConfig(CommonConfig config);
    bool SystemEditionAndLicenceCorrespondToEachOther(LicParams licenseParameters);
    RollingLogSettings GetRollingLogSettings();
    CommonConfig GetClientCommonConfig(AuthInfo user, int networkId);
}
#pragma warning restore 1591
