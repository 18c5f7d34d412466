/*
 * Gives access to a System.DirectoryServices entry and to the current user's group names.
 */
using System.Collections.Generic;
using System.DirectoryServices;

public interface IDirectoryUserInfo
{
    DirectoryEntry GetDirectoryEntry();

    IEnumerable<string> GetCurrentUserGroups();
}
