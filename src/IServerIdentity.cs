/*
 * Service with a settable server display name and read-only version text.
 */
using Gardalor;

public interface IServerIdentity : IService
{
    string ServerDisplayName { get; set; }
    string ServerVersionText { get; }
}
