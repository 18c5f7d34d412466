using System.Collections.Generic;
using System.DirectoryServices;

public interface IActiveDirectoryUser
{
    DirectoryEntry GetDirectoryEntry();
    IEnumerable<string> GetCurrentUserGroups();
}
