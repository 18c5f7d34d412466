/// <summary>
/// Who subscribes to a channel's decoded frames, as the frame factories take it when they build
/// a decoding distributor; DecodingSubscriptionInfo is the subscription the server hands in.
/// </summary>
public interface IFrameSubscriber
{
}
