/*
 * Service exposing a single read-only host name string.
 */
using Gardalor;

public interface IHostNameProvider : IService
{
    string HostName { get; }
}
