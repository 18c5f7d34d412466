/*
 * Internal contract that picks an authorized User from a user list, given auth info.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;

internal interface IUserAuthorizer
{
	User GetAuthorizedUser(AuthInfo authInfo, IList<User> usersList);
}
