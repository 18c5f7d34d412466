/*
 * Authenticates a domain user against Active Directory and resolves the user's SID. Derived
 * classes, which check group membership, can then use the bound directory entry and the final
 * credentials. The constructor builds credentials from the user name and actual password. It then
 * takes a connection either from the derived TryGetDirectoryEntry or by binding a new global
 * catalog entry. Finally it searches that entry for the user by principal name and rebuilds the
 * credentials with the full user name and the SID. Connection failures surface as typed Active
 * Directory exceptions.
 */
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ActiveDirectory.Exceptions;

using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Text;

public abstract class ActiveDirectoryAuthenticator : IActiveDirectoryAuthenticator
{
	private readonly DirectoryEntry _authenticatedUser;
	private readonly ActiveDirectoryUser _adAuthInfo;

	/// <summary>
	/// Проверка на вхождение Active Directory пользователя в группы и проверка доступности паролей
	/// </summary>
	/// <param name="configUsersList">Пользователи в конфигурации которых присутствует группа, в которую должен входить пользователь</param>
	/// <returns></returns>
	public abstract Gardalor.Config.User AuthWithActiveDirectoryGroup( IList<Gardalor.Config.User> configUsersList );

	/// <summary>
	/// Получение уже имеющегося LDAP подключения
	/// </summary>
	/// <returns>Возвращает true, если подключение получено</returns>
	protected abstract bool TryGetDirectoryEntry( out DirectoryEntry dirEntry );

	protected ActiveDirectoryAuthenticator( AuthInfo credentials )
	{
		var secPass = AuthInfoExtensions.GetActualPassword( credentials );
		// This first credentials object exists so that CreateNewCorrectLdapConnection can read
		// Domain, FullUserName and DomainPassword before any SID is known; it is replaced once the
		// search has run.
		_adAuthInfo = new ActiveDirectoryUser( credentials.UserName, secPass );

		_authenticatedUser = CreateNewCorrectLdapConnection( );

		// The search runs against whichever entry was obtained, including one reused from
		// TryGetDirectoryEntry; sid stays null when no user matches, and the rebuilt credentials
		// then carry that null.
		var sid = TryGetUserSid( AuthUserEntry, DomainCredentials );

		_adAuthInfo = new ActiveDirectoryUser( DomainCredentials.FullUserName, secPass, sid );
	}

	public DirectoryEntry AuthUserEntry
	{
		get
		{
			return _authenticatedUser;
		}
	}

	public ActiveDirectoryUser DomainCredentials
	{
		get
		{
			return _adAuthInfo;
		}
	}

	/// <summary>
	/// Prefers an entry supplied by the derived class and otherwise binds a new one. Any exception,
	/// including one from TryGetDirectoryEntry, leaves as one of three Active Directory exception
	/// types with the original kept as the inner exception.
	/// </summary>
	private DirectoryEntry CreateNewCorrectLdapConnection()
	{
		try
		{
			if (TryGetDirectoryEntry(out var newDirEntry))
			{
				return newDirEntry;
			}

			// The path uses the GC scheme with the lower-cased domain, so the bind goes to a
			// global catalog; DirectoryEntry binds lazily, which is why NativeObject is read
			// before the entry is returned.
			newDirEntry = new DirectoryEntry(
				$"GC://{DomainCredentials.Domain.ToLowerInvariant( )}",
				DomainCredentials.FullUserName,
				DomainCredentials.DomainPassword );

			// Эта штука выбрасывает исключения, нужные нам.
			var nativeObject = newDirEntry.NativeObject;

			return newDirEntry;
		}
		catch( COMException e )
		{
			var errorCode = e.ErrorCode;
			if( errorCode == ActiveDirectoryLog.WrongCredentialsHResult )
			{
				throw new WrongCredentialsActiveDirectoryException( "See the inner exception for details.", e );
			}

			if( errorCode == ActiveDirectoryLog.ServerUnavailableHResult )
			{
				throw new DomainUnavailableActiveDirectoryException( "See the inner exception for details.", e );
			}

			throw new UnknownErrorActiveDirectoryException( "See the inner exception for details.", e );
		}
		catch( Exception e )
		{
			// Non-COM failures are reported as unknown errors; the exceptions thrown inside the
			// COM handler above are not caught again here.
			throw new UnknownErrorActiveDirectoryException( "See the inner exception for details.", e );
		}
	}

	private static string TryGetUserSid( DirectoryEntry dirEntry, ActiveDirectoryUser adAuthInfo )
	{
		var search = new DirectorySearcher( dirEntry )
		{
			SearchScope = SearchScope.Subtree,
			PropertiesToLoad = { SearchResultExtensions.ObjectSidPropertyName }
		};

		// Only person-category user objects whose userPrincipalName equals the escaped full user
		// name match; escaping keeps characters such as * from acting as wildcards.
		var filter = $"(&(objectClass=user)(objectCategory=person)(userPrincipalName={EscapeLdapFilterValue( adAuthInfo.FullUserName )}))";

		search.Filter = filter;
		var result = search.FindOne();

		// FindOne returns null when nothing matches, which yields a null SID rather than an
		// exception.
		if( result == null )
		{
			return null;
		}

		return result.GetObjectSidString( );
	}

	/// <summary>
	/// Replaces each of the five characters that have meaning in an LDAP filter value with a
	/// backslash and two hex digits. It works one input character at a time, so the escapes it
	/// emits are never escaped again; for example a(b)* becomes a\28b\29\2a. Null and empty input
	/// are returned unchanged.
	/// </summary>
	private static string EscapeLdapFilterValue( string value )
	{
		if( string.IsNullOrEmpty( value ) )
		{
			return value;
		}

		var builder = new StringBuilder( value.Length );
		foreach( var ch in value )
		{
			switch( ch )
			{
				case '\\':
					builder.Append( "\\5c" );
					break;
				case '*':
					builder.Append( "\\2a" );
					break;
				case '(':
					builder.Append( "\\28" );
					break;
				case ')':
					builder.Append( "\\29" );
					break;
				case '\0':
					builder.Append( "\\00" );
					break;
				default:
					builder.Append( ch );
					break;
			}
		}

		return builder.ToString( );
	}
}
