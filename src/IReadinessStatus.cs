/*
 * Service that reports a single readiness flag.
 */
using Gardalor;
using Gardalor.Logger;

#pragma warning disable 612

public interface IReadinessStatus : IService
{
    bool IsReady { get; }
}
