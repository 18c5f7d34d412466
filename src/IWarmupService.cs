/*
 * Service with a single parameterless Warmup call.
 */
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IWarmupService :
    IService
{
    void Warmup();
}
#pragma warning restore 1591
