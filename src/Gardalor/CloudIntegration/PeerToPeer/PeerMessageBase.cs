/*
 * Gives every peer message its identity: the channel and request ids passed in, plus a message id
 * created new in each constructor call. Several messages can share one request id, yet each gets
 * its own MessageId. All three values are read-only once the message is built.
 */
using System;

namespace Gardalor.CloudIntegration.PeerToPeer
{
    [GardalorSerializable]
    [Serializable]
    public class PeerMessageBase
    {
        private readonly Guid _messageId;
        private readonly int _channelId;
        private readonly Guid _requestId;

        public PeerMessageBase(int channelId, Guid requestId)
        {
            _channelId = channelId;
            _requestId = requestId;
            _messageId = Guid.NewGuid();
        }

        public Guid MessageId
        {
            get {
                return _messageId;
            }
        }

        public int ChannelId
        {
            get {
                return _channelId;
            }
        }

        public Guid RequestId
        {
            get {
                return _requestId;
            }
        }
    }
}
