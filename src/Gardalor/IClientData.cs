namespace Gardalor
{
    /// <summary>
    /// What the server knows of the client a request comes from, as the request validators take
    /// it. ClientData is the server's implementation.
    /// </summary>
    public interface IClientData
    {
    }
}
