/// <summary>
/// Authenticates a user against Active Directory while the object is being built. The constructor
/// first stores a user holding only the name and the resolved password. It then gets a directory
/// entry, either from the subclass hook or by binding to the global catalog, and looks up the
/// user's SID by userPrincipalName. Finally it replaces the stored user with one that carries the
/// SID. Binding failures are turned into typed Active Directory exceptions. Subclasses decide
/// group-based access through AuthWithActiveDirectoryGroup.
/// </summary>
public abstract class ActiveDirectoryAuthenticatorBase : IActiveDirectoryAuthenticator {
    private readonly System.DirectoryServices.DirectoryEntry _directoryEntry;
    private readonly Gardalor.ActiveDirectory.ActiveDirectoryUser _user;

    public abstract Gardalor.Config.User AuthWithActiveDirectoryGroup(System.Collections.Generic.IList<Gardalor.Config.User> configUsersList);

    /// <summary>
    /// Called from the base constructor, before the derived constructor body runs, so an override
    /// cannot rely on fields that the derived constructor sets. Returning true skips the global
    /// catalog bind.
    /// </summary>
    protected abstract bool TryGetDirectoryEntry(out System.DirectoryServices.DirectoryEntry entry);

    protected ActiveDirectoryAuthenticatorBase(Gardalor.AuthInfo authInfo) {
        string password = AuthInfoExtensions.GetActualPassword(authInfo);

        // This first user has no SID; CreateDirectoryEntry and FindUserSid read its credentials
        // through GetUser(), so it must exist before those calls.
        _user = new Gardalor.ActiveDirectory.ActiveDirectoryUser(authInfo.UserName, password);

        _directoryEntry = CreateDirectoryEntry();

        // This is null when no user matches the principal name; the rebuilt user then carries a
        // null SID.
        string sid = FindUserSid(GetDirectoryEntry(), GetUser());

        // Keeps the same full name and password, so only the SID changes between the two user
        // instances.
        _user = new Gardalor.ActiveDirectory.ActiveDirectoryUser(GetUser().FullUserName, password, sid);
    }

    public System.DirectoryServices.DirectoryEntry GetDirectoryEntry() { return _directoryEntry; }

    public Gardalor.ActiveDirectory.ActiveDirectoryUser GetUser() { return _user; }

    private System.DirectoryServices.DirectoryEntry CreateDirectoryEntry() {
        try {
            System.DirectoryServices.DirectoryEntry entry;

            // An entry from the hook is returned as-is, without the NativeObject bind below;
            // exceptions thrown by the hook are still wrapped by the catch clauses.
            if (TryGetDirectoryEntry(out entry))
                return entry;

            entry = new System.DirectoryServices.DirectoryEntry(string.Format("GC://{0}", GetUser().Domain.ToLowerInvariant()), GetUser().FullUserName, GetUser().DomainPassword);
            // Reading NativeObject forces DirectoryEntry to bind now, so wrong credentials or an
            // unreachable server surface here as a COMException rather than on first use.
            object nativeObject = entry.NativeObject;
            return entry;
        } catch (System.Runtime.InteropServices.COMException comException) {
            // Only the two known HResults get specific exception types; any other COM error
            // becomes the unknown-error exception.
            switch (comException.ErrorCode) {
                case ActiveDirectoryErrors.WrongCredentialsHResult:
                    throw new Gardalor.ActiveDirectory.Exceptions.WrongCredentialsActiveDirectoryException("See the inner exception for details.", comException);
                case ActiveDirectoryErrors.ServerUnavailableHResult:
                    throw new Gardalor.ActiveDirectory.Exceptions.DomainUnavailableActiveDirectoryException("See the inner exception for details.", comException);
                default:
                    throw new Gardalor.ActiveDirectory.Exceptions.UnknownErrorActiveDirectoryException("See the inner exception for details.", comException);
            }
        } catch (System.Exception exception) {
            throw new Gardalor.ActiveDirectory.Exceptions.UnknownErrorActiveDirectoryException("See the inner exception for details.", exception);
        }
    }

    private static string FindUserSid(System.DirectoryServices.DirectoryEntry entry, Gardalor.ActiveDirectory.ActiveDirectoryUser user) {
        // Searches the whole subtree below the entry and loads only the objectSid property.
        System.DirectoryServices.DirectorySearcher searcher = new System.DirectoryServices.DirectorySearcher(entry) { SearchScope = System.DirectoryServices.SearchScope.Subtree, PropertiesToLoad = { SearchResultExtensions.SidPropertyName } };
        // The name is escaped first, so a name such as a*b@x becomes a\2ab@x and cannot widen the
        // filter into a wildcard match.
        string filter = string.Format("(&(objectClass=user)(objectCategory=person)(userPrincipalName={0}))", EscapeLdapFilterValue(user.FullUserName));

        searcher.Filter = filter;

        // FindOne takes the first match and returns null when nothing matches.
        System.DirectoryServices.SearchResult result = searcher.FindOne();

        if (result == null)
            return null;

        return result.GetSidString();
    }

    /// <summary>
    /// Escapes the LDAP filter special characters backslash, asterisk, parentheses and NUL as a
    /// backslash plus two hex digits. Each character is handled once, so the backslashes it adds
    /// are never escaped again. Null input gives null.
    /// </summary>
    private static string EscapeLdapFilterValue(string value) {
        if (value == null)
            return null;

        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        foreach (char ch in value) {
            switch (ch) {
                case '\\': builder.Append("\\5c"); break;
                case '*': builder.Append("\\2a"); break;
                case '(': builder.Append("\\28"); break;
                case ')': builder.Append("\\29"); break;
                case '\0': builder.Append("\\00"); break;
                default: builder.Append(ch); break;
            }
        }
        return builder.ToString();
    }
}
