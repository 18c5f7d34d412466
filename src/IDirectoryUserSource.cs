/*
 * Source of a System.DirectoryServices entry and of the current user's group names.
 */
using System.Collections.Generic;
using System.DirectoryServices;

public interface IDirectoryUserSource
{
    DirectoryEntry GetDirectoryEntry();
    IEnumerable<string> GetCurrentUserGroups();
}
