/*
 * Wraps an HttpListenerContext as a request context. The raw URL's query is parsed once at
 * construction, and credentials are derived from it again on every read of Auth. Auth takes login,
 * password and usertype from those parameters, and BuildAuthInfo lets a non-empty RelayState
 * cookie override the user type.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Gardalor;
using Gardalor.ActiveDirectory;

internal class HttpRequestContext : IRequestContext
{
    private readonly HttpListenerContext _listenerContext;
    private readonly HttpListenerRequest _request;
    private readonly HttpListenerResponse _response;
    private readonly Dictionary<string, string> _queryParameters;

    public HttpListenerContext ListenerContext
    {
        get { return _listenerContext; }
    }

    public HttpListenerRequest Request
    {
        get { return _request; }
    }

    public HttpListenerResponse Response
    {
        get { return _response; }
    }

    public string RemoteAddress
    {
        get { return Request.RemoteEndPoint?.Address.ToString(); }
    }

    public Dictionary<string, string> QueryParameters
    {
        get { return _queryParameters; }
    }

    /// <summary>
    /// A missing login or password key gives an empty string, and a missing usertype means
    /// Internal. If usertype is present but cannot be parsed, Enum.TryParse overwrites userType
    /// with the enum's default value.
    /// </summary>
    public AuthInfo Auth
    {
        get
        {
            Dictionary<string, string> parameters = QueryParameters;
            string login = "";
            if ( parameters.ContainsKey("login") )
            {
                login = parameters["login"];
            }
            string password = "";
            if ( parameters.ContainsKey("password") )
            {
                password = parameters["password"];
            }
            UserType userType = UserType.Internal;
            if ( parameters.ContainsKey("usertype") )
            {
                Enum.TryParse(parameters["usertype"], true, out userType);
            }
            // For ActiveDirectory, the password is passed through FromBase64Utf8 and then
            // GetEncryptedPassword, and the type becomes ActiveDirectoryWithEncryptedPassword to
            // match.
            if ( userType == UserType.ActiveDirectory )
            {
                userType = UserType.ActiveDirectoryWithEncryptedPassword;
                password = ActiveDirectoryUser.GetEncryptedPassword(AppHelpers.FromBase64Utf8(password));
            }
            return BuildAuthInfo(login, password, userType, Request);
        }
    }

    public HttpRequestContext(HttpListenerContext context)
    {
        _listenerContext = context;
        _request = context.Request;
        _response = context.Response;
        _queryParameters = QueryParser.Parse(Request.RawUrl);
    }

    /// <summary>
    /// A RelayState cookie with a non-empty value replaces the derived user type with WagaMarket
    /// and puts the cookie value in AdditionalInfo. A missing or empty cookie leaves authInfo as
    /// built.
    /// </summary>
    protected AuthInfo BuildAuthInfo(string login, string password, UserType userType, HttpListenerRequest request)
    {
        var authInfo = new AuthInfo { UserName = login, Password = password, UserType = userType };
        Cookie relayState = GetRelayStateCookie(request);
        if ( relayState == null )
        {
            return authInfo;
        }
        string relayStateValue = relayState.Value;
        if ( string.IsNullOrEmpty(relayState.Value) )
        {
            return authInfo;
        }
        authInfo.UserType = UserType.WagaMarket;
        authInfo.AdditionalInfo = relayStateValue;
        return authInfo;
    }

    protected Cookie GetRelayStateCookie(HttpListenerRequest request)
    {
        return request.Cookies["RelayState"];
    }
}
