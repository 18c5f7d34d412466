/// <summary>
/// The response side of one client connection (HttpResponseAdapter writes it to an HttpListenerResponse).
/// </summary>
public interface IResponseInfo
{
    void SaveCredentials(string name, string value);

    void Close();

    void Reconnect();
}
