/*
 * Service that exposes the server's name as a string.
 */
using Gardalor;

public interface IServerNameProvider : IService
{
    string ServerName { get; }
}
