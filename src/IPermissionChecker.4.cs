/*
 * Checks permission for a group id or a user id, each paired with an IP string.
 */
using Gardalor.Config;
using Gardalor.Logger;

#pragma warning disable 612

public interface IPermissionChecker
{
    bool HasPermission(int groupId, string ip);

    bool HasUserPermission(int uid, string ip);
}
