/*
 * Single-method contract: given the configured users list, return one User through an Active
 * Directory group authentication.
 */
using System.Collections.Generic;

using Gardalor.Config;

namespace Gardalor
{
    public interface IActiveDirectoryAuthenticator
    {
        User AuthWithActiveDirectoryGroup(IList<User> configUsersList);
    }
}
