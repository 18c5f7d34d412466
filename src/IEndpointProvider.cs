/*
 * Service that exposes a single endpoint address as a string.
 */
using Gardalor;

public interface IEndpointProvider : IService
{
    string EndpointAddress { get; }
}
