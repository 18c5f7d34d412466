using System.Collections.Generic;
using System.DirectoryServices;
using System.Text;

/// <summary>
/// A user's entry in the directory, bound with the user's credentials; gives the names (CN) of
/// the groups the user is a member of, as group sign-in compares them with the configured groups.
/// </summary>
public class ActiveDirectoryUserEntry : ActiveDirectoryUserEntryBase
{
    public ActiveDirectoryUserEntry(Gardalor.ActiveDirectory.ActiveDirectoryUser activeDirectoryUser)
        : base(activeDirectoryUser)
    {
    }

    public override IEnumerable<string> GetCurrentUserGroups()
    {
        var searcher = new DirectorySearcher(GetDirectoryEntry()) { SearchScope = SearchScope.Subtree };
        searcher.PropertiesToLoad.Add("memberOf");
        searcher.Filter = string.Format("(&(objectClass=user)(userPrincipalName={0}))", EscapeFilterValue(ActiveDirectoryUser.FullUserName));

        var groups = new List<string>();
        System.DirectoryServices.SearchResult result = searcher.FindOne();
        if (result == null || !result.Properties.Contains("memberOf"))
            return groups;

        foreach (object value in result.Properties["memberOf"])
        {
            // "CN=Operators,OU=Groups,DC=corp,DC=local" gives "Operators".
            string dn = value as string;
            if (string.IsNullOrEmpty(dn) || !dn.StartsWith("CN=", System.StringComparison.OrdinalIgnoreCase))
                continue;
            int end = dn.IndexOf(',');
            groups.Add(end < 0 ? dn.Substring(3) : dn.Substring(3, end - 3));
        }
        return groups;
    }

    /// <summary>
    /// Encodes the characters that are special in LDAP filters as a backslash and two hex digits.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        var builder = new StringBuilder();
        foreach (char ch in value ?? string.Empty)
        {
            if (ch == '\\' || ch == '*' || ch == '(' || ch == ')' || ch == '\0')
                builder.Append('\\').Append(((int)ch).ToString("x2"));
            else
                builder.Append(ch);
        }
        return builder.ToString();
    }
}
