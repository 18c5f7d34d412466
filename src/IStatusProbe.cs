/*
 * Service exposing one readiness flag.
 */
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IStatusProbe :
    IService
{
    bool IsReady { get; }
}
#pragma warning restore 1591
