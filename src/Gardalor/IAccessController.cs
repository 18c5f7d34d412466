/*
 * Contract for applying an access configuration and checking whether a numeric right is granted on
 * a channel.
 */
using System;

namespace Gardalor
{
    public interface IAccessController
    {
        void Configure(AccessConfiguration configuration);
        bool HasAccess(Guid channelId, int right);
    }
}
