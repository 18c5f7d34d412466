/*
 * Internal contract that picks the authorized User for given AuthInfo from a user list.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.Logger;
using CommonTools.Log4Net;

internal interface IUserAuthorizer
{
    User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList);
}
