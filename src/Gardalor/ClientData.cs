namespace Gardalor
{
    /// <summary>
    /// The data the server keeps of the client a request comes from, as the request validators and
    /// session contexts take it.
    /// </summary>
    public class ClientData : IClientData
    {
    }
}
