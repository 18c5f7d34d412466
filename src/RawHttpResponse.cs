using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Gardalor;

/// <summary>
/// Reads a raw HTTP response from a stream and splits it into the header and body.
/// </summary>
public class RawHttpResponse : IWebResponse
{
	private readonly Stream m_ns;
	private String m_Header;
	private string m_responseBody;
	HttpStatusCode m_statusCode;

	public RawHttpResponse(Stream ns)
	{
		m_ns = ns;
	}

	public Stream GetResponseStream()
	{
		return m_ns;
	}

	public HttpStatusCode StatusCode
	{
		get { return m_statusCode; }
		private set { m_statusCode = value; }
	}

	/// <summary>
	/// Reads in 1 KB chunks until a read returns less than a full buffer. A response whose size is
	/// an exact multiple of 1024 blocks on one more read until data or the receive timeout arrives.
	/// </summary>
	public void ReadResponse()
	{
		byte[] myreadbuffer = new byte[1024];
		StringBuilder myCompleteMessage = new StringBuilder();
		int bytesRead;
		do
		{
			bytesRead = m_ns.Read(myreadbuffer, 0, myreadbuffer.Length);
			myCompleteMessage.Append(Encoding.UTF8.GetString(myreadbuffer, 0, bytesRead));
		}
		while (bytesRead >= 1024);

		string responseString = myCompleteMessage.ToString();

		// If the blank line is missing, IndexOf gives -1 and headerEnd becomes 3, so the split is
		// wrong.
		int headerEnd = responseString.IndexOf("\r\n\r\n") + 4;
		m_Header = responseString.Substring(0, headerEnd);
		m_responseBody = responseString.Substring(headerEnd);
		ParseStatusCode();
	}

	void ParseStatusCode()
	{
		Regex codeMatcher = new Regex("HTTP\\/1\\.\\d\\s(\\d+)");
		// For example, the match "HTTP/1.1 200" splits into two parts, and part [1] gives 200.
		int code = int.Parse(codeMatcher.Match(m_Header).Value.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries)[1]);
		StatusCode = (HttpStatusCode)code;	
	}

	public string GetBody()
	{
		return m_responseBody;
	}


}
