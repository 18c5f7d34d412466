/*
 * Service checks on an AuthInfo: super-user authentication and whether the user is blocked.
 */
using Gardalor.Log;

namespace Gardalor.Config
{
    public partial interface IAuthenticator : IService
    {
        bool AuthenticateSuperUser(AuthInfo authInfo);
        bool IsUserBlocked(AuthInfo authInfo);
    }
}
