/*
 * Service contract for authorization work: choosing the authorized user from credentials and a
 * user list, looking up secured channels and the server for a channel, the super user, license
 * checks and the common config for a client.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Common;
using Gardalor.Common.LicenceManaging;
using Gardalor.Config;
using Gardalor.Logger;
using CommonTools.Log4Net;

#pragma warning disable 612

/// <summary>
/// The Obsolete attribute makes each reference to this interface raise a build warning.
/// </summary>
[Obsolete("Ни в коем случае сюда ничего не добавлять! Жесточайший костыль!")]
public interface IAuthorizationService : IService
{
    string TransformLogin(string message);
    User GetAuthorizedUser(AuthInfo authInfo, IEnumerable<User> users);
    SecChannel GetChannel(Guid channelId);
    SecServer ServerForChannelResolver(Guid channelid);
    User SuperUser { get; }
    User SuperUserFromConfig(CommonConfig config);

    /// <summary>
    ///     Проверяет соответсвие используемой системы лицензии
    /// </summary>
    bool SystemEditionAndLicenceCorrespondToEachOther(LicParams licenseParameters);


    LicenseStatus GetLicenseStatus();
    CommonConfig GetClientCommonConfig(AuthInfo user, int networkId);
}
