/*
 * Returns request processors for a channel, either by authorizing with a user context or by only
 * checking access. Both methods accept any IChannelInfo type.
 */
#region

using Gardalor.Config;

#endregion

public interface IUserAccess
{
    IRequestProcessor Authorize<TChannel>(TChannel channel, IUserContext userContext)
        where TChannel : IChannelInfo;

    IRequestProcessor CheckAccess<TChannel>(TChannel channel)
        where TChannel : IChannelInfo;
}
