/*
 * Contract giving a System.DirectoryServices entry and the group names of the current user.
 */
using System.Collections.Generic;
using System.DirectoryServices;

public interface IDirectoryUserProvider
{
    DirectoryEntry GetDirectoryEntry();

    IEnumerable<string> GetCurrentUserGroups();
}
