/// <summary>
/// The response side of one client connection (HttpResponseAdapter writes it to an HttpListenerResponse).
/// </summary>
public interface IResponseInfo
{
    void SaveCredentials(string name, string value);

    /// <summary>
    /// The same as SaveCredentials: adds a header (HttpErrorCallback calls it so).
    /// </summary>
    void AddHeader(string name, string value);

    void Close();

    void Reconnect();

    // The response as the workers write it (HttpResponseAdapter gives them from its Get/Set methods).
    System.IO.Stream OutputStream { get; }
    bool SendChunked { set; }
    bool KeepAlive { set; }
    string ContentType { set; }
    int StatusCode { set; }
    System.Text.Encoding ContentEncoding { set; }
    long ContentLength64 { set; }
    System.Collections.Specialized.NameValueCollection Headers { get; }
}
