using System.IO;
using System.Net;
using Gardalor;

/// <summary>
/// Thin adapter exposing HttpWebRequest through IWebRequest so callers can substitute it.
/// </summary>
public class HttpWebRequestWrapper : IWebRequest
{
	private readonly HttpWebRequest _webRequest;

	#region Constructors

	public HttpWebRequestWrapper(Gardalor.RealTimeFrameProviding.ConnectionParameters conParams, string query)
	{
		// The query is appended to the address as is, so it must supply its own separator and
		// path.
		var webReqUri = new System.Uri(conParams.Address + query);
		// WebRequest.Create returns an HttpWebRequest only for http and https URIs; other schemes
		// leave the field null.
		this._webRequest = System.Net.WebRequest.Create(webReqUri) as System.Net.HttpWebRequest;
	}

	#endregion

	#region Properties (get/set)

	/// <summary>Gets or sets the  Method.</summary>
	public string RequestMethod
	{
		get { return this._webRequest.Method; }
		set { this._webRequest.Method = value; }
	}

	/// <summary>Gets or sets the  ContentType.</summary>
	public string ContentType
	{
		get { return this._webRequest.ContentType; }
		set { this._webRequest.ContentType = value; }
	}

	/// <summary>Gets or sets the  ContentLength.</summary>
	public long ContentLength
	{
		get { return this._webRequest.ContentLength; }
		set { this._webRequest.ContentLength = value; }
	}

	#endregion

	#region Public methods

	/// <summary>Returns a response to the internet request.</summary>
	public IWebResponse GetResponse()
	{
		// The cast assumes an HTTP response; a non-success status surfaces as a WebException from
		// GetResponse.
		return new HttpWebResponseWrapper((HttpWebResponse)this._webRequest.GetResponse());
	}

	/// <summary>Returns a stream for writing data to 
	/// the URI specified by this instance. The stream is used to write data 
	/// to the requested internet resource.</summary>
	public Stream GetRequestStream()
	{
		return this._webRequest.GetRequestStream();
	}

	/// <summary>Aborts the internet request 
	/// if it is still waiting for a response.</summary>
	public void Abort()
	{
		this._webRequest.Abort();
	}

	/// <remarks>Непонятно зачем нужен ентот метод, 
	/// только для того, чтоб имитировал интерфейс <see cref="System.Net.HttpWebRequest"/>.</remarks> 
	public void Close()
	{
	}
	#endregion

	#region Properties only

	/// <summary>Gets or sets a System.Boolean value that indicates whether
	/// to make a persistent connection to the Internet resource.</summary>
	public bool KeepAlive
	{
		get { return this._webRequest.KeepAlive; }
		set { this._webRequest.KeepAlive = value; }
	}
	public bool AllowAutoRedirect
	{
		get { return this._webRequest.AllowAutoRedirect; }
		set { this._webRequest.AllowAutoRedirect = value; }
	}
	public string Accept
	{
		get { return this._webRequest.Accept; }
		set { this._webRequest.Accept = value; }
	}
	public string UserAgent
	{
		get { return this._webRequest.UserAgent; }
		set { this._webRequest.UserAgent = value; }
	}
	public bool PreAuthenticate
	{
		get { return this._webRequest.PreAuthenticate; }
		set { this._webRequest.PreAuthenticate = value; }
	}
	public ICredentials Credentials
	{
		get { return this._webRequest.Credentials; }
		set { this._webRequest.Credentials = value; }
	}
	#endregion
}
