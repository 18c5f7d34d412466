/*
 * Sends an HTTP request over a socket from ISocketProvider instead of the framework HTTP stack.
 * The properties only store values. GetResponse opens the socket, writes the text built by
 * BuildHttpRequest, then reads the reply into a SocketWebResponse. The socket and stream exist
 * only after GetResponse, so GetRequestStream, Abort and Close rely on it having run first.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public class RawSocketWebRequest : IWebRequest
{
    private readonly ISocketProvider _socketProvider;
    private readonly ConnectionParameters _conParams;
    private readonly string _query;

    private Socket _socket;
    private NetworkStream _stream;
    private string _method;
    private string _contentType;
    private long _contentLength;

    private bool _keepAlive;
    private bool _allowAutoRedirect;
    private string _accept;
    private string _userAgent;

    private bool _preAuthenticate;

    private ICredentials _credentials;

    public RawSocketWebRequest(ISocketProvider pushSubsystem,
        ConnectionParameters conParams, string query)
    {
        if (pushSubsystem == null)
        {
            throw new ArgumentNullException("pushSubsystem");
        }
        _conParams = conParams;
        _query = query;
        _socketProvider = pushSubsystem;
    }

    public string Method
    {
        get { return _method; }
        set { _method = value; }
    }

    public string ContentType
    {
        get { return _contentType; }
        set { _contentType = value; }
    }

    public long ContentLength
    {
        get { return _contentLength; }
        set { _contentLength = value; }
    }

    public IWebResponse GetResponse()
    {
        // The socket is requested by connection id and the fixed port 80; the connection address
        // is not used here.
        _socket = _socketProvider.OpenSocket(_conParams.Id.ToString(), 80);
        _stream = new NetworkStream(_socket);

        string httpRequest = BuildHttpRequest();
        // The request line, headers and terminating empty line go out as one UTF-8 buffer, with no
        // body after them.
        byte[] requestArray = Encoding.UTF8.GetBytes(httpRequest);
        _stream.Write(requestArray, 0, requestArray.Length);
        Thread.Sleep(200);

        SocketWebResponse result = new SocketWebResponse(_stream);
        result.ReadResponse();

        return result;
    }

    public Stream GetRequestStream()
    {
        // This is null until GetResponse has run; after that it is the same stream the request was
        // already written to.
        return _stream;
    }

    public void Abort()
    {
        Close();
    }

    public void Close()
    {
        // Passes the socket opened by GetResponse, or null if GetResponse never ran.
        _socketProvider.CloseSocket(_socket);
    }

    /// <summary>
    /// Builds the request line from Method and the query, e.g. "GET /status HTTP/1.1", then the
    /// headers and an empty line that ends the header block.
    /// </summary>
    private string BuildHttpRequest()
    {
        StringBuilder message = new StringBuilder();
        message.AppendLine(string.Format("{0} {1} HTTP/1.1", Method, _query));
        message.AppendLine(string.Format("Host: {0}", "127.0.0.1"));
        if (KeepAlive)
        {
            message.AppendLine("Connection: keep-alive");
        }
        if (!string.IsNullOrEmpty(Accept))
        {
            message.AppendLine(string.Format("Accept: {0}", Accept));
        }
        if (!string.IsNullOrEmpty(UserAgent))
        {
            message.AppendLine(string.Format("UserAgent: {0}", UserAgent));
        }

        // Basic authentication uses the connection's Login and Password, not the Credentials
        // property. For example, login "a" and password "b" give "a:b", which encodes to "YTpi".
        // An empty login sends no Authorization header.
        if (!string.IsNullOrEmpty(_conParams.Login))
        {
            string pair = _conParams.Login + ":" + _conParams.Password;
            string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(pair));
            message.AppendLine(string.Format("Authorization: Basic {0}", base64));
        }
        message.AppendLine();

        return message.ToString();
    }

    public bool KeepAlive
    {
        get { return _keepAlive; }
        set { _keepAlive = value; }
    }

    public bool AllowAutoRedirect
    {
        get { return _allowAutoRedirect; }
        set { _allowAutoRedirect = value; }
    }

    public string Accept
    {
        get { return _accept; }
        set { _accept = value; }
    }

    public string UserAgent
    {
        get { return _userAgent; }
        set { _userAgent = value; }
    }

    public bool PreAuthenticate
    {
        get { return _preAuthenticate; }
        set { _preAuthenticate = value; }
    }

    public ICredentials Credentials
    {
        get { return _credentials; }
        set { _credentials = value; }
    }
}
