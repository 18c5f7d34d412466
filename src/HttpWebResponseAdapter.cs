/*
 * Exposes an HttpWebResponse as an IWebResponse, passing the response stream and status code
 * straight through.
 */
using System.IO;
using System.Net;
using Gardalor;

public class HttpWebResponseAdapter : IWebResponse
{
	readonly System.Net.HttpWebResponse m_webResponse;

	public HttpWebResponseAdapter(HttpWebResponse response)
	{
		m_webResponse = response;
	}



	public Stream GetResponseStream()
	{
		return m_webResponse.GetResponseStream();
	}



	public HttpStatusCode StatusCode
	{
		get { return m_webResponse.StatusCode; }
	}
}
