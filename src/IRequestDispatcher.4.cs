/// <summary>
/// Generic over any IChannelInfo channel: Dispatch returns a handler for a channel and a request
/// context, and SendRequest returns one for a channel alone.
/// </summary>
public interface IRequestDispatcher
{
    IRequestHandler Dispatch<T>(
        T channel,
        IRequestContext context
    ) where T : IChannelInfo;

    IRequestHandler SendRequest<T>(
        T channel
    ) where T : IChannelInfo;
}
