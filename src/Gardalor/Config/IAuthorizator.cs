/*
 * Adds user lookup and access decisions on top of IAuthenticator. The Rt and Archive checks each
 * come as an AuthInfo overload and a User overload, with a separate pair for UserGroup. Every
 * check takes a channel Guid, and AuthorizeUser also takes the ClientConnectionInfo.
 */
using Gardalor.Log;
using System;

namespace Gardalor.Config
{
    public interface IAuthorizator : IService, IAuthenticator
    {
        User TryGetAuthenticatedUser(AuthInfo authInfo);
        User FindUserInConfig(AuthInfo authInfo);

        AuthorizationResult AuthorizeUser(AuthInfo authInfo, ClientConnectionInfo clientData);
        bool               CanConfigure(AuthInfo authInfo);
        bool               IsGrantedRtForUser(AuthInfo authInfo, Guid channelId);
        bool               IsGrantedRtForUser(User user, Guid channelId);
        bool               IsGrantedArchiveForUser(AuthInfo authInfo, Guid channelId);
        bool               IsGrantedArchiveForUser(User user, Guid channelId);
        bool               IsGrantedRtForGroup(UserGroup userGroup, Guid channelId);
        bool               IsGrantedArchiveForGroup(UserGroup userGroup, Guid channelId);
    }
}
