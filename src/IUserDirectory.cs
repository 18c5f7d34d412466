/*
 * Exposes a directory entry and the current user's group names.
 */
using System.Collections.Generic;
using System.DirectoryServices;

public interface IUserDirectory
{
	DirectoryEntry GetDirectoryEntry();
	IEnumerable<string> GetCurrentUserGroups();
}
