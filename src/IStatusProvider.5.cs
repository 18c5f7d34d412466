/*
 * Service contract exposing five read-only boolean status flags.
 */
using Gardalor;

public interface IStatusProvider : IService
{
    bool IsOnline { get; }

    bool IsPrimary { get; }

    bool IsSynchronized { get; }

    bool IsAuthorized { get; }

    bool IsReady { get; }
}
