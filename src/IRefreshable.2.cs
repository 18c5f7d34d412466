/*
 * Service that can be told to refresh through one parameterless call.
 */
using Gardalor;
using Gardalor.Logger;

#pragma warning disable 612

public interface IRefreshable : IService
{
    void Refresh();
}
