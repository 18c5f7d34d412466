/*
 * Pairs a subscriber id with its own decoding parameters, set from the constructor; a negative
 * frame count throws, zero is accepted and the default is one.
 */
using System;

using Gardalor;

public class DecodingSubscriberHolder
{
    #region Public Fields
    public Guid SubscriberId;
    public readonly DecodingSubscriberParams Parameters = new DecodingSubscriberParams();
    #endregion

    public DecodingSubscriberHolder(Guid subscriberId, VideoRequiredTypes videoRequiredType, int maxConcurrentUsedDecodedFrame = 1)
    {
        if (maxConcurrentUsedDecodedFrame < 0) throw new ArgumentOutOfRangeException(@"maxConcurrentUsedDecodedFrame");
        SubscriberId = subscriberId;
        Parameters.VideoRequiredType = videoRequiredType;
        Parameters.MaxConcurrentUsedDecodedFrame = maxConcurrentUsedDecodedFrame;
    }
}
