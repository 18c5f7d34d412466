/*
 * Wraps one HttpListener exchange and parses the raw URL's query string once, at construction.
 * AuthInfo builds credentials from the login, password and usertype parameters each time it is
 * read. An ActiveDirectory user's password is converted to an encrypted form. A non-empty
 * RelayState cookie then overrides the resulting user type.
 */
using System.Collections.Generic;
using System.Net;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Util;

internal class HttpRequestContext : IRequestContext
{
	private readonly HttpListenerContext _context;

	private readonly HttpListenerRequest _request;

	private readonly HttpListenerResponse _response;

	private readonly Dictionary<string, string> _queryParameters;

	public HttpListenerContext Context
	{
		get
		{
			return _context;
		}
	}

	public HttpListenerRequest Request
	{
		get
		{
			return _request;
		}
	}

	public HttpListenerResponse Response
	{
		get
		{
			return _response;
		}
	}
	
	public string RemoteAddress
	{
		get
		{
			// Null when the request has no remote endpoint.
			return Request.RemoteEndPoint?.Address.ToString();
		}
	}
	
	public Dictionary<string, string> QueryParameters
	{
		get
		{
			return _queryParameters;
		}
	}

	/// <summary>
	/// Nothing is cached. Missing login or password parameters become empty strings, and the type
	/// starts as Internal when usertype is absent.
	/// </summary>
	public AuthInfo AuthInfo
	{
		get
		{
			Dictionary<string, string> parameters = QueryParameters;
			string userName = "";
			if( parameters.ContainsKey("login"))
			{
				userName = parameters["login"];
			}
			string password ="";
			if( parameters.ContainsKey("password"))
			{
				password = parameters["password"];
			}
			UserType userType = UserType.Internal;
			if( parameters.ContainsKey("usertype"))
			{
				// Parsing ignores case. If the value does not parse, TryParse sets userType to the
				// enum's default value, which is not necessarily Internal.
				System.Enum.TryParse<UserType>(parameters["usertype"], true, out userType);
			}
			// The incoming password is decrypted with PasswordProtector and re-encrypted for
			// Active Directory, so the type is switched to the encrypted-password variant to
			// match.
			if( userType == UserType.ActiveDirectory)
			{
				userType = UserType.ActiveDirectoryWithEncryptedPassword;
				password = ActiveDirectoryUser.GetEncryptedPassword( PasswordProtector.Decrypt(password));
			}
			return CreateAuthInfo( userName, password, userType, Request);
		}
	}

	public HttpRequestContext( HttpListenerContext context)
	{
		_context = context;
		_request = context.Request;
		_response = context.Response;
		_queryParameters = QueryStringParser.Parse( Request.RawUrl);
	}
	
	/// <summary>
	/// A RelayState cookie with a non-empty value replaces the parsed user type with NorvoVia and
	/// is stored as AdditionalInfo. A missing or empty cookie leaves the credentials as built.
	/// </summary>
	protected AuthInfo CreateAuthInfo( string userName, string password, UserType userType, HttpListenerRequest request)
	{
		AuthInfo authInfo = new AuthInfo
		{
			UserName = userName,
			Password = password,
			UserType = userType
		};
		Cookie cookie = GetRelayStateCookie( request);
		if( cookie == null)
		{
			return authInfo;
		}
		string value = cookie.Value;
		if( string.IsNullOrEmpty( cookie.Value))
		{
			return authInfo;
		}
		authInfo.UserType = UserType.NorvoVia;
		authInfo.AdditionalInfo = value;
		return authInfo;
	}
	
	protected Cookie GetRelayStateCookie( HttpListenerRequest request)
	{
		return request.Cookies[ "RelayState"];
	}
}
