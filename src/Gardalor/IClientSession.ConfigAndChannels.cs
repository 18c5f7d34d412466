/*
 * Part of the client session contract: authentication, the session configuration and a check on
 * whether a new one changes it, real-time channel lookup by id with or without a user, active and
 * pending channel ids, archive status and an archive events reader.
 */
using System;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor
{
public partial interface IClientSession
{
    bool Authenticate();

    CommonConfig Config { get; }

    bool IsClientConfigChange(CommonConfig newConfig);

    RealTimeCameraChannel GetClientRealTimeCameraChannel(Guid channelId);

    RealTimeCameraChannel GetClientRealTimeCameraChannel(Guid channelId, User user);

    int[] ActiveChannelIds { get; }

    int[] PendingChannelIds { get; }

    /// <summary>
    /// True when the archive is enabled for the session.
    /// </summary>
    bool IsArchiveEnabled { get; }

    IArchiveEventsReader GetArchiveEventsReader();
}
}
