/*
 * Service that exposes the logger a channel controller uses through Logger.
 */
using Gardalor;

public interface IChannelController : IService
{
    IMcLogger Logger { get; }
}
