/*
 * Authenticator and authorizator that lets nobody in. Every authentication, configuration and
 * rights check returns false, user lookups return null, and AuthorizeUser reports
 * AuthorizationFailed with no user. It holds no state, so no result depends on the AuthInfo, user,
 * group or channel passed.
 */
using System;
using Gardalor.Config.ConfigProviding;

namespace Gardalor.Config
{
    public class NoAuthAuthorizator : IService, IAuthenticator, IAuthorizator
    {
        public bool AuthenticateSuperUser(AuthInfo authInfo)
        {
            return false;
        }

        public User TryGetAuthenticatedUser(AuthInfo authInfo)
        {
            return null;
        }

        /// <summary>
        /// The result carries a null User, so callers get no user object to act on.
        /// </summary>
        public AuthorizationResult AuthorizeUser(AuthInfo authInfo, ClientConnectionInfo clientData)
        {
            return new AuthorizationResult
            {
                User = null,
                Status = AuthStatus.AuthorizationFailed
            };
        }

        public bool AuthenticateUser(AuthInfo authInfo)
        {
            return false;
        }

        /// <summary>
        /// Here false means the user is not blocked; refusal comes from the other checks instead.
        /// </summary>
        public bool IsUserBlocked(AuthInfo authInfo)
        {
            return false;
        }

        public User FindUserInConfig(AuthInfo authInfo)
        {
            return null;
        }

        public bool CanConfigure(AuthInfo authInfo)
        {
            return false;
        }

        public bool IsGrantedRtForUser(AuthInfo authInfo, Guid channelId)
        {
            return false;
        }

        public bool IsGrantedRtForUser(User user, Guid channelId)
        {
            return false;
        }

        public bool IsGrantedArchiveForUser(AuthInfo authInfo, Guid channelId)
        {
            return false;
        }

        public bool IsGrantedArchiveForUser(User user, Guid channelId)
        {
            return false;
        }

        public bool IsGrantedRtForGroup(UserGroup userGroup, Guid channelId)
        {
            return false;
        }

        public bool IsGrantedArchiveForGroup(UserGroup userGroup, Guid channelId)
        {
            return false;
        }
    }
}
