/*
 * Service contract exposing a single read-only Endpoint string.
 */
using Gardalor;

public interface IEndpointService : IService
{
    string Endpoint { get; }
}
