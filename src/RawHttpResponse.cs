/*
 * Parses an HTTP reply read from a stream into header, body and status code. ReadResponse consumes
 * the stream until IsResponseComplete judges the reply whole, then splits it at the first blank
 * line and parses the status line. The body is kept as decoded text for GetBody, while
 * GetResponseStream returns the same stream, past what was already read.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Gardalor;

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
	/// Reads in 1 KB chunks until the body holds the bytes its Content-Length names or a chunked body
	/// has its last chunk; a response with neither ends at a read that returns less than a full
	/// buffer. The stream's end stops reading too.
	/// </summary>
	public void ReadResponse()
	{
		byte[] myreadbuffer = new byte[1024];
		StringBuilder myCompleteMessage = new StringBuilder();
		// A stateful decoder keeps a multi-byte UTF-8 character split across two reads intact; the
		// final flush happens on the zero-byte read.
		Decoder decoder = Encoding.UTF8.GetDecoder();
		char[] mycharbuffer = new char[Encoding.UTF8.GetMaxCharCount(myreadbuffer.Length)];
		int bytesRead;
		int totalBytes = 0;
		do
		{
			bytesRead = m_ns.Read(myreadbuffer, 0, myreadbuffer.Length);
			totalBytes += bytesRead;
			int charCount = decoder.GetChars(myreadbuffer, 0, bytesRead, mycharbuffer, 0, bytesRead == 0);
			myCompleteMessage.Append(mycharbuffer, 0, charCount);
		}
		while (bytesRead > 0 && !IsResponseComplete(myCompleteMessage.ToString(), totalBytes, bytesRead < myreadbuffer.Length));

		string responseString = myCompleteMessage.ToString();

		int headerEnd = responseString.IndexOf("\r\n\r\n") + 4;
		m_Header = responseString.Substring(0, headerEnd);
		m_responseBody = responseString.Substring(headerEnd);
		ParseStatusCode();
	}

	static bool IsResponseComplete(string received, int receivedBytes, bool shortRead)
	{
		int headerEnd = received.IndexOf("\r\n\r\n");
		if (headerEnd < 0)
			return false;
		string header = received.Substring(0, headerEnd);
		Match contentLength = Regex.Match(header, @"(?im)^Content-Length:\s*(\d+)");
		if (contentLength.Success)
			return receivedBytes - Encoding.UTF8.GetByteCount(header) - 4 >= long.Parse(contentLength.Groups[1].Value);
		if (Regex.IsMatch(header, @"(?im)^Transfer-Encoding:.*chunked"))
			return received.EndsWith("\r\n0\r\n\r\n");
		return shortRead;
	}

	void ParseStatusCode()
	{
		Regex codeMatcher = new Regex("HTTP\\/1\\.\\d\\s(\\d+)");
		// For "HTTP/1.1 404 Not Found" the match is "HTTP/1.1 404", and splitting on spaces leaves
		// the code 404 at index 1.
		int code = int.Parse(codeMatcher.Match(m_Header).Value.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries)[1]);
		StatusCode = (HttpStatusCode)code;	
	}

	public string GetBody()
	{
		return m_responseBody;
	}


}
