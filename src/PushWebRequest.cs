/*
 * Sends an HTTP request over a socket obtained from the push subsystem, writing the request line
 * and headers by hand and reading the reply with RawHttpResponse. The socket is opened only in
 * GetResponse, so the network stream exists from then on, and Close hands that socket back to the
 * push subsystem. The header-related properties are plain storage read by ConstructRequest.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Gardalor.RealTimeFrameProviding;
using Gardalor;

public class PushWebRequest : IWebRequest
{
    private readonly IPushSubsystem m_pushSubsystem;
    private readonly ConnectionParameters m_conParams;
    private readonly String m_query;
    private Socket m_socket;
    private NetworkStream m_ns;
    private String m_method;
    private String m_path;
    private long m_contentLength;
    private bool keepAlive = false;
    private bool allowAutoRedirect = false;
    private string accept = null;
    private string userAgent = null;
    private bool preAuthenticate = false;
    private ICredentials credentials = null;

    public PushWebRequest(IPushSubsystem pushSubsystem, ConnectionParameters conParams, string query)
    {
        if (pushSubsystem == null)
        {
            throw new ArgumentNullException("pushSubsystem");
        }
        m_conParams = conParams;
        m_query = query;
        m_pushSubsystem = pushSubsystem;
    }

    public String Method
    {
        get { return m_method; }
        set { m_method = value; }
    }

    public String Path
    {
        get { return m_path; }
        set { m_path = value; }
    }

    public long ContentLength
    {
        get { return m_contentLength; }
        set { m_contentLength = value; }
    }

    public IWebResponse GetResponse()
    {
        // The connection Id, as a string, is passed as the host name, and the port is fixed at 80.
        m_socket = m_pushSubsystem.CreateSocket(m_conParams.Id.ToString(), 80);
        m_ns = new NetworkStream(m_socket);
        // The request holds only the request line and headers, ending with a blank line; no body
        // is written here.
        var request = ConstructRequest();
        byte[] req = Encoding.UTF8.GetBytes(request);
        m_ns.Write(req, 0, req.Length);
        Thread.Sleep(200);
        // ReadResponse blocks until the reply is complete by RawHttpResponse's rules, and the
        // response keeps reading from this same stream.
        var res = new RawHttpResponse(m_ns);
        res.ReadResponse();
        return res;
    }

    public Stream GetRequestStream()
    {
        // Returns the stream opened by GetResponse, so before that call it is null.
        return m_ns;
    }


    public void Abort()
    {
        Close();
       
    }

    public void Close()
    {
        m_pushSubsystem.CloseConnection(m_socket);
    }

    #region request constructing

    private String ConstructRequest()
    {
        StringBuilder reqSb = new StringBuilder();
        // With Method "GET" and query "/status" the first line is "GET /status HTTP/1.1". Each
        // line ends with the platform newline added by AppendLine.
        reqSb.AppendLine(Method + " " + m_query + " HTTP/1.1");
        reqSb.AppendLine("Host: " +"127.0.0.1");
        if (KeepAlive)
        {
            reqSb.AppendLine("Connection: keep-alive");
        }
        if (!String.IsNullOrEmpty(Accept))
        {
            reqSb.AppendLine("Accept: " + Accept);
        }
        if (!String.IsNullOrEmpty(UserAgent))
        {
            reqSb.AppendLine("UserAgent: " + UserAgent);
        }
        // Basic authorization comes from the connection parameters, not from the Credentials or
        // PreAuthenticate properties. Login "a" with password "b" encodes "a:b" as "YTpi", and an
        // empty login adds no header.
        if (!String.IsNullOrEmpty(m_conParams.Login))
        {
            String cred = m_conParams.Login + ":" + m_conParams.Password;
            String cred64 =
                Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(cred));
            reqSb.AppendLine("Authorization: Basic " + cred64);
        }

        reqSb.AppendLine();
        return reqSb.ToString();
    }

    

    public bool KeepAlive
    {
        get { return keepAlive; }
        set { keepAlive = value; }
    }

    public bool AllowAutoRedirect
    {
        get { return allowAutoRedirect; }
        set { allowAutoRedirect = value; }
    }

    public string Accept
    {
        get { return accept; }
        set { accept = value; }
    }

    public string UserAgent
    {
        get { return userAgent; }
        set { userAgent = value; }
    }

    public bool PreAuthenticate
    {
        get { return preAuthenticate; }
        set { preAuthenticate = value; }
    }

    public ICredentials Credentials
    {
        get { return credentials; }
        set { credentials = value; }
    }

    #endregion
}
